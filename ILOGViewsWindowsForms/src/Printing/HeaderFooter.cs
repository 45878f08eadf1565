namespace ILOG.Views.Windows.Forms.Printing
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Three texts printed on each page of an <see cref="ExtendedPrintDocument"/>, at the left,
    /// the centre and the right. The patterns of this class in the texts are replaced when
    /// printing: <see cref="PagePattern"/> by the page number, <see cref="PagesPattern"/> by the
    /// number of pages, and so on.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public abstract class HeaderFooter : ICloneable
    {
        /// <summary>Replaced by the number of the page.</summary>
        public static readonly string PagePattern = "&Page";
        /// <summary>Replaced by the number of pages.</summary>
        public static readonly string PagesPattern = "&Pages";
        /// <summary>Replaced by the name of the document.</summary>
        public static readonly string DocumentPattern = "&Document";
        /// <summary>Replaced by the file of the document.</summary>
        public static readonly string FileNamePattern = "&File";
        /// <summary>Replaced by the author of the document.</summary>
        public static readonly string AuthorPattern = "&Author";
        /// <summary>Replaced by the date of printing.</summary>
        public static readonly string DatePattern = "&Date";

        /// <summary>
        /// Pixels (page units) between the texts and the printed area.
        /// </summary>
        const float _spacing = 8f;

        string _leftText;
        string _centerText;
        string _rightText;
        Font _leftFont = Control.DefaultFont;
        Font _centerFont = Control.DefaultFont;
        Font _rightFont = Control.DefaultFont;

        /// <summary>
        /// Creates empty texts.
        /// </summary>
        protected HeaderFooter()
        {
        }

        /// <summary>
        /// Creates the three texts; null leaves a place empty.
        /// </summary>
        protected HeaderFooter(string left, string center, string right)
        {
            _leftText = left;
            _centerText = center;
            _rightText = right;
        }

        /// <summary>Gets or sets the text printed at the left.</summary>
        public string LeftText
        {
            get { return _leftText; }
            set { _leftText = value; }
        }

        /// <summary>Gets or sets the text printed at the centre.</summary>
        public string CenterText
        {
            get { return _centerText; }
            set { _centerText = value; }
        }

        /// <summary>Gets or sets the text printed at the right.</summary>
        public string RightText
        {
            get { return _rightText; }
            set { _rightText = value; }
        }

        /// <summary>Gets or sets the font of the left text.</summary>
        public Font LeftFont
        {
            get { return _leftFont; }
            set { _leftFont = value == null ? Control.DefaultFont : value; }
        }

        /// <summary>Gets or sets the font of the centre text.</summary>
        public Font CenterFont
        {
            get { return _centerFont; }
            set { _centerFont = value == null ? Control.DefaultFont : value; }
        }

        /// <summary>Gets or sets the font of the right text.</summary>
        public Font RightFont
        {
            get { return _rightFont; }
            set { _rightFont = value == null ? Control.DefaultFont : value; }
        }

        /// <summary>
        /// Gets whether the three texts are empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(_leftText) && string.IsNullOrEmpty(_centerText)
                    && string.IsNullOrEmpty(_rightText);
            }
        }

        /// <summary>
        /// Gets the height the texts take on a page, in hundredths of an inch, with the space
        /// that separates them from the printed area.
        /// </summary>
        public float Height
        {
            get
            {
                if (IsEmpty)
                {
                    return 0f;
                }
                float height = Math.Max(_leftFont.GetHeight(100f),
                                        Math.Max(_centerFont.GetHeight(100f), _rightFont.GetHeight(100f)));
                return height + _spacing;
            }
        }

        /// <summary>
        /// Replaces the patterns of a text by the values of the document and of the page printed.
        /// </summary>
        public static string Expand(string text, ExtendedPrintDocument document)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // The number of pages goes first: its pattern holds the page pattern.
            text = text.Replace(PagesPattern, document == null ? "1" : document.PageCount.ToString());
            text = text.Replace(PagePattern, document == null ? "1" : (document.PageIndex + 1).ToString());
            text = text.Replace(DocumentPattern, document == null ? string.Empty : document.DocumentName);
            text = text.Replace(FileNamePattern, document == null || document.File == null ? string.Empty : document.File);
            text = text.Replace(AuthorPattern, document == null || document.Author == null ? string.Empty : document.Author);
            text = text.Replace(DatePattern, DateTime.Now.ToShortDateString());
            return text;
        }

        /// <summary>
        /// Prints the three texts in <paramref name="bounds"/>.
        /// </summary>
        public virtual void Print(Graphics g, Rectangle bounds, ExtendedPrintDocument document)
        {
            Print(g, (RectangleF)bounds, document);
        }

        /// <summary>
        /// Prints the three texts in <paramref name="bounds"/>, against its top for a header and
        /// its bottom for a footer.
        /// </summary>
        public virtual void Print(Graphics g, RectangleF bounds, ExtendedPrintDocument document)
        {
            PrintText(g, _leftText, _leftFont, bounds, StringAlignment.Near, document);
            PrintText(g, _centerText, _centerFont, bounds, StringAlignment.Center, document);
            PrintText(g, _rightText, _rightFont, bounds, StringAlignment.Far, document);
        }

        /// <summary>
        /// Gets the vertical alignment of the texts in the area given to Print.
        /// </summary>
        protected abstract StringAlignment LineAlignment { get; }

        void PrintText(Graphics g, string text, Font font, RectangleF bounds,
                       StringAlignment alignment, ExtendedPrintDocument document)
        {
            string s = Expand(text, document);
            if (s.Length == 0)
            {
                return;
            }
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = alignment;
                format.LineAlignment = LineAlignment;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags |= StringFormatFlags.NoWrap;
                g.DrawString(s, font, Brushes.Black, bounds, format);
            }
        }

        /// <summary>
        /// Describes the texts for a document: the non-empty texts, with the patterns replaced
        /// (the page being the first one), separated by commas.
        /// </summary>
        public string ToString(ExtendedPrintDocument document)
        {
            string result = string.Empty;
            foreach (string text in new string[] { _leftText, _centerText, _rightText })
            {
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }
                string s = Expand(text.Replace(PagesPattern, "?").Replace(PagePattern, "1"), document);
                result = result.Length == 0 ? s : result + ", " + s;
            }
            return result.Length == 0 ? ViewsResourceManager.GetString("Printing.none") : result;
        }

        /// <summary>
        /// Describes the texts as they are written.
        /// </summary>
        public override string ToString()
        {
            return (_leftText ?? string.Empty) + " | " + (_centerText ?? string.Empty) + " | "
                   + (_rightText ?? string.Empty);
        }

        /// <summary>
        /// Copies the texts and fonts.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// The texts printed at the top of each page.
    /// </summary>
    public class Header : HeaderFooter
    {
        /// <summary>Creates an empty header.</summary>
        public Header()
        {
        }

        /// <summary>Creates a header from its three texts; null leaves a place empty.</summary>
        public Header(string left, string center, string right)
            : base(left, center, right)
        {
        }

        /// <summary>A header is printed against the top of its area.</summary>
        protected override StringAlignment LineAlignment
        {
            get { return StringAlignment.Near; }
        }
    }

    /// <summary>
    /// The texts printed at the bottom of each page.
    /// </summary>
    public class Footer : HeaderFooter
    {
        /// <summary>Creates an empty footer.</summary>
        public Footer()
        {
        }

        /// <summary>Creates a footer from its three texts; null leaves a place empty.</summary>
        public Footer(string left, string center, string right)
            : base(left, center, right)
        {
        }

        /// <summary>A footer is printed against the bottom of its area.</summary>
        protected override StringAlignment LineAlignment
        {
            get { return StringAlignment.Far; }
        }
    }
}
