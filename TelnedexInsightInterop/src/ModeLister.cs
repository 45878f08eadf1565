namespace Telnedex.Insight.Interop
{
    using System;
    using System.Collections.Generic;
    using Telnedex.Extensions;

    internal static class ModeLister<TEnumType>
    {
        /// <summary>
        /// Generically retrieves the valid modes from Insight for a particular variable name, then maps them to user-appropriate Insight modes
        /// </summary>
        /// <param name="varName">The variable we are seeking valid modes for</param>
        internal static IDictionary<TEnumType, String> GetVariableModes(String varName)
        {
            //API call get mode names
            string[] modeSoup = InteropHelper.DoLongInsightCommand(String.Format("vardata {0} -modes", varName)).ToArgumentList();

            var modeDictionary = new Dictionary<TEnumType, String>();
            // The reply alternates mode name and label. A trailing unpaired element is dropped, so
            // ["a","A","b"] yields one entry. A repeated mode makes Add throw ArgumentException.
            for (int i = 0; i < modeSoup.Length - 1; i += 2)
            {
                var mode = EnumMapper<TEnumType>.FromString(modeSoup[i]);
                modeDictionary.Add(mode, modeSoup[i + 1]);
            }

            return modeDictionary;
        }
    }
}
