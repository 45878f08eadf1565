using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ILOG.Views.Windows.Forms.Printing;
using Xunit;

namespace Tests.ILOGViewsWindowsForms
{
    public class PrintingTests
    {
        /// <summary>Records the texts a footer prints on each page.</summary>
        class RecordingFooter : Footer
        {
            public readonly List<string> Printed = new List<string>();
            public RecordingFooter(string center) : base(null, center, null) { }
            public override void Print(Graphics g, RectangleF bounds, ExtendedPrintDocument document)
            {
                Printed.Add(HeaderFooter.Expand(CenterText, document));
                base.Print(g, bounds, document);
            }
        }

        /// <summary>
        /// A two-page document. No printer is installed here, so the pages are printed the way
        /// a print controller does it, on a bitmap.
        /// </summary>
        class TwoPageDocument : ExtendedPrintDocument
        {
            public readonly List<RectangleF> Areas = new List<RectangleF>();

            protected override void OnPrintPageContent(PrintPageEventArgs e)
            {
                SetPages(2);
                Areas.Add(ClientPrintingArea);
                e.Graphics.DrawString("page " + PageIndex, Control.DefaultFont, Brushes.Black, ClientPrintingArea);
            }

            public int PrintOnBitmap(Rectangle margins)
            {
                int pages = 0;
                using (var bitmap = new Bitmap(850, 1100))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    OnBeginPrint(new PrintEventArgs());
                    PrintPageEventArgs e;
                    do
                    {
                        e = new PrintPageEventArgs(g, margins, new Rectangle(0, 0, 850, 1100), null);
                        OnPrintPage(e);
                        pages++;
                    } while (e.HasMorePages);
                }
                return pages;
            }
        }

        // The job: a document prints its pages with the header above and the footer below the
        // content, the page patterns replaced by the page numbers.
        [Fact]
        public void PrintsPagesWithHeaderAndFooter()
        {
            var footer = new RecordingFooter("Page " + HeaderFooter.PagePattern + " of " + HeaderFooter.PagesPattern);
            var doc = new TwoPageDocument { DocumentName = "Plan", Footer = footer, MustPrintFrame = true };
            doc.Header = new Header(HeaderFooter.DocumentPattern, null, HeaderFooter.DatePattern);
            var margins = new Rectangle(100, 100, 650, 900);

            Assert.Equal(2, doc.PrintOnBitmap(margins));
            Assert.Equal(new[] { "Page 1 of 2", "Page 2 of 2" }, footer.Printed);
            RectangleF area = doc.Areas[1];
            Assert.Equal(margins.Top + doc.Header.Height + 4, area.Top, 1);
            Assert.Equal(margins.Bottom - footer.Height - 4, area.Bottom, 1);
            Assert.Equal("Plan", HeaderFooter.Expand(HeaderFooter.DocumentPattern, doc));
        }

        // Without header and footer the content takes the whole area inside the margins; an
        // empty header takes no room.
        [Fact]
        public void ContentTakesTheMarginsWithoutHeaderOrFooter()
        {
            var doc = new TwoPageDocument { Header = new Header() };
            doc.PrintOnBitmap(new Rectangle(50, 60, 700, 800));
            Assert.Equal(new RectangleF(50, 60, 700, 800), doc.Areas[0]);
        }

        // The page setup dialog loads its layout and names the margin unit of the region.
        [Fact]
        public void PageSetupDialogShowsTheMarginUnit()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try
            {
                using (var dialog = new DocumentPageSetupDialog())
                {
                    Assert.Equal("Margins (inches)", dialog.Controls.Find("_marginGroupBox", true).Single().Text);
                    Assert.Equal(new Size(420, 378), dialog.ClientSize);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
