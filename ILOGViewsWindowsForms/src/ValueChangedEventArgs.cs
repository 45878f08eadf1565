using System;
using System.Windows.Forms;
using Debug = System.Diagnostics.Debug;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// The event argument that is passed when
    /// the value of a <see cref="GenericValueEditor"/> has been changed.
    /// </summary>
    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The reason is fixed at construction; the event data is read-only.
        /// </summary>
        ValueChangedReason _reason;

        /// <summary>
        /// Creates a new event argument instance with the specified reason.
        /// </summary>
        public ValueChangedEventArgs(ValueChangedReason reason)
        {
            _reason = reason;
        }

        /// <summary>
        /// Gets the reason for the value change.
        /// </summary>
        public ValueChangedReason Reason
        {
            get
            { return _reason; }
        }
    }
}
