/*
 * Parses Files/WelroDex.xml beside the executing assembly into GALLATRO_Device objects in one
 * forward-only XmlReader pass. Element nesting is not tracked: OUTPUT, INPUT, MODE, SCREEN and
 * STORELOCATION attach to the most recent DEVICE, and TIMER to the most recent OUTPUT, so document
 * order decides ownership. IDs, product numbers and memory addresses are hexadecimal text, and
 * missing attributes mostly convert to 0, false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;
using System.IO;
using System.Windows;
using Version = CANIO_Setup.Downloader.Version;

namespace WelroDex
{
    class XMLReader
    {
        // Uses Linear XML Reader to get only whats needed from the document and saves it the generic list prior to this call.
        public static IEnumerable<GALLATRO_Device> ReadXML()
        {
            var tmpDevices = new List<GALLATRO_Device>();
            // GetFiles throws when the Files folder is missing, and indexing [0] throws when the
            // file is absent; both errors reach the caller.
            string tmpDocPath = Directory.GetFiles(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Files"), "WelroDex.xml", SearchOption.TopDirectoryOnly)[0];
            using (XmlReader reader = XmlReader.Create(tmpDocPath))
            {
                // Elements that appear before the first DEVICE go into this initial device, which
                // is never added to the result.
                GALLATRO_Device tmpDevice = new GALLATRO_Device();
                Device_Output tmpOutput = null;
                Device_Input tmpInput = null;
                Device_Screen tmpScreen = null;
                GALLATRODeviceMode tmpMode = null;
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        //DEVICE
                        if(reader.Name == "DEVICE")
                        {
                            tmpDevice = new GALLATRO_Device();
                            // Base 16, so "1A" gives 26; a missing attribute converts to 0, while
                            // malformed text throws.
                            tmpDevice.ProductNumber = Convert.ToInt32(reader.GetAttribute("ProductNumber"), 16);
                            // A missing Visible or hasCurrent attribute converts to false.
                            tmpDevice.Visible = Convert.ToBoolean(reader.GetAttribute("Visible"));
                            tmpDevice.hasCurrent = Convert.ToBoolean(reader.GetAttribute("hasCurrent"));
                            tmpDevice.ShortName = reader.GetAttribute("ShortName");
                            tmpDevices.Add(tmpDevice);
                            continue;
                        }

                        //OUTPUT
                        if (reader.Name == "OUTPUT")
                        {
                            tmpOutput = new Device_Output();
                            tmpOutput.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                            tmpOutput.Name = reader.GetAttribute("Name");
                            // Invariant culture keeps "." as the decimal separator whatever the
                            // machine's locale, so "12.5" always reads as 12.5.
                            tmpOutput.MaximumVoltage = Convert.ToDecimal(reader.GetAttribute("MaximumVoltage"), System.Globalization.CultureInfo.InvariantCulture);
                            try
                            {
                                // A missing attribute already converts to 0; the catch covers text
                                // that is not a number, which leaves current unsupported.
                                tmpOutput.MaximumCurrent = Convert.ToDecimal(reader.GetAttribute("MaximumCurrent"), System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                tmpOutput.MaximumCurrent = 0;
                            }
                            tmpDevice.Outputs.Add(tmpOutput);
                            continue;
                        }

                        //MODE
                        if (reader.Name == "MODE")
                        {
                            tmpMode = new GALLATRODeviceMode();
                            tmpMode.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                            tmpMode.Name = reader.GetAttribute("Name");
                            tmpMode.Description = reader.GetAttribute("Description");
                            // Modes always start unselected regardless of the file.
                            tmpMode.isSelected = false;
                            tmpDevice.Modes.Add(tmpMode);
                            continue;
                        }

                        //INPUT
                        if (reader.Name == "INPUT")
                        {
                            tmpInput = new Device_Input();
                            tmpInput.ID = Convert.ToInt32(reader.GetAttribute("ID"), 16);
                            tmpInput.Name = reader.GetAttribute("Name");
                            tmpDevice.Inputs.Add(tmpInput);
                            continue;
                        }

                        //SCREEN
                        if (reader.Name == "SCREEN")
                        {
                            tmpScreen = new Device_Screen();
                            // ID / Name attribute not really needed in CANIOEditor
                            tmpDevice.Screen = tmpScreen;
                            continue;
                        }

                        //TIMER
                        if (reader.Name == "TIMER")
                        {
                            // MaximumFrequency is read as decimal, unlike the hexadecimal IDs; a
                            // TIMER before any OUTPUT is skipped.
                            if (tmpOutput != null) tmpOutput.MaximumFrequency = Convert.ToInt32(reader.GetAttribute("MaximumFrequency"));
                            continue;
                        }

                        //STORELOCATION
                        if (reader.Name == "STORELOCATION")
                        {
                            var storeLoc = new StoreLocation
                            {
                                BootloaderVersionMin = reader.GetAttribute("BootLoaderMin").ToVersion() ?? new Version(0, 0),
                                BootloaderVersionMax = reader.GetAttribute("BootLoaderMax").ToVersion(),
                                MemoryStoreStart = Convert.ToInt32(reader.GetAttribute("MemoryStoreStart"), 16),
                                MemoryStoreEnd = Convert.ToInt32(reader.GetAttribute("MemoryStoreEnd"), 16),
                                StoreUpdate = Convert.ToBoolean(reader.GetAttribute("StoreUpdate")),
                            };
                            try
                            {
                                // A missing attribute already gives false; the catch covers text
                                // other than true or false.
                                storeLoc.ExternalFlash = Convert.ToBoolean(reader.GetAttribute("ExternalFlash"));
                            }
                            catch
                            {
                                storeLoc.ExternalFlash = false;
                            }
                            tmpDevice?.StoreLocations.Add(storeLoc);
                            continue;
                        }
                    }
                }
            }
            return tmpDevices;
        }
    }
}
