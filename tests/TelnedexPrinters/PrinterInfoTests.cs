/*
 * Tests that the printer-information lookups answer for a listed printer type, refuse an unknown
 * one, and leave the session's printer type as it was. The class is in the shared "engine"
 * collection, so xUnit doesn't run it alongside the other tests of that collection. The
 * constructor reads the engine's modeler type into typeWas and sets the session's type to hana,
 * and Dispose writes the saved type back.
 */
using System;
using Telnedex;
using Telnedex.Insight;
using Telnedex.Insight.Interop;
using Telnedex.Printers;
using Xunit;

namespace Tests.TelnedexPrinters
{
    // PrinterInfo asks the engine stand-in (stubs/engine) about each printer type.
    [Collection("engine")]
    public class PrinterInfoTests : IDisposable
    {
        /// <summary>
        /// Takes the engine's reply to the "set modelerType" query; its capacity of 256 is passed
        /// as the size of the reply buffer.
        /// </summary>
        readonly System.Text.StringBuilder typeWas = new System.Text.StringBuilder(256);

        // The engine is shared by all tests of the process: other parts' tests leave it on
        // printer types this service layer doesn't list. Their type is put back after.
        public PrinterInfoTests()
        {
            // Sent with no value, the command reads the current type into typeWas; Dispose sends
            // it back with a value to restore it.
            Module1.doInsightCmd("set modelerType", typeWas, typeWas.Capacity);
            InsightAPI.API.Vars.PrinterType = PrinterTypes.hana;
        }

        /// <summary>
        /// The saved type is wrapped in braces so that it goes back to the engine as one value.
        /// </summary>
        public void Dispose() => Module1.doInsightCmd("set modelerType {" + typeWas + "}", null, 0);

        [Fact]
        public void PrinterTypeHasEnvelopeAndPrintSettings()
        {
            PrinterTypes type = PrinterTypes.quantum;
            // quantum must be a key of the type list and must have a build envelope with positive
            // width, depth and height.
            Assert.Contains(type, PrinterInfo.PrinterTypeList.Keys);
            BuildEnvelope env = PrinterInfo.GetBuildEnvelope(type);
            Assert.True(env.Width > 0 && env.Depth > 0 && env.Height > 0);

            float defaultHeight;
            // Each default returned through the out parameter must be one of the choices listed
            // for the same type.
            var heights = PrinterInfo.GetSliceHeightList(type, out defaultHeight);
            Assert.Contains(defaultHeight, heights);
            SupportTypes defaultSupport;
            var supports = PrinterInfo.GetSupportTypeList(type, out defaultSupport);
            Assert.Contains(defaultSupport, supports.Keys);
            PartInteriorStyles defaultInterior;
            var interiors = PrinterInfo.GetPartInteriorStyleList(type, out defaultInterior);
            Assert.Contains(defaultInterior, interiors.Keys);
        }

        [Fact]
        public void UnsupportedTypeIsRefused()
        {
            float h;
            // Assert.Throws only passes when the exception is exactly System.Exception, not a
            // subclass of it.
            Assert.Throws<Exception>(() => PrinterInfo.GetSliceHeightList(PrinterTypes.Unknown, out h));
        }

        [Fact]
        public void ConnexEnvelopeIsFixedAndTypeRestored()
        {
            PrinterTypes before = InsightAPI.API.Vars.PrinterType;
            // Connex is expected to give a fixed envelope of 19.3 by 15.4 by 7.9 with no X gutter,
            // and asking for it must not leave Vars.PrinterType changed.
            BuildEnvelope env = PrinterInfo.GetBuildEnvelope(PrinterTypes.Connex);
            Assert.Equal((19.3, 15.4, 7.9, 0.0), (env.Width, env.Depth, env.Height, env.GutterX));
            Assert.Equal(before, InsightAPI.API.Vars.PrinterType);
        }
    }
}
