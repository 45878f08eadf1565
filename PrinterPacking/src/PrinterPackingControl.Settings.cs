using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using commonnet;
using PackMethods;

namespace PrinterPacking
{
	public partial class PrinterPackingControl
	{
		/// <summary>
		/// Reads back this control's section of the main window's settings file (SaveSettings
		/// wrote it). The prior-version prompt's "don't show again" holds only for the build that
		/// saved it.
		/// </summary>
		public void RestoreSettings(BinaryFormatter bf, FileStream fs)
		{
			PrinterPackingSettings settings = bf.Deserialize(fs) as PrinterPackingSettings;
			if (settings == null)
			{
				return;
			}
			if (settings.LastBuild == getBuildNumber())
			{
				_dontShowPriorVersionDlg = settings.DontShow;
			}
			_autoPrint = settings.PrintOnDownload;
			_useSacPart = settings.UseSacPart;
			_fullHeightSacPart = settings.FullHeightSacPart;
			_tipWipeDates = settings.TipWipeDates;
		}

		/// <summary>
		/// The layer up to which the tower is built: over the pack's real parts, the last layer
		/// with a material change - the top of the accumulated layer counts when there are any,
		/// else each part's top change layer - or, for a full-height tower or a part whose change
		/// layers are not known, all its layers. 0 for a pack with no real part.
		/// </summary>
		private int FindMaxChangeLevel()
		{
			bool fullHeight = _fullHeightSacPart || ButtonPanel.ButtonPanelControl._buttons.CL_TowerHeight.ToString() == "full";
			int maxLevel = 0;
			if (!fullHeight && _layerMaterialCounts != null)
			{
				for (int layer = _layerMaterialCounts.Length - 1; layer >= 0; layer--)
				{
					if (_layerMaterialCounts[layer] > 0)
					{
						maxLevel = layer + 1;
						break;
					}
				}
			}
			foreach (CmbInfo cmb in _pm._cmbList)
			{
				if (cmb.sacrificePart)
				{
					continue;
				}
				int level = (fullHeight || cmb.topMaterialChangeLayer < 0) ? cmb.numLayers : cmb.topMaterialChangeLayer + 1;
				maxLevel = Math.Max(maxLevel, Math.Min(level, cmb.numLayers));
			}
			return maxLevel;
		}

		private void CheckPMConditionsPClass(string cmbName)
		{
			RemindTipWipe(cmbName);
		}

		private void CheckPMConditionsTClass(string cmbName)
		{
			RemindTipWipe(cmbName);
		}

		/// <summary>
		/// After a job is sent, reminds the user once a day per printer (by serial number) to wipe
		/// the tips; the days reminded are kept in the settings (TipWipeDates).
		/// </summary>
		private void RemindTipWipe(string cmbName)
		{
			string serial = _modelerInfo.ModelerSerialNumber ?? "";
			if (_tipWipeDates == null)
			{
				_tipWipeDates = new ArrayList();
			}
			TipWipeReminderDates entry = null;
			foreach (object o in _tipWipeDates)
			{
				TipWipeReminderDates dates = o as TipWipeReminderDates;
				if (dates != null && dates.ModelerSerial == serial)
				{
					entry = dates;
				}
			}
			if (entry != null && entry.LastReminded.Date == DateTime.Today)
			{
				return;
			}
			if (entry == null)
			{
				entry = new TipWipeReminderDates(serial, DateTime.Today);
				_tipWipeDates.Add(entry);
			}
			entry.LastReminded = DateTime.Today;
			string text = _rmStr.GetString("PrinterPacking.TipWipeReminder");
			if (!String.IsNullOrEmpty(text))
			{
				RaldezaStatusBar.SetStatusText(String.Format(text, _modelerInfo.ModelerName, Path.GetFileName(cmbName)), StatusMsgType.Normal);
			}
		}
	}
}
