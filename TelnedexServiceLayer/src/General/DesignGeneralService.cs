/*
 * Supplies fixed data for IGeneralService with hard-coded English labels instead of resource
 * strings, while update checks and culture changes do nothing. Both lists are rebuilt on every
 * call, in the same order as the real service.
 */
using System.Collections.Generic;
using System.Globalization;
using Telnedex.ServiceTypes.General;
using Telnedex.Units;


namespace Telnedex.ServiceLayer.General
{
    /// <summary>
    /// A general service used during design time to provide mock data.
    /// </summary>
    public class DesignGeneralService : IGeneralService
    {
        #region IGeneralService members

        /// <summary>
        /// Intentionally empty, so no updater process is ever started.
        /// </summary>
        public void CheckForUpdates(bool showDialog)
        {
        }

        public IEnumerable<UnitSystemInfo> GetDefaultUnitSystemList()
        {
            // English comes first and SI second.
            return new List<UnitSystemInfo>() { new UnitSystemInfo("English", UnitSystems.English), new UnitSystemInfo("SI", UnitSystems.SI) };
        }

        public IEnumerable<STLUnitInfo> GetSTLUnitList()
        {
            // Each label is paired with the length scale factor for its unit system.
            return new List<STLUnitInfo>()
                        {
                            new STLUnitInfo("Inches", DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.English)),
                            new STLUnitInfo("Millimeters", DisplayUnits.ScaleToInternal(DisplayUnitTypes.Length, UnitSystems.SI))
                        };
        }

        /// <summary>
        /// The culture is ignored here.
        /// </summary>
        public void SetUICulture(System.Globalization.CultureInfo uiCulture)
        {
        }
        #endregion IGeneralService members
    }
}
