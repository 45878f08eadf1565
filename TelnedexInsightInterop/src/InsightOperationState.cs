/*
 * Lifecycle states for an operation; NotStarted, value zero, is the default.
 */
namespace Telnedex.Insight.Interop
{
    internal enum InsightOperationState
    {
        NotStarted,
        InProgress,
        Canceled,
        Completed
    }
}
