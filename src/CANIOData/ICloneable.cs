using System;

namespace CANIOData
{
    /// <summary>
    /// Clone methods for creating a clone of <see cref="T"/>
    /// </summary>
    /// <typeparam name="T">Generic Type</typeparam>
    interface ICloneable<T>
    {

        /// <summary>
        /// Copys all information in <see cref="T"/> into a new instance <see cref="T"/>
        /// </summary>
        /// <returns>Clone <see cref="T"/></returns>
        T Clone();
    }
}
