/*
 * An Options dialog built on DialogFormBase, whose OK and Cancel buttons it places at the bottom
 * right. The caller loads it with setDialogUnits, setCmbSaveLocation and setCmbSaveDir, shows it,
 * and reads the choices back with the matching get methods. The folder box and the Browse button
 * are enabled only while "In this folder" is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using commonnet;

namespace raldeza
{
    /// <summary>
    /// Tools > Options: the display units, and where processed CMB files are saved (beside the
    /// STL, or in a chosen folder).
    /// </summary>
    public class userOptions : DialogFormBase
    {
        private GroupBox gbUnits;
        private RadioButton rbInches;
        private RadioButton rbMM;
        private GroupBox gbCmbLocation;
        private RadioButton rbStlDir;
        private RadioButton rbCmbDir;
        private TextBox tbCmbDir;
        private Button bcBrowse;
        private FolderBrowserDialog folderBrowserDialog1;

        public userOptions()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.gbUnits = new GroupBox();
            this.rbInches = new RadioButton();
            this.rbMM = new RadioButton();
            this.gbCmbLocation = new GroupBox();
            this.rbStlDir = new RadioButton();
            this.rbCmbDir = new RadioButton();
            this.tbCmbDir = new TextBox();
            this.bcBrowse = new Button();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.gbUnits.SuspendLayout();
            this.gbCmbLocation.SuspendLayout();
            this.SuspendLayout();

            this.gbUnits.Text = "Display units";
            this.gbUnits.Location = new Point(12, 12);
            this.gbUnits.Size = new Size(376, 52);
            this.gbUnits.Controls.Add(this.rbInches);
            this.gbUnits.Controls.Add(this.rbMM);
            this.rbInches.Name = "rbInches";
            this.rbInches.Text = "Inches";
            this.rbInches.Location = new Point(16, 20);
            this.rbInches.Size = new Size(120, 22);
            this.rbMM.Name = "rbMM";
            this.rbMM.Text = "Millimeters";
            this.rbMM.Location = new Point(160, 20);
            this.rbMM.Size = new Size(140, 22);

            this.gbCmbLocation.Text = "Save CMB files";
            this.gbCmbLocation.Location = new Point(12, 76);
            this.gbCmbLocation.Size = new Size(376, 112);
            this.gbCmbLocation.Controls.Add(this.rbStlDir);
            this.gbCmbLocation.Controls.Add(this.rbCmbDir);
            this.gbCmbLocation.Controls.Add(this.tbCmbDir);
            this.gbCmbLocation.Controls.Add(this.bcBrowse);
            this.rbStlDir.Name = "rbStlDir";
            this.rbStlDir.Text = "In the folder of the STL file";
            this.rbStlDir.Location = new Point(16, 20);
            this.rbStlDir.Size = new Size(340, 22);
            this.rbCmbDir.Name = "rbCmbDir";
            this.rbCmbDir.Text = "In this folder:";
            this.rbCmbDir.Location = new Point(16, 46);
            this.rbCmbDir.Size = new Size(340, 22);
            this.rbCmbDir.CheckedChanged += new EventHandler(this.rbCmbDir_CheckedChanged);
            this.tbCmbDir.Name = "tbCmbDir";
            this.tbCmbDir.Location = new Point(34, 74);
            this.tbCmbDir.Size = new Size(250, 20);
            this.bcBrowse.Name = "bcBrowse";
            this.bcBrowse.Text = "Browse...";
            this.bcBrowse.Location = new Point(290, 72);
            this.bcBrowse.Size = new Size(75, 23);
            this.bcBrowse.Click += new EventHandler(this.bcBrowse_Click);

            this.ClientSize = new Size(400, 240);
            this.bcCancel.Location = new Point(this.ClientSize.Width - 87, this.ClientSize.Height - 35);
            this.bcOK.Location = new Point(this.bcCancel.Left - 81, this.bcCancel.Top);
            this.Controls.Add(this.gbUnits);
            this.Controls.Add(this.gbCmbLocation);
            this.Name = "userOptions";
            this.Text = "Options";
            this.gbUnits.ResumeLayout(false);
            this.gbCmbLocation.ResumeLayout(false);
            this.gbCmbLocation.PerformLayout();
            this.ResumeLayout(false);
        }

        public void setDialogUnits(string units)
        {
            // Only the exact string "mm" selects millimeters. Any other value, including null,
            // selects inches.
            this.rbMM.Checked = string.Equals(units, "mm");
            this.rbInches.Checked = !this.rbMM.Checked;
        }

        public string getDialogUnits()
        {
            return this.rbMM.Checked ? "mm" : "inches";
        }

        public void setCmbSaveDir(string dir)
        {
            this.tbCmbDir.Text = dir ?? "";
        }

        public string getCmbSaveDir()
        {
            return this.tbCmbDir.Text;
        }

        /// <summary>"STL" (beside the STL) or "DIR" (the folder given).</summary>
        public void setCmbSaveLocation(string location)
        {
            this.rbCmbDir.Checked = string.Equals(location, "DIR");
            this.rbStlDir.Checked = !this.rbCmbDir.Checked;
            // This is called directly because CheckedChanged fires only when Checked actually
            // changes. Loading "STL" onto an already unchecked button would otherwise leave the
            // folder controls' enabled state unset.
            rbCmbDir_CheckedChanged(this, EventArgs.Empty);
        }

        public string getCmbSaveLocation()
        {
            return this.rbCmbDir.Checked ? "DIR" : "STL";
        }

        private void rbCmbDir_CheckedChanged(object sender, EventArgs e)
        {
            this.tbCmbDir.Enabled = this.rbCmbDir.Checked;
            this.bcBrowse.Enabled = this.rbCmbDir.Checked;
        }

        private void bcBrowse_Click(object sender, EventArgs e)
        {
            // The browser starts at the typed folder, and a cancel leaves the text unchanged.
            this.folderBrowserDialog1.SelectedPath = this.tbCmbDir.Text;
            if (this.folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
            {
                this.tbCmbDir.Text = this.folderBrowserDialog1.SelectedPath;
            }
        }
    }
}
