/*
 * Checks that CmbInfo parses a CMB header both as plain text and gzip-compressed, and that it
 * reports why it failed on a missing or an empty file. Each test instance works in its own
 * temporary folder, created in the constructor and deleted with its contents in Dispose.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using PackMethods;
using Xunit;

namespace Tests.PackMethods
{
    /// <summary>CMB headers read through the engine stand-in's getCmbInfo.</summary>
    public class CmbInfoTests : IDisposable
    {
        /// <summary>
        /// A new GUID per instance keeps the tests from sharing files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cmbinfo-" + Guid.NewGuid().ToString("N"));

        public CmbInfoTests() => Directory.CreateDirectory(_dir);

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// boundingBox lists the minimum corner and then the maximum, x y z each, so boundingBox[1,
        /// 1] is the maximum y, 6. The first contour has six numbers, three points, and the second
        /// has eight, four points.
        /// </summary>
        const string Header = "majorVersion 9\nminorVersion 2\npackString {0002}\ncomment {prog!!!!!user}\n" +
            "machineType {kona}\npartMaterial {ABSplus}\nsliceHeight 0.01\nslicerType 1\ncmbLock 1\n" +
            "timeEstimate 5400\npartVolume 2.5\ntowerType 2\nnumLayers 120\nboundingBox {1 2 0 4 6 1.2}\n" +
            "contour {1 2 4 2 4 6}\ncontour {2 3 3 3 3 4 2 4}\n";

        [Fact]
        public void HeaderFieldsAndContoursAreReadFromPlainAndCompressedFiles()
        {
            string plain = Path.Combine(_dir, "part.cmb"), zipped = Path.Combine(_dir, "part.cmb.gz");
            File.WriteAllText(plain, Header);
            // Header is plain ASCII, so its UTF-8 byte count equals Header.Length and the whole
            // text is written.
            using (GZipStream gz = new GZipStream(File.Create(zipped), CompressionMode.Compress))
                gz.Write(Encoding.UTF8.GetBytes(Header), 0, Header.Length);

            foreach (string path in new[] { plain, zipped })
            {
                // The third argument comes back as partID, 7 here.
                CmbInfo info = new CmbInfo(path, false, 7);
                Assert.Equal(CmbInfoStatus.Success, info.infoStatus);
                Assert.Equal("0002", info.packString.ToString());
                Assert.Equal("prog!!!!!user", info.comment.ToString());
                // slicerType 1 reads as CMB_IS_ADAPTIVE, towerType 2 as cmbIsPurgePart, and
                // sacrificePart reads true.
                Assert.Equal(SlicerType.CMB_IS_ADAPTIVE, info.slicerType);
                Assert.True(info.cmbLock);
                Assert.Equal(CmbTowerType.cmbIsPurgePart, info.towerType);
                Assert.True(info.sacrificePart);
                Assert.Equal(6.0, info.boundingBox[1, 1]);
                Assert.Equal(new[] { 3, 4 }, new[] { info.contourList[0].Length, info.contourList[1].Length });
                Assert.Equal(7, info.partID);
            }
        }

        [Fact]
        public void MissingAndUnreadableFilesSayWhy()
        {
            string empty = Path.Combine(_dir, "empty.cmb");
            File.WriteAllText(empty, "");

            // A path that doesn't exist gives FileNotFound, while a file that exists but has no
            // text gives ReadFailed.
            Assert.Equal(CmbInfoStatus.FileNotFound, new CmbInfo(Path.Combine(_dir, "none.cmb"), false, 0).infoStatus);
            Assert.Equal(CmbInfoStatus.ReadFailed, new CmbInfo(empty, false, 0).infoStatus);
        }
    }
}
