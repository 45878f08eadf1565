using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Telnedex.Extensions
{
    /// <summary>
    /// Extension methods for Arrays
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Gets the hash code for a byte array
        /// </summary>
        /// <param name="byteArray">The byte array.</param>
        /// <returns>the hash code</returns>
        public static Int32 GetArrayHashCode(this byte[] byteArray)
        {
            // The FNV-1a offset basis and prime; unchecked lets the multiply wrap instead of
            // throwing, and an empty array returns the mixed basis.
            Int32 hash = unchecked((Int32)2166136261);
            for (int i = 0; i < byteArray.Length; i++)
                hash = unchecked((hash ^ (byteArray[i])) * 16777619);

            // Final shift-and-add mixing spreads low-bit differences across the whole value;
            // changing these steps changes every stored hash.
            hash += hash << 13;
            hash ^= hash >> 7;
            hash += hash << 3;
            hash ^= hash >> 17;
            hash += hash << 5;

            return hash;
        }

        /// <summary>
        /// Converts a int16 array to a byte array
        /// </summary>
        /// <param name="inputArray">The input array.</param>
        /// <returns>The byte array.</returns>
        public static byte[] ToByteArray(this Int16[] inputArray)
        {
            // Each Int16 takes exactly two bytes, so an empty input gives an empty array.
            byte[] buff = new byte[inputArray.Length * 2];
            int startIndex = 0;
            foreach (var i in inputArray)
            {
                // Byte order follows BitConverter, so the output differs between little- and
                // big-endian machines.
                Array.Copy(BitConverter.GetBytes(i), 0, buff, startIndex, 2);
                startIndex += 2;
            }
            return buff;
        }

        /// <summary>
        /// Creates a string from all the elements in the array using 
        /// the current culture's list separator.
        /// </summary>
        /// <param name="list">The list of items.</param>
        /// <returns>The delimited list</returns>
        public static string ToStringDelimited(this System.Array list)
        {
            StringBuilder returnString = new StringBuilder();
            var first = true;
            // A null element throws here when ToString is called; the separator changes with the
            // current culture.
            foreach (object item in list)
            {
                if (!first)
                    returnString.Append(CultureInfo.CurrentCulture.TextInfo.ListSeparator);
                else
                    first = false;
                returnString.Append(item.ToString());
            }
            return returnString.ToString();
        }
    }
}
