/*
 * Shows a preventive-maintenance alert dialog that lists replaceable parts as radio-button and
 * label pairs in a table, with an info message and one button that closes it. The constructor
 * builds the designer layout and tints the title according to two product checks. It then rebuilds
 * the table with only the rows for the given printer class. Callers set the part label texts,
 * which dim each label and show its button, and then call the matching Enable methods, which
 * highlight and check a row only if its label holds text. An Enable call made before its text
 * setter tests whatever text the label already holds from resources.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using commonnet;
using System.Resources;

namespace RaldezaControls
{
    /// <summary>
    /// PMAlertForm is the UI for handling preventive maintenance procedures
    /// </summary>
    public class PMAlertForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Bold font shared by all six Enable methods to mark a part row that needs attention; it
        /// is created once in the constructor and assigned to labels rather than built per call.
        /// </summary>
        private Font _boldFont = null;

        #region Constructor Destructor
        /// <summary>
        /// Preventive Maintenance
        /// </summary>
        /// <param name="printerClass">Printer Class</param>
        public PMAlertForm(PrinterClass printerClass)
        {
            // Stays false until a printer-class branch finishes, so the finally block can tell a
            // normal exit from an exception thrown partway through construction.
            bool succeeded = false;
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                _boldFont = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0)));

                // set up the title bar color
                if (RaldezaUtil.IsCatalystEX())
                {
                    // Each branch picks one fixed, fully opaque title color; the two RaldezaUtil
                    // checks are tried in order, so if both were true only the first color
                    // applies, and the last branch covers every other case.
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(
                        ((System.Byte)(255)), ((System.Byte)(170)), ((System.Byte)(0)), ((System.Byte)(0)));
                    this.lblPMTitle.ForeColor = color;
                }
                else if (RaldezaUtil.IsDesignjet3D())
                {
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(
                        ((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(51)), ((System.Byte)(0)));
                    this.lblPMTitle.ForeColor = color;
                }
                else
                {
                    System.Drawing.Color color = System.Drawing.Color.FromArgb(
                        ((System.Byte)(255)), ((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(170)));
                    this.lblPMTitle.ForeColor = color;
                }

                // InitializeComponent places all six part rows in the table; clearing it here
                // removes them, so each branch below re-adds only the rows that apply, numbered
                // from row 0 with no gaps.
                tblCRU.Controls.Clear();

                // PrinterClass.Bot gets four rows: tip wipe, tip cover, extrusion tip and filament
                // switch.
                if (printerClass == PrinterClass.Bot)
                {
                    tblCRU.Controls.Add(this.rbTipWipe, 0, 0);
                    tblCRU.Controls.Add(this.lblTipWipe, 1, 0);

                    tblCRU.Controls.Add(this.rbTipCover, 0, 1);
                    tblCRU.Controls.Add(this.lblTipCover, 1, 1);

                    tblCRU.Controls.Add(this.rbExtrusionTip, 0, 2);
                    tblCRU.Controls.Add(this.lblExtrusionTip, 1, 2);

                    tblCRU.Controls.Add(this.rbFilamentSwitch, 0, 3);
                    tblCRU.Controls.Add(this.lblFilamentSwitch, 1, 3);

                    succeeded = true;
                }
                else if (printerClass == PrinterClass.Fortus)
                {
                    // This class shows only two rows, model and support extrusion tips; every
                    // other part control is left out of the table.
                    tblCRU.Controls.Add(this.rbModelExtrusionTip, 0, 0);
                    tblCRU.Controls.Add(this.lblModelExtrusionTip, 1, 0);

                    tblCRU.Controls.Add(this.rbSupportExtrusionTip, 0, 1);
                    tblCRU.Controls.Add(this.lblSupportExtrusionTip, 1, 1);

                    succeeded = true;
                }
                else
                {
                    // Any other printer class gets three rows that mix tip wipe with the model and
                    // support tips; only this branch sets RowCount, and the other branches keep
                    // the count loaded from resources.
                    tblCRU.RowCount = 4;

                    tblCRU.Controls.Add(this.rbTipWipe, 0, 0);
                    tblCRU.Controls.Add(this.lblTipWipe, 1, 0);

                    tblCRU.Controls.Add(this.rbModelExtrusionTip, 0, 1);
                    tblCRU.Controls.Add(this.lblModelExtrusionTip, 1, 1);

                    tblCRU.Controls.Add(this.rbSupportExtrusionTip, 0, 2);
                    tblCRU.Controls.Add(this.lblSupportExtrusionTip, 1, 2);

                    succeeded = true;
                }

            }
            finally
            {
                // Every branch sets succeeded, so this runs only when something above threw;
                // disposing here releases the handles and child controls already created before
                // the exception leaves the constructor.
                if (!succeeded)
                    Dispose();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // base.Dispose sits in the finally block so the form and its controls are still
            // released even if disposing the component container throws.
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion

        #region Public
        /// <summary>
        /// Label of the button for tip cover
        /// </summary>
        public string TipCoverText
        {
            // Write-only: stores the text, greys the label and shows the button, leaving the row
            // inactive until EnableTipCover runs; the other five part setters follow the same
            // pattern for their own rows.
            set
            {
                lblTipCover.Text = value;
                lblTipCover.Enabled = false;
                rbTipCover.Visible = true;
            }
        }

        /// <summary>
        /// Label of the button for tip wipe
        /// </summary>
        public string TipWipeText
        {
            set
            {
                lblTipWipe.Text = value;
                lblTipWipe.Enabled = false;
                rbTipWipe.Visible = true;
            }
        }

        /// <summary>
        /// Label of the button for extrusion tip
        /// </summary>
        public string ExtrusionTipText
        {
            set
            {
                lblExtrusionTip.Text = value;
                lblExtrusionTip.Enabled = false;
                rbExtrusionTip.Visible = true;
            }
        }

        /// <summary>
        /// Label of the button for filament switch
        /// </summary>
        public string FilamentSwitchText
        {
            set
            {
                lblFilamentSwitch.Text = value;
                lblFilamentSwitch.Enabled = false;
                rbFilamentSwitch.Visible = true;
            }
        }

        /// <summary>
        /// Label of the button for model extrusion tip
        /// </summary>
        public string ModelExtrusionTipText
        {
            set
            {
                lblModelExtrusionTip.Text = value;
                lblModelExtrusionTip.Enabled = false;
                rbModelExtrusionTip.Visible = true;
            }
        }

        /// <summary>
        /// Label of the button for support extrusion tip
        /// </summary>
        public string SupportExtrusionTipText
        {
            set
            {
                lblSupportExtrusionTip.Text = value;
                lblSupportExtrusionTip.Enabled = false;
                rbSupportExtrusionTip.Visible = true;
            }
        }

        /// <summary>
        /// The message in the info box
        /// </summary>
        public string ReplaceMsgText
        {
            set
            {
                // Only the message text changes; unlike the part setters, this touches no enabled
                // or visible state.
                this.lblReplaceMsg.Text = value;
            }
        }

        /// <summary>
        /// Enable the button for tip cover when
        /// the received alert's part type has tip cover
        /// and its associated count value is larger than 0
        /// </summary>
        public void EnableTipCover()
        {
            // A row is highlighted only when its label has text; an empty label leaves the row
            // greyed. Otherwise the label is enabled and made bold, and the button is enabled and
            // checked by code. Because AutoCheck is off, user clicks never change the check mark,
            // so the buttons act as indicators. The other five Enable methods repeat these steps
            // for their own rows.
            if (this.lblTipCover.Text.ToString().Length > 0)
            {
                lblTipCover.Enabled = true;
                lblTipCover.Font = this._boldFont;
                rbTipCover.Enabled = true;
                rbTipCover.Checked = true;
            }
        }

        /// <summary>
        /// Enable the button for tip wipe when
        /// the received alert's part type has tip wipe
        /// and its associated count value is larger than 0
        /// </summary>
        public void EnableTipWipe()
        {
            if (this.lblTipWipe.Text.ToString().Length > 0)
            {
                lblTipWipe.Enabled = true;
                lblTipWipe.Font = this._boldFont;
                rbTipWipe.Enabled = true;
                rbTipWipe.Checked = true;
            }
        }

        /// <summary>
        /// Enable the button for extrusion tip when
        /// the received alert's part type has extrusion tip
        /// and its associated count value is larger than 0
        /// </summary>
        public void EnableExtrusionTip()
        {
            if (this.lblExtrusionTip.Text.ToString().Length > 0)
            {
                lblExtrusionTip.Enabled = true;
                lblExtrusionTip.Font = this._boldFont;
                rbExtrusionTip.Enabled = true;
                rbExtrusionTip.Checked = true;
            }
        }

        /// <summary>
        /// Enable the button for filament switch when
        /// the received alert's part type has filament switch
        /// and its associated count value is larger than 0
        /// </summary>
        public void EnableFilamentSwitch()
        {
            if (this.lblFilamentSwitch.Text.ToString().Length > 0)
            {
                lblFilamentSwitch.Enabled = true;
                lblFilamentSwitch.Font = this._boldFont;
                rbFilamentSwitch.Enabled = true;
                rbFilamentSwitch.Checked = true;
            }
        }

        /// <summary>
        /// Enable the button for model extrusion tip when
        /// the received alert's part type has model extrusion tip
        /// and its associated count value is larger than 0
        /// </summary>
        public void EnableModelExtrusionTip()
        {
            if (this.lblModelExtrusionTip.Text.ToString().Length > 0)
            {
                lblModelExtrusionTip.Enabled = true;
                lblModelExtrusionTip.Font = this._boldFont;
                rbModelExtrusionTip.Enabled = true;
                rbModelExtrusionTip.Checked = true;
            }
        }

        /// <summary>
        /// Enable the button for support extrusion tip when
        /// the received alert's part type has support extrusion tip
        /// and its associated count value is larger than 0
        /// </summary>
        public void EnableSupportExtrusionTip()
        {
            if (this.lblSupportExtrusionTip.Text.ToString().Length > 0)
            {
                lblSupportExtrusionTip.Enabled = true;
                lblSupportExtrusionTip.Font = this._boldFont;
                rbSupportExtrusionTip.Enabled = true;
                rbSupportExtrusionTip.Checked = true;
            }
        }

        #endregion

        #region Form Designer
        // ///////////////////////// //
        // data controls

        private System.Windows.Forms.Label lblPMTitle;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblReplaceMsg;
        /// <summary>
        /// Two-column table: column 0 holds a part's radio button and column 1 its label, one part
        /// per row.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel tblCRU;
        private System.Windows.Forms.RadioButton rbTipCover;
        private System.Windows.Forms.RadioButton rbTipWipe;
        private System.Windows.Forms.RadioButton rbExtrusionTip;
        private System.Windows.Forms.RadioButton rbFilamentSwitch;
        private System.Windows.Forms.Label lblTipCover;
        private System.Windows.Forms.Label lblExtrusionTip;
        private System.Windows.Forms.Label lblTipWipe;
        private System.Windows.Forms.Label lblFilamentSwitch;
        private RadioButton rbModelExtrusionTip;
        private RadioButton rbSupportExtrusionTip;
        private Label lblModelExtrusionTip;
        private Label lblSupportExtrusionTip;

        /// <summary>
        /// Holds non-visual components; it starts null, and Dispose releases it only after it has
        /// been assigned.
        /// </summary>
        private System.ComponentModel.Container components = null;
        
        /// <summary>
        /// Text, size and position of each control come from the resource file through
        /// ApplyResources, so layout changes belong in the resources. Every radio button gets
        /// AutoCheck = false. btnOK is both AcceptButton and CancelButton with DialogResult.Cancel,
        /// so Enter, Esc and a click all end the dialog with a Cancel result.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PMAlertForm));
            this.lblPMTitle = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tblCRU = new System.Windows.Forms.TableLayoutPanel();
            this.lblFilamentSwitch = new System.Windows.Forms.Label();
            this.lblExtrusionTip = new System.Windows.Forms.Label();
            this.lblTipCover = new System.Windows.Forms.Label();
            this.lblTipWipe = new System.Windows.Forms.Label();
            this.rbTipWipe = new System.Windows.Forms.RadioButton();
            this.rbTipCover = new System.Windows.Forms.RadioButton();
            this.rbExtrusionTip = new System.Windows.Forms.RadioButton();
            this.rbFilamentSwitch = new System.Windows.Forms.RadioButton();
            this.rbModelExtrusionTip = new System.Windows.Forms.RadioButton();
            this.rbSupportExtrusionTip = new System.Windows.Forms.RadioButton();
            this.lblModelExtrusionTip = new System.Windows.Forms.Label();
            this.lblSupportExtrusionTip = new System.Windows.Forms.Label();
            this.lblReplaceMsg = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.tblCRU.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblPMTitle
            // 
            resources.ApplyResources(this.lblPMTitle, "lblPMTitle");
            this.lblPMTitle.Name = "lblPMTitle";
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel1.Controls.Add(this.tblCRU);
            this.panel1.Controls.Add(this.lblReplaceMsg);
            this.panel1.Name = "panel1";
            // 
            // tblCRU
            // 
            resources.ApplyResources(this.tblCRU, "tblCRU");
            this.tblCRU.Controls.Add(this.lblFilamentSwitch, 1, 3);
            this.tblCRU.Controls.Add(this.lblExtrusionTip, 1, 2);
            this.tblCRU.Controls.Add(this.lblTipCover, 1, 1);
            this.tblCRU.Controls.Add(this.lblTipWipe, 1, 0);
            this.tblCRU.Controls.Add(this.rbTipWipe, 0, 0);
            this.tblCRU.Controls.Add(this.rbTipCover, 0, 1);
            this.tblCRU.Controls.Add(this.rbExtrusionTip, 0, 2);
            this.tblCRU.Controls.Add(this.rbFilamentSwitch, 0, 3);
            this.tblCRU.Controls.Add(this.rbModelExtrusionTip, 0, 4);
            this.tblCRU.Controls.Add(this.rbSupportExtrusionTip, 0, 5);
            this.tblCRU.Controls.Add(this.lblModelExtrusionTip, 1, 4);
            this.tblCRU.Controls.Add(this.lblSupportExtrusionTip, 1, 5);
            this.tblCRU.Name = "tblCRU";
            // 
            // lblFilamentSwitch
            // 
            resources.ApplyResources(this.lblFilamentSwitch, "lblFilamentSwitch");
            this.lblFilamentSwitch.Name = "lblFilamentSwitch";
            // 
            // lblExtrusionTip
            // 
            resources.ApplyResources(this.lblExtrusionTip, "lblExtrusionTip");
            this.lblExtrusionTip.Name = "lblExtrusionTip";
            // 
            // lblTipCover
            // 
            resources.ApplyResources(this.lblTipCover, "lblTipCover");
            this.lblTipCover.Name = "lblTipCover";
            // 
            // lblTipWipe
            // 
            resources.ApplyResources(this.lblTipWipe, "lblTipWipe");
            this.lblTipWipe.Name = "lblTipWipe";
            // 
            // rbTipWipe
            // 
            this.rbTipWipe.AutoCheck = false;
            resources.ApplyResources(this.rbTipWipe, "rbTipWipe");
            this.rbTipWipe.Name = "rbTipWipe";
            this.rbTipWipe.TabStop = true;
            this.rbTipWipe.UseVisualStyleBackColor = true;
            // 
            // rbTipCover
            // 
            this.rbTipCover.AutoCheck = false;
            resources.ApplyResources(this.rbTipCover, "rbTipCover");
            this.rbTipCover.Name = "rbTipCover";
            this.rbTipCover.TabStop = true;
            this.rbTipCover.UseVisualStyleBackColor = true;
            // 
            // rbExtrusionTip
            // 
            this.rbExtrusionTip.AutoCheck = false;
            resources.ApplyResources(this.rbExtrusionTip, "rbExtrusionTip");
            this.rbExtrusionTip.Name = "rbExtrusionTip";
            this.rbExtrusionTip.TabStop = true;
            this.rbExtrusionTip.UseVisualStyleBackColor = true;
            // 
            // rbFilamentSwitch
            // 
            this.rbFilamentSwitch.AutoCheck = false;
            resources.ApplyResources(this.rbFilamentSwitch, "rbFilamentSwitch");
            this.rbFilamentSwitch.Name = "rbFilamentSwitch";
            this.rbFilamentSwitch.TabStop = true;
            this.rbFilamentSwitch.UseVisualStyleBackColor = true;
            // 
            // rbModelExtrusionTip
            // 
            this.rbModelExtrusionTip.AutoCheck = false;
            resources.ApplyResources(this.rbModelExtrusionTip, "rbModelExtrusionTip");
            this.rbModelExtrusionTip.Name = "rbModelExtrusionTip";
            this.rbModelExtrusionTip.TabStop = true;
            this.rbModelExtrusionTip.UseVisualStyleBackColor = true;
            // 
            // rbSupportExtrusionTip
            // 
            this.rbSupportExtrusionTip.AutoCheck = false;
            resources.ApplyResources(this.rbSupportExtrusionTip, "rbSupportExtrusionTip");
            this.rbSupportExtrusionTip.Name = "rbSupportExtrusionTip";
            this.rbSupportExtrusionTip.TabStop = true;
            this.rbSupportExtrusionTip.UseVisualStyleBackColor = true;
            // 
            // lblModelExtrusionTip
            // 
            resources.ApplyResources(this.lblModelExtrusionTip, "lblModelExtrusionTip");
            this.lblModelExtrusionTip.Name = "lblModelExtrusionTip";
            // 
            // lblSupportExtrusionTip
            // 
            resources.ApplyResources(this.lblSupportExtrusionTip, "lblSupportExtrusionTip");
            this.lblSupportExtrusionTip.Name = "lblSupportExtrusionTip";
            // 
            // lblReplaceMsg
            // 
            resources.ApplyResources(this.lblReplaceMsg, "lblReplaceMsg");
            this.lblReplaceMsg.Name = "lblReplaceMsg";
            // 
            // PMAlertForm
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnOK;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblPMTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "PMAlertForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tblCRU.ResumeLayout(false);
            this.tblCRU.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Closes the form explicitly, which also covers modeless display, where the button's
        /// DialogResult alone would not close it.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
