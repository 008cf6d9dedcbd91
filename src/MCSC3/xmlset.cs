/*
 * Stores named settings as string rows in a single SETTINGS table of a DataSet saved as XML. The
 * constructor loads the file if present, discards every other table, makes sure the SETTING and
 * VALUE columns exist and writes the file back at once. Each Set overload replaces all rows with
 * that name by one new row at index 0 and saves immediately, while the Get overloads find the name
 * with a DataTable filter and convert the text back: DateTime as ticks, bool and short through
 * their ToString forms. Getters without a default throw when a name is missing; those with one
 * return the default on any failure.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows;

namespace MCSC3
{
    class xmlset
    {
        DataSet ds;

        /// <summary>
        /// Alias of the SETTINGS table inside ds; every lookup and change goes through it, and ds
        /// is what gets written to disk.
        /// </summary>
        DataTable dt;

        string filePath;

        const string colName = "SETTING";
        const string colValue = "VALUE";
        const string tableName = "SETTINGS";

        public xmlset(string xmlFileName)
        {
            filePath = xmlFileName;

            // The file name becomes the DataSet name, which WriteXml uses as the root element
            // name.
            ds = new DataSet(Path.GetFileName(filePath));

            if (System.IO.File.Exists(filePath))
            {
                try
                {
                    ds.ReadXml(filePath);

                    // Iterating a copied list lets tables be removed during the loop; only the
                    // SETTINGS table survives.
                    foreach (DataTable t in ds.Tables.Cast<DataTable>().ToList()) if (t.TableName != tableName) ds.Tables.Remove(t);

                    if (!ds.Tables.Contains(tableName)) ds.Tables.Add(tableName);
                }
                catch (Exception)
                {
                    // Any read error, such as malformed XML, falls back to an empty SETTINGS table
                    // after a warning box, so bad file content does not make the constructor
                    // throw.
                    MessageBox.Show("Preferences settings missing or have not been set. Defaults have been used.", "Warning");
                    ds.Tables.Clear();
                    ds.Tables.Add(tableName);
                }

            }
            else
            {
                ds.Tables.Clear();
                ds.Tables.Add(tableName);
            }


            dt = ds.Tables[tableName];

            // Add settings table to the Dataset and row Settings and Value to the table.

            if ((ds.Tables[tableName].Columns.Count == 0 || !ds.Tables[tableName].Columns.Contains(colName))) ds.Tables[tableName].Columns.Add(colName, typeof(string));
            // Columns are added only when absent, so an existing file keeps its data and a fresh
            // table gets both as string columns.
            if (!ds.Tables[tableName].Columns.Contains(colValue)) ds.Tables[tableName].Columns.Add(colValue, typeof(string));

            // Saving here creates the file, and its folder if needed, on first use even if nothing
            // is ever set.
            save_xml();

        }

        public void Set(string Name, DateTime Value)
        {
            // Remove Setting Rows
            foreach (DataRow dr in dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'")) dr.Delete();
            // Delete only marks rows; AcceptChanges removes them before the new row goes in, so
            // after a Set exactly one row carries that name.
            dt.AcceptChanges();

            // Add a new row at the top
            DataRow drnew = dt.NewRow();

            drnew[colName] = Name;
            // A DateTime is stored as its Ticks count, e.g. DateTime.MinValue is saved as "0", and
            // read back with new DateTime(long).
            drnew[colValue] = Value.Ticks.ToString();

            dt.Rows.InsertAt(drnew, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public DateTime GetDateTime(string Name)
        {
            // First throws InvalidOperationException when the name is absent, and non-numeric text
            // throws from Convert.ToInt64.
            return new DateTime(Convert.ToInt64(dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString()));
        }

        public DateTime GetDateTime(string Name, long DefaultTicks)
        {
            try
            {
                // Any exception from the lookup or the conversion, including a missing name, ends
                // in the catch and returns the default ticks.
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                {
                    return new DateTime(Convert.ToInt64(dr[colValue].ToString()));
                }
                return new DateTime(DefaultTicks);
            }
            catch
            {
                return new DateTime(DefaultTicks);
            }
        }


        public void Set(string Name, string Value)
        {
            // Remove Setting Rows
            foreach (DataRow dr in dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'")) dr.Delete();
            dt.AcceptChanges();

            // Add a new row at the top
            DataRow drnew = dt.NewRow();

            drnew[colName] = Name;
            drnew[colValue] = Value;

            dt.Rows.InsertAt(drnew, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public string GetString(string Name)
        {
            return dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString();
        }

        public string GetString(string Name, string Default)
        {
            try
            {
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                {
                    return dr[colValue].ToString();
                }
                return Default;
            }
            catch
            {
                return Default;
            }
        }

        public void Set(string Name, short Value)
        {
            // Remove Setting Rows
            foreach (DataRow dr in dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'")) dr.Delete();
            dt.AcceptChanges();

            // Add a new row at the top
            DataRow drnew = dt.NewRow();

            drnew[colName] = Name;
            // A short is stored as its decimal text, e.g. 42 as "42"; text outside the short range
            // makes Convert.ToInt16 throw when read back.
            drnew[colValue] = Value.ToString();

            dt.Rows.InsertAt(drnew, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public short GetInt16(string Name)
        {
            return Convert.ToInt16(dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString());
        }




        public short GetInt16(string Name, short Default)
        {
            try
            {
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                {
                    return Convert.ToInt16(dr[colValue].ToString());
                }
                return Default;
            }
            catch
            {
                return Default;
            }
        }

        public void Set(string Name, bool Value)
        {
            // Remove Setting Rows
            foreach (DataRow dr in dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'")) dr.Delete();
            dt.AcceptChanges();

            // Add a new row at the top
            DataRow drnew = dt.NewRow();

            drnew[colName] = Name;
            // bool.ToString yields "True" or "False", which Convert.ToBoolean parses without
            // regard to case.
            drnew[colValue] = Value.ToString();

            dt.Rows.InsertAt(drnew, 0);
            dt.AcceptChanges();
            save_xml();
        }

        public bool GetBool(string Name)
        {
            return Convert.ToBoolean(dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First()[colValue].ToString());
        }

        public bool GetBool(string Name, bool Default)
        {
            try
            {
                DataRow dr = dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").First();
                if (dr != null)
                {
                    return Convert.ToBoolean(dr[colValue].ToString());
                }
                return Default;
            }
            catch
            {
                return Default;
            }
        }


        public bool Exists(string Name)
        {
            // Any number of matching rows, including duplicates from a hand-edited file, reports
            // true.
            if (dt.Select("SETTING= '" + EscapeFilterValue(Name) + "'").Count() > 0)
            {
                return true;
            }
            return false;
        }

        static string EscapeFilterValue(string value)
        {
            // Doubles single quotes so a name such as it's becomes the filter literal 'it''s'; a
            // null name yields an empty literal, which only matches rows whose SETTING is an empty
            // string.
            return value?.Replace("'", "''");
        }


        /// <summary>
        /// Validate if directory exists and creates one if it does not exists.
        /// Write Data to the file.
        /// </summary>
        void save_xml()
        {
            // Validate if Directory is created
            if (!Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(filePath))))
            {
                // GetFullPath resolves a bare or relative file name against the current directory
                // first, so a name without a folder part still gives a directory to check.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            }
            // Writes the whole DataSet, replacing the file's previous content on every save.
            ds.WriteXml(filePath);
        }
    }
}
