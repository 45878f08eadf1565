/*
 * Reads, edits and rewrites the sample modeler.setup kept with the ModelServer tests, and checks a
 * setup built from a file that does not exist, both on its own and when merged with the sample.
 */
using System.IO;
using System.Runtime.CompilerServices;
using ModelServerTypes;
using Xunit;

namespace Tests.ModelServerTypes
{
    public class ModelerSetupTests
    {
        /// <summary>
        /// Climbs from this source file's folder to the ModelServer test folder, so both test
        /// projects read the same sample.
        /// </summary>
        static string Sample([CallerFilePath] string path = "") =>
            Path.Combine(Path.GetDirectoryName(path), "..", "ModelServer", "modeler.setup");

        [Fact]
        public void ModelerSetupReadChangedAndSavedIntoANewFolder()
        {
            var setup = new ModelerSetupCollection(Sample());
            ModelersByName list = setup.ModelerList;
            Assert.Equal(2, list.Count);
            Assert.Equal("uPrint", list["P1"].DisplayType);
            Assert.Equal("Shop", list["P2"].Location);
            // Looking up a name that is absent gives null and does not throw.
            Assert.Null(list["P9"]);

            list.Remove("P1");
            // SerialNumber is not set here, yet after the round trip it reads 12345, the trailing
            // digits of the UDN.
            list.Add(new Modeler { Name = "P3", InternalModel = "lanai", IPAddress = "127.0.0.1", Location = "Lab 2", UDN = "uuid:1-lanaiP12345" });
            string dir = Path.Combine(Path.GetTempPath(), "setup-" + System.Guid.NewGuid().ToString("N"));
            string saved = Path.Combine(dir, "modelers", "modeler.setup");
            // The modelers folder under dir does not exist yet, so the save has to create it;
            // Directory.Delete removes the whole tree at the end.
            setup.SaveModelerList(saved);

            var again = new ModelerSetupCollection(saved);
            // After reload the order is P2, then the added P3.
            Assert.Equal(new[] { "P2", "P3" }, new[] { again.ModelersIList[0].Name, again.ModelersIList[1].Name });
            Assert.Equal("Lab 2", again.ModelerList["P3"].Location);
            Assert.Equal("12345", again.ModelerList["P3"].SerialNumber);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MissingFileIsEmptyAndMergeSkipsKnownPrinters()
        {
            var setup = new ModelerSetupCollection(Path.Combine(Path.GetTempPath(), "no-such-dir", "modeler.setup"));
            Assert.Empty(setup.ModelersIList);
            setup.ModelerList.Add(new Modeler { Name = "Mine", IPAddress = "127.0.0.1" });
            // The sample's P1 and P2 are not brought in: the list keeps only Mine and its count
            // stays 1.
            setup.MergeFrom(new ModelerSetupCollection(Sample()));
            Assert.Equal(new[] { "Mine" }, new[] { setup.ModelersIList[0].Name });
            Assert.Equal(1, setup.ModelerList.Count);
        }
    }
}
