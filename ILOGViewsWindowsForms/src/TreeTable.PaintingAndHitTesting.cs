/*
 * Paints a hierarchical table control and maps screen points back to its rows, columns and
 * dividers. PaintGrid draws the cells, the grid lines and the row headers, and PaintColumnHeaders
 * draws the column header strip, including the ghost of a column being dragged. Both compute
 * left-to-right and right-to-left layouts from the same values: row header width, horizontal and
 * vertical scroll offsets, and the summed column widths. Both take those values either from the
 * live control or from the printing context. The hit-testing methods walk the same column widths
 * to turn a point into a cell, a header or a resize divider. The rest of the file exposes the
 * editing state and the event plumbing, which goes through the control's Events list.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ILOG.Views.Internal.Drawing;
using VisualStyles = System.Windows.Forms.VisualStyles;

namespace ILOG.Views.Windows.Forms
{
    /// <summary>
    /// Displays a hierarchical table of data.
    ///
    /// This class inherits from System.Windows.Forms.Control and therefore
    /// can be embedded and manipulated in any Windows Forms application.
    /// </summary>
    public partial class TreeTable : Control, IRowController, ISupportInitialize
    { // TreeTable

        /// <summary>
        /// Draws a one-pixel dotted focus outline whose dots are placed by absolute pixel parity.
        /// Adjacent cells therefore show one continuous checkerboard instead of restarting the
        /// pattern at each corner. The foreground colour passed in does not affect the result; only
        /// the brightness of the background colour is used.
        /// </summary>
        internal static void DrawFocusRectangle(Graphics g,
                                                Rectangle focus,
                                                Color foreColor,
                                                Color backColor)
        {
            // The parity of X + Y decides whether the dash pattern is shifted by one pixel. This
            // keeps every dot on the same diagonal checkerboard whatever the rectangle's origin.
            // For example, a rectangle at (3,4) is odd and gets the offset, and one at (2,4) is
            // even and does not.
            bool odd = (focus.X + focus.Y) % 2 == 1;
            // DrawRectangle and DrawLine include their end pixels, so Right and Bottom must drop
            // by one to stay inside the original rectangle. For example, a 10 by 10 box then spans
            // pixels 0 to 9.
            focus.Width -= 1;
            focus.Height -= 1;

            // By default only the dotted black pen draws, because a transparent colour has alpha 0
            // and the solid pass below is skipped.
            Color bottomRight = Color.Transparent;
            Color topLeft = Color.Black;
            // see if the focus color will be visible
            // if not, use an inverted color for one corner of the focus corners
            if (backColor.GetBrightness() <= 0.5)
            {
                // On a dark background, with brightness 0.5 or less, black dots would vanish. So a
                // solid black outline is laid under the dots, and the dots take the RGB inverse of
                // the background with its alpha kept. For example, a background of (0,0,128) gives
                // dots of (255,255,127).
                bottomRight = topLeft;
                topLeft = Color.FromArgb(backColor.A,
                                         255 - backColor.R,
                                         255 - backColor.G,
                                         255 - backColor.B);
            }
            // Runs only in the dark-background case, where this colour was switched to black. It
            // fills the gaps between the dots.
            if (bottomRight.A != 0)
            {
                using (Pen pen = new Pen(bottomRight))
                {
                    g.DrawRectangle(pen, focus);
                }
            }
            // The pen is dotted, so only every other pixel of each edge is painted with this
            // colour.
            using (Pen pen = new Pen(topLeft))
            {
                pen.DashStyle = DashStyle.Dot;
                // this makes it so the left and top corners of the focus alternate
                if (odd)
                {
                    // A DashOffset of one pattern unit moves the first dot by one pixel on
                    // rectangles whose origin has odd parity.
                    pen.DashOffset = 1.0F;
                }
                // All four edges are drawn as separate lines with the same pen, so each starts its
                // pattern at its own start point. Top and left begin at the origin, which lines
                // them up with the parity set above.
                g.DrawLine(pen, focus.X, focus.Y, focus.Right, focus.Y);
                g.DrawLine(pen, focus.X, focus.Bottom, focus.Right, focus.Bottom);
                g.DrawLine(pen, focus.X, focus.Y, focus.X, focus.Bottom);
                g.DrawLine(pen, focus.Right, focus.Y, focus.Right, focus.Bottom);
            }
        }

        /// <summary>
        /// Simply forwards the control's Focused state; PaintGrid reads Focused directly.
        /// </summary>
        internal bool IsTableFocused
        {
            get { return Focused; }
        }

        //
        // returns a Pen with the appropriate grid line style
        //
        internal Pen CreateGridPen(GridLineStyle style)
        {
            // With GridLineStyle.None no pen is created, and callers must treat null as meaning no
            // grid lines are drawn.
            if (style == GridLineStyle.None)
            {
                return null;
            }
            // The caller owns the returned pen and must dispose it; PaintGrid does so in its
            // finally block. Every pen takes the control's grid line colour field.
            Pen pen = new Pen(_gridLineColor);
            // Any style not listed here, such as a solid style, leaves the pen with its default
            // solid dash style.
            switch (style)
            {
                case GridLineStyle.Dash:
                    pen.DashStyle = DashStyle.Dash;
                    break;
                case GridLineStyle.Dot:
                    pen.DashStyle = DashStyle.Dot;
                    break;
                case GridLineStyle.DashDot:
                    pen.DashStyle = DashStyle.DashDot;
                    break;
                case GridLineStyle.DashDotDot:
                    pen.DashStyle = DashStyle.DashDotDot;
                    break;
            }
            return pen;
        }

        //
        // Raises the OwnerDraw event.
        //
        protected virtual void OnDrawTableCell(DrawTableCellEventArgs e)
        {
            if (q != null)
            {
                q(this, e);
            }
        }

        /// <summary>
        /// Paints the body of the table: the cell backgrounds and content, the focus outline, the
        /// horizontal and vertical grid lines, and the row header cells. It walks only the rows and
        /// columns that intersect the graphics clip. Coordinates come from the printing context
        /// while printing, and from the control otherwise.
        /// </summary>
        protected virtual void PaintGrid(Graphics g)
        {
            // No painting happens at all unless a license object has been obtained.
            if (_license == null) throw new LicenseException(this.GetType(),
                                                             this,
                                                             "Invalid License");
            // With no rows there is nothing to paint, not even the row headers.
            if (RowCount == 0)
            {
                return;
            }

            // When printing, the page's client rectangle and offsets replace the control's own, so
            // one routine serves both screen and print output.
            Rectangle clientRect = IsPrinting() ? _printingContext.ClientRect
                                                : ClientRectangle;
            Color backColor = BackColor;
            Color alternateBackColor = AlternatingBackColor;
            Color groupBackColor = GroupBackColor;
            Color foreColor = ForeColor;
            Color selectionBackColor = SelectionBackColor;
            Color selectionForeColor = SelectionForeColor;
            Color headerBackColor = HeaderBackColor;
            Color headerForeColor = HeaderForeColor;
            Color gridColor = GridLineColor;

            // With a background image, the normal and alternating row backgrounds become
            // transparent so the image shows through. Group and selection backgrounds stay opaque.
            if (BackgroundImage != null)
            {
                backColor = Color.Transparent;
                alternateBackColor = backColor;
            }

            // System colours use the shared SystemBrushes instances, which must not be disposed.
            // Every other colour gets a new SolidBrush, and the finally block disposes it by
            // repeating the same IsSystemColor test on the same local colour variable.
            Brush backBrush = backColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(backColor) :
                (Brush)new SolidBrush(backColor);
            Brush alternateBackBrush = alternateBackColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(alternateBackColor) :
                (Brush)new SolidBrush(alternateBackColor);
            Brush groupBackBrush = groupBackColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(groupBackColor) :
                (Brush)new SolidBrush(groupBackColor);
            Brush foreBrush = foreColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(foreColor) :
                (Brush)new SolidBrush(foreColor);
            Brush selectionBackBrush = selectionBackColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(selectionBackColor) :
                (Brush)new SolidBrush(selectionBackColor);
            Brush selectionForeBrush = selectionForeColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(selectionForeColor) :
                (Brush)new SolidBrush(selectionForeColor);
            Brush headerBackBrush = headerBackColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(headerBackColor) :
                new SolidBrush(headerBackColor);
            Brush headerForeBrush = headerForeColor.IsSystemColor ?
                SystemBrushes.FromSystemColor(headerForeColor) :
                new SolidBrush(headerForeColor);
            // This pen is created on every paint and outlines the row header cells in the
            // non-visual-style paths.
            Pen darkPen = new Pen(ControlPaint.ContrastControlDark);
            Font font = Font;
            // A null pen here means no grid lines are drawn. Both the row-divider code and the
            // column-divider code check for null before drawing.
            Pen gridLinePen = CreateGridPen(GridLineStyle);
            // The dash length is used to keep dashed grid lines anchored to the scrolled content.
            // When the pen is solid or absent it stays 0 and no alignment is applied.
            int dashLength = (gridLinePen != null) ?
                DrawUtil.GetDashLength(gridLinePen) : 0;

            try
            {
                Size clientSize = clientRect.Size;
                bool rightToLeft = IsRightToLeft();
                bool focused = Focused;
                int rowHeaderWidth = VisibleRowHeaderWidth;
                // Left-to-right, the first column starts at rowHeaderWidth - horizontalOffset. For
                // example, a 40 pixel header scrolled by 100 gives -60. Right-to-left, x marks the
                // right edge of the first column: width - rowHeaderWidth + offset, so 500 - 40 + 0
                // gives 460. Columns then step leftwards from there.
                int horizontalOffset = IsPrinting() ? _printingContext.HorizontalOffset
                                                    : HorizontalOffset;
                // get x starting horizontal position
                int x = rightToLeft ?
                    (((IsPrinting() ? _printingContext.ClientRect.Width
                                    : ClientSize.Width) - rowHeaderWidth) +
                     horizontalOffset) :
                    (rowHeaderWidth - horizontalOffset);

                // Rows start directly under the column header. y advances by each row's height,
                // including rows skipped as being above the clip.
                int y = VisibleColumnHeaderHeight;
                int startY = y;
                // Holds the starting x so that every row can reset x to it, and the vertical grid
                // line pass can start from it too.
                int clipX = x;
                int columnsWidth = GetColumnsWidth();
                // The clip is rounded to integer pixels. The row and column loops stop as soon as
                // they pass its bottom or its left or right edge, so only the damaged area is
                // walked.
                Rectangle clip = Rectangle.Round(g.ClipBounds);
                //
                // paint each cell
                //
                int rowCount = RowCount;
                // The private column list is indexed directly here and in the divider pass, so
                // both use the same widths and order.
                int colCount = _columns.Count;
                // Sets where each horizontal grid line starts. Right-to-left, it is the left edge
                // of the last column, clamped at 0. Left-to-right, it is the inner edge of the row
                // header.
                int startingRowHeaderGridlineX = rightToLeft ?
                    System.Math.Max(0, x - columnsWidth) : rowHeaderWidth;
                // With a dashed pen, the start point is shifted by the scroll offset modulo the
                // dash length. The dashes then appear to move with the content instead of staying
                // fixed to the window.
                if (dashLength != 0)
                {
                    // make sure it aligns with the actual textbox when RTL
                    if (rightToLeft)
                    {
                        // Only when the columns overflow past the left edge of the client area
                        // does the start move to a negative phase. That phase matches where the
                        // true left edge, x - columnsWidth, would fall in the dash pattern.
                        if (x - columnsWidth < 0)
                        {
                            // For example, with columnsWidth 700, x 460 and dash length 6, the
                            // start is -(240 % 6) = 0, and with x 461 it becomes -(239 % 6) = -5.
                            startingRowHeaderGridlineX = -((columnsWidth - x) %
                                                           dashLength);
                        }
                    }
                    else
                    {
                        // For example, with a 40 pixel row header, a horizontal offset of 10 and a
                        // dash length of 6, lines start at 40 - 4 = 36. That keeps the pattern in
                        // step with the scrolled cells.
                        startingRowHeaderGridlineX -= (horizontalOffset %
                                                       dashLength);
                    }
                }
                // One rectangle is reused for every cell and later for the vertical divider pass;
                // only its fields are rewritten.
                Rectangle bounds = new Rectangle();
                // The first row to consider is the one at the vertical scroll position, so rows
                // scrolled out above the view are never visited.
                int verticalOffset = IsPrinting() ? _printingContext.VerticalOffset
                                                  : VerticalOffset;
                int rowIndex = RowIndexFromPosition(verticalOffset);
                // The loop runs until the last row, but it breaks once y passes the bottom of the
                // clip.
                for (int row = rowIndex; row < rowCount; row++)
                {
                    int rowHeight = GetRowHeight(row);
                    bounds.Height = rowHeight;
                    bounds.Y = y;
                    // Rows that end above the clip are skipped without painting. y must still
                    // advance so that later rows land at the right place.
                    if (y + rowHeight < clip.Top)
                    {
                        y += rowHeight;
                        continue;
                    }
                    // Selection highlighting is never printed.
                    bool isSelected = IsSelected(row) && !IsPrinting();
                    // Any row that is not a leaf counts as a group row for the background choice.
                    bool isGroup = !IsLeaf(row);
                    // Columns are visited in collection order. Right-to-left, that order runs from
                    // the right edge toward the left.
                    for (int col = 0; col < colCount; col++)
                    {
                        TableColumn column = _columns[col];
                        int columnWidth = column.Width;
                        // set the bounds for the current cell
                        bounds.Width = columnWidth;
                        // Right-to-left, x is the cell's right edge, so the left edge is x minus
                        // the width. Left-to-right, x is already the left edge.
                        bounds.X = rightToLeft ? x - columnWidth : x;
                        // make sure that the invalid region intersects with the
                        // current cell bounds before drawing.  This is an
                        // optimization on drawing speed
                        if (g.IsVisible(bounds))
                        {
                            // paint the current cell
                            // assume a normal cell initially
                            Brush bg;
                            // The cell being edited keeps its normal colours even in a selected
                            // row, so the editor sits on an unhighlighted background. Other cells
                            // of a selected row get the selection brushes.
                            Brush fg;
                            if (isSelected &&
                                (!IsEditing() ||
                                 EditingRow != row ||
                                 EditingColumn != col))
                            {
                                bg = selectionBackBrush;
                                fg = selectionForeBrush;
                            }
                            else
                            {
                                // The group background applies only when a group colour has been
                                // set, meaning the field is not Empty. Otherwise group rows
                                // alternate like leaf rows.
                                if (isGroup && !_groupBackColor.IsEmpty)
                                {
                                    bg = groupBackBrush;
                                }
                                else
                                {
                                    // Odd row indices take the alternating brush. Row 0 uses the
                                    // normal background, row 1 the alternate, row 2 the normal
                                    // again, and so on.
                                    bg = (row % 2 != 0) ? alternateBackBrush :
                                        backBrush;
                                }
                                fg = foreBrush;
                            }

                            // In owner-draw mode the handler paints the whole cell, and this
                            // branch draws no focus outline.
                            if (_ownerDraw)
                            {
                                // A single reused argument object is loaded with the cell's
                                // graphics, position, bounds, brushes, font and direction before
                                // the event is raised.
                                _ownerDrawArgs.Initialize(g,
                                                          this,
                                                          row,
                                                          col,
                                                          bounds,
                                                          bg,
                                                          fg,
                                                          font,
                                                          rightToLeft);

                                // Clean runs in finally, so the shared argument object is reset
                                // even if a handler throws.
                                try
                                {
                                    OnDrawTableCell(_ownerDrawArgs);
                                }
                                finally
                                {
                                    _ownerDrawArgs.Clean();
                                }
                            }
                            else
                            {
                                // call the cell to paint itself
                                column.Paint(g,
                                             bounds,
                                             row,
                                             bg,
                                             fg,
                                             font,
                                             rightToLeft);

                                // The focus outline is drawn only while the control has focus, and
                                // only on the current cell.
                                if (focused && row == _currentRow &&
                                    col == _currentCol)
                                {
                                    Rectangle focus = bounds;
                                    // When grid lines exist, the outline shrinks by one pixel so
                                    // it does not sit on the grid line drawn at the cell's last
                                    // pixel.
                                    if (GridLineStyle != GridLineStyle.None)
                                    {
                                        // Horizontal lines are drawn at the last pixel row of each
                                        // row, and left-to-right dividers at each column's last
                                        // pixel, so one pixel is removed from width and height.
                                        focus.Width -= 1;
                                        focus.Height -= 1;
                                        // keep the cursor from being clipped when RTL
                                        if (rightToLeft)
                                        {
                                            // Right-to-left, the vertical divider is drawn on the
                                            // cell's left pixel, so the outline also moves right
                                            // by one to clear it.
                                            focus.X += 1;
                                        }
                                    }

                                    // The selection colours are passed here. The outline draws in
                                    // black when the selection background is bright, and in the
                                    // inverse of that background when it is dark.
                                    if (isSelected)
                                    {
                                        DrawFocusRectangle(g,
                                                           focus,
                                                           SelectionForeColor,
                                                           SelectionBackColor);
                                    }
                                    else
                                    {
                                        // BackColor is passed as the foreground argument and
                                        // ForeColor as the background argument. The outline's
                                        // colours therefore depend on ForeColor's brightness.
                                        DrawFocusRectangle(g,
                                                           focus,
                                                           BackColor,
                                                           ForeColor);
                                    }
                                }
                            }
                        }
                        // get the x position for the next cell
                        if (rightToLeft)
                        {
                            // Stepping left: once the next cell's right edge is left of the clip,
                            // no further columns can be visible in this row.
                            x -= columnWidth;
                            if (x < clip.X)
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Stepping right: once the next cell's left edge passes the clip's
                            // right side, the rest of the row is off-screen.
                            x += columnWidth;
                            if (x > clip.Right)
                            {
                                break;
                            }
                        }
                    }
                    // draw line underneath row
                    if (gridLinePen != null)
                    {
                        // The row divider is drawn on the row's last pixel row, y + rowHeight - 1,
                        // so it stays inside the row's own bounds.
                        if (rightToLeft)
                        {
                            // Right-to-left, the line ends at the inner edge of the row header,
                            // which sits on the right.
                            g.DrawLine(gridLinePen,
                                       startingRowHeaderGridlineX,
                                       y + rowHeight - 1,
                                       clientSize.Width- rowHeaderWidth,
                                       y + rowHeight - 1);
                        }
                        else
                        {
                            // Left-to-right, the end point is derived from x after the column
                            // walk, plus the total column width.
                            g.DrawLine(gridLinePen,
                                       startingRowHeaderGridlineX,
                                       y + rowHeight - 1,
                                       x + columnsWidth - 1,
                                       y + rowHeight - 1);
                        }
                    }
                    // draw the row header cell
                    if (rowHeaderWidth != 0)
                    {
                        // The row header cell is drawn after the row's cells and grid line, so it
                        // covers anything that scrolled under it.
                        Rectangle r;
                        if (rightToLeft)
                        {
                            // Right-to-left, the row header occupies the rightmost rowHeaderWidth
                            // pixels of the client area.
                            r = new Rectangle(clientSize.Width - rowHeaderWidth,
                                              y,
                                              rowHeaderWidth,
                                              rowHeight);

                        }
                        else
                        {
                            r = new Rectangle(0,
                                              y,
                                              rowHeaderWidth,
                                              rowHeight);
                        }
                        // draw the background for the row header
                        g.FillRectangle(headerBackBrush, r);
                        // draw the 3D border
                        if (!FlatMode)
                        {
                            // On screen with visual styles, the 3D look is replaced by a toolbar
                            // separator strip along the bottom of the header cell.
                            VisualStyles.VisualStyleElement visualStyleElement =
                                VisualStyles.VisualStyleElement.ToolBar.
                                    SeparatorVertical.Normal;
                            // The themed path needs four things: not printing, FlatStyle.System,
                            // visual styles enabled in the application, and the separator element
                            // defined in the current theme. If any is missing, the drawing falls
                            // back to plain lines.
                            if (!IsPrinting() &&
                                _flatStyle == FlatStyle.System &&
                                Application.RenderWithVisualStyles &&
                                VisualStyles.VisualStyleRenderer.
                                    IsElementDefined(visualStyleElement))
                            {
                                VisualStyles.VisualStyleRenderer rend =
                                    new VisualStyles.VisualStyleRenderer(visualStyleElement);
                                // The strip is 3 pixels tall and starts 2 pixels above the bottom.
                                // For example, a header cell ending at y 120 gets a strip covering
                                // y 118 to 120.
                                rend.DrawBackground(g,
                                                    new Rectangle(r.X,
                                                                  r.Bottom - 2,
                                                                  r.Width,
                                                                  3));
                            }
                            else
                            {
                                // On paper the header gets a plain dark outline instead of the
                                // screen's 3D border.
                                if (IsPrinting())
                                {
                                    g.DrawRectangle(darkPen, r);
                                }
                                else
                                {
                                    ControlPaint.DrawBorder3D(g,
                                                              r,
                                                              Border3DStyle.RaisedInner);
                                }
                                // These two short dark strokes, one at the top right and one at
                                // the bottom left, complete the border in the non-themed path.
                                g.DrawLine(darkPen,
                                           new Point(r.Right - 1, r.Top),
                                           new Point(r.Right - 1, r.Top - 1));
                                g.DrawLine(darkPen,
                                           new Point(r.Left, r.Bottom - 1),
                                           new Point(r.Left + 1, r.Bottom - 1));
                            }
                        }
                        // draw indicator for current row
                        if (row == CurrentRow && !IsPrinting())
                        {
                            // The current row arrow is drawn with the header foreground brush and
                            // is left out of printed output.
                            PaintCurrentRowArrow(g,
                                                 r,
                                                 rightToLeft,
                                                 headerForeBrush);
                        }
                    }
                    // move on to next row
                    y += rowHeight;
                    // x returns to the starting position so the next row's columns are laid out
                    // from the same origin.
                    x = clipX;
                    // Rows below the clip are not visited; y then holds the bottom of the last
                    // painted row, which sizes the vertical dividers.
                    if (y > clip.Bottom)
                    {
                        break;
                    }
                }
                // now paint the vertical Column borders
                if (gridLinePen != null)
                {
                    // The vertical dividers are drawn in a second pass after all rows, as
                    // continuous lines over the painted rows only.
                    x = clipX;
                    // The dividers start at the column header's bottom edge.
                    bounds.Y = VisibleColumnHeaderHeight;
                    if (dashLength != 0)
                    {
                        // make sure the vertical line alignment lines up when
                        // scrolling vertically
                        bounds.Y -= (verticalOffset % dashLength);
                    }
                    // The height runs from the adjusted top to the bottom of the last painted row.
                    // The dash shift above therefore lengthens the line rather than leaving a gap.
                    bounds.Height = y - bounds.Y;
                    for (int col = 0; col < colCount; col++)
                    {
                        TableColumn column = _columns[col];
                        int columnWidth = column.Width;
                        // set the bounds for the current cell
                        bounds.Width = columnWidth;
                        // Right-to-left, the divider sits on each column's left pixel. It is
                        // skipped while that column still lies right of the row header's inner
                        // edge, where the row header covers it.
                        if (rightToLeft)
                        {
                            bounds.X = x - columnWidth;
                            x -= columnWidth;
                            if (x < clip.X)
                            {
                                break;
                            }
                            // paint the line on the right of the cell
                            if (x <= clientSize.Width - rowHeaderWidth)
                            {
                                // The line ends at Bottom - 1 because DrawLine includes its end
                                // pixel.
                                g.DrawLine(gridLinePen,
                                           bounds.X,
                                           bounds.Top,
                                           bounds.X,
                                           bounds.Bottom - 1);
                            }
                        }
                        else
                        {
                            // Left-to-right, the divider sits on each column's right pixel,
                            // matching the one-pixel shrink of cell and focus bounds.
                            bounds.X = x;
                            x += columnWidth;
                            if (x > clip.Right)
                            {
                                break;
                            }
                            // paint the line on the right of the cell
                            if (x >= rowHeaderWidth)
                            {
                                // The divider is drawn only once the column's right edge has
                                // reached the row header's inner edge. Columns scrolled under the
                                // header get no visible line.
                                g.DrawLine(gridLinePen,
                                           bounds.Right - 1,
                                           bounds.Top,
                                           bounds.Right - 1,
                                           bounds.Bottom - 1);
                            }
                        }
                    }
                }
            }
            finally
            {
                // clean up our resources
                if (gridLinePen != null)
                {
                    // Only objects this method created are disposed. The grid pen and the dark pen
                    // are always its own, and brushes are disposed only when their colour was not
                    // a system colour.
                    gridLinePen.Dispose();
                }
                darkPen.Dispose();
                // A system-colour brush came from SystemBrushes and is shared. Disposing it would
                // break later painting anywhere in the application.
                if (!headerForeColor.IsSystemColor)
                {
                    headerForeBrush.Dispose();
                }
                if (!headerBackColor.IsSystemColor)
                {
                    headerBackBrush.Dispose();
                }
                if (!backColor.IsSystemColor)
                {
                    backBrush.Dispose();
                }
                if (!foreColor.IsSystemColor)
                {
                    foreBrush.Dispose();
                }
                if (!selectionBackColor.IsSystemColor)
                {
                    selectionBackBrush.Dispose();
                }
                if (!selectionForeColor.IsSystemColor)
                {
                    selectionForeBrush.Dispose();
                }
                if (!alternateBackColor.IsSystemColor)
                {
                    alternateBackBrush.Dispose();
                }
                if (!groupBackColor.IsSystemColor)
                {
                    groupBackBrush.Dispose();
                }
            }
        }

        // draws the current row indicator
        void PaintCurrentRowArrow(System.Drawing.Graphics g,
                                  Rectangle rowHeaderRect,
                                  bool rightToLeft,
                                  Brush brush)
        {
            // Header cells 2 pixels wide or less get no arrow.
            if (rowHeaderRect.Width <= 2)
            {
                return;
            }
            // want the indicator in the row header to be
            // drawn visible to the user
            // save clip so that it may be restored later
            Region savedClip = g.Clip;
            // The clip is saved before it is narrowed and restored in finally, so the caller's
            // later drawing is unaffected.
            if (!FlatMode)
            {
                // subtract the right shadow from the rectangle if not flat
                // didn't subtract the top because the brush draws a triangle
                // pointing to the right and not using the edges of the
                // rectangle
                rowHeaderRect.Width -= 2;
            }
            // Intersecting the clip with the header rectangle keeps the triangle inside the cell
            // even in very short rows. When the border is raised, the 2 pixel right shadow is
            // excluded.
            g.IntersectClip(rowHeaderRect);
            try
            {
                // Both triangles are 5 pixels deep and 10 pixels tall, centred vertically. For
                // example, a header at Y 100 with height 20 gives points at y 105, 110 and 115.
                if (rightToLeft)
                {
                    // Right-to-left, the triangle's base is 5 pixels in from the right edge and
                    // its tip 10 pixels in, so it points left.
                    g.FillPolygon(brush,
                                  new Point[]
                                  {
                                      new Point(rowHeaderRect.Right - 5,
                                                rowHeaderRect.Y + rowHeaderRect.Height / 2 - 5),
                                      new Point(rowHeaderRect.Right - 10,
                                                rowHeaderRect.Y +
                                                    rowHeaderRect.Height / 2),
                                      new Point(rowHeaderRect.Right - 5,
                                                rowHeaderRect.Y +
                                                    rowHeaderRect.Height / 2 + 5)
                                  });
                }
                else
                {
                    // Left-to-right, the base is 5 pixels in from the left and the tip 10 pixels
                    // in, so it points right, toward the row's cells.
                    g.FillPolygon(brush,
                                  new Point[]
                                  {
                                      new Point(rowHeaderRect.X + 5,
                                                rowHeaderRect.Y +
                                                    rowHeaderRect.Height / 2 - 5),
                                      new Point(rowHeaderRect.X + 10,
                                                rowHeaderRect.Y +
                                                    rowHeaderRect.Height / 2),
                                      new Point(rowHeaderRect.X + 5,
                                                rowHeaderRect.Y +
                                                    rowHeaderRect.Height / 2 + 5)
                                  });
                }
            }
            finally
            {
                // Restoring the saved Region puts back the exact clip that was in place before the
                // arrow was drawn.
                g.Clip = savedClip;
            }
        }

        /// <summary>
        /// Paints one raised header cell. On screen with the system flat style and an active theme
        /// it uses the themed header item, and then the brush is not used. Otherwise it fills with
        /// the brush and adds a border unless in flat mode.
        /// </summary>
        void Paint3DRect(System.Drawing.Graphics g,
                         Rectangle r,
                         System.Drawing.Brush back)
        {
            // This themed path is chosen under the same four conditions as the row header
            // separator in PaintGrid.
            VisualStyles.VisualStyleElement visualStyleElement =
                VisualStyles.VisualStyleElement.Header.Item.Normal;
            if (!IsPrinting() &&
                _flatStyle == FlatStyle.System &&
                Application.RenderWithVisualStyles &&
                VisualStyles.VisualStyleRenderer.
                    IsElementDefined(visualStyleElement))
            {
                VisualStyles.VisualStyleRenderer rend =
                    new VisualStyles.VisualStyleRenderer(visualStyleElement);
                rend.DrawBackground(g, r);
            }
            else
            {
                // The fallback always fills the background first, so the border is drawn over it.
                g.FillRectangle(back, r);
                // Flat mode gets the fill only, with no border.
                if (!FlatMode)
                {
                    // Printed output uses a simple dark outline, because a 3D border is a screen
                    // effect.
                    if (IsPrinting())
                    {
                        using (Pen p = new Pen(
                            System.Windows.Forms.ControlPaint.ContrastControlDark))
                        {
                            g.DrawRectangle(p, r);
                        }
                    }
                    else
                    {
                        ControlPaint.DrawBorder3D(g,
                                                  r,
                                                  Border3DStyle.RaisedInner);
                    }
                }
            }
        }

        /// <summary>
        /// Paints the sunken slot left behind by a column header being dragged: a plain fill and,
        /// unless in flat mode, a flat border. It never uses visual styles, so the slot stands out
        /// from themed neighbours.
        /// </summary>
        void PaintInverted3DRect(System.Drawing.Graphics g,
                                 Rectangle r,
                                 System.Drawing.Brush back)
        {
            // The fill uses whatever brush the caller passes, which in the column header code is
            // the normal header background.
            g.FillRectangle(back, r);
            // Flat mode shows only the fill.
            if (!FlatMode)
            {
                ControlPaint.DrawBorder3D(g,
                                          r,
                                          Border3DStyle.Flat);
            }
        }

        // draws the column headers
        protected virtual void PaintColumnHeaders(Graphics g)
        {
            // get the client area
            int headerHeight = VisibleColumnHeaderHeight;
            // The row header width is needed both to offset the first column and to paint the
            // corner block above the row headers.
            int rowHeaderWidth = VisibleRowHeaderWidth;
            // No visible column header means nothing is drawn, including the corner block.
            if (headerHeight == 0)
            {
                return;
            }
            // Unlike PaintGrid, these brushes are always new SolidBrush instances, even for system
            // colours, so disposing both in finally is correct in every case.
            Brush foreBrush = new SolidBrush(HeaderForeColor);
            Brush backBrush = new SolidBrush(HeaderBackColor);
            // Printing swaps in the page rectangle and the page offsets, as PaintGrid does.
            Rectangle clientRect = IsPrinting() ? _printingContext.ClientRect
                                                : ClientRectangle;
            try
            {
                bool rightToLeft = IsRightToLeft();
                Size clientSize = clientRect.Size;
                Rectangle clipRectangle = clientRect;
                Rectangle bounds;
                //
                //  calculate the bounds to start the paint
                //
                // normal bounds
                int horizontalOffset = IsPrinting() ? _printingContext.HorizontalOffset
                                                    : HorizontalOffset;
                // Right-to-left, bounds.X starts at the right edge of the first column, and each
                // column subtracts its width before it is drawn. Left-to-right, it starts at the
                // first column's left edge and adds the width afterwards.
                if (rightToLeft)
                {
                    // For example, with a 500 pixel client, a 40 pixel row header and an offset of
                    // 20, the first column's right edge is 500 - 20 = 480.
                    bounds = new Rectangle(clientSize.Width - (rowHeaderWidth -
                                                               horizontalOffset),
                                           0,
                                           0,
                                           headerHeight);
                }
                else
                {
                    // Left-to-right, scrolling pulls the first header left of the row header. The
                    // clip's X is moved past the row header so those pixels are not overwritten.
                    bounds = new Rectangle(rowHeaderWidth - horizontalOffset,
                                           0,
                                           0,
                                           headerHeight);
                    // clip it so it doesn't paint over the row header
                    clipRectangle.X += rowHeaderWidth;
                }
                // clip for column headers
                clipRectangle.Width -= rowHeaderWidth;
                // The clip is limited to the header strip and then intersected with the client
                // area. Only the column header region can be painted, while the corner block
                // remains separate.
                clipRectangle.Height = headerHeight;
                // Intersecting with the client rectangle removes any part that falls outside the
                // drawable area.
                clipRectangle.Intersect(clientRect);
                // if there is any clip left after the row header
                if (clipRectangle.Width > 0)
                {
                    //
                    // paint each column header and the piece of grassy area in
                    // between that the table isn't using
                    //
                    bool movingColumn = GetFlag(FlagMovingColumn);
                    // The caller's clip is saved here and restored at the end of this block, after
                    // the dragged ghost is drawn.
                    Region savedClip = g.Clip;
                    g.IntersectClip(clipRectangle);

                    // Columns are walked in collection order. The moved column is still drawn in
                    // its original slot, and its ghost is drawn separately afterwards.
                    int colCount = Columns.Count;
                    // Remembers the slot of the column being dragged, so the ghost can be placed
                    // relative to it after the loop.
                    Rectangle movedBounds = new Rectangle();
                    // Only the header of the column being dragged is drawn sunken. The insertion
                    // bar is drawn in the slot of the destination index.
                    for (int col = 0; col < colCount; col++)
                    {
                        TableColumn column = Columns[col];

                        //
                        // move where to start painting column
                        //
                        bounds.Width = column.Width;

                        //
                        // 3D border
                        //
                        if (rightToLeft)
                        {
                            // The left edge is found by stepping back one width, so bounds is the
                            // column's full rectangle before painting.
                            bounds.X -= bounds.Width;
                        }
                        // The dragged column's own slot is drawn sunken and its bounds are kept
                        // for positioning the ghost.
                        if (movingColumn && _movedColumn == col)
                        {
                            PaintInverted3DRect(g,
                                                bounds,
                                                backBrush);
                            movedBounds = bounds;
                        }
                        else
                        {
                            Paint3DRect(g,
                                        bounds,
                                        backBrush);
                        }
                        // The 2 pixel bar marks the insertion point in front of the destination
                        // column. It sits on the column's left edge left-to-right and on its right
                        // edge right-to-left.
                        if (movingColumn && _destinationColumnIndex == col)
                        {
                            // draw gray colored bar
                            using (Pen pen = new Pen(HeaderForeColor, 2))
                            {
                                // Right-to-left, columns run leftward, so "before" this column
                                // means its right edge.
                                if (rightToLeft)
                                {
                                    g.DrawLine(pen,
                                               bounds.Right,
                                               0,
                                               bounds.Right,
                                               bounds.Height);
                                }
                                else
                                {
                                    g.DrawLine(pen,
                                               bounds.X,
                                               0,
                                               bounds.X,
                                               bounds.Height);
                                }
                            }
                        }

                        //
                        // paint the header
                        //
                        Rectangle r = bounds;
                        // get rid of 3D borders, they are actually painted
                        // out of bounds
                        r.Inflate(-2, -2);
                        // Shrinking by 2 pixels on every side keeps the header content inside the
                        // 3D border. For example, a 100 by 24 header gives a 96 by 20 area offset
                        // by (2,2). Very narrow or very short headers can shrink to nothing and
                        // are skipped.
                        if (r.Width > 0 && r.Height > 0)
                        {
                            // The clip is narrowed to the content area while the column paints its
                            // header, and restored afterwards. Long captions are cut at the
                            // border.
                            Region st = g.Clip;
                            try
                            {
                                g.IntersectClip(r);
                                column.PaintHeader(g,
                                                   r,
                                                   foreBrush,
                                                   backBrush,
                                                   rightToLeft);
                            }
                            finally
                            {
                                g.Clip = st;
                            }
                        }
                        // Left-to-right, the advance happens after painting. Right-to-left already
                        // stepped back before painting.
                        if (!rightToLeft)
                        {
                            // move to next piece of paint area
                            bounds.X += column.Width;
                        }
                    }

                    // draw last gray colored bar
                    if (movingColumn && _destinationColumnIndex == colCount)
                    {
                        // draw gray colored bar
                        using (Pen pen = new Pen(HeaderForeColor, 2))
                        {
                            // A destination equal to the column count means dropping after the
                            // last column. Right-to-left, bounds.X is then the last column's left
                            // edge.
                            if (rightToLeft)
                            {
                                // The bar is drawn straight down that left edge, from the top of
                                // the header strip to the header's height.
                                g.DrawLine(pen,
                                           bounds.X,
                                           0,
                                           bounds.X,
                                           bounds.Height);
                            }
                            else
                            {
                                // Left-to-right, bounds.X is already one past the last column, so
                                // the bar is drawn one pixel back onto its right edge.
                                g.DrawLine(pen,
                                           bounds.X - 1,
                                           0,
                                           bounds.X - 1,
                                           bounds.Height);
                            }
                        }
                    }

                    // paint what is being moved last so it is on top
                    if (GetFlag(FlagMovingColumn))
                    {
                        // The moved column's own header content is drawn again, as a translucent
                        // ghost that follows the mouse.
                        TableColumn movedColumn = Columns[_movedColumn];

                        // The ghost's background is the header background with its luminance
                        // pushed far toward the opposite end, so it contrasts with the header row.
                        ILOG.Views.Internal.Drawing.GenericColor gc =
                            ILOG.Views.Internal.Drawing.GenericColor.FromColor(
                                HeaderBackColor);
                        // The luminance is read once and then remapped in the line after next.
                        float lum = gc.GetColorComponent(
                            ILOG.Views.Internal.Drawing.ColorComponentType.Luminance);
                        // A luminance of exactly 0 is treated as 1, so a black header produces a
                        // ghost of luminance 0.33 instead of staying black.
                        if (lum == 0)
                        {
                            lum = 1f;
                        }

                        // Bright colours drop to a third, and dark ones triple, capped at 1. For
                        // example, 0.8 becomes 0.264, 0.2 becomes 0.6, and 0.4 becomes 1.
                        gc = gc.SetColorComponent(
                            ILOG.Views.Internal.Drawing.ColorComponentType.Luminance,
                            (float)(lum > 0.5 ? (lum * 0.33) : Math.Min(lum * 3, 1)));
                        // Both ghost brushes use alpha 50 out of 255, so the headers underneath
                        // stay visible through the ghost.
                        Brush brush = new SolidBrush(Color.FromArgb(50,
                                                                    HeaderForeColor));
                        Brush newBackBrush = new SolidBrush(Color.FromArgb(50,
                                                                           gc.ToColor()));

                        try
                        {
                            // The ghost is offset from its original slot by how far the mouse
                            // moved since the drag began. For example, a slot at X 120 dragged
                            // from 150 to 190 is drawn at 160.
                            Rectangle r = new Rectangle(movedBounds.X +
                                                            _movedColumnPos -
                                                            _initialMoveColumnPos,
                                                        0,
                                                        movedColumn.Width,
                                                        headerHeight);
                            // The translucent fill goes down first, and the column then paints its
                            // caption over it with the ghost brushes.
                            g.FillRectangle(newBackBrush,
                                            r);

                            // The ghost's header painting is clipped to its own rectangle. The
                            // outer header clip stays in force, so the ghost never covers the row
                            // header corner.
                            Region st = g.Clip;
                            try
                            {
                                g.IntersectClip(r);
                                movedColumn.PaintHeader(g,
                                                        r,
                                                        brush,
                                                        newBackBrush,
                                                        rightToLeft);
                            }
                            finally
                            {
                                g.Clip = st;
                            }
                        }
                        finally
                        {
                            newBackBrush.Dispose();
                            brush.Dispose();
                        }
                    }

                    // Restores the clip that was active before the column header strip was
                    // painted.
                    g.Clip = savedClip;
                }

                // draw background for piece next to column headers
                if (rowHeaderWidth != 0)
                {
                    // The corner block above the row headers is drawn last, outside the column
                    // clip, on the same side the row headers occupy.
                    Rectangle r;
                    if (rightToLeft)
                    {
                        r = new Rectangle(clientSize.Width - rowHeaderWidth,
                                          0,
                                          rowHeaderWidth,
                                          headerHeight);
                    }
                    else
                    {
                        r = new Rectangle(0,
                                          0,
                                          rowHeaderWidth,
                                          headerHeight);
                    }
                    // The corner gets the same raised look as the column headers, using the themed
                    // header item when available.
                    Paint3DRect(g,
                                r,
                                backBrush);
                }
            }
            finally
            {
                // clean up resources
                foreBrush.Dispose();
                // Both brushes are always this method's own, so both are disposed unconditionally.
                backBrush.Dispose();
            }
        }

        //
        // Gets the row index closest to the given y position
        //
        private int ClosestRowFromPosition(int y)
        {
            // translate the position based on column header height,
            // assumed to be at top of view
            y -= VisibleColumnHeaderHeight;
            // get the row at that position
            int row = RowIndexFromPosition(y + VerticalOffset);
            // A position above the first row maps to row 0.
            if (row < 0)
            {
                return 0;
            }
            // A position past the last row maps to the last row. With RowCount 0 and a
            // non-negative index, this returns -1.
            return (row >= RowCount) ? RowCount - 1 : row;
        }

        //
        // Gets the row at the given y position, -1 if there is none
        //
        protected int RowFromPosition(int position)
        {
            // translate the mouse cord to be relative to the cell area
            //
            position -= VisibleColumnHeaderHeight;
            // see what row the mouse is on
            int row = RowIndexFromPosition(position + VerticalOffset);
            // Unlike the closest-row version, positions outside the rows give -1 instead of being
            // clamped.
            if (row < 0)
            {
                return -1;
            }
            return (row >= RowCount) ? -1 : row;
        }

        //
        // Gets the bounds of a given row
        //
        public Rectangle GetRowBounds(int row)
        {
            // The bounds span the full client width whatever the columns' total width, with Y and
            // height from the row's position and height.
            return new Rectangle(0,
                                 GetRowPosition(row),
                                 ClientSize.Width,
                                 GetRowHeight(row));
        }

        //
        // Gets the bounds of a given column
        //
        public Rectangle GetColumnBounds(int column)
        {
            // The column's offset is the sum of the widths of all columns before it. For example,
            // widths 80 and 120 give 200 for column 2.
            int x = 0;
            for (int i = 0; i < column; i++)
            {
                x += _columns[i].Width;
            }

            // Left-to-right: with a 40 pixel row header and an offset of 30, column 2 of the
            // example above starts at 200 + 40 - 30 = 210. Right-to-left mirrors this from the
            // client width, adding one pixel.
            int left = IsRightToLeft() ? (ClientSize.Width - x + 1 -
                                          _columns[column].Width -
                                          (VisibleRowHeaderWidth -
                                           HorizontalOffset)) :
                (x + VisibleRowHeaderWidth - HorizontalOffset);

            return new Rectangle(left,
                                 0,
                                 _columns[column].Width,
                                 ClientSize.Height);

        }

        //
        // Gets the union of the bounds of the given rows
        //
        public Rectangle GetRowBounds(int fromIndex, int toIndex)
        {
            // The union covers every row between the two, because rows stack vertically and each
            // bounds spans the full width.
            Rectangle r = GetRowBounds(fromIndex);
            // When the second index is not greater than the first, only the first row's bounds are
            // returned.
            if (toIndex <= fromIndex)
            {
                return r;
            }
            Rectangle r2 = GetRowBounds(toIndex);
            return Rectangle.Union(r, r2);
        }

        //
        // Gets the bounds of a given cell
        //
        public Rectangle GetCellBounds(int rowIndex, int columnIndex)
        {
            // The width summing and the offsets are the same as in GetColumnBounds, but the right
            // edge comes from ClientRectangle.Right.
            int x = 0;
            for (int i = 0; i < columnIndex; i++)
            {
                x += _columns[i].Width;
            }

            // set accordingly for RTL
            bool rightToLeft = IsRightToLeft();
            // Right-to-left, the cell's left edge is the client's right edge, minus the visible
            // row header net of scrolling, minus the preceding widths, minus the cell's own width.
            int left = rightToLeft ? ClientRectangle.Right -
                (VisibleRowHeaderWidth - HorizontalOffset) -
                x - _columns[columnIndex].Width: x + VisibleRowHeaderWidth -
                HorizontalOffset;

            int row = GetRowPosition(rowIndex);
            Rectangle r = new Rectangle(left,
                                        row,
                                        _columns[columnIndex].Width,
                                        GetRowHeight(rowIndex));
            // With grid lines, the cell loses its last pixel row and column. The result matches
            // the area PaintGrid leaves free of grid lines.
            if (GridLineStyle != GridLineStyle.None)
            {
                r.Height -= 1;
                r.Width -= 1;
            }
            return r;
        }

        // returns the currently appropriate header bounds
        Rectangle HeaderBounds
        {
            get
            {
                // The rectangle is the visible part of the column header strip, all columns minus
                // the horizontal scroll. It is placed after the row header left-to-right, and
                // mirrored from the client width right-to-left.
                return IsRightToLeft() ?
                    new Rectangle(ClientSize.Width - VisibleRowHeaderWidth -
                                  GetColumnsWidth() + HorizontalOffset,
                                  0,
                                  GetColumnsWidth() - HorizontalOffset,
                                  VisibleColumnHeaderHeight) :
                    new Rectangle(VisibleRowHeaderWidth,
                                  0,
                                  GetColumnsWidth() - HorizontalOffset,
                                  VisibleColumnHeaderHeight);

            }
        }

        //
        // Determines if p is a point a row divider
        //
        private bool HitTestResizeRow(Point p, out int rowIndex)
        {
            // rowIndex stays -1 whenever false is returned.
            rowIndex = -1;
            int y = p.Y;
            // Client y is turned into a content position by adding the vertical scroll and
            // removing the column header height.
            int row = RowIndexFromPosition(y + VerticalOffset -
                                           VisibleColumnHeaderHeight);
            if (row < 0)
            {
                return false;
            }
            if (row >= RowCount)
            {
                return false;
            }
            // The row's start position is compared with y on both sides to find a nearby divider.
            int position = GetRowPosition(row);
            // Within 2 pixels below a row's top, the divider belongs to the row above, so the
            // resize targets that row. Row 0 has no divider above it. For example, with a position
            // of 60 and a height of 20, y from 60 to 62 selects the previous row.
            if (row > 0 && (y - position) <= 2)
            {
                rowIndex = row - 1;
                return true;
            }
            // Within 2 pixels above the row's bottom, the row itself is resized. In the same
            // example, y from 78 to 80 selects this row.
            if ((position + GetRowHeight(row)) - y <= 2)
            {
                rowIndex = row;
                return true;
            }
            return false;
        }

        //
        // Get the column for the specified x position.
        //
        public int ColumnFromPoint(int x)
        {
            // Returns the index of the column under the client x, or -1 if x falls outside all
            // columns.
            bool rightToLeft = IsRightToLeft();
            int cur;
            if (rightToLeft)
            {
                Size clientSize = ClientSize;
                if (x > clientSize.Width)
                {
                    return -1;
                }

                // Right-to-left, x is compared with left edges that step down from the inner edge
                // of the row header.
                x -= HorizontalOffset;
                cur = clientSize.Width - VisibleRowHeaderWidth;
            }
            else
            {
                // Left-to-right, points over the row header return -1. The remaining x is
                // converted to a content position by adding the horizontal scroll.
                x -= VisibleRowHeaderWidth;
                if (x < 0)
                {
                    return -1;
                }
                // For example, with a 40 pixel header and no scroll, x = 130 becomes 90. With
                // widths of 80 and 120, the running right edge reaches 80 and then 200, so column
                // 1 is returned.
                x += HorizontalOffset;
                cur = 0;
            }
            TableColumnCollection col = Columns;
            int cols = col.Count;
            // Each pass extends the running edge by one column's width. The first column whose
            // edge passes x is the answer, so an x exactly on a boundary belongs to the next
            // column.
            for (int i = 0; i < cols; i++)
            {
                if (rightToLeft)
                {
                    cur -= col[i].Width;
                }
                else
                {
                    cur += col[i].Width;
                }
                // Right-to-left, cur is the column's left edge, and x must lie to its right.
                if (rightToLeft)
                {
                    if (x > cur)
                    {
                        return i;
                    }
                }
                else
                {
                    if (x < cur)
                    {
                        return i;
                    }
                }
            }
            // -1 means x lies beyond the last column.
            return -1;
        }

        //
        // Determines if p is a point a column divider
        //
        private bool HitTestResizeColumn(Point p, out int col)
        {
            // When false is returned after the loop, col holds the last column's index, or -1 if
            // there are no columns. HitTest overwrites it in that case.
            col = -1;
            // need a header to have a column resize
            if (VisibleColumnHeaderHeight == 0)
            {
                return false;
            }
            // The coordinate conversion here is the same one ColumnFromPoint uses, so dividers
            // line up with the columns it reports.
            bool rightToLeft = IsRightToLeft();
            int x = p.X;
            int cur;
            if (rightToLeft)
            {
                Size clientSize = ClientSize;
                if (x > clientSize.Width)
                {
                    return false;
                }
                x -= HorizontalOffset;
                cur = clientSize.Width - VisibleRowHeaderWidth;
            }
            else
            {
                x -= VisibleRowHeaderWidth;
                if (x < 0)
                {
                    return false;
                }
                x += HorizontalOffset;
                cur = 0;
            }
            TableColumnCollection columnArray = Columns;
            int colArrayLength = columnArray.Count;
            for (int i = 0; i < colArrayLength; i++)
            {
                if (rightToLeft)
                {
                    cur -= columnArray[i].Width;
                }
                else
                {
                    cur += columnArray[i].Width;
                }
                // Any column's trailing edge counts as a divider, including the last column's
                // outer edge.
                col = i;

                // A 2 pixel tolerance on either side gives a 5 pixel wide grab zone. For example,
                // with an edge at 80, x from 78 to 82 hits it.
                if (System.Math.Abs(x - cur) <= 2)
                {
                    return true;
                }
            }
            return false;
        }

        //
        // Determines if p is a point over the row headers
        //
        private bool HitTestRowHeaders(Point p)
        {
            // need a visible row header
            if (VisibleRowHeaderWidth == 0)
            {
                return false;
            }
            // Points outside the client area are never over the row headers.
            if (!ClientRectangle.Contains(p))
            {
                return false;
            }
            // can't be over the row header if in the column header area
            if (p.Y <= VisibleColumnHeaderHeight)
            {
                // The header band is excluded inclusively, so y equal to the header height still
                // counts as header.
                return false;
            }
            // can't be over the row header if x is past the row header
            if (IsRightToLeft())
            {
                // Right-to-left, the row header is the strip to the right of clientWidth -
                // rowHeaderWidth.
                if (p.X <= ClientSize.Width - VisibleRowHeaderWidth)
                {
                    return false;
                }
            }
            else
            {
                // Left-to-right, only x values below the row header width are inside it.
                if (p.X >= VisibleRowHeaderWidth)
                {
                    return false;
                }
            }
            return true;
        }

        //
        //  Performs a Hit Test on the current state of the control
        //  and returns a HitTestInfo object.
        //  It works the same way as the dot net datagrid's HitTest.
        //
        public HitTestInfo HitTest(Point point)
        {
            // The result starts as None. It only changes when the point lands on a header, a
            // divider or a cell.
            HitTestInfo hittest = new HitTestInfo();
            hittest.type = HitTestType.None;
            // if clicked on the column header
            if (ColumnHeadersVisible)
            {
                // Column header hits take precedence and return at once, so the row header and
                // cell checks never see these points.
                if (HeaderBounds.Contains(point))
                {
                    int colNum;
                    // A divider hit wins over the header itself and reports the column to the left
                    // of the divider in column order.
                    if (HitTestResizeColumn(point, out colNum))
                    {
                        // resize column
                        hittest.type = HitTestType.ColumnResize;
                    }
                    else
                    {
                        // get the column header
                        hittest.type = HitTestType.ColumnHeader;
                        // derive the column by the header
                        colNum = ColumnFromPoint(point.X);
                    }
                    // For a plain header hit, the column comes from ColumnFromPoint.
                    hittest.column = colNum;
                    // done, don't need to check the other stuff anymore
                    return hittest;
                }
            }

            // if clicked on the row header
            // (the border thing on the left of the table)
            if (HitTestRowHeaders(point))
            {
                // Within the row header strip, a divider hit wins over the header itself.
                int y = -1;
                // test if it was a row resize on the row headers
                if (HitTestResizeRow(point, out y))
                {
                    hittest.type = HitTestType.RowResize;
                    // y has already been set from
                    // the HitTestResizeRow call
                }
                else
                {
                    // A point in the row header below the last row yields -1 and leaves the type
                    // as None.
                    y = RowFromPosition(point.Y);
                    // if we got an actual row index, then it's a row header
                    if (y != -1)
                    {
                        hittest.type = HitTestType.RowHeader;
                    }
                }
                // The row is written even when the type stays None, in which case it is -1.
                hittest.row = y;
            }
            else
            {
                // rows and cells are offset by the width of
                // the rowheaders
                int col = ColumnFromPoint(point.X);
                // A cell hit needs both a valid column and a valid row; otherwise the result stays
                // None.
                if (col != -1)
                {
                    int row = RowFromPosition(point.Y);
                    if (row != -1)
                    {
                        hittest.type = HitTestType.Cell;
                        hittest.row = row;
                        hittest.column = col;
                    }
                }
            }

            // The column is set only for header, column resize and cell hits, and the row only for
            // row header, row resize and cell hits.
            return hittest;
        }

        /// <summary>
        /// Handlers are stored in the control's Events list under a key, not in a delegate field.
        /// </summary>
        [Category("Behavior")]
        [Description("Event fired to create a new row.")]
        public event EventHandler QueryNewRow
        {
            add
            {
                Events.AddHandler(EventQueryNewRow, value);
            }
            remove
            {
                Events.RemoveHandler(EventQueryNewRow, value);
            }
        }

        // this is called to create a new row in the data
        protected virtual void OnQueryNewRow(EventArgs args)
        {
            // Called when a new row is needed in the data; it raises the event to registered
            // handlers.
            FireEvent(EventQueryNewRow, args);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the current cell and selection
        /// should be moved after validating a cell being edited.
        ///
        /// The default value is true.
        /// </summary>
        [DefaultValue(true)]
        [Localizable(true)]
        [Category("Behavior")]
        [Description("Indicates whether the current cell and selection should be moved after validating a cell being edited.")]
        public bool EditingNavigation
        {
            get
            {
                return _editingNavigation;
            }
            set
            {
                // Setting the same value again raises no change event.
                if (_editingNavigation != value)
                {
                    _editingNavigation = value;
                    // The field is updated before the event is raised, so handlers read the new
                    // value.
                    OnEditingNavigationChanged(EventArgs.Empty);
                }
            }
        }

        //
        // Occurs when the EditingNavigation property changes.
        //
        [Category("Property Changed")]
        [Description("Occurs when the EditingNavigation property is changed on the control.")]
        public event EventHandler EditingNavigationChanged
        {
            add
            {
                Events.AddHandler(EventEditingNavigationChanged, value);
            }
            remove
            {
                Events.RemoveHandler(EventEditingNavigationChanged, value);
            }
        }

        /// <summary>
        /// Raises EditingNavigationChanged through the shared FireEvent helper.
        /// </summary>
        protected virtual void OnEditingNavigationChanged(EventArgs args)
        {
            FireEvent(EventEditingNavigationChanged, args);
        }

        /// <summary>
        /// Returns the index of the column being edited.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int EditingColumn
        {
            // The index stays as set by SetEditingCell and is compared against each cell in
            // PaintGrid so that the edited cell is not highlighted.
            get { return _editingColumn; }
        }

        /// <summary>
        /// Returns the index of the row being edited.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int EditingRow
        {
            get { return _editingRow; }
        }

        //
        // Sets the editing cell
        //
        private void SetEditingCell(int row, int col)
        {
            // Only records the indices. It creates no editor and changes no editing state, which
            // IsEditing derives from the cell editor field.
            _editingRow = row;
            _editingColumn = col;
        }

        /// <summary>
        /// The cell editor field is the single source of the editing state, because IsEditing tests
        /// it for null.
        /// </summary>
        private ITreeTableCellEditor CellEditor
        {
            get
            {
                return _cellEditor;
            }
            set
            {
                _cellEditor = value;
            }
        }

        //
        // returns true if the table is in edit mode
        //
        public bool IsEditing()
        {
            // The table counts as editing exactly while a cell editor is assigned.
            return !(_cellEditor == null);
        }

        /// <summary>
        /// Sets the table in edit mode.  Returns false if the editing state of
        /// the table couldn't be changed.
        /// </summary>
        public bool EditCell(int row, int col)
        {
            // Delegates to the three-argument overload with null as the third argument.
            return EditCell(row, col, null);
        }


        //
        // Occurs when the table starts editing a cell.
        //
        [Category("Behavior")]
        [Description("Occurs when the table starts editing a cell.")]
        public event EventHandler BeginEdit
        {
            add
            {
                Events.AddHandler(EventBeginEdit, value);
            }
            remove
            {
                Events.RemoveHandler(EventBeginEdit, value);
            }
        }

        /// <summary>
        /// Raises BeginEdit through FireEvent with the given arguments.
        /// </summary>
        protected virtual void OnBeginEdit(EventArgs args)
        {
            FireEvent(EventBeginEdit, args);
        }

        //
        // fire the end editing event
        //
        [Category("Behavior")]
        [Description("Occurs when the table stops editing a cell.")]
        public event EventHandler EndEdit
        {
            add
            {
                Events.AddHandler(EventEndEdit, value);
            }
            remove
            {
                Events.RemoveHandler(EventEndEdit, value);
            }
        }

        /// <summary>
        /// Raises EndEdit through FireEvent with the given arguments.
        /// </summary>
        protected virtual void OnEndEdit(EventArgs args)
        {
            FireEvent(EventEndEdit, args);
        }

    } // TreeTable
}
