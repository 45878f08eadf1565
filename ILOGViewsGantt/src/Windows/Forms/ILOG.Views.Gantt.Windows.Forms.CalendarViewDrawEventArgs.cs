using System;
using System.Drawing;

namespace ILOG.Views.Gantt.Windows.Forms
{
  /**
   * The class which defines the arguments of an event raised when drawing a time scale row.
   */
  public class DrawTimeScaleRowEventArgs : EventArgs
  {
    Graphics _graphics;
    TimeScaleRow _row;
    RectangleF _bounds;

    /// <summary>
    /// Instances are made and filled only inside the library, so one object can be reused for each
    /// row drawn.
    /// </summary>
    internal DrawTimeScaleRowEventArgs()
    {
    }

    /// <summary>
    /// Graphics and row must not be null; both are required by DrawRow.
    /// </summary>
    internal void Initialize(Graphics g, TimeScaleRow row, RectangleF bounds)
    {
      if (g == null)
        throw new ArgumentNullException("g");
      if (row == null)
        throw new ArgumentNullException("row");
      _graphics = g;
      _row = row;
      _bounds = bounds;
    }

    /// <summary>
    /// Drops the references after drawing so a reused instance does not hold on to the Graphics or
    /// row; the getters return null until the next Initialize.
    /// </summary>
    internal void Clean()
    {
      _graphics = null;
      _row = null;
    }

    /**
     * Returns the <code>Graphics</code> instance used to draw the row.
     */
    public Graphics Graphics
    {
      get
      {
        return _graphics;
      }
    }

    /**
     * Returns the row being drawn.
     */
    public TimeScaleRow Row
    {
      get
      {
        return _row;
      }
    }

    /**
     * Returns the area where the row is drawn.
     */
    public RectangleF Bounds
    {
      get
      {
        return _bounds;
      }
    }

    /**
     * Draws the row with the default style.
     */
    public void DrawRow()
    {
      _row.Paint(_graphics, _bounds);
    }

    /**
     * Draws the row with the default style replacing the default brushes
     * and pen with the specified ones.
     * @param backBrush the brush used to draw the row background or <code>null</code>
     * @param foreBrush the brush used to draw the row text
     * @param font the font for drawing row text
     * @param tickPen the pen used to draw the row delimiters
     */
    public void DrawRow(Brush backBrush, Brush foreBrush, Font font, Pen tickPen)
    {
      // Passing a null back brush is allowed by the contract above.
      _row.InternalPaintRow(_graphics, backBrush, foreBrush, font, tickPen, _bounds);
    }
  }
}
