using System.Collections.Generic;
using System.Globalization;
using Telnedex.ServiceTypes.General;


namespace Telnedex.ServiceLayer.General
{
    /// <summary>
    /// Provides miscellaneous services for the user interface such as providing a list of STL units.
    /// </summary>
    public interface IGeneralService
    {
        /// <summary>
        /// Checks for Project Wizards application updates.
        /// </summary>
        /// <param name="showDialog">True to show the interactive user interface.</param>
        void CheckForUpdates(bool showDialog);

        /// <summary>
        /// Gets a list of acceptable unit systems to show in the user interface.
        /// </summary>
        /// <returns>A unit system info object containing the data.</returns>
        IEnumerable<UnitSystemInfo> GetDefaultUnitSystemList();

        /// <summary>
        /// Gets a list of acceptable STL units to show in the user interface.
        /// </summary>
        /// <returns>A list of info objects containing the data.</returns>
        IEnumerable<STLUnitInfo> GetSTLUnitList();

        /// <summary>
        /// Sets the UI culture.
        /// </summary>
        /// <param name="uiCulture"></param>
        void SetUICulture(CultureInfo uiCulture);
    }
}
