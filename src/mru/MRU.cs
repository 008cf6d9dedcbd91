/*
 * Keeps a most-recently-used list of file paths in a single MRU table of a DataSet saved as XML.
 * addPath moves a path to the top, removes its duplicates and trims the list to the configured
 * maximum; deletePath removes every copy of a path. Both save the file and raise PathsListChanged
 * with the current Paths array.
 */
using System;
using System.IO;
using System.Linq;
using System.Data;
using System.Collections.Generic;

namespace mru
{
    class PathListChangedEventArgs : EventArgs
    {
        public string[] Paths { get; internal set; }

        public PathListChangedEventArgs(string[] Paths)
        {
            this.Paths = Paths;
        }
    }
    class MRU
    {

        DataSet ds;

        DataTable dt;

        string filePath;

        int FileMenuItemCount;

        const string colName = "MRUPATH";

        const string tableName = "MRU";

        byte maxFiles;

        public delegate void FileSelected(string FileName);

        public event FileSelected fileSelect;


        private event EventHandler<PathListChangedEventArgs> _PathsListChanged;

        /// <summary>
        /// Subscribing invokes the whole event at once with the current paths, so the new handler
        /// receives the initial list and handlers already attached are called again.
        /// </summary>
        public event EventHandler<PathListChangedEventArgs> PathsListChanged
        {
            add
            {
                _PathsListChanged += value;
                _PathsListChanged?.Invoke(this, new PathListChangedEventArgs(Paths));
            }
            remove
            {
                _PathsListChanged -= value;
            }
        }


        public MRU(string xmlFileName, byte mruMaxFiles)
        {
            filePath = xmlFileName;
            maxFiles = mruMaxFiles;

            ds = new DataSet(Path.GetFileName(filePath));

            if (System.IO.File.Exists(filePath))
            {
                // Exceptions from ReadXml are not caught and leave the constructor; no file is
                // written until the first add or delete.
                ds.ReadXml(filePath);
                foreach (DataTable t in ds.Tables.Cast<DataTable>().ToList()) if (t.TableName != tableName) ds.Tables.Remove(t);
                if (!ds.Tables.Contains(tableName)) ds.Tables.Add(tableName);
            }
            else
            {
                ds.Tables.Add(tableName);
            }

            dt = ds.Tables[tableName];

            if (!ds.Tables[tableName].Columns.Contains(colName)) ds.Tables[tableName].Columns.Add(colName, typeof(string));

        }

        public string[] Paths
        {
            get
            {
                // Builds a new array on each read, so changing the returned array does not change
                // the list.
                DataRow[] DRs = dt.Select();
                string[] tmpStrings = new string[DRs.Length];

                int i = 0;
                foreach (DataRow DR in DRs)
                {
                    tmpStrings[i] = DR[colName].ToString();
                    i++;
                }
                return tmpStrings;
            }
        }


        public void deletePath(string FileName)
        {
            // Removes every row holding this exact path, then saves and notifies even when nothing
            // matched.
            foreach (DataRow dr in dt.Select("MRUPATH= '" + EscapeFilterValue(FileName) + "'")) dr.Delete();
            dt.AcceptChanges();
            save_xml();
            _PathsListChanged?.Invoke(this, new PathListChangedEventArgs(Paths));
        }

        public void addPath(string FileName)
        {
            // Remove any existing entries of the file
            foreach (DataRow dr in dt.Select("MRUPATH= '" + EscapeFilterValue(FileName) + "'")) dr.Delete();
            dt.AcceptChanges();

            // Add a new row at the top
            DataRow drnew = dt.NewRow();

            drnew[colName] = FileName;

            // Index 0 puts the newest path first.
            dt.Rows.InsertAt(drnew, 0);
            dt.AcceptChanges();

            int i = 0;
            // remove extra rows
            foreach (DataRow dr in dt.Select())
            {
                // Paths also uses Select, so the rows kept are the first maxFiles it would show;
                // with maxFiles 0 every row, the new one included, is deleted.
                if (++i > maxFiles) dr.Delete(); // Enough Files.
            }
            dt.AcceptChanges();

            save_xml();
            _PathsListChanged?.Invoke(this, new PathListChangedEventArgs(Paths));
        }

        static string EscapeFilterValue(string value)
        {
            // A path with an apostrophe such as it's.txt becomes the filter literal 'it''s.txt'; a
            // null path gives an empty literal.
            return value?.Replace("'", "''");
        }


        /// <summary>
        /// Validate if directory exists and creates one if it does not exists.
        /// Write Data to the file.
        /// </summary>
        void save_xml()
        {
            // The folder is created before writing, and each save replaces the whole file.
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));

            ds.WriteXml(filePath);
        }

    }
}
