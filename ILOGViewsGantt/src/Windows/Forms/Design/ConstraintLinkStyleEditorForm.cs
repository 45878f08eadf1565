using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ILOG.Views.Gantt.Windows.Forms.Design
{
  /// <summary>
  /// The drop-down of the <see cref="ConstraintLinkStyleEditor"/>: one item per
  /// <see cref="ConstraintLinkStyle"/>, each with a sample link drawn beside its name. Picking an
  /// item sets <see cref="Value"/> and raises <see cref="ValueChanged"/>.
  /// </summary>
  [ToolboxItem(false)]
  internal class ConstraintLinkStyleEditorForm : UserControl
  {
    private ListBox _list = new ListBox();
    private bool _updating;

    public ConstraintLinkStyleEditorForm()
    {
      _list.Dock = DockStyle.Fill;
      _list.BorderStyle = BorderStyle.None;
      _list.DrawMode = DrawMode.OwnerDrawFixed;
      _list.ItemHeight = 20;
      foreach (ConstraintLinkStyle style in Enum.GetValues(typeof(ConstraintLinkStyle)))
        _list.Items.Add(style);
      _list.DrawItem += new DrawItemEventHandler(DrawListItem);
      _list.SelectedIndexChanged += new EventHandler(SelectionChanged);
      Controls.Add(_list);
      Size = new Size(150, _list.ItemHeight * _list.Items.Count + 4);
    }

    /// <summary>
    /// Gets or sets the style selected in the list.
    /// </summary>
    public ConstraintLinkStyle Value
    {
      get { return _list.SelectedItem == null ? ConstraintLinkStyle.None : (ConstraintLinkStyle)_list.SelectedItem; }
      set
      {
        _updating = true;
        try
        {
          _list.SelectedItem = value;
        }
        finally
        {
          _updating = false;
        }
      }
    }

    /// <summary>
    /// Occurs when the user picks a style.
    /// </summary>
    public event EventHandler ValueChanged;

    private void SelectionChanged(object sender, EventArgs e)
    {
      if (!_updating && ValueChanged != null)
        ValueChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Draws a sample link between two small bars, then the name of the style.
    /// </summary>
    private void DrawListItem(object sender, DrawItemEventArgs e)
    {
      e.DrawBackground();
      if (e.Index < 0)
        return;
      ConstraintLinkStyle style = (ConstraintLinkStyle)_list.Items[e.Index];
      Rectangle r = e.Bounds;
      Rectangle sample = new Rectangle(r.X + 2, r.Y + 2, 40, r.Height - 4);
      Color color = (e.State & DrawItemState.Selected) != 0 ? SystemColors.HighlightText : SystemColors.ControlText;
      using (Pen pen = new Pen(color))
      using (Brush brush = new SolidBrush(color))
      {
        e.Graphics.FillRectangle(brush, sample.X, sample.Y, 14, 4);
        e.Graphics.FillRectangle(brush, sample.Right - 14, sample.Bottom - 4, 14, 4);
        Point from = new Point(sample.X + 14, sample.Y + 2);
        Point to = new Point(sample.Right - 14, sample.Bottom - 2);
        if (style == ConstraintLinkStyle.Direct)
          e.Graphics.DrawLine(pen, from, to);
        else if (style == ConstraintLinkStyle.Horizontal)
          e.Graphics.DrawLines(pen, new Point[] { from, new Point(from.X + 6, from.Y), new Point(from.X + 6, to.Y), to });
        e.Graphics.DrawString(style.ToString(), _list.Font, brush, sample.Right + 6, r.Y + 3);
      }
      e.DrawFocusRectangle();
    }
  }
}
