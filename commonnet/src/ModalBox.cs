/*
 * A fixed tool window with no control box or taskbar entry that shows a title and a message under
 * a wait cursor. The constructor fills both texts after building the controls, and Dispose frees
 * the designer's component container before disposing the base form.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.ExceptionServices;
namespace commonnet
{
	public class ModalBox : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Label lblMessage;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public ModalBox(string sTitle, string sMessage)
        {
            // If InitializeComponent or either text assignment throws, this flag stays false and
            // the finally block disposes the half-built form before the exception propagates.
            bool initializeCompleted = false;
            try
            {
                InitializeComponent();

                this.Text = sTitle;
                lblMessage.Text = sMessage;

                initializeCompleted = true;
            }
            finally
            {
                if (!initializeCompleted)
                    this.Dispose();
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    // Kept in finally so the base form is still disposed even if the container's
                    // Dispose throws.
                    base.Dispose(disposing);
                }
            }
            else
                base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModalBox));
            this.lblMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // ModalBox
            // 
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.lblMessage);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ModalBox";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);

        }
        #endregion
    }
}
