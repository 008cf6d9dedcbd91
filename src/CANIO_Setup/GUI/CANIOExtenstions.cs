using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CANIO_Setup.GUI
{
    static class CANIOExtenstions
    {
        /// <summary>
        /// Brings the collection in line with the new list: drops items that are gone, refreshes items that remain and adds new ones.
        /// </summary>
        public static void Refresh<T>(this ObservableCollection<T> original, IEnumerable<T> newlist) where T : IRefreshable<T>, IEquatable<T>
        {
            if (original == null)
            {
                original = new ObservableCollection<T>();
            }

            for (int i = 0; i < original.Count; i++)
            {
                try
                {
                    newlist.Single(x => x.Equals(original[i]));
                }
                catch
                {
                    original.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < newlist.Count(); i++)
            {
                try
                {
                    original.Single(x => x.Equals(newlist.ElementAt(i))).Refresh(newlist.ElementAt(i));
                }
                catch
                {
                    original.Add(newlist.ElementAt(i));
                }
            }
        }

        /// <summary>
        /// Adds every item of the new list to the collection.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> original, IEnumerable<T> newlist)
        {
            int count = newlist.Count();
            for (int i = 0; i < count; i++)
            {
                original.Add(newlist.ElementAt(i));
            }
        }
    }
}
