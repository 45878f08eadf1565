using System;
using System.Drawing;
using System.Drawing.Printing;

using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;

using ILOG.Views.Windows.Forms.Printing;

namespace ILOG.Views.Gantt.Windows.Forms.Printing
{
  /// <include file="doc.xml" path="doc/class[@name='GanttPrintDocument']/*" />
  [DesignTimeVisible(false)]
  [ToolboxItem(false)]
  public class GanttPrintDocument : ExtendedPrintDocument
  {
    /// <summary>
    /// Page-space rectangles; the "Area" fields are in page coordinates, the others (no "Area") are
    /// in the chart's own coordinates with origin 0,0 and are mapped onto the areas by translation.
    /// </summary>
    private RectangleF _ganttTableAreaBounds = RectangleF.Empty;
    private RectangleF _ganttTableGridAreaBounds = RectangleF.Empty;
    private RectangleF _ganttTableHeaderAreaBounds = RectangleF.Empty;
    private RectangleF _timeScaleAreaBounds = RectangleF.Empty;
    private RectangleF _ganttSheetAreaBounds = RectangleF.Empty;
    private RectangleF _ganttTableGridBounds = RectangleF.Empty;
    private RectangleF _ganttTableHeaderBounds = RectangleF.Empty;
    private RectangleF _timeScaleBounds = RectangleF.Empty;
    private RectangleF _ganttSheetBounds = RectangleF.Empty;

    /// <include file="doc.xml" path="doc/ctor[@name='GanttPrintDocument']/*" />
    public GanttPrintDocument()
    {
      _chart = null;
      _firstDate = DateTime.Now;
      _lastDate = DateTime.Now;
      MustPrintFrame = true;
    }

    /// <include file="doc.xml" path="doc/ctor[@name='GanttPrintDocument_HierarchyChart']/*" />
    public GanttPrintDocument(HierarchyChart chart) {
      _chart = chart;
      _firstDate = chart.FirstVisibleTime;
      _lastDate = chart.LastVisibleTime;
      MustPrintFrame = true;
    }

    ///////////////////////////////////////////////////////

    /// <include file="doc.xml" path="doc/method[@name='OnBeginPrint']/*" />
    protected override void OnBeginPrint(PrintEventArgs ev) {
      base.OnBeginPrint(ev);
      _initialized = false;
    }

    /// <include file="doc.xml" path="doc/method[@name='ComputeNumberOfPages']/*" />
    public void ComputeNumberOfPages() {
      ComputeTableAreaBounds();
      UpdatePages();
    }

    /// <summary>
    /// Area bounds are recomputed on every page because the table shows only on some pages; content
    /// bounds, page count and time context are computed once per print job, after OnBeginPrint
    /// clears _initialized.
    /// </summary>
    private void InitializeAreas() {
      ComputeTableAreaBounds();
      ComputeTimeScaleAreaBounds();
      ComputeGanttSheetAreaBounds();
      if (!_initialized) {
        _initialized = true;
        // Keeps the first-page table width, which ComputePageOffsetX still needs on pages where
        // the table is not printed and the current area width is 0.
        _ganttTableAreaWidth = _ganttTableAreaBounds.Width;
        ComputeGanttTableHeaderBounds();
        ComputeGanttTableGridBounds();
        ComputeTimeScaleBounds();
        ComputeGanttSheetBounds();
        UpdatePages();
        InitTimeContext();
      }
      // On every vertical page but the last, the frame is shrunk so it ends where the last whole
      // or split row on that page ends, instead of at the bottom of the client area.
      _actualClipHeight = ComputeActualHeightClip();
      if (_actualClipHeight != _ganttSheetAreaBounds.Height) {
        // With over-then-down order, pages run across a band first, so PageIndex / PagesPerBand is
        // the vertical index; otherwise pages run down first and the modulo gives it.
        int  page = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex% _vPages;
        if (page != _vPages - 1) {
          RectangleF area = new RectangleF(ClientPrintingArea.Location, ClientPrintingArea.Size);
          area.Height += _actualClipHeight - _ganttSheetAreaBounds.Height;
          FrameSize = area;
        }
      }
    }

    /// <include file="doc.xml" path="doc/method[@name='OnPrintPageContent']/*" />
    protected override void OnPrintPageContent(PrintPageEventArgs ppea) {
      base.OnPrintPageContent(ppea);
      InitializeAreas();
      Graphics g = ppea.Graphics;
     // Outer save keeps the per-section clips and transforms from leaking into the splitter line,
     // which is drawn in untransformed page coordinates.
     GraphicsState state = g.Save();
      if (MustPrintGanttTable()) {
        PrintGanttGridTable(ppea);
        PrintGanttHeaderTable(ppea);
      }
      PrintTimeScale(ppea);
      PrintGanttSheet(ppea);
      g.Restore(state);
      PrintSplitterLine(ppea);
    }

    /// <summary>
    /// Printing of the splitter line between gantt table and time scale.
    /// </summary>
    private void PrintSplitterLine(PrintPageEventArgs ppea) {
      if (MustPrintGanttTable()) {
        Graphics g = ppea.Graphics;
        // In right-to-left layout the table sits at the right edge, so the line goes just left of
        // it.
        float X = _chart.GanttSheet.IsRightToLeft()
              ? _ganttTableAreaBounds.X - 1
              : _ganttTableAreaBounds.Right;
        g.DrawLine(Pens.Black, X, _ganttTableAreaBounds.Top, X, FrameSize.Bottom);
      }
    }

    /// <summary>
    /// Printing of the gantt table header
    /// </summary>
    private void PrintGanttHeaderTable(PrintPageEventArgs ppea) {
      Graphics g = ppea.Graphics;
      GraphicsState state = g.Save();
      try {
        g.IntersectClip(_ganttTableHeaderAreaBounds);
        ApplyGanttTableHeaderTransformer(g);
        _chart.GanttTable.PrintColumnsHeaders(ppea, _ganttTableHeaderBounds);
      }
      finally {
        g.Restore(state);
      }
    }

    /// <summary>
    /// Printing of the gantt table grid.
    /// </summary>
    private void PrintGanttGridTable(PrintPageEventArgs ppea) {
      Graphics g = ppea.Graphics;
      GraphicsState state = g.Save();
      try {
        // Clip height adds the header height to the clip used for rows, because the grid clip
        // starts at the table top, not below the header.
        RectangleF clip = new RectangleF(_ganttTableAreaBounds.X, _ganttTableAreaBounds.Y, _ganttTableAreaBounds.Width, ComputeGanttTableGridClipHeight());
        g.IntersectClip(clip);
        ApplyGanttTableGridTransformer(g);
        _chart.GanttTable.PrintGrid(ppea, _ganttTableGridBounds);
      }
      finally {
        g.Restore(state);
      }

    }

    /// <summary>
    /// Printing of the time scale
    /// </summary>
    private void PrintTimeScale(PrintPageEventArgs ppea) {
      Graphics g = ppea.Graphics;
      GraphicsState state = g.Save();
      try {
        g.IntersectClip(_timeScaleAreaBounds);
        ApplyTimeScaleTransformer(g);
        _chart.TimeScale.Print(ppea, TimePrintContext, _timeScaleBounds);
      }
      finally {
        g.Restore(state);
      }
    }

    /// <summary>
    /// Printing of the gantt sheet
    /// </summary>
    private void PrintGanttSheet(PrintPageEventArgs ppea) {
      Graphics g = ppea.Graphics;
      GraphicsState state = g.Save();
      try {
        RectangleF clip = new RectangleF(_ganttSheetAreaBounds.X, _ganttSheetAreaBounds.Y, _ganttSheetAreaBounds.Width,ComputeGanttSheetClipHeight());
        g.IntersectClip(clip);
        ApplyGanttSheetTransformer(g);
        RectangleF tmpBounds = _ganttSheetBounds;
        int page = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex% _vPages;
        // On the last vertical page the sheet bounds are stretched to twice the clip height so
        // bars below the last full page are still passed to the sheet's Print.
        if (page == _vPages - 1) {
          tmpBounds.Height =  clip.Height * 2;
        }
        _chart.GanttSheet.Print(ppea, TimePrintContext, tmpBounds);
      }
      finally {
        g.Restore(state);
      }
    }

    /// <summary>
    /// Gets or sets the number of horizontal pages for each band.
    /// </summary>
    /// <remarks>
    /// Each Band is printed in a column, if the band is too big it can be
    /// splitted in many columns with this property.
    /// </remarks>
    [Category("Appearance")]
    [Browsable(true)]
    [Description("The number of horizontal pages for the sheet.")]
    public int PagesPerBand {
      get { return _pagesPerBand; }
      set {
        // Zero or negative values are rejected; PagesPerBand is used as a divisor in every page
        // index computation.
        if (value > 0) {
          _pagesPerBand = value;
        } else {
          throw new ArgumentOutOfRangeException("PagesPerBand");
        }
      }
    }

    /// <summary>
    /// Gets or sets if table must be repeated on every page.
    /// </summary>
    /// <seealso cref="TableColumnCount"/>
    /// <remarks>
    /// For example, if RepeatTable is true and PagesPerBand is 3, the first gantt
    /// page will have: table(area A) + time scale(part of area B) + Sheet(part of area D),
    /// the second page will have: table(area A) + time scale(part of area C) + Sheet(part of area E) and
    /// the 3rd page will have: table(area A) + time scale(part of area A) + Sheet(part of area F).
    /// If RepeatTable is false, the first gantt page will have: 
    /// table(area A) + time scale(part of area B) + Sheet(part of area D),the second page will have: table(area C) + time scale(part of area C) + Sheet(part of area E) and
    /// the 3rd page will have: table(area E) + time scale(part of area A) + Sheet(part of area F).
    /// </remarks>
    [DefaultValue(false)]
    [Category("Appearance")]
    [Browsable(true)]
    [Description("Indicates whether the table should be printed repeatedly on every page.")]
    public bool RepeatTable {
      get {
        return _repeatTable;
      }
      set {
        _repeatTable = value;
      }
    }

    /// <summary>
    /// Gets or sets the number of column to be printed in the table.
    /// </summary>
    /// <remarks>
    /// If its value is 0, the gantt table is not printed.
    /// </remarks>
    [DefaultValue(2)]
    [Category("Appearance")]
    [Browsable(true)]
    [Description("The number of columns to be printed.")]
    public int TableColumnCount {
      get { return _columnNumber; }
      set {
        // Zero is allowed and turns the table off through MustPrintGanttTable.
        if (value >= 0) {
          _columnNumber = value;
        } else {
          throw new ArgumentOutOfRangeException("ColumnsNumber");
        }
      }
    }

    /// <summary>
    /// Gets or sets the first date to be printed in Time Scale.
    /// </summary>
    /// <remarks>
    /// If the PrintAllTimeRange value is true, this property has no effect.
    /// </remarks>
    [Browsable(false)]
    public DateTime FirstDate {
      get {
        if (!_printAllTimeRange)
          return _firstDate;
        // When the whole range prints, the start comes from the chart's TimeBounds while the end
        // comes from the GanttSheet's TimeBounds.
        return _chart.TimeBounds.StartTime;
      }
      set {
        _firstDate = value;
      }
    }

    /// <summary>
    /// Gets or sets the last date to be printed in Time Scale.
    /// </summary>
    /// <remarks>
    /// If PrintAllTimeRange  value is true, this property has no effect.
    /// </remarks>
    [Browsable(false)]
    public DateTime LastDate {
      get {
        if (!_printAllTimeRange)
          return _lastDate;
        return _chart.GanttSheet.TimeBounds.EndTime;
      }
      set {
        _lastDate = value;
      }
    }

    /// <summary>
    /// Gets or sets a boolean that indicate whether the whole range of dates must be printed.
    /// </summary>
    /// <remarks>
    /// If it value is true, the FirstDate and LastDate properties are not usefull anymore.
    /// </remarks>
    [DefaultValue(true)]
    [Category("Appearance")]
    [Browsable(true)]
    [Description("Indicates whether the whole range of dates must be printed.")]
    public bool PrintAllTimeRange {
      get {
        return _printAllTimeRange;
      }
      set {
        _printAllTimeRange = value;
      }
    }

    /// <summary>
    /// Gets the rectangle that defines the print area for the Gantt Table.
    /// </summary>
    [Browsable(false)]
    internal RectangleF GanttTableAreaBounds {
      get {
        return _ganttTableAreaBounds;
      }
    }

    /// <summary>
    /// Gets the rectangle that defines the print area for the Time Scale.
    /// </summary>
    [Browsable(false)]
    internal RectangleF TimeScaleAreaBounds {
      get {
        return _timeScaleAreaBounds;
      }
    }

    /// <summary>
    /// Gets the rectangle that defines the print area for the Gantt Sheet.
    /// </summary>
    [Browsable(false)]
    internal RectangleF GanttSheetAreaBounds {
      get {
        return _ganttSheetAreaBounds;
      }
    }

    /// <summary>
    /// Gets or sets the HierarchyChart to be printed.
    /// </summary>
    [Category("Data")]
    [Description("The associated HierarchyChart.")]
    [Browsable(true)]
    public HierarchyChart Chart {
      get { return _chart; }
      set {
        _chart = value;
        // Setting the chart resets both dates to its visible range, overwriting earlier FirstDate
        // and LastDate values; a null chart throws here.
        _firstDate = _chart.FirstVisibleTime;
        _lastDate = _chart.LastVisibleTime;
      }
    }

    /// <summary>
    /// Gets the Time Print context.
    /// </summary>
    [Browsable(false)]
    private TimePrintContext TimePrintContext {
      get { return _timeContext; }
    }

    /// <summary>
    /// Computes the area in which the table is to be printed.
    /// </summary>
    /// <remarks>
    /// The column's widths are bounded by the client printing area width.
    /// </remarks>
    private void ComputeTableAreaBounds() {
      RectangleF clientPrintingArea = ClientPrintingArea;
      // compute the table bounds.
      _ganttTableAreaBounds.Width = ComputeGanttTableAreaWidth();
      // Height comes from the property rather than the local copy; both read the same client area.
      _ganttTableAreaBounds.Height = ClientPrintingArea.Height;
      // The table is placed at the left edge, or at the right edge in right-to-left layout.
      _ganttTableAreaBounds.X = _chart.GanttSheet.IsRightToLeft()
        ? clientPrintingArea.Right - _ganttTableAreaBounds.Width 
        : clientPrintingArea.X;
      _ganttTableAreaBounds.Y = clientPrintingArea.Y;

      // handle Headers for the whole table.
      _ganttTableHeaderAreaBounds = _ganttTableAreaBounds;
      _ganttTableHeaderAreaBounds.Height = _chart.GanttTable.ColumnHeaderHeight;

      // handle the grid for the whole table.
      _ganttTableGridAreaBounds.X = _ganttTableHeaderAreaBounds.X;
      _ganttTableGridAreaBounds.Y = _ganttTableHeaderAreaBounds.Bottom;
      _ganttTableGridAreaBounds.Width = _ganttTableHeaderAreaBounds.Width;
      // Clamped to 0 so a header taller than the page gives an empty grid area, which makes
      // ComputeVerticalPagesCount stop at one page.
      _ganttTableGridAreaBounds.Height =
        Math.Max(0, _ganttTableAreaBounds.Height - _ganttTableHeaderAreaBounds.Height);
    }

    /// <summary>
    /// Compute the showned area of the time scale.
    /// </summary>
    private void ComputeTimeScaleAreaBounds() {
      _timeScaleAreaBounds.X = _chart.GanttSheet.IsRightToLeft()
        ? ClientPrintingArea.X
        : _ganttTableAreaBounds.X + (_ganttTableAreaBounds.Width == 0 ? 0 : _ganttTableAreaBounds.Width +1);
      _timeScaleAreaBounds.Y = _ganttTableAreaBounds.Y;
      _timeScaleAreaBounds.Width = ComputeTimeScaleAreaWidth();
      _timeScaleAreaBounds.Height = _ganttTableHeaderAreaBounds.Height;
    }

    /// <summary>
    /// Compute the showned area of the gantt sheet.
    /// </summary>
    private void ComputeGanttSheetAreaBounds() {
      _ganttSheetAreaBounds.X = _timeScaleAreaBounds.X;
      _ganttSheetAreaBounds.Y = _timeScaleAreaBounds.Bottom;
      _ganttSheetAreaBounds.Width = _timeScaleAreaBounds.Width; 
      _ganttSheetAreaBounds.Height = _ganttTableGridAreaBounds.Height;
    }

    /// <summary>
    /// Compute the bounds of the gantt table header.
    /// </summary>
    private void ComputeGanttTableHeaderBounds() {
      _ganttTableHeaderBounds.X = 0;
      _ganttTableHeaderBounds.Y = 0;
      _ganttTableHeaderBounds.Width = _ganttTableAreaBounds.Width;
      _ganttTableHeaderBounds.Height = _chart.GanttTable.ColumnHeaderHeight;
    }

    /// <summary>
    /// Compute the bounds of the gantt table grid.
    /// </summary>
    private void ComputeGanttTableGridBounds() {
      _ganttTableGridBounds.X = 0;
      _ganttTableGridBounds.Y = 0;
      _ganttTableGridBounds.Width = _ganttTableAreaBounds.Width;
      // The full grid height for all rows; pages show slices of it by shifting Y.
      _ganttTableGridBounds.Height = _chart.GanttTable.GetRowHeightSum();
    }

    /// <summary>
    /// Compute the area in wich the time scale must be printed.
    /// </summary>
    private void ComputeTimeScaleBounds() {
      _timeScaleBounds.X = 0;
      _timeScaleBounds.Y = 0;
      // Width spans all pages of a band, so each page shows a horizontal slice chosen by
      // ComputePageOffsetX.
      _timeScaleBounds.Width = ComputeTimeScaleWidth();
      _timeScaleBounds.Height = this._timeScaleAreaBounds.Height;
    }

    /// <summary>
    /// Compute the area in wich the gantt sheet must be printed.
    /// </summary>
    private void ComputeGanttSheetBounds() {
      _ganttSheetBounds.X = 0;
      _ganttSheetBounds.Y = 0;
      _ganttSheetBounds.Width = _timeScaleBounds.Width;
      _ganttSheetBounds.Height = _ganttTableGridBounds.Height;
    }

    /// <summary>
    /// Apply the transformations for the grid table columns and rows.
    /// </summary>
    private void ApplyGanttTableGridTransformer(Graphics g) {
      g.TranslateTransform(_ganttTableGridAreaBounds.X, ComputeGanttTableGridPageOffsetY());
    }

    /// <summary>
    /// Apply the transformations to print the table headers.
    /// </summary>
    private void ApplyGanttTableHeaderTransformer(Graphics g) {
      g.TranslateTransform(_ganttTableAreaBounds.X, _ganttTableAreaBounds.Y);
    }

    /// <summary>
    /// Apply the transformations to to print the time scale.
    /// </summary>
    private void ApplyTimeScaleTransformer(Graphics g) {
      g.TranslateTransform(ComputePageOffsetX(), _timeScaleAreaBounds.Y);
    }

    /// <summary>
    /// Apply the translation for the third area (the gantt sheet).
    /// </summary>
    private void ApplyGanttSheetTransformer(Graphics g) {
      g.TranslateTransform(ComputePageOffsetX(), ComputeGanttSheetPageOffsetY());
    }

    /// <summary>
    /// Checks if this is the first column.
    /// </summary>
    private bool IsFirstColumn() {
      int hIndex = IsOverThenDownOrder ? PageIndex % PagesPerBand : PageIndex / _vPages;
      return (hIndex == 0);
    }

    /// <summary>
    /// Test wether the gantt table must be printed.
    /// </summary>
    private bool MustPrintGanttTable() {
      // The table needs a non-zero column count, at least one chart column, and either RepeatTable
      // or the first horizontal page of a band.
      return TableColumnCount != 0
        && _chart.TableColumns.Count != 0
        && (RepeatTable || IsFirstColumn());
    }

    /// <summary>
    /// Compute the number of vertical page.
    /// </summary>
    private void ComputeVerticalPagesCount() {
      _firstRowsIndices = new ArrayList();
      _vPages = 1;
      
      GanttTable ganttTable = _chart.GanttTable;
      _firstRowsIndices.Add(0);

      int previousFirstRowIndex = 0;
      float availablePageHeight = _ganttTableGridAreaBounds.Height;
      // With no room for rows, a single vertical page is kept.
      if (availablePageHeight == 0)
        return;
      int i = 1;
      int rowCount = ganttTable.RowCount;
      while (i < rowCount) {
        int currentPageHeight = ganttTable.GetRowPosition(i) // position begin of current row in full layout
                                - ganttTable.GetRowPosition(previousFirstRowIndex);
        // find how many rows can we put on the current page
        while (currentPageHeight < availablePageHeight && i < rowCount) {
          i++;
          currentPageHeight = ganttTable.GetRowPosition(i) - ganttTable.GetRowPosition(previousFirstRowIndex); ;
        }

        // smth wrong - row too high to fit on the printing area
        if (ganttTable.GetRowPosition(i) - ganttTable.GetRowPosition(i - 1) > availablePageHeight) {
          int multiPagingfactor = 1;
          while (currentPageHeight > multiPagingfactor * availablePageHeight) {
            _firstRowsIndices.Add(previousFirstRowIndex);
            ++multiPagingfactor;
          }
          _vPages += multiPagingfactor;
          previousFirstRowIndex = i;
          _firstRowsIndices.Add(previousFirstRowIndex);
        }
        else if (currentPageHeight >= availablePageHeight) {
          // When rows exactly fill the page the next page starts on row i; otherwise row i-1
          // crosses the border and opens the next page too.
          previousFirstRowIndex = (currentPageHeight == availablePageHeight)
            ? i // if the whole row fits, we must start the next page with the next row
            : i - 1; // if not we must publish the row as it, splitted through the pages border
          _firstRowsIndices.Add(previousFirstRowIndex);
          _vPages++;
        }
      }
      // check the last page: it may be empty, thus to remove
      int lastPageHeight = ganttTable.GetRowPosition(0) + ganttTable.GetRowHeightSum()
        - ganttTable.GetRowPosition(i);

      if (lastPageHeight > availablePageHeight) {
        int multiPagingFactor = 1;
        while (lastPageHeight > multiPagingFactor * availablePageHeight) {

          _firstRowsIndices.Add(i);
          ++multiPagingFactor;
        }
        _vPages += multiPagingFactor;
      }
    }

    /// <summary>
    /// Update the total number of pages to print.
    /// </summary>
    private void UpdatePages() {
      ComputeVerticalPagesCount();
      // Every vertical page is printed once per horizontal page of the band.
      SetPages(PagesPerBand * _vPages);
    }

    /// <summary>
    /// Computes the width of the table.
    /// </summary>
    private float ComputeGanttTableAreaWidth() {
      if (MustPrintGanttTable()) {
        float w = _chart.RowHeadersVisible ? _chart.RowHeaderWidth : 0;
        int nc = Math.Min(_columnNumber, _chart.TableColumns.Count);
        for (int i = 0; i < nc; i++) {
          w += _chart.TableColumns[i].Width;
        }
        // The table is never wider than the printable area, so the time scale may get zero width.
        return Math.Min(w, ClientPrintingArea.Width);
      }
      return 0;
    }

    /// <summary>
    /// Compute the width of time scale.
    /// </summary>
    private float ComputeTimeScaleAreaWidth(){
      float w = ClientPrintingArea.Width;
      if (MustPrintGanttTable()) {
        w -= _ganttTableAreaBounds.Width + 1;
      }
      return w;
    }

    /// <summary>
    /// Computes the width of the print range for the time scale and gantt sheet.
    /// </summary>
    private float ComputeTimeScaleWidth() {
      float width = ClientPrintingArea.Width * PagesPerBand;
      // Without repeat the table takes space only once per band, so the band's time width is
      // larger; for example 3 pages 500 wide with a 100 table gives 1400, or 1200 when repeated.
      width -= RepeatTable ? _ganttTableAreaBounds.Width * PagesPerBand : _ganttTableAreaBounds.Width;
      return width;
    }

    private float ComputePageOffsetX() {
      float offset = _timeScaleAreaBounds.X;
      // add the offset for the current page.
      int index = IsOverThenDownOrder ? PageIndex % PagesPerBand : PageIndex / _vPages;
      if (_chart.GanttSheet.IsRightToLeft()) {
        float delta = RepeatTable ? _timeScaleAreaBounds.Width : ClientPrintingArea.Width;
        // Right-to-left runs backwards: the last page of the band shows offset 0 and earlier pages
        // show later slices.
        offset -= (PagesPerBand - 1 - index) * delta;
      }
      else {
        if (RepeatTable)
          offset -= index * _timeScaleAreaBounds.Width;
        else {
          offset -= index * ClientPrintingArea.Width;
          if (index > 0)
            offset += _ganttTableAreaWidth; // because the table is printed only on the first page
        }
      }
      return offset;
    }

    /// <summary>
    /// Computes the row offset for the first row
    /// </summary>
    private float GetFirstRowOffset() {
      GanttTable table = _chart.GanttTable;
      return (table.ColumnHeadersVisible) ? table.ColumnHeaderHeight : 0;
    }

    /// <summary>
    /// Computes the Y delta offset
    /// </summary>
    private float ComputeDeltaPageOffsetY(int vIndex) {
      int row = (int)_firstRowsIndices[vIndex];
      float offset = _chart.GanttTable.GetRowPosition(row) - _chart.GanttTable.GetRowPosition(0);
      // Each earlier page that starts on the same row adds one page height, so a tall row
      // continues on its next page.
      for (int i = vIndex - 1; i >= 0 && row == (int)_firstRowsIndices[i]; i--) {
        offset += _ganttTableGridAreaBounds.Height;
      }
      return offset;
    }

    /// <summary>
    /// Computes the Y offset of the gantt sheet for a page.
    /// </summary>
    private float ComputeGanttSheetPageOffsetY() {
      float offset = _ganttSheetAreaBounds.Y;
      int offsetIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
      offset -= ComputeDeltaPageOffsetY(offsetIndex);
      return offset;
    }

    /// <summary>
    /// Computes the Y offset of the gantt table grid for a page.
    /// </summary>
    private float ComputeGanttTableGridPageOffsetY() {
      int offsetIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
      float offset = _ganttTableGridAreaBounds.Y;
      offset -= GetFirstRowOffset();
      offset -= ComputeDeltaPageOffsetY(offsetIndex);
      return offset;
    }

    private void InitTimeContext() {
      DateTime firstDate = FirstDate;
      DateTime lastDate = LastDate;
      float width = _ganttSheetBounds.Width;
      _timeContext = new TimePrintContext(new DateTimeInterval(firstDate, lastDate), width);
      if (PrintAllTimeRange) {
        /*Calculer les dates à partir de GanttSheet.TimeMargin et remettre à jour le TimeLine.*/
        int margin = _chart.GanttSheet.TimeMargin;
        double lastDateTicks = lastDate.Ticks;
        double firstDateTicks = firstDate.Ticks;
        // Widens the interval so that, for the given width, TimeMargin units of margin fall before
        // firstDate and after lastDate; endTicks mirrors startTicks around the centre of the
        // range.
        double startTicks = (margin * lastDateTicks + (margin - width) * firstDateTicks) / (2 * margin - width);
        double endTicks = lastDateTicks + firstDateTicks - startTicks;
        firstDate = new System.DateTime((long)(startTicks));
        lastDate = new System.DateTime((long)(endTicks));
        _timeContext.TimeLine.SetTimeInterval(firstDate, lastDate, width);
        _timeContext._interval = new DateTimeInterval(firstDate, lastDate);
      }
    }

    private float ComputeActualHeightClip() {
      // Despite its name, this is the vertical page index.
      int hIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
      float y;
      int index = (int)_firstRowsIndices[hIndex];
      if (hIndex + 1 < _firstRowsIndices.Count) {
        int nextIndex = (int)_firstRowsIndices[hIndex + 1];
        // A repeated start row means the tall row continues, so this page is filled to its full
        // height.
        if (nextIndex == index)
          y = _chart.GanttTable.GetRowPosition(index) + _ganttTableGridAreaBounds.Height;
        else
          y = _chart.GanttTable.GetRowPosition(nextIndex);
      }
      else {
        y = _chart.GanttTable.GetRowHeightSum();
        y += _chart.GanttTable.GetRowPosition(0);
      }
      float startY = _chart.GanttTable.GetRowPosition(index);
      float cHeight = y - startY;
      // Capped at the table area height so a page never clips beyond the printable area.
      return cHeight < _ganttTableAreaBounds.Height ? cHeight : _ganttTableAreaBounds.Height;
    }

    private float ComputeGanttTableGridClipHeight() {
      float cHeight = _chart.GanttTable.ColumnHeaderHeight;
      cHeight += _actualClipHeight;
      return cHeight;
    }

    private float ComputeGanttSheetClipHeight() {
      int hIndex = IsOverThenDownOrder ? PageIndex / PagesPerBand : PageIndex % _vPages;
      if (hIndex == _vPages - 1) {
        // The last page's clip grows with the page count so rows below the normal page end are not
        // cut off.
        return _ganttSheetAreaBounds.Height * (hIndex + 1);
      } else {
        return _actualClipHeight;
      }
    }

    /////////////////////////////////////////////////////////
    // Private fields

    private HierarchyChart _chart;
    private int _pagesPerBand = 2;
    private float _ganttTableAreaWidth;
    private bool _repeatTable = false;
    private bool _printAllTimeRange = true;
    private DateTime _firstDate;
    private DateTime _lastDate;
    private int _columnNumber = 2;
    private TimePrintContext _timeContext;
    private int _vPages = 1;
    private ArrayList _firstRowsIndices;
    private bool _initialized = false;
    private float _actualClipHeight;
  }
}
