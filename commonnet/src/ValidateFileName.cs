/*
 * Turns a model file name into a stored name, or only checks one, without touching the file
 * system. GetValidName rewrites the caller's StringBuilder in place. It drops a gz and then a cmb
 * extension, trims the name and cuts it to 63 UTF-8 bytes, then turns listed punctuation into
 * underscores. It reports Truncated or NameOK. IsStlNameValid strips gz and stl the same way and
 * only reports InvalidCharacter for a smaller set of characters. Dispose has nothing to release.
 */
namespace commonnet
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;

    public class ValidateFileName : IDisposable
    {
        public static CmbFileNameValid GetValidName(StringBuilder fileName)
        {
            string strTemp;
            CmbFileNameValid result = CmbFileNameValid.NameOK;
            Encoding enc = Encoding.UTF8;

            strTemp = fileName.ToString();
            // The test is a case-insensitive "gz" suffix, not ".gz". GetFileNameWithoutExtension
            // then drops the last extension and any directory part, so "dir/part.cmb.gz" becomes
            // "part.cmb" and then "part".
            if (strTemp.EndsWith("gz", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                strTemp = Path.GetFileNameWithoutExtension(strTemp);
            }
            if (strTemp.EndsWith("cmb", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                strTemp = Path.GetFileNameWithoutExtension(strTemp);
            }
            strTemp = strTemp.Trim();
            // Size is counted in UTF-8 bytes, and the loop removes one char at a time, so 40
            // two-byte letters (80 bytes) end at 31 chars, 62 bytes.
            if (enc.GetByteCount(strTemp) > 63)
            {
                while (enc.GetByteCount(strTemp) > 63)
                {
                    strTemp = strTemp.Substring(0, strTemp.Length - 1);
                }
                result = CmbFileNameValid.Truncated;
            }
            // Each replacement swaps one ASCII char for '_', so the length and byte count stay
            // within the 63-byte limit set above.
            strTemp = strTemp.Replace(' ', '_');
            strTemp = strTemp.Replace('.', '_');
            strTemp = strTemp.Replace(',', '_');
            strTemp = strTemp.Replace('~', '_');
            strTemp = strTemp.Replace('[', '_');
            strTemp = strTemp.Replace(']', '_');
            strTemp = strTemp.Replace('{', '_');
            strTemp = strTemp.Replace('}', '_');
            strTemp = strTemp.Replace('?', '_');
            strTemp = strTemp.Replace('<', '_');
            strTemp = strTemp.Replace('>', '_');
            strTemp = strTemp.Replace(':', '_');
            strTemp = strTemp.Replace('"', '_');
            strTemp = strTemp.Replace('/', '_');
            strTemp = strTemp.Replace('\\', '_');
            strTemp = strTemp.Replace('|', '_');
            strTemp = strTemp.Replace('*', '_');
            // Clearing and refilling the same builder is how the caller receives the new name.
            fileName.Remove(0, fileName.Length);
            fileName.Append(strTemp);
            return result;
        }

        public static CmbFileNameValid IsStlNameValid(string fileName)
        {
            string strTemp;
            CmbFileNameValid result = CmbFileNameValid.NameOK;

            strTemp = fileName.ToString();
            if (strTemp.EndsWith("gz", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                strTemp = Path.GetFileNameWithoutExtension(strTemp);
            }
            if (strTemp.EndsWith("stl", true, System.Globalization.CultureInfo.InvariantCulture))
            {
                strTemp = Path.GetFileNameWithoutExtension(strTemp);
            }
            // Space, dot, comma, tilde, brackets and slashes are not checked here, and no length
            // limit applies.
            if (strTemp.Contains("*") || strTemp.Contains("|") || strTemp.Contains("\"") || strTemp.Contains(":") ||
                strTemp.Contains("<") || strTemp.Contains(">") || strTemp.Contains("{") || strTemp.Contains("}") || strTemp.Contains("?"))
            {
                result = CmbFileNameValid.InvalidCharacter;
            }
            return result;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

}
