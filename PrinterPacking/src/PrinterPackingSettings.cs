/*
 * Serializable holders for stored printer-packing preferences and, per modeler serial, the time a
 * tip-and-wipe reminder was last given. Both classes only store values. [Serializable] marks them
 * for field-based runtime serialization, so renaming or retyping the private fields changes the
 * stored shape.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using commonnet;
using Microsoft.VisualC;

namespace PrinterPacking
{	
	#region utility class to hold the last time a modeler was reminded to tip and wipe
	[Serializable]
	class TipWipeReminderDates
	{
		private string _modelerSerial;
		private DateTime _lastReminded;

		/// <summary>
		/// Both values are stored as given, with no checks on the serial.
		/// </summary>
		public TipWipeReminderDates(string serial, DateTime date)
		{
			_modelerSerial = serial;
			_lastReminded = date;
		}

		public string ModelerSerial
		{
			get
			{
				return _modelerSerial;
			}

			set
			{
				_modelerSerial = value;
			}
		}

		public DateTime LastReminded
		{
			get
			{
				return _lastReminded;
			}
			set
			{
				_lastReminded = value;
			}
		}
	}
	#endregion

	#region utility class to hold the user settings for Printer Packing
	[Serializable]
	class PrinterPackingSettings
	{
		private int _lastBuild;
		private bool _dontShow;
		private bool _printOnDownload;

		private bool _sacPart;
		private bool _fullHeightSac;

		/// <summary>
		/// Untyped list: nothing here limits its elements, and it stays null until assigned because
		/// the constructor does not create it.
		/// </summary>
		private ArrayList _tipWipeDates;
	
		/// <summary>
		/// Only LastBuild and DontShow get explicit values; the other bools default to false.
		/// </summary>
		public PrinterPackingSettings()
		{
			_lastBuild = 1000;
			_dontShow = false;
		}

		public int LastBuild
		{
			get
			{
				return _lastBuild;
			}
			set
			{
				_lastBuild = value;
			}
		}
		
		public bool DontShow
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _dontShow;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_dontShow = value;
			}
		}

		public bool PrintOnDownload
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _printOnDownload;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_printOnDownload = value;
			}
		}

		public bool UseSacPart
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _sacPart;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_sacPart = value;
			}
		}

		public bool FullHeightSacPart
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return _fullHeightSac;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				_fullHeightSac = value;
			}
		}

		public ArrayList TipWipeDates
		{
			get
			{
				return _tipWipeDates;
			}
			set
			{
				_tipWipeDates = value;
			}
		}
	}
	#endregion
}
