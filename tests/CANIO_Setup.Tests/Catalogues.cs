/*
 * Helpers that build the shipped catalogues and read configuration files against them. Build fills
 * the WelroDex device list, the flash patterns and the CANLib connection points. The lookup and
 * read helpers call Build first, so a test can call them in any order. WriteTemp gives each test
 * its own file to read.
 */
using System.IO;
using System.Linq;
using CANIOData;
using CANIO_Setup.Flash_Patterns;
using WelroDex;

namespace CANIO_Setup.Tests
{
    /// <summary>
    /// Builds the shipped catalogues once, as the program does at start, and reads configuration files against them.
    /// </summary>
    static class Catalogues
    {
        /// <summary>
        /// Set once the first Build has finished, so later calls return at once. It is static, so
        /// every test class in the run shares it.
        /// </summary>
        static bool built;

        public static void Build()
        {
            if (built) return;
            WelroDex.WelroDex.Build(false);
            Patterns.Build();
            CANLib.CANLib.Build();
            built = true;
        }

        public static GALLATRO_Device Device(int product)
        {
            Build();
            // Single throws when no device, or more than one, has this product number, so a wrong
            // number fails the test here.
            return WelroDex.WelroDex.Devices.Single(x => x.ProductNumber == product);
        }

        public static CANLib.ConnectionPoint Point(int id)
        {
            Build();
            return CANLib.CANLib.ConnectionPoints.Single(x => x.ID == id);
        }

        public static CANIODevice Read(string path)
        {
            Build();
            // The catalogues are passed as arrays, and the reader resolves the IDs in the file
            // against them.
            return XML_Editor.XMLReader.ReadXML(path, WelroDex.WelroDex.Devices.ToArray(), CANLib.CANLib.ConnectionPoints.ToArray(), Patterns.PatternList.ToArray());
        }

        public static string WriteTemp(string contents, string extension = ".cio")
        {
            // A random file name in the temp folder keeps tests from sharing or overwriting each
            // other's files.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, contents);
            return path;
        }
    }
}
