using System;


namespace CANIO_Setup.Downloader
{
    /// <summary>
    /// Extension methods for CpDAQ Configuration Editor Downloader; Specific to the Array Object Type
    /// </summary>
    public static class DownloaderExtensions
    {
        /// <summary>
        /// Returns a subset of an array given the specified index and length
        /// </summary>
        /// <typeparam name="T">Type of array being split</typeparam>
        /// <param name="data">Data being split</param>
        /// <param name="index">Start index of the array</param>
        /// <param name="length">Length of the subset</param>
        /// <returns>Subset of the data; Type T</returns>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
