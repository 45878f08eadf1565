/*
 * Single entry point to the variable, STL, CMB, job and printer interfaces, plus a settable UI
 * culture.
 */
using Telnedex.Insight;

namespace Telnedex.Insight.Interop
{
    public interface IInsightAPI
    {
        IInsightVars Vars { get; }
        IInsightSTL STL { get; }
        IInsightCMB CMB { get; }
        IInsightJob Job { get; }
        IInsightPrinter Printer { get; }
        System.Globalization.CultureInfo UICulture { get; set; }
    }
}
