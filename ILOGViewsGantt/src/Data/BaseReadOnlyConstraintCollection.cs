/*
 * Holds a read-only list of constraints that internal code fills through OnConstraintAdded and
 * OnConstraintRemoved, and renders it as text through IFormattable. Every ToString overload
 * funnels into the two-argument form. That form picks from-activity, to-activity or pair output
 * from letters in the format string, and joins entries with the current UI culture's list
 * separator.
 */
using System;
using ILOG.Views.Internal;
using System.Collections;
using System.Text;
using System.Globalization;

namespace ILOG.Views.Gantt.Data {
    /// <summary>
    /// A base class for a read only constraint collections.
    /// </summary>
    internal class BaseReadOnlyConstraintCollection : 
    System.Collections.ReadOnlyCollectionBase, IFormattable { 

        protected internal BaseReadOnlyConstraintCollection() {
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

        /// <summary>
        /// Appends a type code and a signed lag to an activity ID. An end-to-start constraint whose
        /// lag is zero, or that is not a SchedulingConstraint, gets no suffix. For example, a
        /// start-to-start constraint from "A" with lag 0 gives "ASS", and with a positive lag gives
        /// "ASS+" followed by LagToString().
        /// </summary>
        static private string AddTypeLag(IConstraint constraint, string str) {
            if (constraint.Type != ConstraintType.EndToStart || (constraint is SchedulingConstraint && ((SchedulingConstraint)constraint).Lag != 0)) {
                switch(constraint.Type) {
                    case ConstraintType.EndToEnd:
                        str += "EE";
                        break;
                    case ConstraintType.EndToStart:
                        str += "ES";
                        break;
                    case ConstraintType.StartToEnd:
                        str += "SE";
                        break;
                    case ConstraintType.StartToStart:
                        str += "SS";
                        break;
                }
                if (constraint is SchedulingConstraint) {
                    SchedulingConstraint sc = constraint as SchedulingConstraint;
                    if (sc.Lag != 0) {
                        str += (sc.Lag > 0 ? "+" : "-");
                        str += sc.LagToString();
                    }
                }
            }
            return str;
        }

        public string ToString(string format, IFormatProvider formatProvider) {
            // A null format turns on all three flags and so reaches the pair branch with IDs, as
            // "A -> B". An empty format turns all of them off and also reaches the pair branch,
            // but with each activity's ToString.
            bool showID = format == null || format.IndexOfAny(new char[]{'i','I'}) != -1;
            bool showFrom = format == null || format.IndexOfAny(new char[]{'f','F'}) != -1;
            bool showTo = format == null || format.IndexOfAny(new char[]{'t','T'}) != -1;
            StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            String sep = CultureInfo.CurrentUICulture.TextInfo.ListSeparator;
            foreach (IConstraint constraint in this) {
                String strConstraint;
                if (isFirst) isFirst = false; else sb.Append(sep);
                // Only one side is selected: "f" alone yields from-activity names, and "fi" yields
                // from-activity IDs with the type and lag suffix.
                if (showFrom && !showTo) {
                    strConstraint = showID ? constraint.FromActivity.ID : constraint.FromActivity.Name;
                    if (showID)
                        strConstraint = AddTypeLag(constraint, strConstraint);
                } else if (!showFrom && showTo) {
                    strConstraint = showID ? constraint.ToActivity.ID : constraint.ToActivity.Name;
                    if (showID)
                        strConstraint = AddTypeLag(constraint, strConstraint);
                } else {  
                    strConstraint = showID ? constraint.FromActivity.ID + " -> " + constraint.ToActivity.ID : constraint.FromActivity.ToString() + " -> " + constraint.ToActivity.ToString();
                }
                sb.Append(strConstraint);
            }
            return sb.ToString();
        }

        internal void OnConstraintAdded(IConstraint constraint) {
            InnerList.Add(constraint);
        }

        /// <summary>
        /// Removes the first equal entry and does nothing if the constraint is not present.
        /// </summary>
        internal void OnConstraintRemoved(IConstraint constraint) {
            InnerList.Remove(constraint);
        }

    }
}
