/*
 * Holds the shared pattern list, which stays null until Build fills it from the XML reader.
 */
using System.Collections.Generic;

namespace CANIO_Setup.Flash_Patterns
{
    class Patterns
    {
        public static List<Pattern> PatternList { get; set; }

        public static void Build()
        {
            PatternList = new List<Pattern>(XMLReader.ReadXML());
        }
    }
}
