/*
 * Represents a time span as a start and a non-negative duration, with End always computed as start
 * plus duration. The endpoint forms of the constructor and SetInterval accept endpoints in either
 * order and reorder them. The duration-based forms reject negative values. Union, Overlaps and
 * Contains all treat intervals as closed at both ends. ToString picks start, end, duration or both
 * ends from the first format character.
 */
using System;
using System.Drawing.Design;
using System.Resources;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Web.UI;
namespace ILOG.Views.Gantt
{
    [Serializable]
    public struct DateTimeInterval : ICloneable, IFormattable
    {
        /// <summary>
        /// Reversed endpoints are swapped: start 10:00 and end 08:00 give start 08:00 with a 2-hour
        /// duration.
        /// </summary>
        public DateTimeInterval(DateTime startTime, DateTime endTime)
        {
            if (endTime < startTime)
            {
                _start = endTime;
                _duration = startTime - endTime;
            }
            else
            {
                _start = startTime;
                _duration = endTime - startTime;
            }
        }

        /// <summary>
        /// A negative duration throws ArgumentOutOfRangeException; zero is allowed and gives a
        /// single-instant interval.
        /// </summary>
        public DateTimeInterval(DateTime startTime, TimeSpan duration)
        {
            if (duration.Ticks < 0)
                throw new ArgumentOutOfRangeException("duration", "duration must not be negative");
            _start = startTime;
            _duration = duration;
        }

        public object Clone()
        {
            return new DateTimeInterval(_start, _duration);
        }

        /// <summary>
        /// Setting Start moves the whole interval and keeps its duration, so End shifts by the same
        /// amount.
        /// </summary>
        public DateTime Start
        {
            get { return _start; }
            set { _start = value; }
        }

        public DateTime End
        {
            get { return _start + _duration; }
        }

        /// <summary>
        /// Reorders reversed endpoints like the constructor, then hands a non-negative duration to
        /// the other overload.
        /// </summary>
        public void SetInterval(DateTime startTime, DateTime endTime)
        {
            if (endTime < startTime)
                SetInterval(endTime, startTime - endTime);
            else
                SetInterval(startTime, endTime - startTime);
        }
       
        public void SetInterval(DateTime startTime, TimeSpan duration)
        {
            if (duration.Ticks < 0)
                throw new ArgumentOutOfRangeException("duration", "duration must not be negative");
            _start = startTime;
            _duration = duration;
        }

        public TimeSpan Duration
        {
            get { return _duration; }
            // Goes through SetInterval, so a negative value throws and Start stays unchanged.
            set { SetInterval(_start, value); }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DateTimeInterval))
                return false;
            DateTimeInterval interval = (DateTimeInterval)obj;
            return _start == interval._start && _duration == interval._duration;
        }

        /// <summary>
        /// Sums the two field hashes; equal intervals have equal fields and so hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return _start.GetHashCode() + _duration.GetHashCode();
        }

        /// <summary>
        /// Widens this interval in place to cover both intervals. [08:00, 10:00] combined with
        /// [09:00, 12:00] gives start 08:00 and a 4-hour duration. End is read before _start may
        /// move, because End is derived from _start.
        /// </summary>
        public void Union(DateTimeInterval interval)
        {
            DateTime end = End;
            if (interval._start < _start)
                _start = interval._start;
            if (interval.End > end)
                end = interval.End;
            _duration = end - _start;
        }

        /// <summary>
        /// Endpoints are inclusive, so an interval ending at 10:00 and one starting at 10:00 count
        /// as overlapping.
        /// </summary>
        public bool Overlaps(DateTimeInterval interval)
        {
            return interval._start <= End && interval.End >= _start;
        }

        /// <summary>
        /// True when both ends of the other interval fall inside this one, bounds included.
        /// </summary>
        public bool Contains(DateTimeInterval interval)
        {
            return Contains(interval._start) && Contains(interval.End);
        }

        public bool Contains(DateTime time)
        {
            return _start <= time && End >= time;
        }

        public static bool operator ==(DateTimeInterval interval1, DateTimeInterval interval2)
        {
            return interval1.Equals(interval2);
        }

        public static bool operator !=(DateTimeInterval interval1, DateTimeInterval interval2)
        {
            return !interval1.Equals(interval2);
        }

        /// <summary>
        /// True only for the same values as Empty, a minimum start with zero duration. A
        /// zero-length interval at any other time is not empty.
        /// </summary>
        public bool IsEmpty()
        {
            return _start == DateTime.MinValue && _duration.Ticks == 0;
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(IFormatProvider formatProvider)
        {
            return ToString(null, formatProvider);
        }

        // The format specifier for DateTimeInterval has the following meaning:
        //
        // "D" : duration
        // "S" : start time
        // "E" : end time
        // else : start-end
        //
        // In addition one can specify a string for the DateTime to be formatted.
        // Example : d -> print duration
        //           s -> print start time
        //           S -> print start time
        //           St -> print start time with the best format for a time
        //           E -> print end time
        //           SMMMMddd -> print start time with a format for a date
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Null or empty format prints both ends with their default formatting.
            if (format == null || format.Length == 0)
                return String.Format(formatProvider, "{0} -> {1}", _start, End);
            
            char formatChar = format[0];
            string subformat = format.Substring(1);
            switch (formatChar)
            {
                case 'S':
                case 's':
                    {
                        // The remaining characters become the format of a composite item. For
                        // example, "SHH:mm" yields "{0:HH:mm}" applied to the start.
                        string f = (subformat.Length != 0) ? "{0:" + subformat + "}" : "{0}";
                        return String.Format(formatProvider, f, _start);
                    }

                case 'e':
                case 'E':
                    {
                        string f = (subformat.Length != 0) ? "{0:" + subformat + "}" : "{0}";
                        return String.Format(formatProvider, f, End);
                    }

                case 'd':
                case 'D':
                    {
                        // Any characters after D or d are ignored; the duration always uses
                        // default formatting.
                        return String.Format(formatProvider, "{0}", Duration);                        
                    }

                default:
                    {
                        // The first character is dropped whatever it is, so "Xyyyy" formats both
                        // ends with "yyyy".
                        string f;
                        if (subformat.Length != 0)
                            f = "{0:" + subformat + "} -> {1:" + subformat + "}";
                        else
                            f = "{0} -> {1}";
                        return String.Format(formatProvider, f, _start, End);
                    }
            }
        }
        
        /// <summary>
        /// Matches the values IsEmpty checks for.
        /// </summary>
        public readonly static DateTimeInterval Empty = new DateTimeInterval(DateTime.MinValue, TimeSpan.Zero);

        private DateTime _start;
        private TimeSpan _duration;
    }
}
