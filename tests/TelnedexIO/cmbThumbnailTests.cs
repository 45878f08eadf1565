/*
 * Checks reading of a thumbnail record: a 4-byte length written by BitConverter, then that many
 * bytes. A length outside the stream or a stream too short for the length raises CMBReadException.
 */
using System;
using System.IO;
using Telnedex.IO.CMB;
using Xunit;

namespace Tests.TelnedexIO
{
    public class cmbThumbnailTests
    {
        static MemoryStream Record(int size, params byte[] data)
        {
            var ms = new MemoryStream();
            ms.Write(BitConverter.GetBytes(size), 0, 4);
            ms.Write(data, 0, data.Length);
            ms.Position = 0;
            return ms;
        }

        [Fact]
        public void ReadsSizePrefixedThumbnail()
        {
            var t = new cmbThumbnail();
            // Size 3 takes 1, 2, 3 and leaves the trailing 9 unread.
            t.Read(Record(3, 1, 2, 3, 9));
            Assert.Equal(new byte[] { 1, 2, 3 }, t.Thumbnail);
        }

        [Theory]
        [InlineData(-1)]
        [InlineData(5)]
        public void RejectsSizeOutsideStream(int size)
        {
            // A negative size, or 5 with only 2 bytes after it, must both throw.
            Assert.Throws<CMBReadException>(() => new cmbThumbnail().Read(Record(size, 1, 2)));
        }

        [Fact]
        public void TruncatedStreamThrows()
        {
            // Two bytes cannot hold the 4-byte size.
            Assert.Throws<CMBReadException>(() => new cmbThumbnail().Read(new MemoryStream(new byte[] { 1, 0 })));
        }
    }
}
