/*
 * Defines an empty help window whose only setup is the designer code, which sets DPI scaling, a
 * 284 by 238 client area and the title.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace OBDAVIA.UI
{
    public class HelpForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        public HelpForm()
        {
          
            InitializeComponent();
        }

       protected override void Dispose(bool disposing)
        {
            // Nothing assigns components here, so it stays null and only the base form's dispose
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // HelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(284, 238);
            this.Name = "HelpForm";
            this.Text = "HelpForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
