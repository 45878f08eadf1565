/*
 * Edits the left, centre and right texts of a header or footer and a font for each, in one dialog
 * with three columns. The three arrays share one index: 0 for left, 1 for centre and 2 for right.
 * Each pattern button inserts its pattern into whichever text box last had focus. Each font button
 * stores its column index in its Tag, so one handler serves all three columns. The public
 * properties read the text boxes and the font array directly, so their values can be set before
 * the dialog is shown and read after it closes.
 */
namespace ILOG.Views.Windows.Forms.Printing
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Edits the three texts of a header or footer and their fonts. Buttons insert the patterns
    /// (page, number of pages, date, document, file, author) at the caret of the text being
    /// edited.
    /// </summary>
    public class CustomizeHeaderFooter : Form
    {
        /// <summary>
        /// The text boxes by column; the constructor fills them, so they exist before any property
        /// is used.
        /// </summary>
        readonly TextBox[] _sections = new TextBox[3];
        /// <summary>
        /// Each column starts with the default font, so the font getters never return null even if
        /// no font was ever set.
        /// </summary>
        readonly Font[] _fonts = new Font[] { Control.DefaultFont, Control.DefaultFont, Control.DefaultFont };
        /// <summary>
        /// The box that pattern buttons write into; the Enter handler updates it each time a box
        /// gains focus.
        /// </summary>
        TextBox _lastFocused;

        /// <summary>
        /// Creates the dialog with empty texts.
        /// </summary>
        public CustomizeHeaderFooter()
        {
            string[] titles = new string[] { "Left section", "Center section", "Right section" };
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(480, 200);

            FlowLayoutPanel patterns = new FlowLayoutPanel();
            patterns.Bounds = new Rectangle(8, 8, 464, 30);
            AddPatternButton(patterns, "Page", HeaderFooter.PagePattern);
            AddPatternButton(patterns, "Pages", HeaderFooter.PagesPattern);
            AddPatternButton(patterns, "Date", HeaderFooter.DatePattern);
            AddPatternButton(patterns, "Document", HeaderFooter.DocumentPattern);
            AddPatternButton(patterns, "File", HeaderFooter.FileNamePattern);
            AddPatternButton(patterns, "Author", HeaderFooter.AuthorPattern);
            Controls.Add(patterns);

            for (int i = 0; i < 3; i++)
            {
                // Each column is 148 pixels wide with an 8-pixel gap; for example, i = 2 gives x =
                // 320 and a right edge of 468, which fits in the 480-pixel client width.
                int x = 8 + i * 156;
                Label label = new Label();
                label.Text = titles[i];
                label.Bounds = new Rectangle(x, 46, 148, 16);
                TextBox box = new TextBox();
                box.Multiline = true;
                box.Bounds = new Rectangle(x, 64, 148, 60);
                box.Enter += new EventHandler(SectionEnter);
                Button font = new Button();
                font.Text = "Font...";
                // Stores the column index so that FontClick knows which font and which box to
                // change.
                font.Tag = i;
                font.Bounds = new Rectangle(x, 128, 80, 24);
                font.Click += new EventHandler(FontClick);
                _sections[i] = box;
                Controls.Add(label);
                Controls.Add(box);
                Controls.Add(font);
            }
            // Until the user enters a box, a pattern click goes to the left section.
            _lastFocused = _sections[0];

            Button ok = new Button();
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            ok.Bounds = new Rectangle(312, 166, 75, 24);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.Bounds = new Rectangle(396, 166, 75, 24);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        void AddPatternButton(Control parent, string text, string pattern)
        {
            Button button = new Button();
            button.Text = text;
            // Stores the pattern string that PatternClick inserts.
            button.Tag = pattern;
            button.AutoSize = true;
            button.Click += new EventHandler(PatternClick);
            parent.Controls.Add(button);
        }

        void SectionEnter(object sender, EventArgs e)
        {
            _lastFocused = (TextBox)sender;
        }

        void PatternClick(object sender, EventArgs e)
        {
            // Setting SelectedText replaces the selected text, or inserts at the caret when
            // nothing is selected. Focus then returns the caret to the box, because clicking the
            // button took focus away.
            _lastFocused.SelectedText = (string)((Button)sender).Tag;
            _lastFocused.Focus();
        }

        void FontClick(object sender, EventArgs e)
        {
            int i = (int)((Button)sender).Tag;
            using (FontDialog dialog = new FontDialog())
            {
                // The dialog opens on the column's current font. If the user cancels, neither the
                // array nor the box changes.
                dialog.Font = _fonts[i];
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _fonts[i] = dialog.Font;
                    _sections[i].Font = dialog.Font;
                }
            }
        }

        /// <summary>Gets or sets the left text.</summary>
        public string LeftSection
        {
            get { return _sections[0].Text; }
            set { _sections[0].Text = value; }
        }

        /// <summary>Gets or sets the centre text.</summary>
        public string CenterSection
        {
            get { return _sections[1].Text; }
            set { _sections[1].Text = value; }
        }

        /// <summary>Gets or sets the right text.</summary>
        public string RightSection
        {
            get { return _sections[2].Text; }
            set { _sections[2].Text = value; }
        }

        /// <summary>Gets or sets the font of the left text.</summary>
        public Font LeftFont
        {
            get { return _fonts[0]; }
            // Goes through SetFont so the stored font and the text box's displayed font stay the
            // same.
            set { SetFont(0, value); }
        }

        /// <summary>Gets or sets the font of the centre text.</summary>
        public Font CenterFont
        {
            get { return _fonts[1]; }
            set { SetFont(1, value); }
        }

        /// <summary>Gets or sets the font of the right text.</summary>
        public Font RightFont
        {
            get { return _fonts[2]; }
            set { SetFont(2, value); }
        }

        void SetFont(int i, Font font)
        {
            // A null font falls back to the default font, keeping the rule that a stored font is
            // never null.
            _fonts[i] = font == null ? Control.DefaultFont : font;
            _sections[i].Font = _fonts[i];
        }
    }
}
