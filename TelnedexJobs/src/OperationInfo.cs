/*
 * Bundles a job operation with its display label, its percentage of the total, and the
 * running-total start and end percentages it spans, all set together by the constructor.
 */
using Telnedex.ProcessingHistory;

namespace Telnedex.Jobs {
	public struct OperationInfo {
		public JobOperations Operation;
		public string OperationLabel;
		public double OperationPctOfTotal;
		public double OperationPctRunningTotalStart;
		public double OperationPctRunningTotalEnd;

		public OperationInfo(JobOperations operation, string operLabel, double operPct, double operPctRunStart, double operPctRunEnd) {
			this.Operation = operation;
			this.OperationLabel = operLabel;
			this.OperationPctOfTotal = operPct;
			this.OperationPctRunningTotalStart = operPctRunStart;
			this.OperationPctRunningTotalEnd = operPctRunEnd;
		}
	}
}
