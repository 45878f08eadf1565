using System;
using System.Text.RegularExpressions;

namespace Telnedex.Extensions
{
    /// <summary>
    /// Extension methods for strings
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Trims the specified chars anywhere in the string (not just the beginning and end)
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="trimChars">The trim chars.</param>
        /// <returns>The cleaned string</returns>
        public static string TrimInternal(this string value, char[] trimChars)
        {
            var newValue = value;
            foreach (var item in trimChars)
            {
                // Every occurrence is removed, not just leading or trailing ones; an empty char
                // array returns the input unchanged.
                newValue = newValue.Replace(item.ToString(), "");
            }
            return newValue;
        }

        /// <summary>
        /// Converts a string of entries to a cleaned argument list.  Text inside double quotes
        /// or curly braces is kept together as a single argument
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>An array of arguments</returns>
        public static string[] ToArgumentList(this string value)
        {
            // Matches unquoted runs of letters, digits and hyphens, or whole quoted or braced
            // groups; other characters such as dots or underscores split or drop text.
            Regex commandSplitter = new Regex("([a-zA-Z0-9-]+|\"[^\"]+\"|{[^}]+})");
            var arguments = commandSplitter.Matches(value);
            string[] retArgs = new string[arguments.Count];
            for (int i = 0; i < arguments.Count; i++)
            {
                // Strips surrounding quote and brace characters, then whitespace left inside them,
                // so "{ a b }" becomes "a b".
                retArgs[i] = (arguments[i].ToString().Trim(new char[] { '\"', '{', '}' }).Trim());
            }
            return retArgs;
        }
    }
}
