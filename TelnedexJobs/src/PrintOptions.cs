using Telnedex.Insight.Interop;

namespace Telnedex.Jobs {
	/// <summary>
	/// The print settings a run of jobs is processed with.
	/// </summary>
	public class PrintOptions {
		public float SliceHeight { get; set; }
		public PartInteriorStyles PartInterior { get; set; }
		public SupportTypes SupportType { get; set; }

		public override string ToString() {
			return string.Format("PrintOptions: SliceHeight={0}, PartInterior={1}, SupportType={2}", SliceHeight, PartInterior, SupportType);
		}
	}
}
