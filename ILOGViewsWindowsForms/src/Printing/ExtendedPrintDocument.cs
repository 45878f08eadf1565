namespace ILOG.Views.Windows.Forms.Printing
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;

    /// <summary>
    /// A print document made of several pages, each with a header, a footer and an optional
    /// frame around its content. Derived documents print each page's content in
    /// <see cref="OnPrintPageContent"/> within <see cref="ClientPrintingArea"/>, and tell the
    /// number of pages with <see cref="SetPages"/>.
    /// </summary>
    [ToolboxItem(true)]
    [Description("A print document with headers, footers and several pages.")]
    public class ExtendedPrintDocument : PrintDocument
    {
        /// <summary>
        /// Hundredths of an inch between the header, the frame and the footer.
        /// </summary>
        const float _spacing = 4f;

        Header _header;
        Footer _footer;
        bool _isOverThenDownOrder = true;
        bool _mustPrintFrame;
        string _file;
        string _author;
        int _pageIndex;
        int _pageCount = 1;
        RectangleF _clientPrintingArea = RectangleF.Empty;
        RectangleF _frameSize = RectangleF.Empty;
        bool _printing;

        /// <summary>
        /// Creates a document of one page, without header or footer.
        /// </summary>
        public ExtendedPrintDocument()
        {
        }

        /// <summary>Gets or sets the header printed on each page; null for none.</summary>
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("The header printed on each page.")]
        public Header Header
        {
            get { return _header; }
            set { _header = value; }
        }

        /// <summary>Gets or sets the footer printed on each page; null for none.</summary>
        [Category("Appearance")]
        [DefaultValue(null)]
        [Description("The footer printed on each page.")]
        public Footer Footer
        {
            get { return _footer; }
            set { _footer = value; }
        }

        /// <summary>
        /// Gets or sets whether pages run across first (over then down) or down first.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether the pages are printed over then down.")]
        public bool IsOverThenDownOrder
        {
            get { return _isOverThenDownOrder; }
            set { _isOverThenDownOrder = value; }
        }

        /// <summary>Gets or sets whether a frame is drawn around the content of each page.</summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Indicates whether a frame is drawn around the content of the pages.")]
        public bool MustPrintFrame
        {
            get { return _mustPrintFrame; }
            set { _mustPrintFrame = value; }
        }

        /// <summary>Gets or sets the file of the document, for the file pattern.</summary>
        [Category("Data")]
        [DefaultValue(null)]
        [Description("The file of the document.")]
        public string File
        {
            get { return _file; }
            set { _file = value; }
        }

        /// <summary>Gets or sets the author of the document, for the author pattern.</summary>
        [Category("Data")]
        [DefaultValue(null)]
        [Description("The author of the document.")]
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        /// <summary>Gets the index of the page being printed, from 0.</summary>
        [Browsable(false)]
        public int PageIndex
        {
            get { return _pageIndex; }
        }

        /// <summary>Gets the number of pages.</summary>
        [Browsable(false)]
        public int PageCount
        {
            get { return _pageCount; }
        }

        /// <summary>
        /// Sets the number of pages of the document.
        /// </summary>
        protected void SetPages(int count)
        {
            if (count < 1)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            _pageCount = count;
        }

        /// <summary>
        /// Gets the area where the content of a page is printed: the margins of the page less the
        /// header and the footer, in hundredths of an inch.
        /// </summary>
        [Browsable(false)]
        public RectangleF ClientPrintingArea
        {
            get
            {
                if (_printing)
                {
                    return _clientPrintingArea;
                }
                return ComputeClientArea(GetMarginBounds(DefaultPageSettings));
            }
        }

        /// <summary>
        /// Gets or sets the frame drawn around the content of the page being printed.
        /// </summary>
        [Browsable(false)]
        public RectangleF FrameSize
        {
            get { return _printing ? _frameSize : ClientPrintingArea; }
            set { _frameSize = value; }
        }

        static RectangleF GetMarginBounds(PageSettings settings)
        {
            Rectangle page = settings.Bounds;
            Margins margins = settings.Margins;
            return new RectangleF(page.Left + margins.Left, page.Top + margins.Top,
                                  page.Width - margins.Left - margins.Right,
                                  page.Height - margins.Top - margins.Bottom);
        }

        RectangleF ComputeClientArea(RectangleF marginBounds)
        {
            RectangleF area = marginBounds;
            if (_header != null && !_header.IsEmpty)
            {
                float h = _header.Height + _spacing;
                area.Y += h;
                area.Height -= h;
            }
            if (_footer != null && !_footer.IsEmpty)
            {
                area.Height -= _footer.Height + _spacing;
            }
            area.Height = Math.Max(0, area.Height);
            return area;
        }

        /// <summary>
        /// Starts printing from the first page.
        /// </summary>
        protected override void OnBeginPrint(PrintEventArgs e)
        {
            base.OnBeginPrint(e);
            _pageIndex = 0;
        }

        /// <summary>
        /// Prints a page: content, frame, header and footer; more pages follow until the last.
        /// </summary>
        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            RectangleF margins = e.MarginBounds;
            _clientPrintingArea = ComputeClientArea(margins);
            _frameSize = _clientPrintingArea;
            _printing = true;
            try
            {
                Graphics g = e.Graphics;
                // The content goes first: the first page's content tells the number of pages
                // that the header and footer print.
                OnPrintPageContent(e);
                if (_mustPrintFrame)
                {
                    RectangleF frame = _frameSize;
                    g.DrawRectangle(Pens.Black, frame.X, frame.Y, frame.Width, frame.Height);
                }
                if (_header != null && !_header.IsEmpty)
                {
                    _header.Print(g, new RectangleF(margins.X, margins.Y, margins.Width, _header.Height), this);
                }
                if (_footer != null && !_footer.IsEmpty)
                {
                    _footer.Print(g, new RectangleF(margins.X, margins.Bottom - _footer.Height,
                                                    margins.Width, _footer.Height), this);
                }
            }
            finally
            {
                _printing = false;
            }
            _pageIndex++;
            e.HasMorePages = !e.Cancel && _pageIndex < _pageCount;
        }

        /// <summary>
        /// Prints the content of the page <see cref="PageIndex"/> within
        /// <see cref="ClientPrintingArea"/>.
        /// </summary>
        protected virtual void OnPrintPageContent(PrintPageEventArgs e)
        {
        }
    }
}
