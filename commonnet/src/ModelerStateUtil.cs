using System;
using System.Collections.Generic;
using System.Resources;

namespace commonnet
{
    /// <summary>
    /// Turns the state text a printer (or the admin engine) reports into a ModelerState and into
    /// the text shown to the user (string table keys "ModelerState.&lt;state&gt;").
    /// </summary>
    public class ModelerStateUtil
    {
        // Reported texts, lower case, and the states they mean.
        private static readonly Dictionary<string, ModelerState> _states = new Dictionary<string, ModelerState>
        {
            { "unable to establish", ModelerState.Disconnected },
            { "unable to get", ModelerState.Disconnected },
            { "not connected", ModelerState.Disconnected },
            { "not responding", ModelerState.Disconnected },
            { "disconnected", ModelerState.Disconnected },
            { "connecting", ModelerState.Connecting },
            { "busy", ModelerState.Busy },
            { "building", ModelerState.Building },
            { "build", ModelerState.Building },
            { "pause", ModelerState.Pause },
            { "paused", ModelerState.Pause },
            { "upgrade", ModelerState.Upgrade },
            { "upgrading", ModelerState.Upgrade },
            { "scanning", ModelerState.Upgrade },
            { "rebooting", ModelerState.Rebooting },
            { "part done", ModelerState.PartDone },
            { "partdone", ModelerState.PartDone },
            { "pending start", ModelerState.PendingStart },
            { "auto changeover", ModelerState.AutoChangeover },
            { "cooldown", ModelerState.CoolDown },
            { "cool down", ModelerState.CoolDown },
            { "out of material", ModelerState.OutOfMaterial },
            { "idle", ModelerState.Idle },
            { "waiting for part", ModelerState.WaitingForPart },
            { "calibrating", ModelerState.Calibrating },
            { "invalid modeler", ModelerState.InvalidModeler },
            { "invalid printer", ModelerState.InvalidModeler },
            { "invalid configuration", ModelerState.InvalidModeler },
            { "rechecking modeler type", ModelerState.RecheckingModelerType },
            { "modeler needs setup", ModelerState.ModelerNeedsSetup },
            { "printer needs setup", ModelerState.ModelerNeedsSetup },
            { "maintenance", ModelerState.Maintenance },
            { "error", ModelerState.Error },
            { "abort", ModelerState.Error },
            { "error loss of position", ModelerState.Error },
        };

        private static readonly string[] _names =
        {
            "Connecting", "Building", "Pause", "Disconnected", "Upgrade", "Rebooting", "PartDone",
            "PendingStart", "AutoChangeover", "CoolDown", "OutOfMaterial", "Idle", "WaitingForPart",
            "Calibrating", "InvalidModeler", "RecheckingModelerType", "ModelerNeedsSetup",
            "Maintenance", "Error", "UNKNOWN"
        };

        /// <summary>
        /// The state a reported text means; UNKNOWN for text it does not know. Case and the
        /// spaces around it don't matter; "Unable to establish a connection ..." and the like
        /// count as Disconnected.
        /// </summary>
        public static ModelerState StatusStringToModelerState(string status)
        {
            if (status == null)
            {
                return ModelerState.UNKNOWN;
            }
            string key = status.Trim().ToLowerInvariant();
            ModelerState state;
            if (_states.TryGetValue(key, out state))
            {
                return state;
            }
            if (key.StartsWith("unable to establish") || key.StartsWith("unable to get"))
            {
                return ModelerState.Disconnected;
            }
            return ModelerState.UNKNOWN;
        }

        /// <summary>
        /// The user's text for a state.
        /// </summary>
        public static string ModelerStateToLocalizedString(ModelerState state)
        {
            // The first names only: the aliases share their numbers.
            int index = (int)state;
            string name = (index >= 0 && index < _names.Length) ? _names[index] : state.ToString();
            string text = RaldezaUtil.GetStringResources().GetString("ModelerState." + name);
            return (text != null) ? text : name;
        }

        /// <summary>
        /// The user's text for a reported state; text that names no known state is shown as it
        /// came.
        /// </summary>
        public static string LocalizeStatusString(string status)
        {
            ModelerState state = StatusStringToModelerState(status);
            if (state == ModelerState.UNKNOWN)
            {
                return status;
            }
            return ModelerStateToLocalizedString(state);
        }

        /// <summary>
        /// The user's text for a printer's detailed status explanation (string table key
        /// "ModelerDetailStatus.&lt;text without spaces&gt;"); an explanation the table does not
        /// hold is read as a plain state.
        /// </summary>
        public static string LocalizeDetailStatusString(string detail)
        {
            if (String.IsNullOrEmpty(detail))
            {
                return detail;
            }
            string key = "ModelerDetailStatus." + detail.Trim().Replace(" ", "");
            string text = RaldezaUtil.GetStringResources().GetString(key);
            return (text != null) ? text : LocalizeStatusString(detail);
        }
    }
}
