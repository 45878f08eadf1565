/*
 * Rotates the loaded STL and reports, as text, whether it fits the envelope.
 */
namespace Telnedex.Insight.Interop
{
    public interface IInsightSTL
    {
        void RotateSTL(RotationDirections direction, float degrees);
        string StlFitsInEnvelope();
    }
}
