using System;
using System.Collections.Generic;
using System.IO;
using Version = CANIO_Setup.Downloader.Version;

namespace EHex
{
    /// <summary>
    /// Picks the firmware file for a device and turns it into the update image sent with a download.
    /// </summary>
    static class Update
    {
        /// <summary>
        /// The flash the update zones are searched in (512k, as allocate_regions searches).
        /// </summary>
        const UInt32 FlashSize = 0x80000;

        /// <summary>
        /// Returns the newest firmware file for this client and product, or null when none is for it.
        /// </summary>
        public static eHex.SourceInfo getLatest(byte client, byte product, string[] files)
        {
            eHex.SourceInfo latest = null;
            foreach (string file in files)
            {
                eHex.SourceInfo si = eHex.load_si(file);
                if (!si.App.ClientSet || !si.App.ProductSet || si.App.Client != client || si.App.Product != product) continue;
                if (latest == null || si.App.Version > latest.App.Version) latest = si;
            }
            return latest;
        }

        /// <summary>
        /// True when the file's application version is newer than the device's.
        /// </summary>
        public static bool IsAvailable(eHex.SourceInfo info, Version version)
        {
            return new Version(info.App.Major, info.App.Minor).CompareTo(version) > 0;
        }

        /// <summary>
        /// Loads the file (its path without the .eHex ending) into a flash buffer and returns each update zone
        /// found in it as its start address and length (4 bytes each, least significant first) and its bytes.
        /// Returns null when the file can't be loaded.
        /// </summary>
        public static byte[] setup_flash(string Description, out eHex.SourceInfo info)
        {
            eHex.FlashLines fl = new eHex.FlashLines(FlashSize);
            info = eHex.load_ehex(Path.GetFileName(Description), File.ReadAllLines(Description + ".eHex"), ref fl, 0, FlashSize - 1);
            if (info == null) return null;

            eHex.FlashRegion[] regions = new eHex.FlashRegion[8];
            for (int i = 0; i < regions.Length; i++) regions[i] = new eHex.FlashRegion();
            if (!eHex.allocate_regions(fl, regions, 0)) return null;

            List<byte> image = new List<byte>();
            foreach (eHex.FlashRegion region in regions)
            {
                if (region.End <= region.Start) continue;
                UInt32 length = region.End - region.Start;
                image.AddRange(new byte[] { (byte)region.Start, (byte)(region.Start >> 8), (byte)(region.Start >> 16), (byte)(region.Start >> 24) });
                image.AddRange(new byte[] { (byte)length, (byte)(length >> 8), (byte)(length >> 16), (byte)(length >> 24) });
                for (UInt32 i = region.Start; i < region.End; i++) image.Add(fl.data[i]);
            }
            return image.ToArray();
        }
    }
}
