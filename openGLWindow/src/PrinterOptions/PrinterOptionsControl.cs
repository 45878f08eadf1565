using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;
using ButtonPanel;
using commonnet;

namespace PrinterOptions
{
    /// <summary>
    /// The processing options of the General tab: layer resolution, model interior, support
    /// fill and copies for the open STL, with its size and scale. The options are the engine's
    /// variables (sliceHeight, partInteriorStyle, supportType); the modes offered are the ones the
    /// engine allows for the current printer type. It owns the StlSize and LayerResolution
    /// subjects. A layer resolution that the packed parts don't share clears the pack, after
    /// asking, through the pack events the packing control answers (PrinterOptionsEvents, kept
    /// with the packing control).
    /// </summary>
    public class PrinterOptionsControl : UserControl
    {
        /// <summary>This control's section of the main window's settings file.</summary>
        [Serializable]
        private class PrinterOptionsSettings
        {
            public string SliceHeight;
            public string PartInterior;
            public string SupportFill;
        }

        /// <summary>
        /// Exclusive upper bound for a typed scale; ValidateScale accepts only values strictly
        /// between 0 and this.
        /// </summary>
        private const float MaxScale = 100000000f;

        private StlSize _stlSize = new StlSize();
        private LayerResolution _layerResolution = new LayerResolution();
        private DisplayUnits _displayUnits;
        private ModelerInfo _modelerInfo;
        private ResourceManager _rmStr;
        /// <summary>
        /// While true, StlSizeChange only records that a refresh is owed. Any number of deferred
        /// calls collapse into one run when the flag is cleared.
        /// </summary>
        private bool _deferStlSizeChange;
        private bool _stlSizeChangeDeferred;
        private bool _filling;
        /// <summary>
        /// An empty option means no value has been read or set yet; SendOptions then leaves the
        /// engine's own value alone.
        /// </summary>
        private string _partInterior = "";
        private string _supportFill = "";
        private string _sliceHeight = "";

        private GroupBox gbOptions;
        private Label lblLayerRes;
        private ComboBox cbLayerRes;
        private Label lblInterior;
        private ComboBox cbInterior;
        private Label lblSupport;
        private ComboBox cbSupport;
        private Label lblCopies;
        private NumericUpDown nudCopies;
        private GroupBox gbStl;
        private Label lblScale;
        private TextBox tbScale;
        private Button bcScale;
        private Label lblSizeTitle;
        private Label lblSize;

        public PrinterOptionsControl()
        {
            InitializeComponent();
            _rmStr = RaldezaUtil.GetStringResources();
            // The subject events are never detached; only the static SendOptionsEvent is removed
            // in Dispose.
            _stlSize.StlSizeChangeEvent += new StlSize.StlSizeEventHandler(this.StlSizeChangeHandler);
            _stlSize.StlScaleChangeEvent += new StlSize.StlScaleEventHandler(this.StlScaleChangeHandler);
            // A static event holds this control alive until Dispose removes the handler.
            ButtonPanelControl.SendOptionsEvent += new ButtonPanelControl.SendOptionsEventHandler(this.SendOptions);
        }

        private void InitializeComponent()
        {
            this.gbOptions = new GroupBox();
            this.lblLayerRes = new Label();
            this.cbLayerRes = new ComboBox();
            this.lblInterior = new Label();
            this.cbInterior = new ComboBox();
            this.lblSupport = new Label();
            this.cbSupport = new ComboBox();
            this.lblCopies = new Label();
            this.nudCopies = new NumericUpDown();
            this.gbStl = new GroupBox();
            this.lblScale = new Label();
            this.tbScale = new TextBox();
            this.bcScale = new Button();
            this.lblSizeTitle = new Label();
            this.lblSize = new Label();
            ((System.ComponentModel.ISupportInitialize)(this.nudCopies)).BeginInit();
            this.gbOptions.SuspendLayout();
            this.gbStl.SuspendLayout();
            this.SuspendLayout();

            this.gbOptions.Text = "Processing options";
            this.gbOptions.Location = new Point(4, 4);
            this.gbOptions.Size = new Size(262, 142);
            this.gbOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            PlaceRow(this.gbOptions, this.lblLayerRes, "Layer resolution:", this.cbLayerRes, "cbLayerRes", 0);
            PlaceRow(this.gbOptions, this.lblInterior, "Model interior:", this.cbInterior, "cbInterior", 1);
            PlaceRow(this.gbOptions, this.lblSupport, "Support fill:", this.cbSupport, "cbSupport", 2);
            this.lblCopies.Text = "Number of copies:";
            this.lblCopies.Location = new Point(8, 24 + 3 * 28);
            this.lblCopies.Size = new Size(110, 20);
            this.nudCopies.Name = "nudCopies";
            this.nudCopies.Minimum = 1;
            this.nudCopies.Maximum = 1000;
            this.nudCopies.Value = 1;
            this.nudCopies.Location = new Point(120, 22 + 3 * 28);
            this.nudCopies.Size = new Size(60, 20);
            this.nudCopies.ValueChanged += new EventHandler(this.nudCopies_ValueChanged);
            this.gbOptions.Controls.Add(this.lblCopies);
            this.gbOptions.Controls.Add(this.nudCopies);
            this.cbLayerRes.SelectedIndexChanged += new EventHandler(this.cbLayerRes_SelectedIndexChanged);
            this.cbInterior.SelectedIndexChanged += new EventHandler(this.cbInterior_SelectedIndexChanged);
            this.cbSupport.SelectedIndexChanged += new EventHandler(this.cbSupport_SelectedIndexChanged);

            this.gbStl.Text = "STL";
            this.gbStl.Location = new Point(4, 152);
            this.gbStl.Size = new Size(262, 84);
            this.gbStl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.lblScale.Text = "Scale:";
            this.lblScale.Location = new Point(8, 24);
            this.lblScale.Size = new Size(110, 20);
            this.tbScale.Name = "tbScale";
            this.tbScale.Location = new Point(120, 22);
            this.tbScale.Size = new Size(70, 20);
            this.tbScale.KeyDown += new KeyEventHandler(this.tbScale_KeyDown);
            this.bcScale.Name = "bcScale";
            this.bcScale.Text = "Apply";
            this.bcScale.Location = new Point(196, 21);
            this.bcScale.Size = new Size(58, 23);
            this.bcScale.Click += new EventHandler(this.bcScale_Click);
            this.lblSizeTitle.Text = "Size (X x Y x Z):";
            this.lblSizeTitle.Location = new Point(8, 54);
            this.lblSizeTitle.Size = new Size(110, 20);
            this.lblSize.Name = "lblSize";
            this.lblSize.Location = new Point(120, 54);
            this.lblSize.Size = new Size(138, 20);
            this.gbStl.Controls.Add(this.lblScale);
            this.gbStl.Controls.Add(this.tbScale);
            this.gbStl.Controls.Add(this.bcScale);
            this.gbStl.Controls.Add(this.lblSizeTitle);
            this.gbStl.Controls.Add(this.lblSize);

            this.Controls.Add(this.gbOptions);
            this.Controls.Add(this.gbStl);
            this.Name = "PrinterOptionsControl";
            this.Size = new Size(270, 240);
            ((System.ComponentModel.ISupportInitialize)(this.nudCopies)).EndInit();
            this.gbOptions.ResumeLayout(false);
            this.gbStl.ResumeLayout(false);
            this.gbStl.PerformLayout();
            this.ResumeLayout(false);
        }

        private static void PlaceRow(GroupBox gb, Label label, string text, ComboBox combo, string name, int row)
        {
            label.Text = text;
            label.Location = new Point(8, 24 + row * 28);
            label.Size = new Size(110, 20);
            combo.Name = name;
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Location = new Point(120, 22 + row * 28);
            combo.Size = new Size(134, 21);
            combo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            gb.Controls.Add(label);
            gb.Controls.Add(combo);
        }

        #region subjects

        public void ExportSubjects(ArrayList subjects)
        {
            subjects.Add(_stlSize);
            subjects.Add(_layerResolution);
        }

        public void ImportSubjects(ArrayList subjects)
        {
            foreach (object subject in subjects)
            {
                // Matches on the exact full type name, so a subclass of DisplayUnits or
                // ModelerInfo is ignored.
                string type = subject.GetType().ToString();
                if (type.Equals("commonnet.DisplayUnits"))
                {
                    _displayUnits = (DisplayUnits)subject;
                    _displayUnits.UnitChangeEvent += new DisplayUnits.DisplayUnitEventHandler(this.DisplayUnitChangeHandler);
                }
                else if (type.Equals("commonnet.ModelerInfo"))
                {
                    _modelerInfo = (ModelerInfo)subject;
                    _modelerInfo.ModelerTypeChangeEvent += new ModelerInfo.ModelerTypeEventHandler(this.ModelerTypeChangeHandler);
                }
            }
        }

        #endregion

        #region options

        /// <summary>The engine's partInteriorStyle mode; an empty value leaves it as it is.</summary>
        public string PartInterior
        {
            get { return _partInterior; }
            set { SetOption(this.cbInterior, "partInteriorStyle", value, ref _partInterior); }
        }

        /// <summary>The engine's supportType mode; an empty value leaves it as it is.</summary>
        public string SupportFill
        {
            get { return _supportFill; }
            set { SetOption(this.cbSupport, "supportType", value, ref _supportFill); }
        }

        /// <summary>The engine's sliceHeight mode.</summary>
        public string SliceHeight
        {
            get { return _sliceHeight; }
        }

        public int Copies
        {
            get { return (int)this.nudCopies.Value; }
            // NumericUpDown.Value throws outside Minimum..Maximum, so the value is clamped first:
            // 0 becomes 1 and 5000 becomes 1000.
            set { this.nudCopies.Value = Math.Max(this.nudCopies.Minimum, Math.Min(this.nudCopies.Maximum, value)); }
        }

        private void SetOption(ComboBox combo, string varName, string mode, ref string field)
        {
            // Null or empty changes neither the field, the engine nor the combo. RestoreSettings
            // relies on this for options missing from the file.
            if (String.IsNullOrEmpty(mode))
            {
                return;
            }
            field = mode;
            // The engine is set before the combo. SelectMode raises _filling, so the combo's
            // handler does not push the mode a second time.
            Module1.doInsightCmd(String.Format("setVar {0} {1}", varName, mode), null, 0);
            SelectMode(combo, mode);
        }

        private void SelectMode(ComboBox combo, string mode)
        {
            // _filling is saved and restored rather than cleared. When called from FillModes it
            // stays true until FillModes itself ends.
            bool filling = _filling;
            _filling = true;
            // A mode that isn't in the list leaves the current selection as it was.
            for (int i = 0; i < combo.Items.Count; i++)
            {
                if (((ModeItem)combo.Items[i]).Mode.Equals(mode))
                {
                    combo.SelectedIndex = i;
                    break;
                }
            }
            _filling = filling;
        }

        /// <summary>One of the engine's modes of a variable, shown by its label.</summary>
        private class ModeItem
        {
            public string Mode;
            public string Label;

            public override string ToString()
            {
                return Label;
            }
        }

        private void FillModes(ComboBox combo, string varName, ref string field)
        {
            // Clearing and refilling the list fires SelectedIndexChanged. _filling keeps the
            // handlers from sending modes or clearing the pack meanwhile.
            _filling = true;
            combo.Items.Clear();
            ListDictionary modes = new ListDictionary();
            InsightUtil.GetInsightModes(varName, modes, false);
            foreach (DictionaryEntry de in modes)
            {
                ModeItem item = new ModeItem();
                item.Mode = de.Key.ToString();
                item.Label = de.Value.ToString();
                combo.Items.Add(item);
            }
            StringBuilder current = new StringBuilder(100);
            // The engine writes the current value into the buffer, at most its capacity of 100
            // characters.
            Module1.doInsightCmd(String.Format("set {0}", varName), current, current.Capacity);
            field = current.ToString();
            SelectMode(combo, field);
            _filling = false;
        }

        /// <summary>
        /// Reads the modes the engine offers for the printer type and the current values of the
        /// options, the scale and the size.
        /// </summary>
        public void initializeDisplayValues()
        {
            // sliceHeight is read first, because the LayerResolution subject is published from
            // _sliceHeight just below.
            FillModes(this.cbLayerRes, "sliceHeight", ref _sliceHeight);
            FillModes(this.cbInterior, "partInteriorStyle", ref _partInterior);
            FillModes(this.cbSupport, "supportType", ref _supportFill);
            _layerResolution.SetLayerResolution(this, _sliceHeight);
            StlSizeChange();
        }

        /// <summary>A new STL: one copy, and the options as the engine has them.</summary>
        public void ResetSettings()
        {
            // Setting Copies fires ValueChanged, which already passes the copies to the button
            // panel.
            this.Copies = 1;
            initializeDisplayValues();
        }

        /// <summary>Pushes the options to the engine and the copies to the button panel.</summary>
        private void SendOptions()
        {
            if (_partInterior.Length > 0)
            {
                Module1.doInsightCmd(String.Format("setVar partInteriorStyle {0}", _partInterior), null, 0);
            }
            if (_supportFill.Length > 0)
            {
                Module1.doInsightCmd(String.Format("setVar supportType {0}", _supportFill), null, 0);
            }
            if (ButtonPanelControl._buttons != null)
            {
                ButtonPanelControl._buttons.SourceCopies = this.Copies;
            }
        }

        private void cbInterior_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling && this.cbInterior.SelectedItem != null)
            {
                PartInterior = ((ModeItem)this.cbInterior.SelectedItem).Mode;
                ModelChanged();
            }
        }

        private void cbSupport_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_filling && this.cbSupport.SelectedItem != null)
            {
                SupportFill = ((ModeItem)this.cbSupport.SelectedItem).Mode;
                ModelChanged();
            }
        }

        /// <summary>
        /// A new layer resolution. When the packed parts can't be built with it, the pack is
        /// cleared if the user agrees; otherwise the old resolution comes back.
        /// </summary>
        private void cbLayerRes_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filling || this.cbLayerRes.SelectedItem == null)
            {
                return;
            }
            string mode = ((ModeItem)this.cbLayerRes.SelectedItem).Mode;
            // Kept so a refusal can restore both the engine and the combo.
            string old = _sliceHeight;
            // The engine takes the new height before the pack is checked. On refusal it gets the
            // old one back.
            Module1.doInsightCmd(String.Format("setVar sliceHeight {0}", mode), null, 0);
            if (PrinterOptionsEvents.raise_PartsInPackEvent() > 0 && !PrinterOptionsEvents.raise_PackCompatibleEvent())
            {
                if (MessageBox.Show(this, _rmStr.GetString("PrinterOptions.ClearPackText"), _rmStr.GetString("PrinterOptions.ClearPackTitle"),
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    PrinterOptionsEvents.raise_ClearPackEvent();
                }
                else
                {
                    Module1.doInsightCmd(String.Format("setVar sliceHeight {0}", old), null, 0);
                    // Reselecting under _filling does not re-enter this handler.
                    SelectMode(this.cbLayerRes, old);
                    return;
                }
            }
            // The field changes only once the height has been kept, whether or not the pack was
            // cleared.
            _sliceHeight = mode;
            Module1.doInsightCmd("confirmModelerSetup dontCheck", null, 0);
            _layerResolution.SetLayerResolution(this, mode);
            ModelChanged();
        }

        // Processed slices no longer match the options: an open STL (its group is enabled then)
        // is processed again; a pack alone keeps its source.
        private void ModelChanged()
        {
            if (ButtonPanelControl._buttons != null)
            {
                // gbStl.Enabled mirrors stlIsOpen from the last StlSizeChange.
                if (this.gbStl.Enabled)
                {
                    ButtonPanelControl._buttons.Source = PrintSource.STL;
                }
                ButtonPanelControl._buttons.SlicesDeleted();
            }
        }

        private void nudCopies_ValueChanged(object sender, EventArgs e)
        {
            if (ButtonPanelControl._buttons != null)
            {
                ButtonPanelControl._buttons.SourceCopies = this.Copies;
            }
        }

        private void ModelerTypeChangeHandler(object subj, object owner)
        {
            initializeDisplayValues();
        }

        #endregion

        #region size and scale

        /// <summary>While set, StlSizeChange waits; it runs once when the flag is cleared.</summary>
        public bool DeferStlSizeChange
        {
            get { return _deferStlSizeChange; }
            set
            {
                _deferStlSizeChange = value;
                // Clearing the flag with nothing pending does nothing; setting it to true never
                // runs a refresh.
                if (!value && _stlSizeChangeDeferred)
                {
                    StlSizeChange();
                }
            }
        }

        /// <summary>Reads the open STL's scale from the engine and shows its size.</summary>
        public void StlSizeChange()
        {
            if (_deferStlSizeChange)
            {
                _stlSizeChangeDeferred = true;
                return;
            }
            // Cleared before the engine is queried, so the refresh owed is consumed even if the
            // reply can't be parsed.
            _stlSizeChangeDeferred = false;

            StringBuilder sb = new StringBuilder(100);
            Module1.doInsightCmd("set stlIsOpen", sb, sb.Capacity);
            // Only the literal reply "true" counts as open; an empty or other reply is treated as
            // closed.
            bool open = sb.ToString().Equals("true");
            // The size itself comes with the engine's STL-size callback (PrinterPreviewControl).
            if (open)
            {
                sb.Remove(0, sb.Length);
                Module1.doInsightCmd("set stlScale", sb, sb.Capacity);
                float scale;
                // The engine's reply is read in the invariant culture, but the text box shows the
                // current culture. For example, "1.5" appears as "1,5" where the comma is the
                // decimal separator. An unparseable reply leaves scale and text unchanged.
                if (float.TryParse(sb.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
                {
                    _stlSize.SetScale(this, scale, false);
                    SetScaleText(scale);
                }
            }
            else
            {
                // An all-zero size, which ShowSize shows as blank.
                _stlSize.SetSize(this, new float[3]);
                this.tbScale.Text = "";
            }
            this.gbStl.Enabled = open;
            ShowSize();
        }

        public void SetScaleText(float scale)
        {
            this.tbScale.Text = scale.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Applies the scale typed in when it is a number above 0 and below 100000000; anything
        /// else is refused and the engine's scale is shown again. True when applied.
        /// </summary>
        public bool ValidateScale()
        {
            float scale;
            // Parsed in the current culture to match SetScaleText. 0 and 100000000 are refused,
            // and NaN fails both comparisons.
            if (float.TryParse(this.tbScale.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out scale)
                && scale > 0f && scale < MaxScale)
            {
                _stlSize.SetScale(this, scale, true);
                return true;
            }
            // Empty text is refused without a status message.
            if (this.tbScale.Text.Length > 0)
            {
                RaldezaStatusBar.SetStatusText(_rmStr.GetString("Form1.InvalidScaleFactor"), StatusMsgType.BAD);
            }
            SetScaleText(_stlSize.Scale);
            return false;
        }

        private void bcScale_Click(object sender, EventArgs e)
        {
            if (ValidateScale())
            {
                // After applying, the scale is read back from the engine before the slices are
                // dropped.
                StlSizeChange();
                ModelChanged();
            }
        }

        private void tbScale_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                bcScale_Click(sender, e);
                e.Handled = true;
            }
        }

        private void StlSizeChangeHandler(object subj, object owner)
        {
            ShowSize();
        }

        private void StlScaleChangeHandler(object subj, object owner)
        {
            SetScaleText(_stlSize.Scale);
        }

        private void DisplayUnitChangeHandler(object subj, object owner)
        {
            ShowSize();
        }

        private void ShowSize()
        {
            float[] size = _stlSize.Size;
            // Blank until units are imported, and while the size is all zero because no STL is
            // open.
            if (_displayUnits == null || (size[0] == 0f && size[1] == 0f && size[2] == 0f))
            {
                this.lblSize.Text = "";
                return;
            }
            this.lblSize.Text = String.Format("{0:F2} x {1:F2} x {2:F2} {3}",
                _displayUnits.LengthToDisplayUnits(size[0]),
                _displayUnits.LengthToDisplayUnits(size[1]),
                _displayUnits.LengthToDisplayUnits(size[2]),
                _displayUnits.LocalizedUnits);
        }

        #endregion

        #region settings

        public void SaveSettings(BinaryFormatter bf, FileStream fs)
        {
            PrinterOptionsSettings pos = new PrinterOptionsSettings();
            pos.SliceHeight = _sliceHeight;
            pos.PartInterior = _partInterior;
            pos.SupportFill = _supportFill;
            // Shares the stream with other sections, so RestoreSettings must read exactly one
            // object at the same place.
            bf.Serialize(fs, pos);
        }

        public void RestoreSettings(BinaryFormatter bf, FileStream fs)
        {
            PrinterOptionsSettings pos = (PrinterOptionsSettings)bf.Deserialize(fs);
            // No pack compatibility check is made here, unlike when the layer resolution is picked
            // in the combo.
            if (!String.IsNullOrEmpty(pos.SliceHeight))
            {
                _sliceHeight = pos.SliceHeight;
                Module1.doInsightCmd(String.Format("setVar sliceHeight {0}", pos.SliceHeight), null, 0);
            }
            // The setters push to the engine and select in the combo; empty values are skipped.
            PartInterior = pos.PartInterior;
            SupportFill = pos.SupportFill;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ButtonPanelControl.SendOptionsEvent -= new ButtonPanelControl.SendOptionsEventHandler(this.SendOptions);
            }
            base.Dispose(disposing);
        }
    }
}
