using System;


namespace CANIO_Setup.Downloader
{
    /// <summary>
    /// Container class for version information
    /// </summary>
    public struct Version: IComparable<Version>
    {
        /// <summary>
        /// Major version
        /// 1Vx
        ///  ^
        /// </summary>
        public int Major { get; set; }

        /// <summary>
        /// Minor version
        /// 1Vx
        ///    ^
        /// </summary>
        public int Minor { get; set; }

        /// <summary>
        /// Initializes the container class
        /// </summary>
        /// <param name="Major">Major version</param>
        /// <param name="Minor">Minor version</param>
        public Version(int Major, int Minor)
        {
            this.Major = Major;
            this.Minor = Minor;
        }

        /// <summary>
        /// Returns a string of the version; consisting of 1VX
        /// </summary>
        /// <returns>Device version notation</returns>
        public override string ToString()
        {
            return Major.ToString() + "V" + Minor.ToString();
        }

        /// <summary>
        /// Compares two device versions
        /// </summary>
        /// <param name="other">Device version to compare to</param>
        /// <returns>1 if <see cref="this"/> is greater than <see cref="other"/></returns>
        /// <returns>-1 if <see cref="this"/> is less than <see cref="other"/></returns>
        /// <returns>0 if <see cref="this"/> is equal to <see cref="other"/></returns>
        public int CompareTo(Version other)
        {
            if (this.Major > other.Major)
            {
                return 1;
            } else if (this.Major < other.Major)
            {
                return -1;
            } else
            {
                if (this.Minor > other.Minor)
                {
                    return 1;
                } else if (this.Minor < other.Minor)
                {
                    return -1;
                } else
                {
                    return 0;
                }
            }
        }
    }
}
