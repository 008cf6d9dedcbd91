/*
 * Loads the CAN library file into a static list of connection points, each with the filters listed
 * under it. Build reads the XML once, from start to end, starting a new point at each CONPOINT
 * element and adding each FILTER element to the point started most recently. It publishes the
 * finished list only at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace CANLib
{
    /// <summary>
    /// The CAN library: every vehicle connection point with the filters it offers, read from Files/CANLib.xml.
    /// </summary>
    class CANLib
    {
        /// <summary>
        /// Null until Build has run, and replaced as a whole by each later Build.
        /// </summary>
        public static List<ConnectionPoint> ConnectionPoints { get; set; }

        /// <summary>
        /// The library file beside the program, the one the CAN library updater replaces.
        /// </summary>
        public static string FileName
        {
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Files", "CANLib.xml"); }
        }

        public static void Build()
        {
            var tmpPoints = new List<ConnectionPoint>();
            using (XmlReader reader = XmlReader.Create(FileName))
            {
                ConnectionPoint tmpPoint = null;
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "CONPOINT":
                                tmpPoint = new ConnectionPoint();
                                // IDs are read as hexadecimal, so ID="41" gives 65, and a missing
                                // ID attribute converts to 0.
                                tmpPoint.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                                tmpPoint.Name = reader.GetAttribute("Name");
                                tmpPoint.Binary = reader.GetAttribute("Binary");
                                tmpPoints.Add(tmpPoint);
                                break;
                            case "FILTER":
                                Filter tmpFilter = new Filter();
                                tmpFilter.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                                tmpFilter.Name = reader.GetAttribute("Name");
                                tmpFilter.IsAnalog = Convert.ToBoolean(reader.GetAttribute("IsAnalog"));
                                // A filter attaches to the last CONPOINT read, so in the file each
                                // filter must follow its point.
                                tmpPoint.Filters.Add(tmpFilter);
                                break;
                        }
                    }
                }
            }
            // Assigned only after the whole file has been read, so a read that throws leaves the
            // previous list in place.
            ConnectionPoints = tmpPoints;
        }
    }
}
