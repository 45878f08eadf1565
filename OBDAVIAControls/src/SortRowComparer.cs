namespace OBDAVIA.Controls
{
    using System;
    using System.Collections;
    using OBDAVIA.UI.ILog;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Custom comparer, for use with the Sort method of the ArrayList class.
    /// </summary>
    class SortRowComparer : IComparer
    {
        /// <summary>
        /// Must name a string-typed property of ModelerResource (or be "Name"); it is looked up by
        /// reflection on every comparison.
        /// </summary>
        private string sortBy;
        private NumType numSort = NumType.NotNumber;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sortBy">the column to sort by</param>
        public SortRowComparer(string sortBy)
            : base()
        {
            this.sortBy = sortBy;
        }

        /// <summary>
        /// the column to sort by
        /// </summary>
        public string SortBy
        {
            get { return this.sortBy; }
        }

        /// <summary>
        /// true if no specific column is selected
        /// </summary>
        public bool IsDefaultSort
        {
            get
            {
                // Exact, case-sensitive match; any other column takes the reflection path.
                return ("Name" == this.sortBy);
            }
        }

        /// <summary>
        /// <para>Compare object1 and object2</para>
        /// <para>return 0 if the items have identical sort values</para>
        /// <para>return less than 0 if object1 precedes object2 in the sort order</para>
        /// <para>return greater than 0 if object1 follows object2 in the sort order</para>
        /// </summary>
        public int Compare(object object1, object object2)
        {
            int result = 0;
            try
            {
                // Reset on every call so the number mode picked for one pair never carries over to
                // the next.
                this.numSort = NumType.NotNumber;
                ModelerResource res1 = object1 as ModelerResource;
            ModelerResource res2 = object2 as ModelerResource;
            if ((res1 == null) || (res2 == null))
            {
                // Anything that is not a ModelerResource is ordered by its ToString text.
                return object1.ToString().CompareTo(object2.ToString());
            }
            if (this.IsDefaultSort)
            {
                    return (res1.Name.CompareTo(res2.Name));
                }
                else
                {
                    string cmp1, cmp2;
                    // The value is cast to string, so a non-string property throws here and the
                    // pair counts as equal.
                    cmp1 = (string)typeof(ModelerResource).GetProperty(this.sortBy).GetValue(res1, null);
                    cmp2 = (string)typeof(ModelerResource).GetProperty(this.sortBy).GetValue(res2, null);
                    // Equal values, including both null, fall back to Name so ties still get a
                    // fixed order.
                    if (cmp1 == cmp2) // defer to the name comparison
                    {
                        return ((res1).Name.CompareTo((res2).Name));
                    }

                    // handle different types of strings
                    if ((this.sortBy == "ModelMaterialTotalPart") ||
                    (this.sortBy == "ModelMaterialRemainingPart") ||
                    (this.sortBy == "ModelMaterialRemainingSpool") ||
                    (this.sortBy == "SupportMaterialTotalPart") ||
                    (this.sortBy == "SupportMaterialRemainingPart") ||
                    (this.sortBy == "SupportMaterialRemainingSpool"))
                {
                    this.numSort = NumType.Volume;
                }
                else if ((this.sortBy == "TimeRemaining") ||
                    (this.sortBy == "ElapsedTime"))
                {
                    this.numSort = NumType.Duration;
                }

                if (this.numSort == NumType.Volume)
                {
                    char delim = ' ';
                    // Only the text before the first space is parsed, with the current culture;
                    // e.g. "12.5 x" gives 12.5. Text that will not parse throws and the pair
                    // counts as equal.
                    double volume1 = double.Parse(typeof(ModelerResource).GetProperty(this.sortBy).GetValue(res1, null).ToString().Split(delim)[0]);
                    double volume2 = double.Parse(typeof(ModelerResource).GetProperty(this.sortBy).GetValue(res2, null).ToString().Split(delim)[0]);
                    result = volume1.CompareTo(volume2);
                }
                else if (this.numSort == NumType.Duration)
                {
                    int duration1 = durationToInt(typeof(ModelerResource).GetProperty(this.sortBy).GetValue(res1, null).ToString());
                    int duration2 = durationToInt(typeof(ModelerResource).GetProperty(this.sortBy).GetValue(res2, null).ToString());
                    result = duration1.CompareTo(duration2);
                }
                else
                {
                    result = string.Compare(cmp1, cmp2);
                }
                }
            }
            catch (Exception ex)
            {
              OBDAVIA.Utilities.Logging.Log.Write(string.Format("Exception in SystemView Compare, message: {0}, source: {1}, stack: {2}", ex.Message, ex.Source, ex.StackTrace));
              result = 0;
            }
            return result;
        }

        /// <summary>
        /// Takes a string like   00:00:37 (11%)   or  0:37 (11%)   and converts it to total number of minutes
        /// Also takes a string like  0:37  (0 hours 37 minutes)
        /// </summary>
        /// <param name="compareStr">The string to convert</param>
        /// <returns>The number of minutes</returns>
        private int durationToInt(string compareStr)
        {
            // A null string is not caught here; Regex.Match then throws, which is published and
            // gives 0.
            if (string.Equals(compareStr, ""))
            {
                return 0; // handle empty string excpetions
            }

            int hours = 0;
            int minutes = 0;
            string delim = ":";

             try
             {
                // Needs two or more spaces before the bracket; e.g. "1:05  (40%)" gives 65. The
                // percentage is ignored.
                Regex reg = new Regex(string.Format(@"^(\d+)[{0}](\d+)  +\((\d+)%\)$", delim), RegexOptions.IgnoreCase);
                Match m = reg.Match(compareStr);
                if (m.Success)
                {
                    hours = int.Parse(m.Groups[1].Value);
                    minutes = int.Parse(m.Groups[2].Value);
                    int junk = int.Parse(m.Groups[3].Value);
                }
                else
                {
                    // handle duration (has no percentage)
                    Regex reg2 = new Regex(string.Format(@"^(\d+)[{0}](\d+)$", delim), RegexOptions.IgnoreCase);
                    m = reg2.Match(compareStr);
                    if (m.Success)
                    {
                        hours = int.Parse(m.Groups[1].Value);
                        minutes = int.Parse(m.Groups[2].Value);
                    }
                }
            }
                catch (Exception ex)
                {
                OBDAVIA.Utilities.ErrorHandling.ExceptionManager.Publish(ex);
            }

            return hours * 60 + minutes;
        }

    }
}
