/*
 * Holds a read-only list of reservations, filled by internal code through OnReservationAdded and
 * OnReservationRemoved, and formats it as a comma-separated string.
 */
using System;
using ILOG.Views.Internal;
using System.Collections;

namespace ILOG.Views.Gantt.Data {

    /// <summary>
    /// A base class for a read only reservation collection.
    /// </summary>
    internal class BaseReadOnlyReservationCollection : 
        System.Collections.ReadOnlyCollectionBase, IFormattable { 

        protected internal BaseReadOnlyReservationCollection() {
        }

        public override string ToString() {
            return ToString(null, null);
        }

        public string ToString(string format) {
            return ToString(format, null);
        }

        public string ToString(IFormatProvider formatProvider) {
            return ToString(null, formatProvider);
        }

        public string ToString(string format, IFormatProvider formatProvider) {
            // Here most letters switch output off. IDs appear only when the format contains 'i',
            // 'a' shows activities in place of resources, and 'c' hides units.
            bool showID = format != null && format.IndexOfAny(new char[]{'i','I'}) != -1;
            bool showResource = format == null || format.IndexOfAny(new char[]{'a','A'}) == -1;
            bool showUnits = format == null || format.IndexOfAny(new char[]{'c','C'}) == -1;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            bool isFirst = true;
            foreach (IReservation reservation in this) {
                if (!isFirst) sb.Append(","); else isFirst = false;
                sb.Append(showResource ? showID ? reservation.Resource.ID : reservation.Resource.ToString() : showID ? reservation.Activity.ID : reservation.Activity.ToString());
                // Units equal to 1 are omitted. Any other value prints in parentheses as a whole
                // percentage formatted by the current culture, so 0.5 shows as fifty percent.
                if (showUnits && reservation.Units != 1)
                    sb.AppendFormat("({0:p0})", reservation.Units);
            }
            return sb.ToString();
        }

        internal void OnReservationAdded(IReservation reservation) {
            InnerList.Add(reservation);
        }

        internal void OnReservationRemoved(IReservation reservation) {
            InnerList.Remove(reservation);
        }

    }
}
