/*
 * A composite control that edits one value of any type, held in _value and typed by EditedType.
 * The value reaches the screen through UpdateText, which formats it with the current converter
 * into the text box, and through PaintValue, which the paint box calls to draw it with the current
 * editor. Edits come back through CommitText, which parses the text, or DropDown, which asks the
 * editor or the converter's standard values. Both paths end in SetValue, which raises ValueChanged
 * only on a real change. Any change to the type, converter, editor or flags goes through
 * UpdateParts, which picks the visible parts and lays them out.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Edits a value of any type: as text through a type converter, painted by the type's
    /// <see cref="UITypeEditor"/>, chosen in the editor's drop-down (or among the standard values
    /// of the converter), or stepped with up and down buttons.
    /// </summary>
    [DefaultEvent("ValueChanged")]
    [DefaultProperty("Value")]
    [Description("Displays a control that edits a value of any type.")]
    public class GenericValueEditor : UserControl
    {
        /// <summary>
        /// Width in pixels of the drop-down button and of the up/down pair; both are docked to the
        /// right edge.
        /// </summary>
        const int _buttonWidth = 16;
        /// <summary>
        /// Width of the painted value box while the text box is shown beside it; with the text
        /// hidden, the box spans the whole clip area instead.
        /// </summary>
        const int _paintValueWidth = 20;

        /// <summary>
        /// Starts as string, so a new editor shows a plain text box until another type is set.
        /// </summary>
        Type _editedType = typeof(string);
        object _value;
        /// <summary>
        /// Null means the type's own converter, looked up each time through CurrentConverter.
        /// </summary>
        TypeConverter _converter;
        /// <summary>
        /// Null means the type's own editor, looked up each time through CurrentEditor.
        /// </summary>
        UITypeEditor _editor;
        /// <summary>
        /// Handed to every converter and editor call; it may stay null.
        /// </summary>
        ITypeDescriptorContext _context;
        bool _showUpDownButton;
        bool _paintValueOnly;
        bool _paintValueFrame = true;
        bool _readOnly;
        bool _settingText;

        readonly ClipControl _clip;
        readonly TextBox _textBox;
        readonly PaintValueControl _paintValueBox;
        readonly DropDownButton _dropDownButton;
        readonly UpDownButtons _upDownButtons;
        /// <summary>
        /// Created on the first drop-down and reused after that.
        /// </summary>
        EditorService _service;

        /// <summary>
        /// Creates an editor of text values.
        /// </summary>
        public GenericValueEditor()
        {
            // Layout is suspended while the children are added and docked, so the layout runs once
            // and not after each addition.
            SuspendLayout();
            // The clip fills what the right-docked buttons leave free; the text box and paint box
            // inside it are placed by LayoutClip rather than by docking.
            _clip = new ClipControl(this);
            _clip.Dock = DockStyle.Fill;
            _textBox = new TextBox();
            _textBox.BorderStyle = BorderStyle.None;
            // Typing is forwarded as this control's TextChanged; it changes Value only once the
            // text is committed.
            _textBox.TextChanged += new EventHandler(TextBoxTextChanged);
            _textBox.KeyDown += new KeyEventHandler(TextBoxKeyDown);
            _paintValueBox = new PaintValueControl(this);
            _paintValueBox.MouseDown += new MouseEventHandler(PaintValueBoxMouseDown);
            _clip.Controls.Add(_textBox);
            _clip.Controls.Add(_paintValueBox);
            _dropDownButton = new DropDownButton();
            _dropDownButton.Dock = DockStyle.Right;
            _dropDownButton.Width = _buttonWidth;
            _dropDownButton.Click += new EventHandler(DropDownButtonClick);
            _upDownButtons = new UpDownButtons(this);
            _upDownButtons.Dock = DockStyle.Right;
            _upDownButtons.Width = _buttonWidth;
            Controls.Add(_clip);
            Controls.Add(_dropDownButton);
            Controls.Add(_upDownButtons);
            BorderStyle = BorderStyle.Fixed3D;
            BackColor = SystemColors.Window;
            Size = new Size(120, 21);
            // ResumeLayout(false) does not lay out at once; UpdateParts just below calls
            // LayoutClip directly.
            ResumeLayout(false);
            // Sets the visible parts for the default string type before the first display.
            UpdateParts();
        }

        #region Properties

        /// <summary>
        /// Gets or sets the type of the edited value.
        /// </summary>
        [Category("Data")]
        [Description("The type of the edited value.")]
        public Type EditedType
        {
            get { return _editedType; }
            set
            {
                // A null type is rejected, because the converter and editor lookups need a type.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                // Setting the same type again keeps the value.
                if (value != _editedType)
                {
                    _editedType = value;
                    // The old value is cleared directly and not through SetValue, so no
                    // ValueChanged is raised for this reset.
                    _value = null;
                    // Converter and editor come from the type, so the parts and the text are
                    // recomputed.
                    UpdateParts();
                    UpdateText();
                }
            }
        }

        /// <summary>
        /// Gets or sets the converter between the value and its text; null uses the converter of
        /// the edited type.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public TypeConverter Converter
        {
            get { return _converter; }
            set
            {
                // The converter decides both the text and, through its standard values, whether
                // the drop-down button shows.
                _converter = value;
                UpdateParts();
                UpdateText();
            }
        }

        /// <summary>
        /// Gets or sets the editor that paints and chooses the value; null uses the editor of the
        /// edited type.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public UITypeEditor Editor
        {
            get { return _editor; }
            set
            {
                // Only the parts depend on the editor; the text comes from the converter alone.
                _editor = value;
                UpdateParts();
            }
        }

        /// <summary>
        /// Gets or sets the context handed to the converter and the editor.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ITypeDescriptorContext Context
        {
            get { return _context; }
            set
            {
                // The context is passed into the conversion, so the text is formatted again.
                _context = value;
                UpdateText();
            }
        }

        /// <summary>
        /// Gets or sets the edited value.
        /// </summary>
        [Category("Data")]
        [Description("The edited value.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Value
        {
            get { return _value; }
            // Programmatic sets go through the same SetValue as user edits and are tagged
            // Programmatic in the event.
            set { SetValue(value, ValueChangedReason.Programmatic); }
        }

        /// <summary>
        /// Gets or sets whether up and down buttons step the value.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Indicates whether up and down buttons are shown.")]
        public bool ShowUpDownButton
        {
            get { return _showUpDownButton; }
            set
            {
                _showUpDownButton = value;
                UpdateParts();
            }
        }

        /// <summary>
        /// Gets or sets whether only the painted value is shown, without its text.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Indicates whether only the painted value is shown.")]
        public bool PaintValueOnly
        {
            get { return _paintValueOnly; }
            set
            {
                _paintValueOnly = value;
                UpdateParts();
            }
        }

        /// <summary>
        /// Gets or sets whether a frame is drawn around the painted value.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Indicates whether a frame is drawn around the painted value.")]
        public bool PaintValueFrame
        {
            get { return _paintValueFrame; }
            set
            {
                _paintValueFrame = value;
                _paintValueBox.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the value can only be read.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Description("Indicates whether the value can only be read.")]
        public bool ReadOnly
        {
            get { return _readOnly; }
            set
            {
                _readOnly = value;
                // Besides locking the text box, read-only hides the drop-down and up/down buttons
                // through UpdateParts.
                _textBox.ReadOnly = value;
                UpdateParts();
                _clip.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the text of the value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get { return _textBox.Text; }
            // Setting Text only changes the text box; Value follows once CommitText runs, on Enter
            // or on validation.
            set { _textBox.Text = value; }
        }

        /// <summary>
        /// The box where the value is painted.
        /// </summary>
        internal Control PaintValueBox
        {
            get { return _paintValueBox; }
        }

        TypeConverter CurrentConverter
        {
            // An explicit converter wins; otherwise the type's registered converter is looked up
            // on each access.
            get { return _converter != null ? _converter : TypeDescriptor.GetConverter(_editedType); }
        }

        UITypeEditor CurrentEditor
        {
            get
            {
                // The result is null when neither an explicit editor nor a registered one exists,
                // and callers check for that.
                return _editor != null ? _editor
                    : (UITypeEditor)TypeDescriptor.GetEditor(_editedType, typeof(UITypeEditor));
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the value changes.
        /// </summary>
        [Category("Action")]
        [Description("Occurs when the value changes.")]
        public event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        protected virtual void OnValueChanged(ValueChangedEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// Called when the up button is clicked (or the Up key pressed).
        /// </summary>
        protected virtual void OnUpButtonClick(EventArgs e)
        {
        }

        /// <summary>
        /// Called when the down button is clicked (or the Down key pressed).
        /// </summary>
        protected virtual void OnDownButtonClick(EventArgs e)
        {
        }

        #endregion

        #region Value and text

        void SetValue(object value, ValueChangedReason reason)
        {
            // Equality uses object.Equals, so a boxed 5 set over a boxed 5 raises no event; the
            // text and the painting are refreshed anyway.
            bool changed = !Equals(value, _value);
            _value = value;
            UpdateText();
            _paintValueBox.Invalidate();
            if (changed)
            {
                // The event is raised after the field and the text are updated, so handlers read
                // the new Value and Text.
                OnValueChanged(new ValueChangedEventArgs(reason));
            }
        }

        /// <summary>
        /// Null shows as empty text; otherwise the converter formats the value if it can produce a
        /// string, else ToString is used.
        /// </summary>
        void UpdateText()
        {
            string text = string.Empty;
            if (_value != null)
            {
                TypeConverter converter = CurrentConverter;
                text = converter != null && converter.CanConvertTo(_context, typeof(string))
                       ? converter.ConvertToString(_context, CultureInfo.CurrentCulture, _value)
                       : _value.ToString();
            }
            // The flag is raised for the time of the write and is cleared in finally even if the
            // write throws.
            _settingText = true;
            try
            {
                _textBox.Text = text;
            }
            finally
            {
                _settingText = false;
            }
        }

        /// <summary>
        /// Reads the value from the text; an empty text gives null.
        /// </summary>
        /// <exception cref="FormatException">The text is not a value of the edited type.</exception>
        protected void CommitText(ValueChangedReason reason)
        {
            string text = _textBox.Text;
            object value;
            // Empty text means null only for reference types; for a value type the empty text goes
            // on to the converter.
            if (text.Length == 0 && !_editedType.IsValueType)
            {
                value = null;
            }
            else
            {
                TypeConverter converter = CurrentConverter;
                // Without a converter from string, raw text is accepted only when the edited type
                // is string itself.
                if (converter == null || !converter.CanConvertFrom(_context, typeof(string)))
                {
                    if (_editedType != typeof(string))
                    {
                        throw new FormatException("The text cannot be converted to " + _editedType.Name);
                    }
                    value = text;
                }
                else
                {
                    try
                    {
                        value = converter.ConvertFrom(_context, CultureInfo.CurrentCulture, text);
                    }
                    catch (Exception e)
                    {
                        // A FormatException from the converter passes through unchanged; any other
                        // exception is wrapped as a FormatException with the original as inner
                        // exception, so callers catch one type.
                        if (e is FormatException)
                        {
                            throw;
                        }
                        throw new FormatException(e.Message, e);
                    }
                }
            }
            // SetValue rewrites the text from the parsed value, so the text takes the converter's
            // form; with an Int32 converter "007" becomes 7 and shows as "7".
            SetValue(value, reason);
        }

        /// <summary>
        /// Commits the typed text for a table cell editor.
        /// </summary>
        internal void CommitTextForCell()
        {
            CommitText(ValueChangedReason.Text);
        }

        void TextBoxTextChanged(object sender, EventArgs e)
        {
            OnTextChanged(e);
        }

        void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                // Enter commits the text, with Text as the reason.
                case Keys.Enter:
                    if (!_readOnly)
                    {
                        CommitText(ValueChangedReason.Text);
                    }
                    break;
                // Escape drops the typing by formatting the current value back into the text box.
                case Keys.Escape:
                    UpdateText();
                    break;
                case Keys.Up:
                    // Up and Down step the value only while the up/down buttons are shown; Handled
                    // stops the key from going further.
                    if (_showUpDownButton && !_readOnly)
                    {
                        OnUpButtonClick(EventArgs.Empty);
                        e.Handled = true;
                    }
                    break;
                case Keys.Down:
                    if (_showUpDownButton && !_readOnly)
                    {
                        OnDownButtonClick(EventArgs.Empty);
                        e.Handled = true;
                    }
                    else if (e.Alt && _dropDownButton.Visible)
                    {
                        DropDown();
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// A text that is not a value cancels the validation.
        /// </summary>
        protected override void OnValidating(CancelEventArgs e)
        {
            // The text is parsed only if it differs from the value's formatted text, so leaving
            // the control untouched never parses anything.
            if (!_readOnly && _textBox.Text != TextOf(_value))
            {
                try
                {
                    CommitText(ValueChangedReason.Text);
                }
                catch (Exception)
                {
                    // Any parse failure cancels validation, which keeps the focus here until the
                    // text is fixed or restored with Escape.
                    e.Cancel = true;
                }
            }
            base.OnValidating(e);
        }

        /// <summary>
        /// Formats a value the same way UpdateText does, so OnValidating compares like with like.
        /// </summary>
        string TextOf(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            TypeConverter converter = CurrentConverter;
            return converter != null && converter.CanConvertTo(_context, typeof(string))
                   ? converter.ConvertToString(_context, CultureInfo.CurrentCulture, value)
                   : value.ToString();
        }

        #endregion

        #region Layout and painting

        /// <summary>
        /// Shows the parts the current type, converter and editor call for.
        /// </summary>
        void UpdateParts()
        {
            // The paint box shows when the editor can paint; the text box hides only when
            // PaintValueOnly is set and painting is possible.
            UITypeEditor editor = CurrentEditor;
            TypeConverter converter = CurrentConverter;
            bool paint = editor != null && editor.GetPaintValueSupported(_context);
            // The drop-down button needs a writable control and either an editor with an edit
            // style or a converter with standard values.
            bool dropDown = !_readOnly &&
                ((editor != null && editor.GetEditStyle(_context) != UITypeEditorEditStyle.None)
                 || (converter != null && converter.GetStandardValuesSupported(_context)));
            _paintValueBox.Visible = paint;
            _textBox.Visible = !(_paintValueOnly && paint);
            _dropDownButton.Visible = dropDown;
            _upDownButtons.Visible = _showUpDownButton && !_readOnly;
            LayoutClip();
        }

        void LayoutClip()
        {
            // Worked case: a 100x17 clip with a text height of 13 puts the paint box at
            // (2,2,20,13) and the text at x 25, y 2, width 74.
            Rectangle r = _clip.ClientRectangle;
            int textHeight = _textBox.PreferredHeight;
            if (_paintValueBox.Visible)
            {
                // Without a text box the painted value takes the full width less a 2-pixel margin
                // on each side.
                int width = _textBox.Visible ? _paintValueWidth : Math.Max(0, r.Width - 4);
                _paintValueBox.Bounds = new Rectangle(r.X + 2, r.Y + 2, width, Math.Max(0, r.Height - 4));
            }
            // The text starts 3 pixels right of the paint box, or 1 pixel in from the left edge
            // when there is no paint box.
            int left = _paintValueBox.Visible ? _paintValueBox.Right + 3 : r.X + 1;
            _textBox.Bounds = new Rectangle(left, r.Y + Math.Max(0, (r.Height - textHeight) / 2),
                                            Math.Max(0, r.Right - left - 1), textHeight);
        }

        /// <summary>
        /// Lays the parts out again.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // _clip is null until the constructor body assigns it, so layouts that run earlier
            // skip the parts.
            if (_clip != null)
            {
                LayoutClip();
            }
        }

        /// <summary>
        /// Gives the focus to the text box.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            // Focus given to the composite control goes on to the text box when it is shown and
            // can take it.
            if (_textBox.Visible && _textBox.CanFocus)
            {
                _textBox.Focus();
            }
        }

        /// <summary>
        /// Keeps the text box readable when the editor is disabled.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Children are invalidated too, because the paint box frame uses a different pen
            // colour when disabled.
            _clip.Invalidate(true);
        }

        void PaintValue(Graphics g, Rectangle bounds)
        {
            UITypeEditor editor = CurrentEditor;
            // Returns at once when no editor can paint, so the box stays blank.
            if (editor == null || !editor.GetPaintValueSupported(_context))
            {
                return;
            }
            Rectangle inner = bounds;
            if (_paintValueFrame)
            {
                // With a frame, the value is painted 1 pixel inside it so the frame is not drawn
                // over.
                inner.Inflate(-1, -1);
            }
            // A null value or an empty inner area paints nothing, but the frame is still drawn.
            if (inner.Width > 0 && inner.Height > 0 && _value != null)
            {
                editor.PaintValue(new PaintValueEventArgs(_context, _value, g, inner));
            }
            if (_paintValueFrame)
            {
                using (Pen pen = new Pen(Enabled ? SystemColors.WindowText : SystemColors.GrayText))
                {
                    // The frame is drawn 1 pixel smaller because DrawRectangle covers Width + 1
                    // pixels.
                    g.DrawRectangle(pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
                }
            }
        }

        #endregion

        #region Drop-down

        void PaintValueBoxMouseDown(object sender, MouseEventArgs e)
        {
            // In paint-only mode the painted value acts as the drop-down button; otherwise a click
            // only takes the focus.
            if (_paintValueOnly && _dropDownButton.Visible)
            {
                DropDown();
            }
            else if (CanFocus)
            {
                Focus();
            }
        }

        void DropDownButtonClick(object sender, EventArgs e)
        {
            DropDown();
        }

        /// <summary>
        /// Lets the user choose the value in the editor's drop-down or dialog, or among the
        /// standard values of the converter.
        /// </summary>
        void DropDown()
        {
            // Read-only ignores every request, including Alt+Down and clicks on the painted value.
            if (_readOnly)
            {
                return;
            }
            if (_service == null)
            {
                _service = new EditorService(this);
            }
            UITypeEditor editor = CurrentEditor;
            object value;
            if (editor != null && editor.GetEditStyle(_context) != UITypeEditorEditStyle.None)
            {
                // The service stands in as context when none was set, since it implements
                // ITypeDescriptorContext.
                value = editor.EditValue(_context != null ? _context : _service, _service, _value);
            }
            else
            {
                // Without an editable editor the choice comes from the converter's standard values
                // in a list.
                value = _service.ChooseStandardValue(CurrentConverter, _value);
            }
            // The result is applied with Editor as the reason; when the editor returns the same
            // value, SetValue raises no event.
            SetValue(value, ValueChangedReason.Editor);
        }

        /// <summary>
        /// Shows the drop-downs and dialogs of the editors under this control.
        /// </summary>
        sealed class EditorService : IWindowsFormsEditorService, ITypeDescriptorContext
        {
            /// <summary>
            /// Owner whose size, position, site and context place and serve the drop-downs.
            /// </summary>
            readonly GenericValueEditor _owner;
            /// <summary>
            /// Non-null only while a drop-down form exists; DropDownControl clears it once the form
            /// is disposed.
            /// </summary>
            Form _dropDown;

            internal EditorService(GenericValueEditor owner)
            {
                _owner = owner;
            }

            internal object ChooseStandardValue(TypeConverter converter, object value)
            {
                // Without standard values the current value is returned unchanged.
                ICollection values = converter.GetStandardValues(_owner._context);
                if (values == null)
                {
                    return value;
                }
                ListBox list = new ListBox();
                list.BorderStyle = BorderStyle.None;
                foreach (object v in values)
                {
                    list.Items.Add(v);
                    if (Equals(v, value))
                    {
                        // The item equal to the current value is selected beforehand, so it shows
                        // highlighted when the list opens.
                        list.SelectedIndex = list.Items.Count - 1;
                    }
                }
                // At least one row tall and capped at 200 pixels: 3 items of 13 pixels give 43,
                // while 20 items would give 264 and are capped to 200.
                list.Height = Math.Min(list.ItemHeight * Math.Max(1, list.Items.Count) + 4, 200);
                // A click on an item closes the drop-down, which ends the wait in DropDownControl.
                list.Click += delegate { CloseDropDown(); };
                DropDownControl(list);
                // Closing with nothing selected keeps the value that was passed in.
                object chosen = list.SelectedItem != null ? list.SelectedItem : value;
                // The list can be disposed here because DropDownControl has already taken it out
                // of its form.
                list.Dispose();
                return chosen;
            }

            public void DropDownControl(Control control)
            {
                // A borderless, topmost form that is not shown in the taskbar serves as the
                // drop-down window.
                _dropDown = new Form();
                _dropDown.FormBorderStyle = FormBorderStyle.None;
                _dropDown.ShowInTaskbar = false;
                _dropDown.StartPosition = FormStartPosition.Manual;
                _dropDown.TopMost = true;
                control.Dock = DockStyle.Fill;
                // The window is at least as wide as the owner and exactly as tall as the hosted
                // control.
                _dropDown.ClientSize = new Size(Math.Max(_owner.Width, control.Width), control.Height);
                _dropDown.Controls.Add(control);
                // The window opens just below the owner's bottom-left corner, in screen
                // coordinates.
                _dropDown.Location = _owner.PointToScreen(new Point(0, _owner.Height));
                // Clicking elsewhere deactivates the window, which closes it.
                _dropDown.Deactivate += delegate { CloseDropDown(); };
                _dropDown.Show(_owner);
                // The editor waits here until the drop-down closes, as with a dialog.
                while (_dropDown != null && _dropDown.Visible)
                {
                    // Pumping messages keeps the drop-down working while this call blocks its
                    // caller.
                    Application.DoEvents();
                    // The short sleep keeps the wait loop from spinning at full CPU.
                    System.Threading.Thread.Sleep(10);
                }
                if (_dropDown != null)
                {
                    // The control is removed before the form is disposed, so disposing the form
                    // does not dispose the caller's control.
                    _dropDown.Controls.Remove(control);
                    _dropDown.Dispose();
                    _dropDown = null;
                }
            }

            public void CloseDropDown()
            {
                if (_dropDown != null)
                {
                    // Only hides the window; the wait loop in DropDownControl then ends and
                    // disposes it.
                    _dropDown.Hide();
                }
            }

            public DialogResult ShowDialog(Form dialog)
            {
                // Dialogs are modal with the owner control as their parent.
                return dialog.ShowDialog(_owner);
            }

            public object GetService(Type serviceType)
            {
                // The service answers for both the editor service and the context; other requests
                // go to the owner's site, or give null without one.
                if (serviceType == typeof(IWindowsFormsEditorService)
                    || serviceType == typeof(ITypeDescriptorContext))
                {
                    return this;
                }
                return _owner.Site != null ? _owner.Site.GetService(serviceType) : null;
            }

            public IContainer Container
            {
                get { return _owner.Container; }
            }

            public object Instance
            {
                get { return _owner; }
            }

            public PropertyDescriptor PropertyDescriptor
            {
                // The descriptor is the owner's Value property, found by name.
                get { return TypeDescriptor.GetProperties(_owner)["Value"]; }
            }

            public bool OnComponentChanging()
            {
                // Always allows the change; the next call does nothing.
                return true;
            }

            public void OnComponentChanged()
            {
            }
        }

        #endregion

        #region Parts

        /// <summary>
        /// The box where the value is painted by the editor.
        /// </summary>
        sealed class PaintValueControl : Control
        {
            readonly GenericValueEditor _owner;

            internal PaintValueControl(GenericValueEditor owner)
            {
                _owner = owner;
                // Double buffering and ResizeRedraw keep the painted value from flickering and
                // repaint it on resize.
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
                // Not selectable, so clicking it does not take the focus from the text box; the
                // mouse handler decides what a click does.
                SetStyle(ControlStyles.Selectable, false);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // The box draws nothing itself; the owner paints the value in the box's client
                // area.
                _owner.PaintValue(e.Graphics, ClientRectangle);
            }
        }

        /// <summary>
        /// The button that opens the drop-down.
        /// </summary>
        sealed class DropDownButton : Control
        {
            /// <summary>
            /// True between mouse down and mouse up, which draws the button pressed.
            /// </summary>
            bool _pushed;

            internal DropDownButton()
            {
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.Selectable, false);
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                _pushed = true;
                Invalidate();
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                _pushed = false;
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // Disabled wins over pushed, so a disabled button never looks pressed.
                ControlPaint.DrawComboButton(e.Graphics, ClientRectangle,
                    !Enabled ? ButtonState.Inactive : _pushed ? ButtonState.Pushed : ButtonState.Normal);
            }
        }

        /// <summary>
        /// The up (upper half) and down (lower half) buttons.
        /// </summary>
        sealed class UpDownButtons : Control
        {
            readonly GenericValueEditor _owner;
            /// <summary>
            /// Which half is pressed: 0 none, 1 up, 2 down.
            /// </summary>
            int _pushed;

            internal UpDownButtons(GenericValueEditor owner)
            {
                _owner = owner;
                SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                         ControlStyles.ResizeRedraw, true);
                SetStyle(ControlStyles.Selectable, false);
            }

            Rectangle UpBounds
            {
                get { return new Rectangle(0, 0, Width, Height / 2); }
            }

            Rectangle DownBounds
            {
                // For an odd height the down half gets the extra row: a height of 17 gives an up
                // half of 8 and a down half of 9.
                get { return new Rectangle(0, Height / 2, Width, Height - Height / 2); }
            }

            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                // Only the left button steps the value.
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }
                // The owner takes the focus first, so the keyboard then works on the edited value.
                _owner.Focus();
                try
                {
                    // A press outside the up half counts as down.
                    if (UpBounds.Contains(e.X, e.Y))
                    {
                        _pushed = 1;
                        _owner.OnUpButtonClick(EventArgs.Empty);
                    }
                    else
                    {
                        _pushed = 2;
                        _owner.OnDownButtonClick(EventArgs.Empty);
                    }
                }
                catch (FormatException)
                {
                    // The typed text is not a value: the value stays as it is.
                }
                Invalidate();
            }

            protected override void OnMouseUp(MouseEventArgs e)
            {
                base.OnMouseUp(e);
                _pushed = 0;
                Invalidate();
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                // Halves that are not pressed draw as Normal when enabled and as Inactive
                // otherwise.
                ButtonState disabled = Enabled ? ButtonState.Normal : ButtonState.Inactive;
                ControlPaint.DrawScrollButton(e.Graphics, UpBounds, ScrollButton.Up,
                                              _pushed == 1 ? ButtonState.Pushed : disabled);
                ControlPaint.DrawScrollButton(e.Graphics, DownBounds, ScrollButton.Down,
                                              _pushed == 2 ? ButtonState.Pushed : disabled);
            }
        }

        #endregion
    }
}
