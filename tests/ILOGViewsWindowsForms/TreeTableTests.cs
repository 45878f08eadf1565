using System.ComponentModel;
using ILOG.Views.Windows.Forms;
using Xunit;

namespace Tests.ILOGViewsWindowsForms
{
    public class TreeTableTests
    {
        // The table validates its licence when it is created; no key is installed here, so the
        // table (and the views built on it) stays behind that check.
        [Fact]
        public void TableStaysBehindTheLicenceCheck()
        {
            var e = Assert.Throws<LicenseException>(() => new TreeTable());
            Assert.Equal(typeof(TreeTable), e.LicensedType);
        }
    }
}
