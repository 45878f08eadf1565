using System;
using System.Collections;
using System.Text;

namespace commonnet
{
    /// <summary>
    /// Helpers over the insight engine's Tcl-style replies.
    /// </summary>
    public class InsightUtil
    {
        /// <summary>
        /// Fills modes with the modes the engine allows for the variable varName ("vardata
        /// varName -modes" answers a list of mode, label pairs): the mode is the key and its label
        /// the value, or the other way round when labelAsKey is set.
        /// </summary>
        public static void GetInsightModes(string varName, IDictionary modes, bool labelAsKey)
        {
            StringBuilder reply = new StringBuilder(4096);
            Module1.doInsightCmd(String.Format("vardata {0} -modes", varName), reply, reply.Capacity);

            string list = reply.ToString();
            StringBuilder mode = new StringBuilder(100);
            StringBuilder label = new StringBuilder(100);
            int next = 0;
            while ((next = GetNextTclToken(list, next, ref mode)) >= 0)
            {
                if ((next = GetNextTclToken(list, next, ref label)) < 0)
                {
                    break;  // a mode without a label is dropped
                }
                object key = labelAsKey ? label.ToString() : mode.ToString();
                object value = labelAsKey ? mode.ToString() : label.ToString();
                if (!modes.Contains(key))
                {
                    modes.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Reads the Tcl list element of str that starts at or after index start into token, without
        /// its braces or quotes, and returns the index just past it; -1 when no element is left.
        /// For example "{8 10} 12" gives "8 10" and then "12".
        /// </summary>
        public static int GetNextTclToken(string str, int start, ref StringBuilder token)
        {
            token.Remove(0, token.Length);
            if (str == null || start < 0)
            {
                return -1;
            }

            int i = start;
            while (i < str.Length && Char.IsWhiteSpace(str[i]))
            {
                i++;
            }
            if (i >= str.Length)
            {
                return -1;
            }

            if (str[i] == '{')
            {
                int depth = 1;
                i++;
                while (i < str.Length)
                {
                    char c = str[i];
                    if (c == '\\' && i + 1 < str.Length)
                    {
                        token.Append(c);
                        token.Append(str[i + 1]);
                        i += 2;
                        continue;
                    }
                    if (c == '{')
                    {
                        depth++;
                    }
                    else if (c == '}')
                    {
                        depth--;
                        if (depth == 0)
                        {
                            return i + 1;
                        }
                    }
                    token.Append(c);
                    i++;
                }
                return i;   // unbalanced: the rest of the string is the element
            }

            if (str[i] == '"')
            {
                i++;
                while (i < str.Length && str[i] != '"')
                {
                    if (str[i] == '\\' && i + 1 < str.Length)
                    {
                        i++;
                    }
                    token.Append(str[i]);
                    i++;
                }
                return (i < str.Length) ? i + 1 : i;
            }

            while (i < str.Length && !Char.IsWhiteSpace(str[i]))
            {
                if (str[i] == '\\' && i + 1 < str.Length)
                {
                    i++;
                }
                token.Append(str[i]);
                i++;
            }
            return i;
        }
    }
}
