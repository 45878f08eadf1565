using ILOG.Views.Internal;
using System.ComponentModel;

namespace ILOG.Views.Gantt
{
    /// <summary>
    /// License Provider needed by the toolbox to check the use license.
    /// </summary>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class ILOGWinFormsLicenseProvider : ILOG.Views.Internal.ILOGWinFormsLicenseProvider
    {
        // implemented in the base class
    }

    /// <summary>
    /// License Provider needed by the toolbox to check the use license.
    /// </summary>
    [
    EditorBrowsable(EditorBrowsableState.Never)
    ]
    public class ILOGWebFormsLicenseProvider : ILOG.Views.Internal.ILOGWebFormsLicenseProvider
    {
        // implemented in the base class
    }
}
