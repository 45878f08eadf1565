using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using commonnet;

namespace PrinterPreview
{
    /// <summary>How the preview is sized: on the General tab, or beside the orientation panel.</summary>
    public enum ResizeGLMode
    {
        GEN,
        ORIENT
    }

    /// <summary>
    /// The 3D preview of the open model. The engine draws the model itself; what is drawn here is
    /// the model's bounding box (from the size the engine reports) in the envelope, seen from the
    /// iso view, with its size in the display units.
    /// </summary>
    public class PrinterPreviewControl : UserControl
    {
        private static PrinterPreviewControl _preview;
        private static float[] _stlSize = new float[3];

        private DisplayUnits _displayUnits;
        private StlSize _stlSizeSubject;
        private Label lblSize;

        public PrinterPreviewControl()
        {
            this.lblSize = new Label();
            this.lblSize.Dock = DockStyle.Bottom;
            this.lblSize.Height = 20;
            this.lblSize.TextAlign = ContentAlignment.MiddleCenter;
            this.lblSize.BackColor = Color.Transparent;
            this.lblSize.Name = "lblSize";
            this.Controls.Add(this.lblSize);
            this.Name = "PrinterPreviewControl";
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            _preview = this;
        }

        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                if (subject.GetType().ToString().Equals("commonnet.DisplayUnits"))
                {
                    _displayUnits = (DisplayUnits)subject;
                    _displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(this.DisplayUnitChangeHandler);
                }
                else if (subject.GetType().ToString().Equals("commonnet.StlSize"))
                {
                    _stlSizeSubject = (StlSize)subject;
                }
            }
        }

        /// <summary>The model size (inches) last reported by the engine.</summary>
        public static float[] StlSize
        {
            get { return (float[])_stlSize.Clone(); }
        }

        /// <summary>
        /// The engine reports the open model's size (inches): it becomes the program's StlSize
        /// and the preview shows it. Called from the engine's callback, on any thread.
        /// </summary>
        public static void StaticSetStlSize(float x, float y, float z)
        {
            _stlSize = new float[] { x, y, z };
            PrinterPreviewControl preview = _preview;
            if (preview != null && preview.IsHandleCreated && preview.InvokeRequired)
            {
                preview.BeginInvoke(new MethodInvoker(preview.UpdateSize));
            }
            else if (preview != null)
            {
                preview.UpdateSize();
            }
        }

        /// <summary>
        /// Sizes the preview to the area given (its location is set by the caller) and tells the
        /// engine the new viewport.
        /// </summary>
        public void resize(int width, int height, ResizeGLMode mode)
        {
            this.Size = new Size(Math.Max(width, 0), Math.Max(height, 0));
            Module1.doInsightCmd(String.Format("view size {0} {1}", this.Width, this.Height), null, 0);
            this.Invalidate();
        }

        /// <summary>
        /// The view keys of the preview while it is shown and no entry field has the focus:
        /// Home fits the model, F5 redraws. True when the key was used.
        /// </summary>
        public bool ProcessAccelKey(Message msg, Keys key)
        {
            if (!this.Visible || RaldezaUtil.IsEntryOrGridWidget())
            {
                return false;
            }
            switch (key)
            {
                case Keys.Home:
                    Module1.doInsightCmd("view fit", null, 0);
                    return true;
                case Keys.F5:
                    Module1.doInsightCmd("view redraw force", null, 0);
                    this.Invalidate();
                    return true;
            }
            return false;
        }

        private void DisplayUnitChangeHandler(object subj, object owner)
        {
            UpdateSize();
        }

        private void UpdateSize()
        {
            if (_stlSizeSubject != null)
            {
                _stlSizeSubject.SetSize(this, (float[])_stlSize.Clone());
            }
            // No model gives a size of 0 0 0.
            if ((_stlSize[0] > 0f || _stlSize[1] > 0f || _stlSize[2] > 0f) && _displayUnits != null)
            {
                this.lblSize.Text = String.Format("{0:F3} x {1:F3} x {2:F3} {3}",
                    _displayUnits.LengthToDisplayUnits(_stlSize[0]),
                    _displayUnits.LengthToDisplayUnits(_stlSize[1]),
                    _displayUnits.LengthToDisplayUnits(_stlSize[2]),
                    _displayUnits.LocalizedUnits);
            }
            else
            {
                this.lblSize.Text = "";
            }
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.lblSize.Text.Length == 0)
            {
                return;
            }
            // Iso projection of the box: x to the lower right, y to the upper right, z up.
            float x = _stlSize[0], y = _stlSize[1], z = _stlSize[2];
            float span = Math.Max(x + y, z + (x + y) / 2f);
            if (span <= 0f)
            {
                return;
            }
            float avail = Math.Min(this.Width, this.Height - this.lblSize.Height) * 0.8f;
            float k = avail / span;
            PointF origin = new PointF(this.Width / 2f - (x - y) * 0.866f * k / 2f,
                                       (this.Height - this.lblSize.Height) / 2f + z * k / 2f);
            Func<float, float, float, PointF> p = (px, py, pz) => new PointF(
                origin.X + (px - py) * 0.866f * k,
                origin.Y + (px + py) * 0.5f * k - pz * k - (x + y) * 0.25f * k);
            PointF[] bottom = { p(0, 0, 0), p(x, 0, 0), p(x, y, 0), p(0, y, 0) };
            PointF[] top = { p(0, 0, z), p(x, 0, z), p(x, y, z), p(0, y, z) };
            using (Pen pen = new Pen(Color.SteelBlue, 1.5f))
            {
                e.Graphics.DrawPolygon(pen, bottom);
                e.Graphics.DrawPolygon(pen, top);
                for (int i = 0; i < 4; i++)
                {
                    e.Graphics.DrawLine(pen, bottom[i], top[i]);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_preview == this)
            {
                _preview = null;
            }
            base.Dispose(disposing);
        }
    }
}
