/*
 * Exception for a command whose result string is not what was expected, keeping both the command
 * and the result text; CheckResult throws it on a mismatch.
 */
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    public class InteropBadResultException : InteropException
    {
        internal InteropBadResultException(string message, string command, string cmdResult)
            : base(message)
        {
            Command = command;
            CmdResult = cmdResult;
        }

        public string Command { get; set; }
        public string CmdResult { get; set; }

        public static InteropBadResultException Create(string command, string cmdResult)
        {
            // The message joins two resource strings with the command and the result, each in
            // brackets.
            return new InteropBadResultException(
                string.Format("{0} [{1}], {2}=[{3}]",
                Resource.Exception_InteropBadResult, command,
                Resource.Exception_Result, cmdResult),
                command, cmdResult);
        }

        /// <summary>
        /// Uses ordinal string inequality, so with expected "true", a result of "True" or "false"
        /// throws, and a null result never matches.
        /// </summary>
        public static void CheckResult(string command, string cmdResult, string expectedResult)
        {
            if (cmdResult != expectedResult)
            {
                throw Create(command, cmdResult);
            }
        }
    }
}
