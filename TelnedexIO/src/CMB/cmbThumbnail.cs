/*
 * Reads a thumbnail record: a length from ReadInt32, then that many bytes into Thumbnail.
 */
using System.IO;

namespace Telnedex.IO.CMB
{
    public class cmbThumbnail : cmbRecord
    {
        public cmbThumbnail() { }
        public override void Read(Stream rstream)
        {
            int imgSize = ReadInt32(rstream);
            // A negative length is rejected. On seekable streams, a length past the remaining
            // bytes is also rejected before reading: with 100 bytes left, 120 throws.
            if (imgSize < 0 || (rstream.CanSeek && imgSize > rstream.Length - rstream.Position))
                throw new CMBReadException("Invalid thumbnail size: " + imgSize);
            Thumbnail = ReadBytes(rstream, imgSize);
        }

        // Properties
        public byte[] Thumbnail { get; set; }
    }
}
