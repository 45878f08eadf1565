/*
 * Shows a camera image in a scrollable window that is hidden rather than closed, so one instance
 * serves repeated use. ShowZoomedImage and the Title setter can be called from any thread, because
 * each reroutes itself onto the UI thread through a stored delegate. While the form is hidden,
 * ShowZoomedImage only records the file name for GetImageFile. While it is visible, the file is
 * copied to tmpZoom.jpg in the same folder and the bitmap is loaded from that copy. The shown
 * bitmap is disposed when it is replaced, when the window is hidden and when the form is disposed.
 */
namespace PrinterServices
{
    using commonnet;
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Text;
    using System.Windows.Forms;

    public class CameraImageForm : Form
    {
        private Container components;
        private Panel panelZoomedPic;
        private PictureBox picBoxImage;
        private ResourceManager _rmStr;
        private ShowZoomedImageDelegate _showZoomedImageDelegate;
        private string _strImageFileName;
        private SetStringDelegate _setModelerNameDelegate;

        public CameraImageForm()
        {
            // If any step below throws, the finally block disposes the partly built form, and the
            // exception still propagates.
            bool initializationSucceeded = false;
            try {
                this.InitializeComponent();
                this._rmStr = RaldezaUtil.GetStringResources();
                this._showZoomedImageDelegate = new ShowZoomedImageDelegate(this.ShowZoomedImage);
                // When run on the UI thread, the lambda assigns Title again, so the setter takes
                // its non-Invoke branch and formats the text.
                this._setModelerNameDelegate = new SetStringDelegate(text => this.Title = text);
                initializationSucceeded = true;
            }
            finally
            {
                if (!initializationSucceeded)
                {
                    base.Dispose(true);
                }
            }
        }

        private void CameraImageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing becomes hiding: the bitmap is released and e.Cancel keeps this instance
            // alive for later calls.
            base.Visible = false;
            Bitmap image = (Bitmap) this.picBoxImage.Image;
            if (image != null)
            {
                this.picBoxImage.Image = null;
                image.Dispose();
            }
            e.Cancel = true;
        }

        private void CameraImageForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The try/finally ensures base disposal still happens even if releasing the components or
        /// the bitmap throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeResources();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        public string GetImageFile()
        {
            return this._strImageFileName;
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(CameraImageForm));
            this.panelZoomedPic = new Panel();
            this.picBoxImage = new PictureBox();
            this.panelZoomedPic.SuspendLayout();
            ((ISupportInitialize) this.picBoxImage).BeginInit();
            base.SuspendLayout();
            this.panelZoomedPic.Controls.Add(this.picBoxImage);
            this.panelZoomedPic.Dock = DockStyle.Fill;
            this.panelZoomedPic.Location = new Point(0, 0);
            this.panelZoomedPic.Name = "panelZoomedPic";
            this.panelZoomedPic.Size = new Size(0x419, 0x260);
            this.panelZoomedPic.TabIndex = 0;
            this.picBoxImage.Dock = DockStyle.Fill;
            this.picBoxImage.Location = new Point(0, 0);
            this.picBoxImage.Name = "picBoxImage";
            this.picBoxImage.Size = new Size(0x419, 0x260);
            this.picBoxImage.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picBoxImage.TabIndex = 0;
            this.picBoxImage.TabStop = false;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.AutoSize = true;
            this.BackgroundImageLayout = ImageLayout.Center;
            this.ClientSize = new Size(0x419, 0x260);
            base.Controls.Add(this.panelZoomedPic);
            this.Icon = (Icon) manager.GetObject("$this.Icon");
            this.Name = "CameraImageForm";
            this.Text = "Camera Image";
            base.FormClosing += new FormClosingEventHandler(this.CameraImageForm_FormClosing);
            base.Load += new EventHandler(this.CameraImageForm_Load);
            this.panelZoomedPic.ResumeLayout(false);
            ((ISupportInitialize) this.picBoxImage).EndInit();
            base.ResumeLayout(false);
        }

        public void SetImageFile(string sImageFileName)
        {
            this._strImageFileName = sImageFileName;
        }

        public void ShowZoomedImage(string sImageFileName)
        {
            // Invoke blocks the calling thread until the UI thread has run this method.
            if (base.InvokeRequired)
            {
                object[] args = new object[] { sImageFileName };
                base.Invoke(this._showZoomedImageDelegate, args);
            }
            else if (!base.Visible)
            {
                this.SetImageFile(sImageFileName);
            }
            else
            {
                // The old bitmap is disposed before the temp file is deleted, because a Bitmap
                // loaded from a file keeps it locked and the delete would fail.
                Bitmap image = (Bitmap) this.picBoxImage.Image;
                if (image != null)
                {
                    this.picBoxImage.Image = null;
                    image.Dispose();
                }
                FileInfo info = new FileInfo(sImageFileName);
                StringBuilder builder = new StringBuilder();
                // For example, C:\jobs\cam.jpg is copied to C:\jobs\tmpZoom.jpg. A failed delete
                // is only logged, since CopyTo with overwrite true replaces the file anyway.
                builder.AppendFormat(@"{0}\tmpZoom.jpg", info.DirectoryName);
                string path = builder.ToString();
                try
                {
                    File.Delete(path);
                }
                catch (Exception exception)
                {
                    Debug.WriteLine(string.Format("** Excep in ShowZoomedImage() --- deleting file <{0}> failed. [{1}] ", path, exception.ToString()));
                }
                try
                {
                    info.CopyTo(path, true);
                    // Loading from the copy leaves the caller's original file unlocked. Sizing the
                    // picture box and AutoScrollMinSize to the bitmap lets the panel scroll over
                    // images larger than the window, and any failure leaves the box empty.
                    Bitmap bitmap2 = new Bitmap(path, false);
                    this.picBoxImage.Image = bitmap2;
                    this.picBoxImage.Size = bitmap2.Size;
                    this.panelZoomedPic.AutoScrollMinSize = bitmap2.Size;
                }
                catch (Exception exception2)
                {
                    Debug.WriteLine(string.Format("** Excep in ShowZoomedImage() --- [{0}] ", exception2.ToString()));
                }
            }
        }

        public string Title
        {
            get
            {
                return base.Text;
            }
            set
            {
                if (base.InvokeRequired)
                {
                    object[] args = new object[] { value };
                    base.Invoke(this._setModelerNameDelegate, args);
                }
                else
                {
                    // Setting X yields text made of X, a space and the ZoomedImageTitle resource
                    // string, so the getter returns that full text rather than X.
                    base.Text = string.Format("{0} {1}", value, this._rmStr.GetString("PrinterServices.ZoomedImageTitle"));
                }
            }
        }

        private void DisposeResources()
        {
            // The bitmap is disposed but left assigned to the picture box, because the form itself
            // is being torn down.
            Container components = this.components;
            if (components != null)
            {
                components.Dispose();
            }
            Bitmap image = (Bitmap) this.picBoxImage.Image;
            if (image != null)
            {
                image.Dispose();
            }
        }

        private delegate void SetStringDelegate(string text);

        private delegate void ShowZoomedImageDelegate(string sImageFileName);
    }
}
