/*
 * Checks that an address string holds a user part, an @ and a host part, then accepts it only when
 * RaldezaEncoding.isAsciiStr approves the user part; Dispose has nothing to release.
 */
namespace commonnet
{
    using System;
    using System.Text.RegularExpressions;
    public class ValidateEMailAddress : IDisposable
    {
        public static bool Validate(string sAddress)
        {
            // Return true if sAddress has a user@host form with an ASCII user part.
            bool result = false;
            // The pattern is unanchored and the host takes everything after the first @, so
            // "a@b@c" matches with user "a" and host "b@c", while "@x" and "x@" fail.
            Match match = new Regex(@"(?<user>[^@]+)@(?<host>.+)").Match(sAddress);            

            if (match.Success)
            {
                if (RaldezaEncoding.isAsciiStr(match.Groups["user"].Value) == true)
                {
                    result = true;
                }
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
