using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace commonnet
{
  /// <summary>
  /// DataGrid that adds column drag-reorder, a header menu to hide or show columns, whole-row
  /// selection and per-cell tooltips. Most column work reads TableStyles[0], so a table style must
  /// exist before drag, menu or settings calls are made.
  /// </summary>
  public class ConfigDataGrid : DataGrid
  {
    public delegate void SettingsChangedEventHandler(object sender);
    public delegate void SelectionChangedEventsHandler(object sender);

    // Selection variables
    bool _rowSelect;
    int _selectedRow;

    // Drag variables
    int _selectedCol;
    DragColumnDisplayMode _displayMode;

    DraggedDataGridColumn _draggedCol;

    ContextMenu cxmColumnMenu;
    System.Collections.ArrayList defaultCols;

    public delegate string ToolTipCellChangedHandler(int row, int col, string sDefault);
    public ToolTipCellChangedHandler ToolTipCellChangedEvent;

    ToolTip _tooltip;
    bool _useCellTooltip;
    int _cellRow;
    int _cellCol;

    /// <summary>
    /// If any setup step throws, the partly built control is disposed before the exception is
    /// passed on, so no half-initialised handle is left behind.
    /// </summary>
    public ConfigDataGrid() : base()
    {
      try
      {
        InitializeCompoment();
        _rowSelect = false;
        _selectedRow = -1;
        _selectedCol = -1;
        _displayMode = DragColumnDisplayMode.None;
        _draggedCol = null;
        _tooltip = null;
        _useCellTooltip = false;
        _cellRow = -1;
        _cellCol = -1;
        this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);

        // Set the handlers for the drag
        DataSourceChanged += new System.EventHandler(DataSourceChangedHandler);
      }
      catch
      {
        this.Dispose(true);
        throw;
      } // try boundary
    }

    #region Drag Public Routines
    public Boolean RowSelectable
    {
      get { return _rowSelect; }
      set { _rowSelect = value; }
    }
    public int SelectedRowIndex
    {
      get { return _selectedRow; }
    }
    public DragColumnDisplayMode DragColumnDisplay
    {
      get { return _displayMode; }
      set { _displayMode = value; }
    }

    /// <summary>
    /// Takes a snapshot of header text, mapping name and width for each column. DefaultWidth later
    /// uses these widths when a hidden column is shown again, so call this once the initial layout
    /// is in place.
    /// </summary>
    public void CacheDefaults()
    {
      defaultCols.Clear();

      DataGridColumnStyle newCol;
      foreach (DataGridColumnStyle col in TableStyles[0].GridColumnStyles)
      {
        newCol = new DataGridTextBoxColumn();
        newCol.HeaderText = StripHeaderText(col.HeaderText);
        newCol.MappingName = col.MappingName;
        newCol.Width = col.Width;
        defaultCols.Add(newCol);
      } // foreach
    }
    /// <summary>
    /// Makes a copy of column order/sizing and returns it
    /// </summary>
    public ConfigDataGridSettings ExtractSettings()
    {
      System.Collections.ArrayList cols = new System.Collections.ArrayList();
      System.Collections.ArrayList widths = new System.Collections.ArrayList();

      ConfigDataGridSettings newSettings = new ConfigDataGridSettings();
      // Header text is stripped so the saved names match the names that ApplySettings and the
      // column menu compare against.
      foreach (DataGridColumnStyle col in TableStyles[0].GridColumnStyles)
      {
        cols.Add(StripHeaderText(col.HeaderText));
        widths.Add(col.Width);
      } // foreach
      newSettings.ColumnNameList = cols;
      newSettings.ColumnWidthList = widths;

      return newSettings;
    }
    /// <summary>
    /// If the column names and order in Settings matches what is actually in the datagrid,
    /// then the settings are applied to the datagrid otherwise nothing happens
    /// </summary>
    public void ApplySettings(ConfigDataGridSettings settings)
    {
      GridColumnStylesCollection cols = TableStyles[0].GridColumnStyles;

      System.Collections.ArrayList am = settings.ColumnNameList;
      System.Collections.ArrayList aw = settings.ColumnWidthList;
      int counter, i, foundItemCount;
      
      // A name count that differs from the live column count is rejected outright; the grid stays
      // as it is.
      if (am != null && am.Count > 0 &&
          aw != null && aw.Count > 0 &&
          cols.Count == am.Count)
      {
        // Copy the column collection into an array
        DataGridColumnStyle[] colStyles = new DataGridColumnStyle[cols.Count];
        DataGridColumnStyle[] colStylesFound = new DataGridColumnStyle[cols.Count];
        for (counter=0; counter<cols.Count; counter++)
        {
          colStyles[counter] = cols[counter];
        } // for

        // Parse the settings
        foundItemCount = 0;
        for (i=0; i<am.Count; i++)
        {
          string settingsItem, colItem;
          settingsItem = am[i] as string;

          for (counter=0; counter<colStyles.Length; counter++)
          {
            colItem = StripHeaderText(colStyles[counter].HeaderText);
            if (String.Equals(settingsItem, colItem) &&
                Array.IndexOf(colStylesFound, colStyles[counter]) < 0)
            {
              colStylesFound[foundItemCount] = colStyles[counter];
              // Widths are parsed from text, so either boxed ints or strings are accepted; a value
              // that does not parse throws here, before the collection is cleared.
              colStylesFound[foundItemCount].Width = Int32.Parse(aw[i].ToString());
              foundItemCount++;

              // Break out of "counter" loop
              break;
            } // if
          } // for counter
        } // for i

        // Clear the original list
        cols.Clear();

        // If all columns were found, then apply the new settings
        if (foundItemCount == colStyles.Length)
        {
          cols.AddRange(colStylesFound);
        }
        else
        {
          // Put original back
          cols.AddRange(colStyles);
        } // if
      } // if found count
    }
    public event SettingsChangedEventHandler SettingsChangedEvent;

    /// <summary>
    /// Toggles selection of a row. Selecting the already selected row clears it; otherwise the
    /// previous row is cleared and the new one is selected. UpdateSelection fires in both cases.
    /// DataSource must be a DataView.
    /// </summary>
    public void Select(int row)
    {
      int rowCounter;
      int rowCount = ((DataView)DataSource).Table.Rows.Count;

      // If the user cleared every highlight through the base grid, the cached index is stale. It
      // is reset here so the toggle test below does not unselect a row that only looks selected.
      for (rowCounter=0; rowCounter<rowCount; rowCounter++)
      {
        // If one of the rows is selected, stop looping
        if (IsSelected(rowCounter)) break;
      } // for i
      if (rowCounter==rowCount)
        _selectedRow = -1;

      if (row == _selectedRow)
      {
        UnSelect(row);
        _selectedRow = -1;
      }
      else
      {
        // Unselect the currently selected row
        if (_selectedRow >= 0)
          UnSelect(_selectedRow);
        
        base.Select(row);
        _selectedRow = row;

        // Set the current cell and force a redraw to scroll to the row
        DataGridCell curCell = new DataGridCell(row, 1);
        this.CurrentCell = curCell;
      }
      if (UpdateSelection != null)
      {
        UpdateSelection(this);
      }
    }
    /// <summary>
    /// Hides the base UnSelect so the cached index is always cleared, even when row is negative.
    /// </summary>
    public new void UnSelect(int row)
    {
      if (row >= 0)
        base.UnSelect(row);
      _selectedRow = -1;
    }
    public void UnSelectAll()
    {
      int rowCounter;
      int rowCount = ((DataView)DataSource).Table.Rows.Count;

      for (rowCounter=0; rowCounter<rowCount; rowCounter++)
      {
        if (IsSelected(rowCounter))
        {
          base.UnSelect(rowCounter);
        }
      } // for i
      _selectedRow = -1;
    }
    /// <summary>
    /// Write-only. A non-null tooltip turns on per-cell tips in OnMouseMove; null turns them off.
    /// </summary>
    public ToolTip ToolTip
    {
      set {
        if (value != null)
        {
          _useCellTooltip = true;
          _tooltip = value;
        }
        else
        {
          _useCellTooltip = false;
          _tooltip = null;
        } // if
      }
    }

    public event SelectionChangedEventsHandler UpdateSelection;
    #endregion

    #region Drag Mouse Drag Routines
    /// <summary>
    /// Finishes what OnMouseDown began. It completes a column drop, ends a drag that never changed
    /// column, or performs the deferred row selection. A right click on a header opens the
    /// show/hide menu. Handled cases are kept from the base class.
    /// </summary>
    protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
    {
      bool finished = false;

      // Set the mouse coordinates
      System.Drawing.Point tst = new System.Drawing.Point(e.X, e.Y);
      // While a header is held, the hit test uses the header row height plus 4, so a release
      // anywhere above or below the header still resolves to a column.
      if (this._selectedCol >= 0 && this._draggedCol != null)
      {
        tst.Y = this._draggedCol.InitialRegion.Y + 4;
      } // if

      // Get the data display position
      HitTestInfo hitInfo = this.HitTest(tst);

      // Check for button events
      if (e.Button == System.Windows.Forms.MouseButtons.Left
        || !(this._selectedCol < 0 || (hitInfo.Column >= 0 && hitInfo.Type != HitTestType.None)))
      {
        // Check for a column drag operation
        if (this._selectedCol >= 0 && hitInfo.Column != this._selectedCol && hitInfo.Column >= 0)
        {
          // Detected a drag
          finished = true;

          // Move the child column style to its new location
          this.MoveColumn(this._selectedCol, hitInfo.Column);
          this.MakeColumnVisible(hitInfo.Column);

          // Redraw
          Rectangle clientRect = this.ClientRectangle;
          this.Invalidate(clientRect);

          // Signal a setting change
          if (SettingsChangedEvent != null)
          {
            SettingsChangedEvent(this);
          }
        }
        else
        {
          // Check for a simple left click drag operation.
          // Clear the values if the mouse press did not move
          if (this._selectedCol >= 0 && this._draggedCol != null
            && this._draggedCol.HasMoved == true)
          {
            finished = true;

            // Reset the background
            Rectangle clientRect = this.ClientRectangle;
            this.Invalidate(clientRect);
          }
          else
          {
            if (hitInfo.Type == HitTestType.Cell && this._rowSelect == true)
            {
              finished = true;

              // Assume a selection has been made
              this.Select(hitInfo.Row);
            } // if
          } // if
        }
        // All left-button and drag-pending paths end the drag state here, which also releases the
        // captured column bitmap.
        this._selectedCol = -1;

        // Clear the drag
        if (this._draggedCol != null)
        {
          this._draggedCol.Dispose();
          this._draggedCol = null;
        } // if

        this.Cursor = System.Windows.Forms.Cursors.Default;
      }
      else if (e.Button == System.Windows.Forms.MouseButtons.Right)
      {
        // A right release during a held header press is swallowed, so the base class never sees
        // half of a drag.
        if (this._selectedCol >= 0)
        {
          // A column drag is still pending, so the base class does not get the event
          finished = true;
        }
        // Add the drag menu only for columns
        else if (hitInfo.Type == HitTestType.ColumnHeader)
        {
          // Add the column menu to the currently clicked column
          MenuItem item;

          this.cxmColumnMenu.MenuItems.Clear();
          GridColumnStylesCollection cols = TableStyles[0].GridColumnStyles;
          foreach (DataGridColumnStyle col in cols)
          {
            item = new MenuItem();
            item.Text = StripHeaderText(col.HeaderText);
            
            // Set the check mark
            if (col.Width > 0)
            {
              item.Checked = true;
            }
            item.Click += new EventHandler(ColumnMenu_Click);
            this.cxmColumnMenu.MenuItems.Add(item);
          } // foreach
          this.cxmColumnMenu.Show(this, tst);

          finished = true;
        }
      }

      if (!finished)
      {
        base.OnMouseUp(e);
      }
      // Update the drawing or it does not get sizing changes
      this.Update();
    }

    /// <summary>
    /// While a header is held, this moves the ghost column and invalidates its old area and the old
    /// insertion line. Otherwise it updates the cell tooltip and passes the move to the base grid.
    /// </summary>
    protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
    {
      // Check for the drag update
      if (this._selectedCol >= 0 && this._draggedCol != null && e.X >= 0)
      {
        // Set the proper mouse cursor
        this.Cursor = System.Windows.Forms.Cursors.Hand;
        Rectangle invalidRect;

        // Get the updated x position
        System.Drawing.Point clickOffset = this._draggedCol.CursorLocation;
        int moveOffsetX = e.X - clickOffset.X;
        int lastOffsetX = this._draggedCol.CurrentRegion.X;

        // Check for dragging
        if (this._draggedCol.HasMoved == false && moveOffsetX != lastOffsetX)
        {
          // Enable drag mode at this point
          this._draggedCol.HasMoved = true;
        } // if

        // Check for dragging on a data area
        System.Drawing.Rectangle initialRegion = this._draggedCol.InitialRegion;
        System.Windows.Forms.DataGrid.HitTestInfo hitInfo = this.HitTest(e.X, initialRegion.Y + 4);
        // Updates the new column location
        if (hitInfo.Column >= 0)
        {
          // Determine the drag width
          int width, dragOffset;

          // The old and new ghost spans are unioned with a 5 px margin on each side, so both the
          // stale and the fresh border are repainted. For example, an old X of 100, a new X of 130
          // and a width of 80 give a rectangle from x 95 to x 215 (width 120).
          dragOffset = Math.Abs(moveOffsetX - lastOffsetX);

          // Determine the top left corner
          System.Drawing.Point upperLeft = new System.Drawing.Point();

          upperLeft.X = Math.Min(lastOffsetX, moveOffsetX) - 5;
          if (upperLeft.X < 0)
          {
            upperLeft.X = 0;
          } // if 
          upperLeft.Y = this._draggedCol.InitialRegion.Y - 2;
          if (upperLeft.Y < 0)
          {
            upperLeft.Y = 0;
          } // if

          width = this._draggedCol.InitialRegion.Width + dragOffset + 10;
          int height = this._draggedCol.InitialRegion.Height + 4;

          // Invalidate the old column drag area
          invalidRect = new System.Drawing.Rectangle(upperLeft.X, upperLeft.Y, width, height);
          this.Invalidate(invalidRect);

          // Update the upper left corner of the insertion line
          upperLeft.X = this._draggedCol.InsertionX - 5;
          if (upperLeft.X < 0)
          {
            upperLeft.X = 0;
          } // if

          // Invalidate the old insertion line drag area
          invalidRect = new System.Drawing.Rectangle(upperLeft.X, upperLeft.Y, 10, height);
          this.Invalidate(invalidRect);

          // Set the new position
          invalidRect = new System.Drawing.Rectangle(moveOffsetX, this._draggedCol.InitialRegion.Y,
            this._draggedCol.InitialRegion.Width, this._draggedCol.InitialRegion.Height);
          this._draggedCol.CurrentRegion = invalidRect;
          this._draggedCol.CurrentIndex = hitInfo.Column;
        }
      }
      else
      {
        // Check for cell hints
        if (_useCellTooltip)
        {
          System.Windows.Forms.DataGrid.HitTestInfo hit = this.HitTest(e.X, e.Y);

          if (hit.Type == HitTestType.Cell)
          {
            // Check if cell was hit
            if ((hit.Row != _cellRow) || (hit.Column != _cellCol))
            {
              _cellRow = hit.Row;
              _cellCol = hit.Column;

              // disable tooltip on the new cell
              _tooltip.Active = false;

              // show new tooltip *if* the new cell has content:
              string sContent = this[_cellRow, _cellCol].ToString();

              if (ToolTipCellChangedEvent != null)
              {
                // Handler allows the host to access the cell content display
                // string and also provide its own string; this is primarily used
                // by the Color edit field to display the RGB values of a color
                string sOverride = ToolTipCellChangedEvent(_cellRow, _cellCol, sContent.ToString());
                if (sOverride != null)
                {
                  sContent = sOverride;
                } // if
              } // if

              // Change backslash-n to real CR
              string newline = char.ToString((char)10);
              // The two-character sequence backslash followed by n in cell text becomes a real
              // line feed, so tooltips can show more than one line.
              string isBackslashN = String.Format("{0}{1}", @"\", @"n");
              sContent = sContent.Replace(isBackslashN, newline);

              // set the tooltip text
              _tooltip.SetToolTip(this, sContent);

              // Show the tooltip
              _tooltip.Active = true;
            }
          }
          // if not hitting a cell area, have to reset the _cell vars or else
          // the tooltip takes a couple of tries to display again
          if (hit.Type != HitTestType.Cell)
          {
            _tooltip.SetToolTip(this, "");
            _tooltip.Active = true;
            _cellRow = -1;
            _cellCol = -1;
          } // if
        } // if
        base.OnMouseMove(e);
      } // if
    }

    /// <summary>
    /// A left press on a header body, not on a resize edge, starts a drag and captures the header
    /// or the full column as a bitmap, depending on DragColumnDisplay. Left presses on cells are
    /// deferred to OnMouseUp.
    /// </summary>
    protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
    {
      int topOfColumn, leftX;
      int caption;
      Size captionSize;
      Bitmap colBitmap;

      // Property invariant, do not chage these values between Mouse calls

      // Get the data display position
      System.Drawing.Point mouseCoords = new System.Drawing.Point(e.X, e.Y);
      HitTestInfo hitInfo = this.HitTest(mouseCoords);

      // Check for button events
      if (e.Button == MouseButtons.Left &&
          ((hitInfo.Type & HitTestType.ColumnHeader) != 0) &&
          ((hitInfo.Type & HitTestType.ColumnResize) == 0) &&
          this._selectedCol < 0)
      {
        // Set the column drag state
        // Get the column position
        int leftColX;
        int scrollWidth;
        this._selectedCol = hitInfo.Column;
        leftColX = this.GetColumnHeaderLeftX(this._selectedCol);
        topOfColumn = this.GetColumnHeaderTopY(e.X, e.Y);
        int colWidth = this.GetColumnWidth(this._selectedCol);
        int colHeight = this.GetColumnHeight(topOfColumn);
        captionSize = Size.Empty;

        if (this.VertScrollBar.Visible == true)
        {
          scrollWidth = this.VertScrollBar.Width;
        }
        else
        {
          scrollWidth = 0;
        } // if

        // Determine if the column can be dragged.
        // If the column is the full with of the display,
        // do not attempt to move the column.
        if (colWidth >= (this.ClientRectangle.Width - scrollWidth))
        {
          // Clear out the column members
          this._selectedCol = -1;
          this._draggedCol = null;

          // Allow the base class to select anywhere on the grid
          base.OnMouseDown(e);
        }
        else
        {
          // Create a new column structure
          leftX = this.MakeColumnVisible(this._selectedCol);
          System.Drawing.Point colPoint = new System.Drawing.Point(leftX, topOfColumn);
          System.Drawing.Rectangle colRect = new System.Drawing.Rectangle(leftX, topOfColumn, colWidth, colHeight);
          System.Drawing.Point clickOffset = new System.Drawing.Point(e.X - leftX, e.Y - topOfColumn);

          colBitmap = null;

          switch (this._displayMode)
          {
            case DragColumnDisplayMode.None:
              break;

            case DragColumnDisplayMode.FullColumn:
              captionSize = new Size(colWidth, colHeight);
              colBitmap = ScreenImage.GetScreenshot(this.Handle, colPoint, captionSize) as Bitmap;
              break;

            default:
              caption = this.GetColumnHeaderHeight(e.X, topOfColumn);
              captionSize = new Size(colWidth, caption);
              colBitmap = ScreenImage.GetScreenshot(this.Handle, colPoint, captionSize) as Bitmap;
              break;
          } // switch

          this._draggedCol = new DraggedDataGridColumn(
            this._selectedCol, colRect, clickOffset, colBitmap);

          // Let the base class track the press as well
          base.OnMouseDown(e);
        }
      }
      else if (e.Button == MouseButtons.Left)
      {
        // Cell presses are handled on mouse up, which keeps the selection consistent
        // with rows at the bottom of the select list
        if (hitInfo.Type != HitTestType.Cell)
        {
          base.OnMouseDown(e);
        } // if
      }
      else if (e.Button != MouseButtons.Right || this._selectedCol < 0)
      {
        // A right press during a column drag is left to the context menu
        base.OnMouseDown(e);
      } // if
    }

    /// <summary>
    /// Up and Down move the whole-row selection through Select. At the first or last row, and for
    /// any other key, the base grid handles the key. Down compares against the table row count, not
    /// the view count.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      int rowCounter, rowCount;

      // Get the base keyboard selection
      if (System.Windows.Forms.Keys.Up == keyData)
      {
        rowCounter = this._selectedRow;
        if (rowCounter > 0)
        {
          this.Select(rowCounter - 1);
          return true;
        } // if
      }
      else if (System.Windows.Forms.Keys.Down == keyData)
      {
        rowCount = ((DataView)this.DataSource).Table.Rows.Count - 1;
        rowCounter = this._selectedRow;

        if (rowCounter < rowCount)
        {
          this.Select(rowCounter + 1);
          return true;
        } // if
      } // if

      return base.ProcessCmdKey(ref msg, keyData);
    }
    #endregion

    #region Drag Public Painting Routines
    /// <summary>
    /// Draws the drag overlay on top of the normal paint: a shaded original slot, the captured
    /// image at the cursor, a tinted ghost and a 3 px insertion line. Nothing extra is drawn until
    /// the pointer has moved.
    /// </summary>
    protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
    {
      // Paint the panel normally
      base.OnPaint(e);

      // Do we need to paint a dragged column over the regular columns
      if (this._draggedCol != null && this._draggedCol.HasMoved == true)
      {
        // Get the drawing area
        Graphics g = e.Graphics;

        // Shade the original location of the column
        int regionLeft = this._draggedCol.InitialRegion.X;
        int regionTop = this._draggedCol.InitialRegion.Y;
        int regionWidth = this._draggedCol.InitialRegion.Width;
        int regionHeight = this._draggedCol.InitialRegion.Height;
        int clipX = 0;

        SolidBrush borderBrush = new SolidBrush(Color.FromArgb(255, 0, 0, 0));
        SolidBrush shadeBrush = new SolidBrush(Color.FromArgb(150, 50, 50, 50));
        Pen borderPen = new Pen(borderBrush, 2f);
        g.FillRectangle(shadeBrush, this._draggedCol.InitialRegion);
        g.DrawRectangle(borderPen, new Rectangle(regionLeft, regionTop, regionWidth, regionHeight));
        borderBrush.Dispose();
        shadeBrush.Dispose();
        borderPen.Dispose();

        // Draw the dragged column at its current location
        int dragX = this._draggedCol.CurrentRegion.X;
        int dragY = this._draggedCol.CurrentRegion.Y;
        // A ghost dragged past the left edge is clipped from the source image rather than drawn at
        // a negative X. For example, an X of -30 draws from image column 30 at x 0.
        if (dragX < 0)
        {
          clipX = -dragX;
          dragX = 0;
        } // if

        if (this._displayMode != DragColumnDisplayMode.None && this._draggedCol.ColumnImage != null)
        {
          regionWidth = this._draggedCol.ColumnImage.Width;
          regionHeight = this._draggedCol.ColumnImage.Height;
          if (clipX > 0)
          {
            regionWidth -= clipX;
            if (regionWidth <= 0)
            {
              // Nothing of the column is visible
              return;
            } // if
          } // if
          g.DrawImage(this._draggedCol.ColumnImage, new Rectangle(dragX, dragY, regionWidth, regionHeight),
            clipX, 0, regionWidth, regionHeight, GraphicsUnit.Pixel);
        } // if

        // Highlight the dragged column
        Pen dragPen;
        SolidBrush dragBrush;
        if (!RaldezaUtil.IsCatalystEX() && !RaldezaUtil.IsPelnodex3D())
        {
          dragPen = new Pen(new SolidBrush(Color.FromArgb(255, 100, 100, 255)), 2f);
          dragBrush = new SolidBrush(Color.FromArgb(100, 100, 100, 255));
        }
        else
        {
          dragPen = new Pen(new SolidBrush(Color.FromArgb(255, 225, 100, 100)), 2f);
          dragBrush = new SolidBrush(Color.FromArgb(100, 255, 100, 100));
        } // if
        int dragWidth = this._draggedCol.CurrentRegion.Width - clipX;
        int dragHeight = this._draggedCol.CurrentRegion.Height;
        g.FillRectangle(dragBrush, dragX, dragY, dragWidth, dragHeight);
        g.DrawRectangle(dragPen, new Rectangle(dragX, Convert.ToInt32(dragPen.Width) + dragY, dragWidth, dragHeight));
        dragPen.Dispose();
        dragBrush.Dispose();

        // Determine the insertion point for the column
        int insertionEdge = this.GetColumnHeaderLeftX(this._draggedCol.CurrentIndex);

        // Adjust the insert point
        if (_draggedCol.CurrentIndex > _draggedCol.Index)
        {
          insertionEdge += this.GetColumnWidth(this._draggedCol.CurrentIndex);
        } // if

        // Check for boundaries on the left and right
        const int lineWidth = 3;
        int rightEdge, leftEdge, scrollWidth;
        if (this.VertScrollBar.Visible == true)
        {
          scrollWidth = this.VertScrollBar.Width;
        }
        else
        {
          scrollWidth = 0;
        } // if
        if (this.TableStyles[0].RowHeadersVisible == true)
        {
          leftEdge = this.TableStyles[0].RowHeaderWidth;
        }
        else
        {
          leftEdge = 0;
        } // if
        // The line is kept between the row header plus 1 and the client width minus the line width
        // and the scroll bar, so it stays visible.
        rightEdge = this.ClientSize.Width - lineWidth - scrollWidth;
        if (insertionEdge >= rightEdge)
        {
          insertionEdge = rightEdge;
        }
        else
        {
          leftEdge += 1;
          if (insertionEdge <= leftEdge)
          {
            insertionEdge = leftEdge;
          } // if
        } // if

        // Draw the insertion line
        Pen linePen;
        linePen = new Pen(new SolidBrush(Color.FromArgb(255, 0, 0, 0)), (float)lineWidth);
        int headerTop = this._draggedCol.InitialRegion.Y;
        int headerHeight = this._draggedCol.InitialRegion.Height;
        int headerBottom = headerTop + headerHeight;
        g.DrawLine(linePen, insertionEdge, headerTop, insertionEdge, headerBottom);

        // Record the insert position for the next update
        this._draggedCol.InsertionX = insertionEdge; // Center of the line

        // Delete the pen from the context
        if (null != linePen)
        {
          linePen.Dispose();
        }
      } // if
    }
    #endregion

    #region Private Routines
    private void InitializeCompoment()
    {
      this.cxmColumnMenu = new System.Windows.Forms.ContextMenu();
      this.defaultCols = new System.Collections.ArrayList();
    }

    private void InvalidateColumnArea()
    {
      // Invalidate the entire draggable area including the borders
      if (null != this._draggedCol)
      {
        int left;
        if (this._draggedCol.InitialRegion.X < this._draggedCol.CurrentRegion.X)
        {
          left = this._draggedCol.InitialRegion.X;
        }
        else
        {
          left = this._draggedCol.CurrentRegion.X;
        }
        left = left - 5; // border
        left = (left < 0) ? 0 : left;
        int width = this._draggedCol.CurrentRegion.Width + this._draggedCol.InitialRegion.Width + 10; // 10 border size
        Rectangle invalidRect = new System.Drawing.Rectangle(left, this._draggedCol.InitialRegion.Y,
          width, this._draggedCol.InitialRegion.Height);
        this.Invalidate(invalidRect);
      } // if
    }

    private void ColumnMenu_Click(Object sender, EventArgs e)
    {
      DataGridColumnStyle colStyle;

      MenuItem curMenu = sender as MenuItem;
      GridColumnStylesCollection cols = TableStyles[0].GridColumnStyles;
      foreach (DataGridColumnStyle col in cols)
      {
        if (String.Equals(curMenu.Text, StripHeaderText(col.HeaderText)))
        {
          // Select the correct column
          colStyle = col;

          // either hide of unhide the column
          if (colStyle.Width > 0)
          {
            colStyle.Width = 0;
          }
          else
          {
            // Unhiding restores the cached default width, or 100 when no width is known.
            colStyle.Width = DefaultWidth(colStyle);
          } // if

          // We changed one setting...that's all we need
          if (SettingsChangedEvent != null)
          {
            SettingsChangedEvent(this);
          }
          break;
        } // if
      } // foreach
    }

    /// <summary>
    /// Returns the width cached by CacheDefaults for the column with the same stripped header.
    /// Falls back to 100 when nothing is cached, when there is no match, or when the cached width
    /// is 0, so an unhidden column is never left at zero width.
    /// </summary>
    private int DefaultWidth(DataGridColumnStyle curCol)
    {
      DataGridColumnStyle defCol;
      int width = 100;
      if (defaultCols.Count == 0)
      {
        width = 100;
      }
      else
      {
        int i;
        for (i=0; i<defaultCols.Count; i++)
        {
          defCol = defaultCols[i] as DataGridColumnStyle;
          if (String.Equals(defCol.HeaderText, StripHeaderText(curCol.HeaderText)))
          {
            width = defCol.Width;
            if (width == 0)
            {
              width = 100;
            }
            break;
          } // if
        } // for i
        if (i == defaultCols.Count)
        {
          width = 100;
        } // if
      } // if
      return width;
    }

    /// <summary>
    /// Moves the column at oldndx to newndx and shifts the others. For example, moving 0 to 2 in
    /// [A,B,C,D] gives [B,C,A,D]; moving 3 to 1 gives [A,D,B,C]. Indexes that are out of range or
    /// equal do nothing.
    /// </summary>
    private void MoveColumn(int oldndx, int newndx)
    {
      // Check boundary conditions
      GridColumnStylesCollection cols = this.TableStyles[0].GridColumnStyles;

      // Sanity checks
      if (oldndx >= 0 && newndx >= 0 && oldndx < cols.Count && newndx < cols.Count && oldndx != newndx)
      {
        // Move from old to new with array
        int nxtpos, i;
        DataGridColumnStyle[] newColumns = new DataGridColumnStyle[cols.Count];
        nxtpos = 0;
        for (i=0; i<cols.Count; i++)
        {
          // Check if we've encountered the old column
          if (i != oldndx && oldndx < newndx)
          {
            newColumns[nxtpos] = cols[i];
            nxtpos++;
          } // if

          if (i == newndx)
          {
            newColumns[nxtpos] = cols[oldndx];
            nxtpos++;
          } // if

          if (i != oldndx && oldndx > newndx)
          {
            newColumns[nxtpos] = cols[i];
            nxtpos++;
          } // if
        } // for i

        this.SuspendLayout();

        // Update the collections
        cols.Clear();
        cols.AddRange(newColumns);

        this.ResumeLayout();
      } // if the old and new indexes are not the same
    }

    // Get rid of the mapping name
    private String StripHeaderText(String orig)
    {
      String tmp;
      tmp = orig.Replace('\r', ' ').Replace('\n', ' ').Replace("  ", " ").Trim();
      int leftParen = tmp.LastIndexOf('(');
      if (leftParen > 0)
      {
        int rightParen = tmp.LastIndexOf(')');
        tmp = tmp.Remove(leftParen, rightParen - leftParen + 1);
        tmp = tmp.TrimEnd(new Char[] { '\0' });
      }
      return tmp;
    }

    // Get the left coordinate of the column header
    private int GetColumnHeaderLeftX(int colindex)
    {
      int leftX;

      // First start at 0
      if (this.RowHeadersVisible)
      {
        leftX = RowHeaderWidth;
      }
      else
      {
        leftX = 0;
      } // if

      // Add in the header column width
      int colCounter;
      for (colCounter=0; colCounter<colindex; colCounter++)
      {
        leftX += GetColumnWidth(colCounter);
      } // for i

      // Make the X coordinate relative to the horizontal scroll bar
      leftX -= this.HorizScrollBar.Value;

      // Work with empty columns - a column with a width of one will be ok
      leftX += 2;

      return leftX;
    }

    // Get the top coordinate of the header
    private int GetColumnHeaderTopY(int curX, int curY)
    {
      int top;
      HitTestInfo hitInfo = this.HitTest(curX, curY);
      if (this.CaptionVisible && curY > 0)
      {
        if (hitInfo.Type == HitTestType.ColumnHeader)
        {
          top = GetColumnHeaderTopY(curX, curY - 1);
        }
        else
        {
          top = curY + 1;
        }
      } else {
        top = 0;
      }
      return top;
    }

    // Get the width of the column header
    private int GetColumnWidth(int colindex)
    {
      return this.TableStyles[0].GridColumnStyles[colindex].Width;
    }

    // Get the height of the grid body
    private int GetColumnHeight(int columnTop)
    {
      int colHeight = this.ClientSize.Height;
      if (this.HorizScrollBar.Visible)
      {
        colHeight -= this.HorizScrollBar.Height;
      }
      return colHeight - columnTop;
    }

    // Determine the height of the column header
    private int GetColumnHeaderHeight(int curX, int topY)
    {
      int columnHeaderBottom;
      int columnHeaderTop;

      columnHeaderBottom = topY;
      HitTestInfo hitInfo = this.HitTest(curX, topY);
      if (hitInfo.Type != HitTestType.ColumnHeader)
      {
        do {
          columnHeaderBottom += 1;
          hitInfo = this.HitTest(curX, columnHeaderBottom);
        } while (hitInfo.Type != HitTestType.ColumnHeader);
      } // if
      columnHeaderTop = GetColumnHeaderBottom(curX, columnHeaderBottom);

      return columnHeaderTop - topY;
    }

    private int GetColumnHeaderBottom(int curX, int curY)
    {
      HitTestInfo colHit = this.HitTest(curX, curY);
      int top = curY;

      if (colHit.Type == HitTestType.ColumnHeader)
      {
        top = GetColumnHeaderBottom(curX, curY + 1);
      } // if

      return top;
    }

    // Make sure the indicated column is visible at the left.
    private int MakeColumnVisible(int colindex)
    {
      int vOffset, visibleOffset, x, rh;

      if (this.VertScrollBar.Visible)
      {
        vOffset = this.VertScrollBar.Width;
      } else {
        vOffset = 0;
      }
      if (this.TableStyles[0].RowHeadersVisible)
      {
        rh = this.TableStyles[0].RowHeaderWidth;
      } else {
        rh = 0;
      }
      x = this.GetColumnHeaderLeftX(colindex);
      int width = this.GetColumnWidth(colindex);
      if ((width + x) > (this.ClientSize.Width - 2 - vOffset))
      {
        // We're too far to the right: scroll stuff over
        visibleOffset = (width + x + vOffset) - this.ClientSize.Width + 2;
        x = x - visibleOffset;
      }
      else
      {
        // Check the header "offset": This involves the space the header takes up
        // and the boundary of the grid: We don't want the left edge of the
        // column to get within the boundary - Basically, we don't want to go
        // farther to the left than we currently are.
        if ((x - 2) < rh)
        {
          visibleOffset = x - rh - 2;
          x = rh;
        }
        else
        {
          visibleOffset = 0;
        } // if
      } // if

      // Make the column visible using the horizontal scroll bar
      if (visibleOffset != 0)
      {
        this.MoveHorizScrollBar(this.HorizScrollBar.Value + visibleOffset);
      } // if

      return x;
    }

    // Use the grid horizontal event handler to move the column into visibility
    private void MoveHorizScrollBar(int amount)
    {
      // Goes through the grid's own scroll handler, so rows and headers move together; Update
      // repaints before any screenshot is taken.
      this.GridHScrolled(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, amount));
      this.Update();
    }

    [SuppressMessage("Microsoft.Usage", "CA1801:RemoveUnusedParameters", MessageId = "e")]
    private void DataSourceChangedHandler(object sender, EventArgs e)
    {
      if (_useCellTooltip)
      {
        // reset our model of the currently tooltip-active grid cell as we switch data view
        _cellRow = -1;
        _cellCol = -1;
      }
    }
    #endregion
  } // ConfigDataGrid
}
