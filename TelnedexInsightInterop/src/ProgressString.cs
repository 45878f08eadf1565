/*
 * Turns an encoded progress message from native code into a localized string. A message shaped
 * "template@Tdata@", with T one of l, s or v, is split apart. For l and v, the data is parsed as
 * an invariant-culture number in internal units and converted to display units, and for s it is
 * used as-is. The template becomes a resource key, is looked up in the pucSolo resources for the
 * given culture, and is formatted with that content. A message that does not match is looked up
 * whole and gets no data.
 */
namespace Telnedex.Insight.Interop
{
    using System;
    using System.Text.RegularExpressions;
    using System.Resources;
    using System.Reflection;
    using System.Globalization;

    internal class ProgressString
    {
        internal String DecodedString
        {
            get;
            private set;
        }

        internal ProgressString(String encodedString, CultureInfo culture)
        {
            this.DecodedString = ProgressString.DecodeString(encodedString, culture);
        }



        internal static String DecodeString(String encodedString, CultureInfo culture)
        {
            var rgMatchesProgressData = new Regex("^([^@]+)@([lsv])(.*)@$");
            var matchData = rgMatchesProgressData.Match(encodedString);

            string finalString;
            if (matchData.Success)
            {
                // Identify current progress pattern + type and data if appropriate
                var currentPucTemplate = matchData.Groups[1].Value;
                var templateType = matchData.Groups[2].Value;
                var contentStr = matchData.Groups[3].Value;

                double displayUnitsVal;
                string displayUnitsString;

                string contentData;
                switch (templateType)
                {
                    case "l":
                        // Parsing is invariant, so "." is the decimal separator. A non-numeric
                        // payload throws FormatException.
                        InsightUnits.InternalToDisplay( double.Parse(contentStr, CultureInfo.InvariantCulture),
                                                        InsightUnitTypes.ProgressLengthUnits,
                                                        out displayUnitsVal,
                                                        out displayUnitsString
                                                      );
                        // ToString here uses the current thread culture, not the culture argument.
                        contentData = string.Format("{0} {1}", displayUnitsVal.ToString(), displayUnitsString);
                        break;
                    case "v":
                        InsightUnits.InternalToDisplay( double.Parse(contentStr, CultureInfo.InvariantCulture),
                                                        InsightUnitTypes.ProgressVolumeUnits,
                                                        out displayUnitsVal,
                                                        out displayUnitsString
                                                      );
                        contentData = string.Format("{0} {1}", displayUnitsVal.ToString(), displayUnitsString);
                        break;
                    default:
                        contentData = contentStr;
                        break;
                }

                // Map the current progress pattern to an appropriate string form resources
                string currentPucResponseLabel = ProgressString.PucStringToResourceName(currentPucTemplate);
                // ResourceManager.GetString returns null for an unknown key, and String.Format
                // then throws ArgumentNullException.
                finalString = String.Format(ProgressString.rmPucSolo.GetString(currentPucResponseLabel, culture), contentData);
            }
            else
            {
                string pacicStringLabel = ProgressString.PucStringToResourceName(encodedString);
                finalString = ProgressString.rmPucSolo.GetString(pacicStringLabel, culture);
            }
            return finalString;
        }

        /// <summary>
        /// TrimEnd strips any mix of CR, LF, periods and spaces from the end only: "Done.\r\n"
        /// becomes "Done", and "Set up part" becomes "Set_up_part".
        /// </summary>
        private static String PucStringToResourceName(String pucString)
        {
            // Get rid of linefeeds, and trailing "." to get back to the key we used to create the resource
            return pucString.TrimEnd('\r', '\n', '.', ' ').Replace(' ', '_');
        }

        /// <summary>
        /// Shared by every ProgressString and loaded from this assembly under that base name.
        /// </summary>
        static ResourceManager rmPucSolo = new ResourceManager("Telnedex.Insight.GlobalResources.pucSolo.pucSolo", Assembly.GetExecutingAssembly());

    }
}
