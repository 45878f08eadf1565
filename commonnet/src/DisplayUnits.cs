using System;
using System.Resources;
using System.Threading;

namespace commonnet
{
    /*
     * Represents the current display units
     */
    public class DisplayUnits
    {
        public DisplayUnits()
        {
            _displayUnits = "";
        }

        public delegate void DisplayUnitEventHandler(object subj, object owner);

        public event DisplayUnitEventHandler UnitChangeEvent;

		// Get/Set for each variable
		//

		public string Units
        {
            get
            {
                return _displayUnits;
            }
        }

        /// <summary>
        /// Pushes the new unit setting to the insight, spdq and admin command channels before
        /// raising the event. Listeners therefore run after those commands are sent.
        /// </summary>
        public void SetUnits(object owner, string newval)
		{
			if ((_displayUnits == null) || !_displayUnits.Equals(newval))
			{
				_displayUnits = newval;

                System.Text.StringBuilder sb = new System.Text.StringBuilder(100);

                sb.AppendFormat("set displayUnits {0}", _displayUnits);
                Module1.doInsightCmd(sb.ToString(), null, 0);
                Module1.doSpdqCmd(sb.ToString(), null, 0);
                Module1.doAdminCmd(sb.ToString(), null, 0);
				DisplayUnits.DisplayUnitEventHandler tmpUnitChangeEvent = UnitChangeEvent;
				if (tmpUnitChangeEvent != null)
				{
					tmpUnitChangeEvent(this, owner);
				}
			}
        }

        /*
         * This is a series of tools to convert a measurement into the
         * display units, and a tool to convert the units displayed into
         * real units (inches).  Note that if the display is in inches
         * the two are equivalent and these routines simply return the
         * raw value.  If we are in metric, we have to shift the values
         * over when pushing to the control.
         */
        public double LengthToDisplayUnits(double length)
        {
            double retval = length;

            if (_displayUnits.Equals("mm"))
            {
                retval = length * 25.4;  // Convert to mm
            }
            return retval;
        }

        public double VolumeToDisplayUnits(double volume)
        {
            double retval = volume;

            if (_displayUnits.Equals("mm"))
            {
                // 16.387064 is the number of cm³ in one cubic inch, so volumes shown in "mm" mode
                // are in cm³, not mm³. For example, 2 in³ becomes 32.774128 cm³.
                retval = volume * 16.387064;  // Convert to cm3
            }
            return retval;
        }

        public double DisplayLengthToInches(double length)
        {
            if (_displayUnits.Equals("mm"))
            {
                return length / 25.4;
            }
            else
            {
                return length;
            }
        }

        /// <summary>
        /// Parses with the current culture but formats with the invariant culture. For example,
        /// "25.4" in mm mode gives "1". Bad input throws FormatException and null throws
        /// ArgumentNullException.
        /// </summary>
        public string DisplayLengthToInches(string length)
        {
            double val;

            if (_displayUnits.Equals("mm"))
            {
                val = Double.Parse(length) / 25.4;
            }
            else
            {
                val = Double.Parse(length);
            }
            return val.ToString(System.Globalization.CultureInfo.InvariantCulture); // RETURN PRECISE VERSION OF IT
        }

        public double DisplayVolumeToInches(double vol)
        {
            if (_displayUnits.Equals("mm"))
            {
                return vol / 16.387064;
            }
            else
            {
                return vol;
            }
        }

        public string CubicVolumeUnits
        {
            get
            {
                if (_displayUnits.Equals("mm"))
                {
                    return string.Format("cm{0}", '³');
                }

                return string.Format("in{0}", '³');
            }
        }

        public string LocalizedUnits
        {
            get
            {
                // Resources load on first use and reload only when the UI culture override no
                // longer matches the current thread culture.
                if (_rmPucApp == null)
                {
                    _rmPucApp = RaldezaUtil.GetPucApplicationResources();
                }
                else
                {
                    if (RaldezaUtil.UseUICultureOverride)
                    {
                        if (!Thread.CurrentThread.CurrentUICulture.Equals(RaldezaUtil.UICultureOverride))
                        {
                            _rmPucApp = RaldezaUtil.GetPucApplicationResources();
                        }
                    }
                }

                if (_displayUnits.Equals("mm"))
                {
                    return _rmPucApp.GetString("Millimeters");
                }

                return _rmPucApp.GetString("Inches");
            }
        }

        // Hold current string values for speed
        //
        private string _displayUnits;
        private ResourceManager _rmPucApp;         // Used for localization
    }
}
