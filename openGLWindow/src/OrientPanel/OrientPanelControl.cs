using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;

namespace OrientPanel
{
    /// <summary>
    /// The Orientation tab's panel: turns the open STL about X, Y or Z by the angle chosen, scales
    /// it, and shows its size. It works while an STL is open (StlOpenEventHandler /
    /// StlCloseEventHandler).
    /// </summary>
    public class OrientPanelControl : UserControl
    {
        private StlSize _stlSize;
        private DisplayUnits _displayUnits;
        private ResourceManager _rmStr;

        private GroupBox gbRotate;
        private Label lblAngle;
        private ComboBox cbAngle;
        private Button bcRotateX;
        private Button bcRotateY;
        private Button bcRotateZ;
        private GroupBox gbScale;
        private Label lblScale;
        private TextBox tbScale;
        private Button bcScale;
        private Label lblSize;

        public OrientPanelControl()
        {
            InitializeComponent();
            _rmStr = RaldezaUtil.GetStringResources();
            // The controls stay off until StlOpenEventHandler.
            EnableControls(false);
        }

        private void InitializeComponent()
        {
            this.gbRotate = new GroupBox();
            this.lblAngle = new Label();
            this.cbAngle = new ComboBox();
            this.bcRotateX = new Button();
            this.bcRotateY = new Button();
            this.bcRotateZ = new Button();
            this.gbScale = new GroupBox();
            this.lblScale = new Label();
            this.tbScale = new TextBox();
            this.bcScale = new Button();
            this.lblSize = new Label();
            this.gbRotate.SuspendLayout();
            this.gbScale.SuspendLayout();
            this.SuspendLayout();

            this.gbRotate.Text = "Rotate";
            this.gbRotate.Location = new Point(4, 4);
            this.gbRotate.Size = new Size(200, 110);
            this.lblAngle.Text = "Angle:";
            this.lblAngle.Location = new Point(8, 24);
            this.lblAngle.Size = new Size(60, 20);
            this.cbAngle.Name = "cbAngle";
            this.cbAngle.Items.AddRange(new object[] { "90", "180", "270", "45", "-90" });
            this.cbAngle.Text = "90";
            this.cbAngle.Location = new Point(70, 22);
            this.cbAngle.Size = new Size(80, 21);
            this.bcRotateX.Name = "bcRotateX";
            this.bcRotateX.Text = "X";
            this.bcRotateX.Location = new Point(8, 60);
            this.bcRotateX.Size = new Size(56, 30);
            this.bcRotateX.Click += new EventHandler(this.bcRotate_Click);
            this.bcRotateY.Name = "bcRotateY";
            this.bcRotateY.Text = "Y";
            this.bcRotateY.Location = new Point(70, 60);
            this.bcRotateY.Size = new Size(56, 30);
            this.bcRotateY.Click += new EventHandler(this.bcRotate_Click);
            this.bcRotateZ.Name = "bcRotateZ";
            this.bcRotateZ.Text = "Z";
            this.bcRotateZ.Location = new Point(132, 60);
            this.bcRotateZ.Size = new Size(56, 30);
            this.bcRotateZ.Click += new EventHandler(this.bcRotate_Click);
            this.gbRotate.Controls.AddRange(new Control[] { this.lblAngle, this.cbAngle, this.bcRotateX, this.bcRotateY, this.bcRotateZ });

            this.gbScale.Text = "Scale";
            this.gbScale.Location = new Point(4, 120);
            this.gbScale.Size = new Size(200, 84);
            this.lblScale.Text = "Factor:";
            this.lblScale.Location = new Point(8, 24);
            this.lblScale.Size = new Size(60, 20);
            this.tbScale.Name = "tbScale";
            this.tbScale.Location = new Point(70, 22);
            this.tbScale.Size = new Size(60, 20);
            this.bcScale.Name = "bcScale";
            this.bcScale.Text = "Apply";
            this.bcScale.Location = new Point(136, 21);
            this.bcScale.Size = new Size(56, 23);
            this.bcScale.Click += new EventHandler(this.bcScale_Click);
            this.lblSize.Name = "lblSize";
            this.lblSize.Location = new Point(8, 54);
            this.lblSize.Size = new Size(186, 20);
            this.gbScale.Controls.AddRange(new Control[] { this.lblScale, this.tbScale, this.bcScale, this.lblSize });

            this.Controls.Add(this.gbRotate);
            this.Controls.Add(this.gbScale);
            this.Name = "OrientPanelControl";
            this.Size = new Size(210, 210);
            this.gbRotate.ResumeLayout(false);
            this.gbScale.ResumeLayout(false);
            this.gbScale.PerformLayout();
            this.ResumeLayout(false);
        }

        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                string type = subject.GetType().ToString();
                // The match is on the exact runtime type name, so subclasses and any other
                // subjects are ignored.
                if (type.Equals("commonnet.StlSize"))
                {
                    _stlSize = (StlSize)subject;
                    _stlSize.StlSizeChangeEvent += new StlSize.StlSizeEventHandler(this.StlSizeChangeHandler);
                    // Scale changes go to the same handler, since both only redraw the size label.
                    _stlSize.StlScaleChangeEvent += new StlSize.StlScaleEventHandler(this.StlSizeChangeHandler);
                }
                else if (type.Equals("commonnet.DisplayUnits"))
                {
                    _displayUnits = (DisplayUnits)subject;
                    _displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(this.StlSizeChangeHandler);
                }
            }
        }

        /// <summary>An STL was opened: the panel works on it.</summary>
        public void StlOpenEventHandler()
        {
            EnableControls(true);
            ReadSize();
        }

        /// <summary>The STL was closed.</summary>
        public void StlCloseEventHandler()
        {
            EnableControls(false);
            this.tbScale.Text = "";
            if (_stlSize != null)
            {
                // Sets the size to zero.
                _stlSize.SetSize(this, new float[3]);
            }
            PrinterPreview.PrinterPreviewControl.StaticSetStlSize(0f, 0f, 0f);
            // The groups are already disabled, so this clears the label.
            ShowSize();
        }

        private void EnableControls(bool enable)
        {
            this.gbRotate.Enabled = enable;
            this.gbScale.Enabled = enable;
        }

        /// <summary>
        /// Turns the STL about the axis of the button by the angle chosen (0 to 360; -360 to 0
        /// counts from 360).
        /// </summary>
        private void bcRotate_Click(object sender, EventArgs e)
        {
            float angle;
            if (!float.TryParse(this.cbAngle.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out angle))
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("Form1.InvalidRotationAngle"), StatusMsgType.BAD);
                return;
            }
            // Negative angles are counted from 360, so -90 becomes 270. -360 itself is not shifted
            // and is rejected below, as is 360.
            if (angle < 0 && angle > -360)
            {
                angle += 360;
            }
            if (angle < 0 || angle >= 360)
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("Form1.InvalidRotationAngle"), StatusMsgType.BAD);
                return;
            }
            // Any sender that is not the X or Y button is taken as Z.
            string axis = (sender == this.bcRotateX) ? "X" : (sender == this.bcRotateY) ? "Y" : "Z";
            // Parsed in the user's culture but sent in invariant form, so the engine always gets
            // '.' as the decimal point.
            Module1.doInsightCmd(String.Format("rotateSTL +{0} {1}", axis, angle.ToString(CultureInfo.InvariantCulture)), null, 0);
            Module1.doInsightCmd("view redraw force", null, 0);
            // The size is reread because a rotation changes the extents.
            ReadSize();
            if (ButtonPanelControl._buttons != null)
            {
                // Any slices made before the change no longer match the part.
                ButtonPanelControl._buttons.Source = PrintSource.STL;
                ButtonPanelControl._buttons.SlicesDeleted();
            }
        }

        private void bcScale_Click(object sender, EventArgs e)
        {
            float scale;
            // Accepted range is greater than 0 and less than 1e8.
            if (!float.TryParse(this.tbScale.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out scale)
                || scale <= 0f || scale >= 100000000f)
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("Form1.InvalidScaleFactor"), StatusMsgType.BAD);
                return;
            }
            if (_stlSize != null)
            {
                _stlSize.SetScale(this, scale, true);
            }
            ReadSize();
            if (ButtonPanelControl._buttons != null)
            {
                ButtonPanelControl._buttons.Source = PrintSource.STL;
                ButtonPanelControl._buttons.SlicesDeleted();
            }
        }

        // The engine's scale of the open STL into the StlSize subject (its size comes with the
        // engine's STL-size callback).
        private void ReadSize()
        {
            StringBuilder sb = new StringBuilder(100);
            // The engine writes its reply into sb, at most its 100-character capacity.
            Module1.doInsightCmd("set stlScale", sb, sb.Capacity);
            float scale;
            // An unreadable reply leaves the text box and the subject unchanged.
            if (float.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
            {
                // Shown in the user's culture, matching how bcScale_Click parses it.
                this.tbScale.Text = scale.ToString(CultureInfo.CurrentCulture);
                if (_stlSize != null)
                {
                    _stlSize.SetScale(this, scale, false);
                }
            }
            ShowSize();
        }

        private void StlSizeChangeHandler(object subj, object owner)
        {
            ShowSize();
        }

        private void ShowSize()
        {
            // Blank while either subject is missing or no STL is open (the scale group is
            // disabled).
            if (_stlSize == null || _displayUnits == null || !this.gbScale.Enabled)
            {
                this.lblSize.Text = "";
                return;
            }
            float[] size = _stlSize.Size;
            this.lblSize.Text = String.Format("{0:F2} x {1:F2} x {2:F2} {3}",
                _displayUnits.LengthToDisplayUnits(size[0]),
                _displayUnits.LengthToDisplayUnits(size[1]),
                _displayUnits.LengthToDisplayUnits(size[2]),
                _displayUnits.LocalizedUnits);
        }
    }
}
