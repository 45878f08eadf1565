/*
 * Feeds CMB files written to a temporary folder into a PackMethod set up for a kona printer and a
 * 10 x 10 tray, and checks the PackErrorCode that each addition or check returns. Cmb writes a
 * header whose bounding box is centred on the tray, so the size passed in fixes where the part
 * lies. The constructor hands the ModelerInfo to the pack method before setting the tray. Later
 * changes to that ModelerInfo, such as its type, status or controller version, affect the next
 * addition. UnrestrictedPack starts false, so a part that lands on the pack is refused until a
 * test turns it on.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using commonnet;
using PackMethods;
using PrinterPacking;
using Xunit;

namespace Tests.PrinterPacking
{
    /// <summary>
    /// The rules a part joins the pack by, and the checks before a pack is saved, on a kona
    /// printer's 10 x 10 inch tray (CMB files read through the engine stand-in).
    /// </summary>
    public class PackMethodTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "pm-" + Guid.NewGuid().ToString("N"));
        readonly PackMethod _pm = new PackMethod { UnrestrictedPack = false };
        readonly ModelerInfo _modeler = new ModelerInfo();

        public PackMethodTests()
        {
            Directory.CreateDirectory(_dir);
            _modeler.SetModelerType(this, "kona");
            _pm.ImportSubjects(new ArrayList { _modeler });
            _pm.printerDimensions(10, 10, 0.25, 0.25, 0, 0, 0);
        }

        public void Dispose() => Directory.Delete(_dir, true);

        /// <summary>
        /// The box runs from ((10 - w) / 2, (10 - h) / 2) to that corner plus (w, h), so a 3 x 3
        /// part spans 3.5 to 6.5 on both axes. InvariantCulture keeps a decimal point whatever the
        /// thread culture, and doubled braces write literal braces.
        /// </summary>
        string Cmb(string name, double w, double h, string material = "ABSplus", int minor = 2)
        {
            double x0 = (10 - w) / 2, y0 = (10 - h) / 2;
            string path = Path.Combine(_dir, name + ".cmb");
            File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture,
                "majorVersion 9\nminorVersion {4}\nmachineType {{kona}}\npartMaterial {{{5}}}\nsupportMaterial {{SR30}}\n" +
                "sliceHeight 0.01\nnumLayers 100\nboundingBox {{{0} {1} 0 {2} {3} 1}}\n", x0, y0, x0 + w, y0 + h, minor, material));
            return path;
        }

        /// <summary>
        /// The same path goes in both of the first two arguments, and 0 in the third.
        /// </summary>
        PackCompatInfo Add(string path) => _pm.AddModelToPack(path, path, 0);

        [Fact]
        public void PartBiggerThanTheTrayIsRefusedWithItsSize()
        {
            // A 12-inch part spans -1 to 11 in x, past both sides of the tray.
            PackCompatInfo info = Add(Cmb("big", 12, 3));

            Assert.Equal(PackErrorCode.OVERLAPS_PACKING_AREA, info.PackStatus);
            Assert.True(info.CMBMismatch);
            Assert.Equal(12.0, info.CmbXSize, 3);
            // A refused part doesn't join the pack.
            Assert.Equal(0, _pm.PartCount());
        }

        [Fact]
        public void FullTrayTakesAPartOnlyWhenUnrestrictedAndThenReportsTheOverlap()
        {
            // A 9 x 9 part covers 0.5 to 9.5, so the centred 3 x 3 part, at 3.5 to 6.5, lies
            // wholly on it.
            Add(Cmb("a", 9, 9));
            Assert.Equal(PackErrorCode.OVERLAPS_PACKING_AREA, Add(Cmb("b", 3, 3)).PackStatus);

            _pm.UnrestrictedPack = true;
            Assert.Equal(PackErrorCode.NO_ERROR, Add(Cmb("b", 3, 3)).PackStatus);
            // Once accepted in unrestricted mode, the overlap is reported: partsOverlap returns 0
            // rather than the -1 that packs without overlap give in PrinterPackingTests, and
            // overlapAt(1) is true.
            Assert.Equal(0, _pm.partsOverlap());
            Assert.True(_pm.overlapAt(1));
        }

        [Fact]
        public void PartsThatDontMatchThePackOrPrinterAreRefused()
        {
            // The first part sets the pack's material, ABSplus, which the PLA part is then
            // compared against.
            Add(Cmb("a", 2, 2));

            PackCompatInfo material = Add(Cmb("pla", 2, 2, "PLA"));
            Assert.Equal(PackErrorCode.MATERIAL_INCOMPATIBLE, material.PackStatus);
            Assert.Equal("ABSplus", material.CMBPrereq);
            Assert.Equal("PLA", material.CMBActual);

            // Switching the same ModelerInfo to vt2s makes the kona CMB unfit for the printer.
            _modeler.SetModelerType(this, "vt2s");
            Assert.Equal(PackErrorCode.PRODUCT_TYPE_INCOMPATIBLE, Add(Cmb("b", 2, 2)).PackStatus);
        }

        [Fact]
        public void PriorVersionIsAskedAboutAndKeptOutWhenRefused()
        {
            _modeler.SetModelerStatus(this, "Idle");
            // The controller is at 9.2 and the file below has minor version 1, so the handler is
            // asked about "9.1".
            _modeler.SetControllerCMBVersion("9.2");
            bool refuse = true;
            string asked = null;
            // The handler receives the file's version, and its true result refuses the file.
            _pm.DisallowCmbPriorVersionEvent += version => { asked = version; return refuse; };

            Assert.Equal(PackErrorCode.OLDER_INCOMPATIBLE, Add(Cmb("old", 2, 2, minor: 1)).PackStatus);
            Assert.Equal("9.1", asked);

            refuse = false;
            PackCompatInfo kept = Add(Cmb("old", 2, 2, minor: 1));
            Assert.Equal(PackErrorCode.NO_ERROR, kept.PackStatus);
            Assert.True(kept.PriorVersionCMB);
        }

        [Fact]
        public void MissingOrUnreadableFilesAreReported()
        {
            string junk = Path.Combine(_dir, "junk.cmb");
            // This file exists but holds only a blank line, unlike none.cmb, which doesn't exist
            // at all.
            File.WriteAllText(junk, "\n");

            Assert.Equal(PackErrorCode.MISSING_CMB, Add(Path.Combine(_dir, "none.cmb")).PackStatus);
            Assert.Equal(PackErrorCode.NO_CMB_FILE_OPEN, Add(junk).PackStatus);
        }

        [Fact]
        public void EnvelopeCheckNamesTheSideAPackLeavesBy()
        {
            string path = Path.Combine(_dir, "off.cmb");
            // The box spans 8 to 11 in x and 1 to 3 in y, so only its right side passes 10.
            File.WriteAllText(path, "majorVersion 9\nboundingBox {8 1 0 11 3 1}\n");

            // envelopeCheck is called directly with -1 as the part ID, so this part never joins
            // the pack.
            PackCompatInfo info = _pm.envelopeCheck(new CmbInfo(path, false, -1));

            Assert.Equal(PackErrorCode.RIGHT_OF_ENVELOPE, info.PackStatus);
            Assert.Equal(3.0, info.CmbXSize, 3);
            Assert.Equal(PackErrorCode.NO_ERROR, _pm.envelopeCheck(new CmbInfo(Cmb("in", 3, 3), false, -1)).PackStatus);
        }

        [Fact]
        public void PackIsNotSavedWhenAPartFileChangedSinceItWasPacked()
        {
            string part = Cmb("a", 2, 2);
            Add(part);
            // Five minutes ahead, the file's write time no longer matches the one recorded when it
            // was added.
            File.SetLastWriteTime(part, DateTime.Now.AddMinutes(5));

            Assert.Equal(PackErrorCode.FILE_MOD_TIME_WRONG,
                _pm.savePackFile(Path.Combine(_dir, "pack.cmb"), "", false, false, false, null, ""));
        }
    }
}
