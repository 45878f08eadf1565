using System;
using System.IO;

namespace Telnedex.IO.CMB
{
    /// <summary>
    /// A record of a CMB file. Subclasses read their fields from the stream; the helpers read
    /// the little-endian values the records are made of.
    /// </summary>
    public abstract class cmbRecord
    {
        public virtual void Read(Stream rstream)
        {
        }

        protected int ReadInt32(Stream rstream)
        {
            return BitConverter.ToInt32(ReadBytes(rstream, 4), 0);
        }

        protected byte[] ReadBytes(Stream rstream, int count)
        {
            byte[] buffer = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = rstream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    throw new CMBReadException("Unexpected end of CMB stream.");
                offset += read;
            }
            return buffer;
        }
    }
}
