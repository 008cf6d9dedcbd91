/*
 * Loads every flash pattern from one XML file in a single forward pass over its elements. Each
 * PATTERN element starts a new pattern and adds it to the result. Each later OPTION or CHANNEL
 * element is attached to the pattern read most recently. Any other element is skipped.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace CANIO_Setup.Flash_Patterns
{
    class XMLReader
    {
        public static IEnumerable<Pattern> ReadXML()
        {
            List<Pattern> Patterns = new List<Pattern>();

            // The file must be named FlashPatterns.xml and sit in a Files folder next to the
            // running assembly. Files[0] below throws if the search finds nothing.
            string Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Files");
            var Files = System.IO.Directory.GetFiles(Path,"FlashPatterns.xml", System.IO.SearchOption.TopDirectoryOnly);

            using (XmlReader reader = XmlReader.Create($"{Files[0]}"))
            {
                // Gives OPTION or CHANNEL elements that come before any PATTERN somewhere to
                // attach to. This instance is never added to the result.
                Pattern pattern = new Pattern();

                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "PATTERN":
                                {
                                    pattern = new Pattern();
                                    // IDs are read as hexadecimal text, so ID="1A" becomes 26. A
                                    // missing attribute gives 0.
                                    pattern.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                                    pattern.Name = reader.GetAttribute("Name");
                                    // A missing Default attribute reads as false.
                                    pattern.isDefault = Convert.ToBoolean(reader.GetAttribute("Default"));
                                    Patterns.Add(pattern);
                                }
                                break;
                            case "OPTION":
                                {
                                    Option option = new Option();
                                    option.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                                    option.Name = reader.GetAttribute("Name");
                                    // Because options and channels go to the current pattern, file
                                    // order alone decides which pattern owns them.
                                    pattern.Options.Add(option);
                                }
                                break;
                            case "CHANNEL":
                                {
                                    Channel channel = new Channel();
                                    channel.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                                    channel.Name = reader.GetAttribute("Name");
                                    pattern.Channels.Add(channel);
                                }
                                break;
                            default:
                                break;
                        }

                    }
                }

            }

            return Patterns;
        }




    }
}
