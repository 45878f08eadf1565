/*
 * When created, applies the stored Units setting to displayUnits so the two agree.
 */
namespace OBDAVIA.UI.Properties {
    public sealed partial class UserOptions : OBDAVIA.Utilities.UserSettings {
        private UserOptions() {
            displayUnits.SetUnits( this, Units );
        }
    }
}
