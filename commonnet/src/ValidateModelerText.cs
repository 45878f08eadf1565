/*
 * Scans modeler text one char at a time and returns true when some char is neither a letter or
 * digit nor in an allowed set. True therefore means a bad character was found. Name allows
 * underscore, hyphen, dot, space and three control characters. Location also allows square
 * brackets and parentheses. An empty string returns false, and a null one throws on Length.
 * Dispose has nothing to release.
 */
namespace commonnet
{
    using System;
    public class ValidateModelerText : IDisposable
    {
        public static bool Name(string modelerName)
        {
            bool result;
            result = false;
            int CounterMdlsNam = 0;

            if (modelerName.Length > 0)
            {
                while (CounterMdlsNam < modelerName.Length)
                {
                    // Letters and digits from any script pass, so "Teil-ä1" returns false.
                    if (Char.IsLetterOrDigit(modelerName, CounterMdlsNam) == false)
                    {
                        switch (modelerName[CounterMdlsNam])
                        {
                            case '_':
                            case '-':
                            case '.':
                            case ' ':
                            // These three control characters pass as well, like the punctuation
                            // above.
                            case '\u0003':
                            case '\u0016':
                            case '\u0018':
                                break;

                            default:
                                // Once set, the result stays true. The break only leaves the
                                // switch, so scanning continues to the end, and "Part#1" returns
                                // true at '#'.
                                result = true;
                                break;
                        }
                    }

                    CounterMdlsNam = CounterMdlsNam + 1;
                }
            }

            return result;
        }

        public static bool Location(string modelerLocation)
        {
            bool result;
            result = false;
            int CounterMdlsNam = 0;

            if (modelerLocation.Length > 0)
            {
                while (CounterMdlsNam < modelerLocation.Length)
                {
                    if (Char.IsLetterOrDigit(modelerLocation, CounterMdlsNam) == false)
                    {
                        switch (modelerLocation[CounterMdlsNam])
                        {
                            case '_':
                            case '-':
                            case '.':
                            case ' ':
                            // Brackets and parentheses are accepted here but would set the result
                            // in Name, so "Cell(2)" returns false here and true from Name.
                            case '[':
                            case ']':
                            case '(':
                            case ')':
                            case '\u0003':
                            case '\u0016':
                            case '\u0018':
                                break;

                            default:
                                result = true;
                                break;
                        }
                    }

                    CounterMdlsNam = CounterMdlsNam + 1;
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
