/*
 * Exception for an operation requested in the wrong state, keeping the operation name, the allowed
 * states and the current state as properties for callers to inspect.
 */
using Telnedex.Insight.GlobalResources;

namespace Telnedex.Insight.Interop
{
    public class InteropOperationStateException : InteropException
    {
        internal InteropOperationStateException(string message, string operation,
            string expectedStateSet, string currentState)
            : base(message)
        {
            ExpectedStateSet = expectedStateSet;
            CurrentState = currentState;
            Operation = operation;
        }

        public string ExpectedStateSet { get; set; }
        public string CurrentState { get; set; }
        public string Operation { get; set; }

        public static InteropOperationStateException Create(
            string operation, string expectedStateSet, string currentState)
        {
            // The resource format string receives operation, expected state set and current state,
            // in that order.
            return new InteropOperationStateException (
                string.Format(Resource.Exception_InvalidOperationState,
                operation, expectedStateSet, currentState),
                operation, expectedStateSet, currentState);
        }
    }
}
