/*
 * Carries one DateTime as event data, set once by the constructor.
 */
using System;

namespace OBDAVIA.Controls
{
    public class DateTimeStatusEventArgs : EventArgs
    {
        private DateTime _dateTimeStatus;

        public DateTimeStatusEventArgs(DateTime dateTimeStatus)
        {
            _dateTimeStatus = dateTimeStatus;
        }

        /// <summary>
        /// No setter, so every handler reads the constructor's value.
        /// </summary>
        public DateTime DateTimeStatus
        {
            get { return _dateTimeStatus; }
        }
    }
}
