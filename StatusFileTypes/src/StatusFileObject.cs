using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace StatusFileTypes
{
    /// <summary>
    /// One section of a raw status file: the body of "set machineStatus(name) { ... };" holds
    /// keyword/value pairs in Tcl list form (words split on white space, a value holding spaces
    /// wrapped in braces or double quotes). The pairs are kept in file order in _keys. Each
    /// section formats its typed values and writes its part of the status XML: a schema
    /// fragment (one xs:attribute per keyword) and an element carrying the values as attributes.
    /// </summary>
    public abstract class StatusFileObject : IDisposable
    {
        protected OrderedDictionary _keys = new OrderedDictionary();
        protected string _body;
        private bool _disposed = false;

        protected StatusFileObject()
        {
            _body = "";
        }

        protected StatusFileObject(string body)
        {
            _body = (body == null) ? "" : body;
        }

        //---------------------------------------------------------------------
        //  Fill _keys from the body: word 1 is a keyword, word 2 its value, and
        //  so on. A keyword with no value left gets an empty value.
        //
        protected void ParseKeywordValues()
        {
            List<string> words = SplitTclList(_body);
            for (int i = 0; i < words.Count; i += 2)
            {
                SetKey(words[i], (i + 1 < words.Count) ? words[i + 1] : "");
            }
        }

        /// <summary>
        /// Splits a Tcl list into its words. "{a b} c" gives "a b" and "c"; braces nest and are
        /// removed from the outside of a word only.
        /// </summary>
        protected static List<string> SplitTclList(string text)
        {
            List<string> words = new List<string>();
            int i = 0;
            int n = text.Length;
            while (i < n)
            {
                while (i < n && char.IsWhiteSpace(text[i])) ++i;
                if (i >= n) break;
                if (text[i] == '{')
                {
                    int depth = 1;
                    int start = ++i;
                    while (i < n && depth > 0)
                    {
                        if (text[i] == '{') ++depth;
                        else if (text[i] == '}') --depth;
                        ++i;
                    }
                    if (depth > 0)
                        throw new FormatException("Unbalanced braces in status section.");
                    words.Add(text.Substring(start, i - 1 - start));
                }
                else if (text[i] == '"')
                {
                    int start = ++i;
                    while (i < n && text[i] != '"') ++i;
                    words.Add(text.Substring(start, i - start));
                    ++i;
                }
                else
                {
                    int start = i;
                    while (i < n && !char.IsWhiteSpace(text[i])) ++i;
                    words.Add(text.Substring(start, i - start));
                }
            }
            return words;
        }

        #region Keyword access

        /// <summary>
        /// The keyword's value, or "" when the section does not hold it.
        /// </summary>
        public string ValueByName(string name)
        {
            object o = _keys[name];
            return (o == null) ? "" : (string)o;
        }

        /// <summary>
        /// The value as a whole number; a decimal value is cut to its whole part, and a missing
        /// or non-numeric value gives 0.
        /// </summary>
        public int IntValueByName(string name)
        {
            return (int)DoubleValueByName(name);
        }

        /// <summary>
        /// The value as a number (invariant culture); a missing or non-numeric value gives 0.
        /// </summary>
        public double DoubleValueByName(string name)
        {
            double d;
            if (double.TryParse(ValueByName(name), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                return d;
            return 0.0;
        }

        public void AddKey(string name, string value)
        {
            _keys[name] = value;
        }

        public void SetKey(string name, string value)
        {
            _keys[name] = value;
        }

        /// <summary>
        /// Gives a section built without a body its keywords, each with an empty value.
        /// </summary>
        public virtual void InitKeys()
        {
        }

        #endregion

        #region Typed value formatting

        //---------------------------------------------------------------------
        //  Numbers written with the given format; text that is no number
        //  becomes empty (and is left out of the XML).
        //
        protected void FormatFloat(string[] keywords, string format)
        {
            foreach (string k in keywords)
            {
                if (!_keys.Contains(k)) continue;
                double d;
                string v = ValueByName(k);
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    _keys[k] = d.ToString(format, CultureInfo.InvariantCulture);
                else
                    _keys[k] = "";
            }
        }

        //---------------------------------------------------------------------
        //  Raw times are seconds since 1970 (UTC); they become the local time
        //  in XML form, e.g. 2024-05-01T14:30:00. Zero or no number gives "".
        //
        protected void FormatDateTime(string[] keywords)
        {
            foreach (string k in keywords)
            {
                if (!_keys.Contains(k)) continue;
                long secs;
                string v = ValueByName(k);
                if (long.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out secs))
                {
                    _keys[k] = (secs > 0)
                        ? DateTimeOffset.FromUnixTimeSeconds(secs).LocalDateTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
                        : "";
                }
                else
                {
                    DateTime dt;
                    _keys[k] = DateTime.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)
                        ? dt.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture)
                        : "";
                }
            }
        }

        //---------------------------------------------------------------------
        //  Durations in seconds become hours and minutes, "H:MM" (3725 gives
        //  "1:02"). A negative duration counts as 0.
        //
        protected void FormatTime(string[] keywords)
        {
            foreach (string k in keywords)
            {
                if (!_keys.Contains(k)) continue;
                double secs;
                string v = ValueByName(k);
                if (v.IndexOf(':') >= 0) continue;   // already formatted
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out secs))
                {
                    int total = Math.Max((int)secs, 0);
                    _keys[k] = string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", total / 3600, (total % 3600) / 60);
                }
                else
                {
                    _keys[k] = "";
                }
            }
        }

        #endregion

        #region XML writing

        private static string pvtSchemaType(string key, string[] dateTimeKeywords, string[] intKeywords, string[] floatKeywords, string[] base64Keywords)
        {
            if (dateTimeKeywords != null && Array.IndexOf(dateTimeKeywords, key) >= 0) return "xs:dateTime";
            if (intKeywords != null && Array.IndexOf(intKeywords, key) >= 0) return "xs:int";
            if (floatKeywords != null && Array.IndexOf(floatKeywords, key) >= 0) return "xs:float";
            if (base64Keywords != null && Array.IndexOf(base64Keywords, key) >= 0) return "xs:base64Binary";
            return "xs:string";
        }

        //---------------------------------------------------------------------
        //  One xs:attribute per keyword, typed by the keyword lists; the caller
        //  writes the element and complexType around them.
        //
        protected void DumpSchema(OrderedDictionary keys, string[] dateTimeKeywords, string[] intKeywords,
            string[] floatKeywords, string[] base64Keywords, StreamWriter iostream)
        {
            foreach (DictionaryEntry de in keys)
            {
                string k = (string)de.Key;
                iostream.WriteLine(string.Format("<xs:attribute name=\"{0}\" type=\"{1}\" />",
                    SecurityElement.Escape(k), pvtSchemaType(k, dateTimeKeywords, intKeywords, floatKeywords, base64Keywords)));
            }
        }

        //---------------------------------------------------------------------
        //  <sElement key="value" ... />. A typed keyword with no value is left
        //  out, since "" is not a number or a time.
        //
        protected void DumpXmlContent(string sElement, OrderedDictionary keys, string[] dateTimeKeywords, string[] intKeywords,
            string[] floatKeywords, string[] base64Keywords, StreamWriter iostream)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<{0}", sElement);
            foreach (DictionaryEntry de in keys)
            {
                string k = (string)de.Key;
                string v = (de.Value == null) ? "" : (string)de.Value;
                if (v.Length == 0 && pvtSchemaType(k, dateTimeKeywords, intKeywords, floatKeywords, base64Keywords) != "xs:string")
                    continue;
                sb.AppendFormat(" {0}=\"{1}\"", SecurityElement.Escape(k), SecurityElement.Escape(v).Replace("\n", "&#xA;").Replace("\r", "&#xD;"));
            }
            sb.Append(" />");
            iostream.WriteLine(sb.ToString());
        }

        #endregion

        //---------------------------------------------------------------------
        //  Work out the typed values; DisplayUnits is metric or inches.
        //
        public abstract void ValidateTypedData(string DisplayUnits);
        public abstract void WriteXmlSchema(StreamWriter iostream);
        public abstract void WriteXmlContent(string sElement, StreamWriter iostream);

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (DictionaryEntry de in _keys)
            {
                sb.AppendFormat("  {0} = {1}", de.Key, de.Value);
                sb.AppendLine();
            }
            return sb.ToString();
        }

        #region Modeler classes (engine)

        [DllImport("insight.dll", EntryPoint = "isModelerDClassChar", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int pvtIsModelerDClassChar(string modelerType);

        [DllImport("insight.dll", EntryPoint = "isModelerPClassChar", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int pvtIsModelerPClassChar(string modelerType);

        /// <summary>
        /// Non-zero when the engine counts the modeler type as D class.
        /// </summary>
        protected static int isModelerDClassChar(string modelerType)
        {
            return pvtIsModelerDClassChar(modelerType);
        }

        /// <summary>
        /// Non-zero when the engine counts the modeler type as P class.
        /// </summary>
        protected static int isModelerPClassChar(string modelerType)
        {
            return pvtIsModelerPClassChar(modelerType);
        }

        #endregion

        #region IDisposable

        protected virtual void Dispose(bool isDisposing)
        {
            if (!_disposed)
            {
                if (isDisposing)
                {
                    _keys.Clear();
                }
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    /// <summary>
    /// A section whose body is a list of records, each record a braced keyword/value list:
    /// "{ jobName a owner b } { jobName c owner d }". _sElementArray holds the record bodies.
    /// </summary>
    public abstract class StatusFileListObject : StatusFileObject
    {
        protected string[] _sElementArray;

        protected StatusFileListObject(string body) : base(body)
        {
            _sElementArray = SplitTclList(_body).ToArray();
        }
    }
}
