/*
 * Turns the full text of a status file into a sequence of section objects. The constructor reads
 * the whole reader into one string and collects every machineStatus(name) { body }; block with a
 * single regex. GetNextObject then walks those matches in order, picks a section class by the name
 * and passes it the body text. Callers check Done before each GetNextObject, because a call past
 * the end throws.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Diagnostics;

namespace StatusFileTypes
{
    public class StatusFileObjectFactory : IDisposable
    {
        /// <summary>
        /// Stored, but not read again after the constructor has run.
        /// </summary>
        StreamReader _sr;
        string _sStatusFull;
        MatchCollection _matches;
        /// <summary>
        /// Position of the next match to hand out; GetNextObject advances it and Done compares it
        /// with the match count.
        /// </summary>
        int _matchNdx = 0;

        void DisposeMatches()
        {
            // The collection is disposed only if it implements IDisposable; otherwise nothing
            // happens.
            System.IDisposable disposableResetModule = _matches as System.IDisposable;
            if (disposableResetModule != null)
            {
                disposableResetModule.Dispose();
            }
        }
        public StatusFileObjectFactory(StreamReader sr)
        {
            try
            {
                _sr = sr;

                // StreamReader cannot be enumerated
                _sStatusFull = sr.ReadToEnd();

                //----------------------------------------------------
                //  The whole status file is read as one string.
                //  Each "set machineStatus(name) { body };" section
                //  becomes one match object.
                //
                Regex _regex = new Regex(@"[\s]*set[\s]+machineStatus\((?<ArrayName>(\w)+)\)[\s]+[\{](?<ArrayBody>([\s\w\S\p{P}\p{M}]*?))[\}][\s]*[;]",
                    RegexOptions.Multiline | RegexOptions.CultureInvariant);

                // The body group is lazy, so each match ends at the first closing brace that is
                // followed by optional whitespace and a semicolon; the name group allows only word
                // characters.
                _matches = _regex.Matches(_sStatusFull);
            }
            catch (System.Exception ex)
            {
                // The error is logged to the debug output and rethrown, so a read or regex failure
                // still reaches the caller.
                System.Diagnostics.Debug.WriteLine(string.Format("MSNEW: Exception in StatusFileObjectFactory c'tor: [{0}]",ex.ToString()));
                throw ex;
            }
        }	// ctor end

        public StatusFileObject GetNextObject()
        {
            if (!Done())
            {
                StatusFileObject obj;
                string sArrayBody;
                string sArrayName;

                // Because of the lazy matching (*?),
                // any empty match must be skipped.
                //
                Match match = _matches[_matchNdx];
                ++_matchNdx;
                // The recursive call skips a zero-length match; if that match was the last one,
                // the recursive call finds Done true and throws.
                if (match.Length <= 0) return GetNextObject();
                sArrayName = match.Groups["ArrayName"].Value;
                sArrayBody = match.Groups["ArrayBody"].Value;

                // Names are compared exactly and case-sensitively. Five known names map to their
                // own section classes, and any other name, such as mariner, becomes a
                // StatusFileMachine that keeps that name.
                if (sArrayName.Equals("general"))
                {
                    obj = new StatusFileGeneral(sArrayBody);
                }
                else if (sArrayName.Equals("cassette"))
                {
                    obj = new StatusFileCassette(sArrayBody);
                }
                else if (sArrayName.Equals("currentJob"))
                {
                    obj = new StatusFileCurrentJob(sArrayBody);
                }
                else if (sArrayName.Equals("previousJob"))
                {
                    obj = new StatusFilePreviousJob(sArrayBody);
                }
                else if (sArrayName.Equals("queue"))
                {
                    obj = new StatusFileQueue(sArrayBody);
                }
                else
                {
                    obj = new StatusFileMachine(sArrayName, sArrayBody);
                }
                return obj;
            }

            throw new Exception("StatusFileObjectFactory: Exception: reached end of file.");
        }

        public bool Done()
        {
            // True once the index reaches the match count, which is at once the case when the file
            // has no sections.
            return _matchNdx < _matches.Count ? false : true;
        }

        #region IDisposable Support

        protected virtual void Dispose(bool disposing)
        {
            // Only the match collection is released here; the reader is left open.
            if (disposing)
            {
                //  Stream will be closed by opener
                DisposeMatches();
            }
        }

        //
        //	This is the IDisposable:Dispose declaration
        //
        public void Dispose()
        {
            Dispose(true);
            // Standard dispose pattern: managed cleanup first, then finalization suppressed.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
