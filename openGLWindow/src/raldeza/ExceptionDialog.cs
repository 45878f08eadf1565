/*
 * Shows an error's text in a modal window. The private constructor builds every control in code,
 * and the static Show creates the window, shows it and disposes it. Anchors let the text box grow
 * with the window while the buttons stay in the bottom corners. Close is both the accept and the
 * cancel button, so Enter and Esc close the window as well.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace raldeza
{
    /// <summary>
    /// The fatal-error window: a preamble, the error's full text and a button that copies it to
    /// the clipboard.
    /// </summary>
    public class ExceptionDialog : Form
    {
        private Label lblPreamble;
        private TextBox tbDetails;
        private Button bcCopy;
        private Button bcClose;

        private ExceptionDialog(string title, string preamble, string text, Assembly assembly)
        {
            this.lblPreamble = new Label();
            this.tbDetails = new TextBox();
            this.bcCopy = new Button();
            this.bcClose = new Button();
            this.SuspendLayout();

            this.lblPreamble.Text = preamble;
            this.lblPreamble.Location = new Point(12, 12);
            this.lblPreamble.Size = new Size(476, 48);
            this.lblPreamble.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            // With no assembly, the text is shown as given. With one, the first line is the
            // assembly's name and version, then comes a blank line, then the text with each "\n"
            // replaced by Environment.NewLine, because a multiline TextBox breaks lines only at
            // the full newline sequence.
            AssemblyName name = (assembly != null) ? assembly.GetName() : null;
            this.tbDetails.Text = (name != null)
                ? String.Format("{0} {1}{2}{2}{3}", name.Name, name.Version, Environment.NewLine, text.Replace("\n", Environment.NewLine))
                : text;
            this.tbDetails.Multiline = true;
            this.tbDetails.ReadOnly = true;
            this.tbDetails.ScrollBars = ScrollBars.Both;
            this.tbDetails.WordWrap = false;
            this.tbDetails.Location = new Point(12, 64);
            this.tbDetails.Size = new Size(476, 220);
            this.tbDetails.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            this.bcCopy.Text = "Copy Text";
            this.bcCopy.Location = new Point(12, 294);
            this.bcCopy.Size = new Size(90, 23);
            this.bcCopy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.bcCopy.Click += new EventHandler(this.bcCopy_Click);

            this.bcClose.Text = "Close";
            // Giving the button a DialogResult makes a click close the modal window without any
            // click handler.
            this.bcClose.DialogResult = DialogResult.OK;
            this.bcClose.Location = new Point(413, 294);
            this.bcClose.Size = new Size(75, 23);
            this.bcClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            this.ClientSize = new Size(500, 328);
            this.Controls.Add(this.lblPreamble);
            this.Controls.Add(this.tbDetails);
            this.Controls.Add(this.bcCopy);
            this.Controls.Add(this.bcClose);
            this.AcceptButton = this.bcClose;
            this.CancelButton = this.bcClose;
            this.Text = title;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        /// <summary>Shows the error and returns when the user closes the window.</summary>
        public static void Show(string title, string preamble, string text, Assembly assembly)
        {
            // The using block disposes the form after ShowDialog returns, because a form shown
            // modally is hidden, not disposed, when it closes.
            using (ExceptionDialog dlg = new ExceptionDialog(title, preamble, text, assembly))
            {
                dlg.ShowDialog();
            }
        }

        private void bcCopy_Click(object sender, EventArgs e)
        {
            // The whole text of the box is copied, including the name and version line when one
            // was added.
            Clipboard.SetText(this.tbDetails.Text);
        }
    }
}
