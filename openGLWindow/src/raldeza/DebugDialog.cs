/*
 * A modal dialog of five check boxes. Each box is exposed as a bool property that reads and writes
 * its Checked state directly, so a caller sets the properties before showing the dialog and reads
 * them back afterwards. The boxes are built in code by NewCheckBox, one per row. The OK and Cancel
 * buttons come from DialogFormBase and are moved into the bottom-right corner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace raldeza
{
    /// <summary>
    /// Ctrl+Shift+F8: the development switches (RandDOptions) of the material and tower checks.
    /// </summary>
    public class DebugDialog : DialogFormBase
    {
        private CheckBox cbTClassDownload;
        private CheckBox cbPMDAcroSharing;
        private CheckBox cbVT2Sharing;
        private CheckBox cbNoneRequiredTower;
        private CheckBox cbUnknownMaterialDownload;

        public DebugDialog()
        {
            this.cbTClassDownload = NewCheckBox("cbTClassDownload", "Allow T-class download", 0);
            this.cbPMDAcroSharing = NewCheckBox("cbPMDAcroSharing", "Allow PMD / Acro material sharing", 1);
            this.cbVT2Sharing = NewCheckBox("cbVT2Sharing", "Allow VT2 sharing", 2);
            this.cbNoneRequiredTower = NewCheckBox("cbNoneRequiredTower", "Allow no tower where one is required", 3);
            this.cbUnknownMaterialDownload = NewCheckBox("cbUnknownMaterialDownload", "Allow download with unknown material", 4);
            // ClientSize is set before the buttons are placed because their positions are computed
            // from it. Cancel lands at (253, 165) and OK 81 pixels to its left, at (172, 165).
            this.ClientSize = new Size(340, 200);
            this.bcCancel.Location = new Point(this.ClientSize.Width - 87, this.ClientSize.Height - 35);
            this.bcOK.Location = new Point(this.bcCancel.Left - 81, this.bcCancel.Top);
            this.Name = "DebugDialog";
            this.Text = "Debug";
        }

        /// <summary>
        /// Row n sits at y = 12 + 26n, so rows 0 to 4 run from y 12 to y 116. The tab index equals
        /// the row, so tabbing follows the rows from the top down.
        /// </summary>
        private CheckBox NewCheckBox(string name, string text, int row)
        {
            CheckBox cb = new CheckBox();
            cb.Name = name;
            cb.Text = text;
            cb.Location = new Point(16, 12 + row * 26);
            cb.Size = new Size(310, 22);
            cb.TabIndex = row;
            this.Controls.Add(cb);
            return cb;
        }

        public bool AllowTClassDownload
        {
            get { return cbTClassDownload.Checked; }
            set { cbTClassDownload.Checked = value; }
        }

        public bool AllowPMDAcroSharing
        {
            get { return cbPMDAcroSharing.Checked; }
            set { cbPMDAcroSharing.Checked = value; }
        }

        public bool AllowVT2Sharing
        {
            get { return cbVT2Sharing.Checked; }
            set { cbVT2Sharing.Checked = value; }
        }

        public bool AllowNoneRequiredTower
        {
            get { return cbNoneRequiredTower.Checked; }
            set { cbNoneRequiredTower.Checked = value; }
        }

        public bool AllowUnknownMaterialDownload
        {
            get { return cbUnknownMaterialDownload.Checked; }
            set { cbUnknownMaterialDownload.Checked = value; }
        }
    }
}
