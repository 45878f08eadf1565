/*
 * Turns a printer status DataSet into the contents of TClassInfoForm. It reads the first rows of
 * the "ExtractedStatus" and "General" tables and every row of "Cassette", then pushes the values
 * into the form. Defaults come from the ModelerInfo argument, and pvtText substitutes a default
 * for any missing column or null cell, so an incomplete status only leaves fields out. The form is
 * created on first use and otherwise reused, being cleared when the printer name differs. Titles
 * and row labels come from _rmStr, which is reloaded first when the UI culture is overridden.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using commonnet;
using ModelServerTypes;

namespace PrinterServices
{
	public partial class PrinterServicesControl
	{
		/// <summary>
		/// Copies status values into TClassInfoForm, creating the form on first use; the
		/// counterpart of PrinterInfoFromDataSet for the printers this program serves. Values the
		/// status does not report are left out.
		/// </summary>
		private void TClassInfoFromDataSet(System.Data.DataSet dataSet, commonnet.ModelerInfo modelerInfo)
		{
			string printerName = modelerInfo.ModelerName;
			string controllerVersion = "";
			string serialNum = "";
			string modelerType = modelerInfo.ModelerType;
			string modelerStatus = modelerInfo.ModelerStatus;
			string statusExplanation = "";
			string modelMaterial = "";
			string modelTip = "";
			string supportTip = "";
			// -1 marks an odometer the status did not report; a reported value is expected to be
			// zero or more.
			double modelTipOdometer = -1;
			double supportTipOdometer = -1;
			bool hasCamera = false;
			bool enableCamera = false;
			bool confidential = false;
			// envelope, model head, support head: current and set
			int[] temps = { -1, -1, -1, -1, -1, -1 };
			// Each key's index matches the slot in temps that it fills.
			string[] tempKeys = { "envelopeCurrentTemp", "envelopeSetTemp", "partCurrentTemp", "partSetTemp", "supportCurrentTemp", "supportSetTemp" };
			DataRow extracted = pvtFirstRow(dataSet, "ExtractedStatus");
			DataRow general = pvtFirstRow(dataSet, "General");

			// A parse failure stops extraction at that value: values read before it are kept, the
			// rest keep their defaults, and the form is still filled below.
			try
			{
				if (extracted != null)
				{
					printerName = pvtText(extracted, "currentModeler", printerName);
					controllerVersion = pvtText(extracted, "controllerVersion", "");
					// Trailing blanks and colons are trimmed, e.g. "Building: " becomes
					// "Building".
					statusExplanation = pvtText(extracted, "statusExplanation", "").TrimEnd(' ', ':');
					modelMaterial = pvtText(extracted, "modelMaterialName", "");
				}
				if (general != null)
				{
					modelerType = pvtText(general, "modelerType", modelerType);
					modelerStatus = pvtText(general, "modelerStatus", modelerStatus);
					serialNum = pvtText(general, "serialNumber", "");
					modelTip = pvtText(general, "partTip", "");
					supportTip = pvtText(general, "supportTip", "");
					for (int i = 0; i < tempKeys.Length; i++)
					{
						string s = pvtText(general, tempKeys[i], "");
						if (s.Length > 0)
						{
							// Values may carry decimals; they are read with invariant culture and
							// then truncated toward zero, so "215.7" gives 215. A malformed value
							// throws into the catch below.
							temps[i] = (int)double.Parse(s, CultureInfo.InvariantCulture);
						}
					}
					string odo = pvtText(general, "modelTipOdometer", "");
					if (odo.Length > 0)
					{
						modelTipOdometer = double.Parse(odo, CultureInfo.InvariantCulture);
					}
					odo = pvtText(general, "supportTipOdometer", "");
					if (odo.Length > 0)
					{
						supportTipOdometer = double.Parse(odo, CultureInfo.InvariantCulture);
					}
					// Anything other than "true" in any letter case, including a missing column,
					// counts as false.
					hasCamera = pvtText(general, "hasCamera", "").Equals("true", StringComparison.OrdinalIgnoreCase);
					enableCamera = pvtText(general, "enableCamera", "").Equals("true", StringComparison.OrdinalIgnoreCase);
					confidential = pvtText(general, "confidential", "").Equals("true", StringComparison.OrdinalIgnoreCase);
				}
			}
			catch (System.Exception excp)
			{
				Debug.WriteLine(string.Format("CATEX: ** Excep in PrinterServicesControl.TClassInfoFromDataSet(), extracting info from DataSet, [{0}]", excp.ToString()));
			}

			// now populate the printer info dialog
			if (!_printerInfoVisible)
			{
				// Closed on a new form is wired to OnPrinterInfoClosed.
				_pPrinterInfo = new TClassInfoForm(_displayUnits);
				_pPrinterInfo.Closed += new System.EventHandler(this.OnPrinterInfoClosed);
			}
			else if (!String.Equals(modelerInfo.ModelerName, ((_pPrinterInfo as TClassInfoForm).ModelerName)))
			{
				(_pPrinterInfo as TClassInfoForm).ClearAll();
			}

			// For the same printer while the form is visible, the form is updated in place, so
			// each list is replaced below only when the status brings new rows for it.
			TClassInfoForm info = _pPrinterInfo as TClassInfoForm;
			if (RaldezaUtil.UseUICultureOverride)
			{
				// Reloaded before any string lookup so that the title and row labels follow the
				// overridden culture.
				this._rmStr = RaldezaUtil.GetStringResources();
			}
			info.SetTitle(string.Format(_rmStr.GetString("PrinterServices.ModelerInformation"), printerName));
			info.ModelerName = printerName;
			if (controllerVersion.Length > 0)
			{
				info.SWVersion = controllerVersion;
			}
			if (modelerType.Length > 0)
			{
				info.ModelerType = Modeler.DisplayTypeFromInternalMType(modelerType);
			}
			// The detailed explanation takes precedence over the plain status; each is localized
			// before display.
			if (statusExplanation.Length > 0)
			{
				info.ModelerStatus = ModelerStateUtil.LocalizeDetailStatusString(statusExplanation);
			}
			else if (modelerStatus.Length > 0)
			{
				info.ModelerStatus = ModelerStateUtil.LocalizeStatusString(modelerStatus);
			}
			if (serialNum.Length > 0)
			{
				info.SerialNumber = serialNum;
			}
			info.ModelMaterial = modelMaterial;

			// Temperatures appear only when all six were read.
			if (Array.IndexOf(temps, -1) < 0)
			{
				info.ClearTempInfo();
				info.AddTempInfo(_rmStr.GetString("PrinterServices.Envelope"), temps[0].ToString(), temps[1].ToString());
				info.AddTempInfo(_rmStr.GetString("PrinterServices.ModelHead"), temps[2].ToString(), temps[3].ToString());
				info.AddTempInfo(_rmStr.GetString("PrinterServices.SupportHead"), temps[4].ToString(), temps[5].ToString());
			}

			if (modelTip.Length > 0 || supportTip.Length > 0)
			{
				info.ClearTipInfo();
				info.AddTipInfo(_rmStr.GetString("PrinterServices.Model"), modelTip);
				info.AddTipInfo(_rmStr.GetString("PrinterServices.Support"), supportTip);
			}

			// Shown when either odometer was reported; the unreported one shows as 0, so 12.5 and
			// -1 give rows of 12.5 and 0.
			if (modelTipOdometer >= 0 || supportTipOdometer >= 0)
			{
				info.ClearOdometerInfo();
				info.AddVolumeOdoInfo(_rmStr.GetString("PrinterServices.Model"), Math.Max(modelTipOdometer, 0));
				info.AddVolumeOdoInfo(_rmStr.GetString("PrinterServices.Support"), Math.Max(supportTipOdometer, 0));
			}

			// One row per loaded canister; an unloaded one shows no material.
			if (dataSet.Tables.Contains("Cassette"))
			{
				info.ClearMaterialInfo();
				foreach (DataRow bay in dataSet.Tables["Cassette"].Rows)
				{
					// A missing status column counts as unloaded; "?" is treated the same way, and
					// its remaining volume stays 0.
					string state = pvtText(bay, "status", "NOT LOADED").ToUpper(CultureInfo.InvariantCulture);
					double remaining = 0;
					if (!state.Equals("NOT LOADED") && !state.Equals("?"))
					{
						// A value that doesn't parse leaves remaining at 0 instead of throwing.
						double.TryParse(pvtText(bay, "remainingMatl", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out remaining);
					}
					string label = pvtText(bay, "type", "").Equals("support", StringComparison.OrdinalIgnoreCase)
						? _rmStr.GetString("PrinterServices.Support") : _rmStr.GetString("PrinterServices.Model");
					string name = pvtText(bay, "name", "");
					// A named bay shows as the label plus the name, e.g. "Model (A)"; negative
					// remaining values are shown as 0.
					info.AddMaterialInfo(name.Length > 0 ? string.Format("{0} ({1})", label, name) : label, Math.Max(remaining, 0));
				}
			}

			// The camera flags stay false when the General table is absent.
			DisplayCameraImage(info, hasCamera, enableCamera, confidential);
		}

		/// <summary>
		/// Returns the first row of the named table, or null when the table is absent or empty.
		/// </summary>
		private static DataRow pvtFirstRow(DataSet dataSet, string table)
		{
			if (dataSet.Tables.Contains(table) && dataSet.Tables[table].Rows.Count > 0)
			{
				return dataSet.Tables[table].Rows[0];
			}
			return null;
		}

		/// <summary>
		/// A present but empty cell returns an empty string, not the default; any other value is
		/// turned into text with ToString.
		/// </summary>
		private static string pvtText(DataRow row, string column, string defaultValue)
		{
			if (!row.Table.Columns.Contains(column) || row[column] == DBNull.Value)
			{
				return defaultValue;
			}
			return row[column].ToString();
		}
	}
}
