/*
 * Checks two string helpers: splitting a command line with quoted and braced groups each kept as
 * one argument, and removing chosen characters wherever they occur.
 */
using Telnedex.Extensions;
using Xunit;

namespace Tests.TelnedexExtensions
{
    public class StringExtensionsTests
    {
        [Fact]
        public void ArgumentListKeepsQuotedAndBracedGroups()
        {
            Assert.Equal(new[] { "open", "a b", "c d", "x-1" },
                "open \"a b\" { c d } x-1".ToArgumentList());
        }

        [Fact]
        public void TrimInternalRemovesEveryOccurrence()
        {
            Assert.Equal("abc", "a-b_c-".TrimInternal(new[] { '-', '_' }));
        }
    }
}
