/*
 * Tests the name and address checks in commonnet. GetValidName rewrites a pack name in place in
 * its StringBuilder and returns a CmbFileNameValid verdict, IsStlNameValid only judges a file
 * name, and ValidateEMailAddress.Validate returns a bool.
 */
using System.Text;
using commonnet;
using Xunit;

namespace Tests.commonnet
{
    public class ValidationTests
    {
        [Fact]
        public void PackNameLosesExtensionsAndUnsafeCharacters()
        {
            StringBuilder name = new StringBuilder("jobs/my part.v2.cmb.gz");
            Assert.Equal(CmbFileNameValid.NameOK, ValidateFileName.GetValidName(name));
            Assert.Equal("my_part_v2", name.ToString());
        }

        [Fact]
        public void LongPackNameIsCutTo63Utf8Bytes()
        {
            // Each 'é' takes two UTF-8 bytes, so 40 of them are 80 bytes; cutting to at most 63
            // bytes keeps 31 whole characters, which is 62 bytes.
            StringBuilder name = new StringBuilder(new string('é', 40));
            Assert.Equal(CmbFileNameValid.Truncated, ValidateFileName.GetValidName(name));
            Assert.Equal(31, name.Length);
            Assert.Equal(1, (int)CmbFileNameValid.Truncated);
        }

        /// <summary>
        /// A '?' and braces get different verdicts, while a space and a folder part are allowed.
        /// </summary>
        [Theory]
        [InlineData("part.stl", CmbFileNameValid.NameOK)]
        [InlineData("my part/a.stl", CmbFileNameValid.NameOK)]
        [InlineData("pa?rt.stl", CmbFileNameValid.HAS_BAD_CHARS)]
        [InlineData("a{b}.stl.gz", CmbFileNameValid.InvalidCharacter)]
        public void StlNameFlagsOnlyReservedCharacters(string file, CmbFileNameValid expected)
        {
            Assert.Equal(expected, ValidateFileName.IsStlNameValid(file));
        }

        [Theory]
        [InlineData("ops@127.0.0.1", true)]
        [InlineData("no-at-sign", false)]
        [InlineData("jürgen@example.test", false)]
        [InlineData("ops@jürgen.test", true)]
        public void EMailNeedsUserAtHostWithAsciiUser(string address, bool ok)
        {
            Assert.Equal(ok, ValidateEMailAddress.Validate(address));
        }
    }
}
