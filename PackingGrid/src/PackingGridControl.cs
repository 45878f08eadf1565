/*
 * Hosts a GoView diagram inside a panel and uses it as a scaled packing grid, where each part is
 * an iconic node labelled with its part ID and background shapes sit on a lower, non-selectable
 * layer. Callers set the envelope and tab dimensions, SizingFactor and the grid, call
 * initializePackWindow once, and then draw parts and backgrounds, all scaled from model units by
 * SizingFactor with Y flipped so model Y grows upward. Part lookups scan every document object and
 * match on label text. Selection changes the user makes in the grid go out through static events,
 * while _selectionSource suppresses events for changes pushed in by callers. A drag computes
 * movement limits on DragEnter, then SelectionMoved snaps a lone purge tower into the tab or
 * clamps the displacement to those limits and raises SelectedPartsMovedEvent.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Northwoods.Go;

namespace PackingGrid
{
    public class PackingGridControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Defaults describe a 10.3 by 10.3 envelope with no tab, so _hw is 1.0, matching (10.3 +
        /// 0) / 10.3. The 99999.99 limits mean no clamping until computeDisplaceLimits runs.
        /// _sizingFactor is not set here and stays 0 until SizingFactor is assigned, which would
        /// scale every drawn shape to zero size.
        /// </summary>
        public PackingGridControl()
        {
            //
            // This call is required by the Windows.Forms Designer.
            //
            try 
            {
                GoView.VersionName = "YOUR_GODIAGRAM_LICENSE_KEY";
                // Creates goView1 and packPanel, so this must run before any field that touches
                // goView1 is used.
                InitializeComponent();
                _envelopeHeight = 10.3;
                _envelopeWidth = 10.3;
                _tabHeight = 0.0;
                _tabWidth = 0.0;
                _tabGutter = 0.0;
                _envelopePixel = 300.0;
                _hw = 1.0;
                _firstPaint = true;
                _selectionSource = 0;
                _limitPosX = 99999.99f;
                _limitNegX = 99999.99f;
                _limitPosY = 99999.99f;
                _limitNegY = 99999.99f;
                _computeTally = 0;
            }
            finally
            {
            }
        }


        /// <summary>
        /// The event is static, so every instance of this control raises it to the same
        /// subscribers. The list holds part ID strings taken from node labels.
        /// </summary>
        public delegate void GridSelectionChangedEventHandler(ArrayList modelValues);
        public static event GridSelectionChangedEventHandler GridSelectionChangedEvent;
        protected static void raise_GridSelectionChangedEvent(ArrayList modelValues)
        {
            // Copying the delegate to a local keeps it from becoming null between the check and
            // the call if a handler unsubscribes in between.
            GridSelectionChangedEventHandler grid_selection_changed_event = GridSelectionChangedEvent;
            if (grid_selection_changed_event != null)
                grid_selection_changed_event(modelValues);
        }

        public delegate void SelectedPartsMovedEventHandler(PointF displaceVector);
        public static event SelectedPartsMovedEventHandler SelectedPartsMovedEvent;
        protected static void raise_SelectedPartsMovedEvent(PointF displaceVector)
        {
            SelectedPartsMovedEventHandler selected_parts_moved_event = SelectedPartsMovedEvent;
            if (selected_parts_moved_event != null)
                selected_parts_moved_event(displaceVector);
        }

        /// <summary>
        /// Asks a subscriber for the purge tower's part ID. With no subscriber the answer is null,
        /// and no label then compares equal to it.
        /// </summary>
        public delegate String PurgeTowerIDEventHandler();
        public static event PurgeTowerIDEventHandler PurgeTowerIDEvent;
        protected static String raise_PurgeTowerIDEvent()
        {
            PurgeTowerIDEventHandler purge_tower_event = PurgeTowerIDEvent;
            if (purge_tower_event != null)
                return purge_tower_event();
            return null;
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if( disposing )
                {
                    if (components != null) 
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                // Runs in finally so the base class is disposed even if disposing components
                // throws.
                base.Dispose( disposing );
            }
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.goView1 = new Northwoods.Go.GoView();
            this.packPanel = new System.Windows.Forms.Panel();
            this.packPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // goView1
            // 
            this.goView1.AllowDrop = true;
            this.goView1.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.goView1.DragsRealtime = true;
            this.goView1.GridStyle = Northwoods.Go.GoViewGridStyle.Line;
            this.goView1.Location = new System.Drawing.Point(0, 0);
            this.goView1.Name = "goView1";
            this.goView1.NoFocusSelectionColor = System.Drawing.Color.Chartreuse;
            this.goView1.Size = new System.Drawing.Size(305, 305);
            this.goView1.TabIndex = 0;
            this.goView1.Text = "goView1";
            this.goView1.ObjectGotSelection += new Northwoods.Go.GoSelectionEventHandler(this.goView1_ObjectGotSelection);
            this.goView1.DragEnter += new System.Windows.Forms.DragEventHandler(this.goView1_DragEnter);
            this.goView1.Paint += new System.Windows.Forms.PaintEventHandler(this.goView1_Paint);
            this.goView1.SelectionMoved += new System.EventHandler(this.goView1_SelectionMoved);
            this.goView1.ObjectLostSelection += new Northwoods.Go.GoSelectionEventHandler(this.goView1_ObjectLostSelection);
            // 
            // packPanel
            // 
            this.packPanel.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right;
            this.packPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.packPanel.Controls.Add(this.goView1);
            this.packPanel.Location = new System.Drawing.Point(0, 0);
            this.packPanel.Name = "packPanel";
            this.packPanel.Size = new System.Drawing.Size(305, 305);
            this.packPanel.TabIndex = 1;
            // 
            // PackingGridControl
            // 
            this.Controls.Add(this.packPanel);
            this.Name = "PackingGridControl";
            this.Size = new System.Drawing.Size(305, 305);
            this.packPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        //GOVIEW definitions,
        private Northwoods.Go.GoView goView1;
        /// <summary>
        /// Holds goView1; anchored on all sides, so it resizes with the control while goView1 keeps
        /// the size set by setGridSize.
        /// </summary>
        private System.Windows.Forms.Panel packPanel;

        private System.ComponentModel.Container components = null;

        //Tab-specific dimensions;
        private double _envelopeHeight,_envelopeWidth;
        /// <summary>
        /// Envelope and tab sizes in model units, the same units as touch points and contours. The
        /// tab adds _tabHeight above the envelope, so the full drawn height is _envelopeHeight +
        /// _tabHeight.
        /// </summary>
        private double _tabHeight,_tabWidth,_tabGutter;
        /// <summary>
        /// Width of the envelope in view units, used only by computeDisplaceLimits as the right and
        /// bottom bound of a drag.
        /// </summary>
        private double _envelopePixel;
        /// <summary>
        /// Ratio of full height (envelope plus tab) to envelope width, set by printerDimensions.
        /// </summary>
        private double _hw;
        private bool _firstPaint;
        /// <summary>
        /// 0 means no source is set, _SELECT_FROM_GRID means the user changed selection in the
        /// view, and _SELECT_FROM_STATS means a caller is changing the grid; only the grid source
        /// raises GridSelectionChangedEvent.
        /// </summary>
        private int _selectionSource;

        //  Sizing factor used when scaling grid display.
        private float _sizingFactor;

        /// <summary>
        /// Multiplier from model units to view units. Every drawing method, setCell and
        /// SnapPurgeTowerToTab multiply by it, so it must be set before any of them runs.
        /// </summary>
        public float SizingFactor
        {
            get 
            { 
                return _sizingFactor; 
            }
            set
            {
                _sizingFactor = value;
            }
        }

        /// <summary>
        /// How far the current selection may move in each direction before leaving the envelope;
        /// 99999.99 acts as no limit.
        /// </summary>
        private float _limitPosX, _limitNegX, _limitPosY, _limitNegY;
        /// <summary>
        /// Makes computeDisplaceLimits run once per drag; SelectionMoved resets it to 0.
        /// </summary>
        private int _computeTally;

        private const int _SELECT_FROM_GRID = 1;   // selection originated in the grid
        private const int _SELECT_FROM_STATS = 2;   // selection originated outside the grid

        //----------------------------------------------------------------------------------------------------------------------
        // printerDimensions() saves printer-specific dimensions.
        //----------------------------------------------------------------------------------------------------------------------
        public void printerDimensions(double envelopeHt, double envelopeWd, double tabHt, double tabWd, double tabG)
		{
	        _envelopeHeight = envelopeHt;
	        _envelopeWidth = envelopeWd;
	        _tabHeight = tabHt;
	        _tabWidth = tabWd;
	        _tabGutter = tabG;
	        // Example: envelope 10.3 high, tab 1.0 and width 10.3 give _hw = 11.3 / 10.3 ≈ 1.097.
	        // envelopeWd must be nonzero, because a zero width gives infinity or NaN under double
	        // division.
	        _hw = (envelopeHt + tabHt)/envelopeWd;
		}

        //----------------------------------------------------------------------------------------------------------------------
        // setEnvelopePixel()
        //----------------------------------------------------------------------------------------------------------------------
        public void setEnvelopePixel(double envelopePixel)
        {
            _envelopePixel = envelopePixel;
        }

        //----------------------------------------------------------------------------------------------------------------------
        // allowDrop() controls whether GoView allows dropping.
        //----------------------------------------------------------------------------------------------------------------------
        public bool allowDrop
        {
			set
			{
				goView1.AllowDrop = value;
			}
        }

        //----------------------------------------------------------------------------------------------------------------------
        // findCurrentLocation() searches for partID on the grid and passes the current location back.
        //----------------------------------------------------------------------------------------------------------------------
        public PointF findCurrentLocation(int partID)
        {
            // Converts to a decimal string so it matches the labels that drawPackModel writes from
            // the model number.
            return findCurrentLocation(System.Convert.ToString(partID));
        }

        /// <summary>
        /// Walks all objects in all layers and stops at the first iconic node whose label equals
        /// partID. It returns the icon's centre, or (0, 0) when no node matches, which cannot be
        /// told apart from a part centred at the origin.
        /// </summary>
        public PointF findCurrentLocation(string partID)
        {
            GoDocument doc;
            GoLayerCollectionObjectEnumerator central_enumerator;
            GoIconicNode node;
            PointF loc = new PointF();

            doc = new GoDocument();

            central_enumerator = goView1.Document.GetEnumerator();
            if (central_enumerator.MoveNext())
            {
                do
                {
                    node = central_enumerator.Current as GoIconicNode;
                    // string.Compare is case-sensitive and culture-aware; a null partID never
                    // equals a non-null label.
                    if (node != null && string.Compare(partID, node.Label.Text) == 0)
                    {
                        PointF centerFind = node.Icon.Center;
                        loc.X = centerFind.X;
                        loc.Y = node.Icon.Center.Y;
                        break;
                    }
                } while (central_enumerator.MoveNext());
            }
            return loc;
        }

        //------------------------------------------------------------------------------
        //  findWidth returns the width of the node matching partID
        //------------------------------------------------------------------------------
        public float findWidth(string partID)
        {
            GoDocument doc;
            GoLayerCollectionObjectEnumerator central_enumerator;
            GoIconicNode node;
            float width = 0;
            doc = new GoDocument();

            central_enumerator = goView1.Document.GetEnumerator();
            if (central_enumerator.MoveNext())
            {
                do
                {
                    node = central_enumerator.Current as GoIconicNode;
                    if (node != null && string.Compare(partID, node.Label.Text) == 0)
                    {
                        width = node.Icon.Size.Width;
                        break;
                    }
                } while (central_enumerator.MoveNext());
            }
            return width;
        }

        //------------------------------------------------------------------------------
        //  findHeight returns the height of the node matching partID
        //------------------------------------------------------------------------------
        public float findHeight(string partID)
        {
            GoDocument doc;
            GoLayerCollectionObjectEnumerator central_enumerator;
            GoIconicNode node;
            float height = 0;
            doc = new GoDocument();

            central_enumerator = goView1.Document.GetEnumerator();
            if (central_enumerator.MoveNext())
            {
                do
                {
                    node = central_enumerator.Current as GoIconicNode;
                    if (node != null && string.Compare(partID, node.Label.Text) == 0)
                    {
                        height = node.Icon.Size.Height;
                        break;
                    }
                } while (central_enumerator.MoveNext());
            }
            return height;
        }

        //------------------------------------------------------------------------------
        //  Remove All of the solid ellipse group representing sensor touchpoints
        //------------------------------------------------------------------------------
        public void clearTouchPoints()
        {   
            // Part nodes are GoGroups too, so they are excluded by type, and every other group
            // (touch points, sheet outline, tab mask) is removed.
            GoGroup singleGroup;
            ArrayList groups = new ArrayList();
            GoLayerCollectionObjectEnumerator enumerator = goView1.Document.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    singleGroup = enumerator.Current as GoGroup;
                    if (singleGroup != null && !(singleGroup is GoIconicNode))
                    {
                        groups.Add(singleGroup);
                    }
                } while (enumerator.MoveNext());
            }
            // Removal happens after the scan, so the document is not changed while its enumerator
            // is still walking it.
            foreach (GoGroup g in groups)
                goView1.Document.Remove(g);
        }

        //------------------------------------------------------------------------------
        //  Passes X,Y positions of a sensor's touchpoints to be represented as a group of ellipses
        //------------------------------------------------------------------------------
        public void drawSensorLocation(PointF[] touchPoints)
        {	
            GoGroup group = new GoGroup();
            GoEllipse gellipse;
            int loop;
            // Every GoGroup other than a part is removed first, so any earlier touch points, sheet outline or tab
            // mask are erased too.
            clearTouchPoints();
            float tempSizingFactor = SizingFactor;
            // Each ellipse is 0.5 model units across; the 0.25 subtracted below is its radius,
            // which centres the ellipse on the touch point.
            float sizing = tempSizingFactor * 0.5f;

            int upperBounds = touchPoints.Length;
            for (loop = 0; loop < upperBounds; loop++)
            {
                gellipse = new GoEllipse();
                gellipse.Height = sizing;
                gellipse.Width = sizing;
                gellipse.Pen = Pens.LightGray;
                gellipse.Brush = Brushes.Transparent;

                PointF location = new PointF();
                location.X = (float)((touchPoints[loop].X - 0.25) * tempSizingFactor);
                double floatConvert = (_tabHeight + _envelopeHeight);
                // Y is flipped against the full height. Example: sizing 20, point (2, 3), envelope
                // height 10.3, no tab: top-left (35, 141), diameter 10, centre (40, 146) = (2 ×
                // 20, (10.3 − 3) × 20).
                location.Y = (float)((floatConvert - touchPoints[loop].Y - 0.25) * tempSizingFactor);
                gellipse.Location = location;

                group.Add(gellipse);
            }
            // The bottom layer is made non-selectable by initializePackWindow, so these ellipses
            // cannot be picked and are drawn beneath the parts.
            goView1.Document.Layers.Bottom.Add(group);
        }

        //------------------------------------------------------------------------------
        //  Add a Grey outline of a small sheet, centred in GoView
        //------------------------------------------------------------------------------

        public void drawSmallSheet(SizeF rectSz)
        {
            GoGroup group = new GoGroup();
            GoRectangle grectangle;
            float sizingFactor;

            sizingFactor = SizingFactor;
            // Clears every background group, so the touch points or tab mask drawn earlier are
            // gone; draw the mask after this if both are needed.
            clearTouchPoints();

            grectangle = new GoRectangle();
            grectangle.Height = (float)(rectSz.Height * sizingFactor);
            grectangle.Width = (float)(rectSz.Width * sizingFactor);
            grectangle.Pen = new Pen(Color.LightGray, 3.00f);
            grectangle.Brush = Brushes.Transparent;

            PointF centerpoint = new PointF();
            centerpoint.X = (float)(_envelopeWidth * 0.5 * sizingFactor);
            // Centres the outline on the full drawn area. Example: width 10.3, height 10.3 plus
            // tab 1.0, sizing 20: centre (103, 113).
            centerpoint.Y = (float)((_tabHeight + _envelopeHeight) * 0.5 * sizingFactor);
            grectangle.Center = centerpoint;

            group.Add(grectangle);

            goView1.Document.Layers.Bottom.Add(group);
        }

        //------------------------------------------------------------------------------
        //  Add a Grey Rectangle to form a Tabbed Tray in GoView
        //------------------------------------------------------------------------------

        public void drawTabbedTrayMask()
        {
            // Nothing is drawn and nothing is cleared when there is no tab.
            if (_tabHeight > 0.0)
            {
                GoGroup group = new GoGroup();
                GoRectangle grectangle;
                float sizingFactor;
                float width, height;

                sizingFactor = SizingFactor;
                clearTouchPoints();

                grectangle = new GoRectangle();

                height = (float)(_tabHeight * sizingFactor);
                // The mask covers the top band from the left edge up to where the tab starts,
                // leaving the tab itself open at the right. Example: width 10.3, tab width 2, tab
                // height 1, sizing 20: a 166 × 20 rectangle from (0, 0), leaving x 166 to 206
                // free.
                width = (float)((_envelopeWidth - _tabWidth) * sizingFactor);
                grectangle.Height = height;
                grectangle.Width = width;
                grectangle.Pen = new Pen(Color.LightGray, 1.00f);
                grectangle.Brush = new HatchBrush(HatchStyle.DiagonalCross, Color.LightGray, Color.White);

                PointF centerpoint = new PointF();
                centerpoint.X = width * 0.5f;
                // Centre at half the size puts the rectangle's top-left corner at the view origin.
                centerpoint.Y = height * 0.5f;
                grectangle.Center = centerpoint;

                group.Add(grectangle);

                goView1.Document.Layers.Bottom.Add(group);
            }
        }

        //------------------------------------------------------------------------------
        //  Initializes GoView
        //------------------------------------------------------------------------------

        public void initializePackWindow()
        {
            // Must run before any drawing, because the drawing methods use the bottom layer
            // created here. Each call creates one more layer.
            goView1.Document.MaintainsPartID = true;
            goView1.Document.FixedSize = true;
            // Placed before Default, so background groups draw beneath the part nodes, which go
            // into Default.
            goView1.Document.Layers.CreateNewLayerBefore(goView1.Document.Layers.Default).Identifier = "Bottom";
            goView1.Document.Layers.Bottom.AllowSelect = false;
            // Parts cannot be linked, copied or deleted through view commands; this control
            // removes them with Document.Remove instead.
            goView1.Document.Layers.Default.AllowLink = false;
            goView1.Document.Layers.Default.AllowCopy = false;
            goView1.Document.Layers.Default.AllowDelete = false;
        }

        //------------------------------------------------------------------------------
        //  set size of GoView
        //------------------------------------------------------------------------------
        public void setGridSize(float pixelHeight, float pixelWidth)
        {
            // Fractional pixel sizes are truncated by the int casts.
            goView1.Height = (int)pixelHeight;
            goView1.Width = (int)pixelWidth;
        }

        //------------------------------------------------------------------------------
        //  set grid cell for GoView
        //------------------------------------------------------------------------------
        public void setCell(float cell, float gridHeight, float originOffsetX, float originOffsetY)
        {
            // cell and the offsets are in model units, but gridHeight is used as given, in view
            // units.
            cell = (float)(SizingFactor * cell);
            originOffsetX = (float)(SizingFactor * originOffsetX);
            originOffsetY = (float)(SizingFactor * originOffsetY);

            SizeF gridCell = new SizeF(cell, cell);
            goView1.GridCellSize = gridCell;
            // The origin's Y is measured up from the grid's bottom edge. Example: sizing 20, cell
            // 0.5, gridHeight 206, offsets 0.25 and 0.25 give a cell of 10 and an origin of (5,
            // 201).
            PointF gridOrigin = new PointF(originOffsetX, (float)(gridHeight - originOffsetY));
            goView1.GridOrigin = gridOrigin;
        }

        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        public void selectAll()
        {
            goView1.SelectAll();
        }

        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        public void removeSelectedModels()
        {	
            // Set so that the lost-selection events fired while nodes are removed do not raise
            // GridSelectionChangedEvent.
            _selectionSource = _SELECT_FROM_STATS;
            GoIconicNode node;
            // Walks the selection from its end while removing nodes from the document.
            GoCollectionEnumerator sel_enumerator = goView1.Selection.Backwards;
            if (sel_enumerator.MoveNext())
            {
                do
                {
                    node = sel_enumerator.Current as GoIconicNode;
                    if (node != null)
                    {	
                        goView1.Document.Remove(node);
                    }			
                } while (sel_enumerator.MoveNext());
            }
            // Clearing back to 0 lets the next user selection be treated as coming from the grid.
            _selectionSource = 0;
        }

        //------------------------------------------------------------------------------
        //  Draw a model
        //------------------------------------------------------------------------------
        public void drawPackModel(int modelNumber, 
                                  PointF loc, 
                                  double modelHeight, 
                                  System.Collections.Generic.List<PointF[]> rotatedContourList, 
                                  bool overlap)
        {
            // The label text is the model number, which is the part ID matched by the find
            // methods, selectGridNode and removeModelFromGrid.
            GoIconicNode modelNode = new GoIconicNode();
            modelNode.Initialize(null, null, modelNumber.ToString());
            modelNode.Location = loc;
            modelNode.Editable = false;

            GoGroup iconicGroup = new GoGroup();
            Brush brush;
            Color brushColor = new Color();
            GoPolygon poly;
            PointF point_buffer = new PointF();

            int i;
            int upperBoundI = rotatedContourList.Count;
            for (i = 0; i < upperBoundI; i++)
            {
                poly = new GoPolygon();

                int j;
                int upperBoundJ = rotatedContourList[i].Length;
                for (j = 0; j < upperBoundJ; j++)
                {
                    point_buffer.X = (float)(this._sizingFactor * (double)rotatedContourList[i][j].X);
                    // Scales each contour point and flips Y within the model's height. Example:
                    // modelHeight 4, point (1, 3), sizing 20 gives (20, 20). point_buffer is a
                    // struct, so AddPoint receives a copy and reusing it is fine.
                    point_buffer.Y = (float)(this._sizingFactor * (modelHeight - (float)rotatedContourList[i][j].Y));
                    poly.AddPoint(point_buffer);
                }
                poly.Pen = Pens.Blue;

                // Colour depends on the model number modulo 9. For example, 10 gives 1, which is
                // LightBlue. A negative number gives a negative remainder and falls to the
                // LightPink default.
                switch (modelNumber % 9)
                {
                    case 0:
                        brush = Brushes.LightGray;
                        brushColor = Color.LightGray;
                        break;
                    case 1:
                        brush = Brushes.LightBlue;
                        brushColor = Color.LightBlue;
                        break;
                    case 2:
                        brush = Brushes.Cyan;
                        brushColor = Color.Cyan;
                        break;
                    case 3:
                        brush = Brushes.LightGreen;
                        brushColor = Color.LightGreen;
                        break;
                    case 4:
                        brush = Brushes.Gold;
                        brushColor = Color.Gold;
                        break;
                    case 5:
                        brush = Brushes.Tan;
                        brushColor = Color.Tan;
                        break;
                    case 6:
                        brush = Brushes.LightSteelBlue;
                        brushColor = Color.LightSteelBlue;
                        break;
                    case 7:
                        brush = Brushes.LightSeaGreen;
                        brushColor = Color.LightSeaGreen;
                        break;
                    default:
                        brush = Brushes.LightPink;
                        brushColor = Color.LightPink;
                        break;
                }

                // Overlapping parts keep their colour under a black diagonal-cross hatch.
                if (overlap == true)
                {
                    Color cBlack = Color.Black;
                    poly.Brush = new HatchBrush(HatchStyle.DiagonalCross, cBlack, brushColor);
                }
                else
                {
                    poly.Brush = brush;
                }

                poly.Resizable = false;
                poly.Reshapable = false;
                poly.DragsNode = true;
                // Contours cannot be selected or reshaped on their own, but dragging one drags the
                // whole node.
                poly.Selectable = false;

                iconicGroup.Add(poly);
            }				  

            modelNode.Icon = iconicGroup;
            RectangleF bounds = modelNode.Bounds;
            RectangleF bounds2 = modelNode.Bounds;
            // bounds and bounds2 are the same rectangle. Example: 100 × 60 bounds give a label
            // offset of (45, 10).
            SizeF off_sz = new SizeF((float)(bounds2.Width * 0.5 - 5), (float)(bounds.Height * 0.5 - 20));
            modelNode.LabelOffset = off_sz;

            // Added to the default layer, where view commands cannot delete or copy it.
            goView1.Document.Add(modelNode);
        }
        //------------------------------------------------------------------------------
        //  remove a model from grid
        //------------------------------------------------------------------------------
        public void removeModelFromGrid(int partID)
        {
            _selectionSource = _SELECT_FROM_STATS;
            GoDocument doc = new GoDocument();
            GoIconicNode node;
            GoLayerCollectionObjectEnumerator central_enumerator;
            central_enumerator = goView1.Document.GetEnumerator();
            if (central_enumerator.MoveNext())
            {
                do
                {
                    node = central_enumerator.Current as GoIconicNode;
                    // int.Parse throws on any part label it scans before the match that is not an
                    // integer. Only the first matching part is removed.
                    if (node != null && int.Parse(node.Label.Text) == partID)
                    {
                        goView1.Document.Remove(node);
                        break;
                    }
                } while (central_enumerator.MoveNext());
            }
            _selectionSource = 0;
        }

        //------------------------------------------------------------------------------
        //  select a node in grid
        //------------------------------------------------------------------------------
        private void selectionChanged()
        {
            // Gathers the label text of every selected part and always raises the event, with an
            // empty list when nothing is selected.
            GoIconicNode node;
            ArrayList partIDs = new ArrayList();
            GoCollectionEnumerator enumerator = goView1.Selection.Backwards;
            // Reset makes the walk start from the end of the current selection.
            enumerator.Reset();
            if (enumerator.MoveNext())
            {
                //form node ID numbers into ArrayList
                do
                {
                    node = enumerator.Current as GoIconicNode;
                    if (node != null)
                    {
                        partIDs.Add(node.Label.Text);
                    }
                } while (enumerator.MoveNext());
            }
            raise_GridSelectionChangedEvent(partIDs);
        }

        //------------------------------------------------------------------------------
        //  For node with user-specified partIDString, mark it (highlight) or unmark it
        //------------------------------------------------------------------------------
        public void selectGridNode(string partIDString, bool select)
        {
            // Selection pushed in from outside is not reported back as a grid selection change.
            _selectionSource = _SELECT_FROM_STATS;
            GoIconicNode node;
            GoSelection sel = goView1.Selection;
            GoDocument doc = new GoDocument();
            GoLayerCollectionObjectEnumerator central_enumerator;
            central_enumerator = goView1.Document.GetEnumerator();
            if (central_enumerator.MoveNext())
            {
                do
                {
                    node = central_enumerator.Current as GoIconicNode;
                    // No break, so every part with this label is selected or unselected.
                    // partIDString must not be null, since ToString is called on it.
                    if (node != null && string.Equals(node.Label.Text.ToString(), partIDString.ToString()))
                    {
                        if (select == true)
                        {
                            sel.Add(node);
                        }
                        else
                        {
                            sel.Remove(node);
                        }
                    }
                } while (central_enumerator.MoveNext());
            }
            _selectionSource = 0;
        }

        //------------------------------------------------------------------------------
        //  ProtoType used to drag purge tower to a tab
        //------------------------------------------------------------------------------
        protected bool OnlyPurgeTowerSelected()
        {
            // True only when exactly one object is selected, it is a part node, and its label
            // equals the ID the purge-tower subscriber returns.
            bool allow = false;

            GoSelection gSel = goView1.Selection;
            if (gSel.Count != 1)
                return false;

            String purgeTowerID = raise_PurgeTowerIDEvent();
            GoIconicNode node = gSel.First as GoIconicNode;
            if (node == null)
                return false;

            if (string.Equals(purgeTowerID, node.Label.Text.ToString()) == true)
                allow = true;

            return allow;
        }

        //------------------------------------------------------------------------------
        //  Set Purge Tower to a tab
        //------------------------------------------------------------------------------
        protected bool SnapPurgeTowerToTab(ref PointF p)
        {
            // Called from SelectionMoved after the move, so the purge tower's centre found below
            // is already its dragged position.
            PointF purgeLocation = new PointF(0.0f, 0.0f);

            bool allow = false;

            float sizingFactor = SizingFactor;
            if (OnlyPurgeTowerSelected() == false)
                return false;

            String purgeTowerID = raise_PurgeTowerIDEvent();
            purgeLocation = findCurrentLocation(purgeTowerID);
            float purgeWidth = findWidth(purgeTowerID);
            float purgeHeight = findHeight(purgeTowerID);

            double envW_d = _envelopeWidth;
            float purgeXtLeft = (float)((envW_d - _tabWidth) * sizingFactor);
            float purgeXtRight = (float)(sizingFactor * envW_d);
            // The tab is the top-right region: X from (width − tab width) × sizing to width ×
            // sizing, and Y from 0 to tab height × sizing.
            float purgeYtTop = (float)(_tabHeight * sizingFactor);

            if ((purgeLocation.X > purgeXtLeft) && (purgeLocation.X < purgeXtRight) &&
                (purgeLocation.Y > 0.0f) && (purgeLocation.Y < purgeYtTop) )
            {
                // Shifts p so the tower's centre moves to the tab's horizontal middle, with its
                // bottom one gutter above the tab's lower edge. Example: width 10.3, tab 2 × 1.5,
                // gutter 0.1, sizing 20, tower at (180, 12) with height 10: the tab spans 166 to
                // 206, diffX = 6, preGap = 30 − 2 − 5 = 23, and diffY = 11.
                double diffX = ((purgeXtRight + purgeXtLeft) * 0.5) - purgeLocation.X;
                p.X = (float)(p.X + diffX);

                double preGap = purgeYtTop - (_tabGutter * sizingFactor) - (purgeHeight * 0.5);
                double diffY = preGap - purgeLocation.Y;
                p.Y = (float)(p.Y + diffY);
                allow = true;
            }

            // A tab smaller than the tower in either direction rejects the snap. p has already
            // been shifted at this point and stays shifted.
            if ((purgeXtRight - purgeXtLeft) < purgeWidth || (purgeYtTop - 0) < purgeHeight)  // tab too small for the purge tower
                allow = false;

            return allow;
        }

        //------------------------------------------------------------------------------
        //  GoView event handler:  ObjectGotSelection
        //------------------------------------------------------------------------------
        private void goView1_ObjectGotSelection(object sender, Northwoods.Go.GoSelectionEventArgs e)
        {
            // With no source set, the selection change is taken to come from the user in the grid.
            // Only grid-started changes are reported back, so changes made through
            // removeSelectedModels, removeModelFromGrid or selectGridNode do not echo out as
            // selection events.
            if (_selectionSource == 0)
                _selectionSource = _SELECT_FROM_GRID;

            if (_selectionSource == _SELECT_FROM_GRID)
                selectionChanged();
        }

        //------------------------------------------------------------------------------
        //  GoView event handler:  ObjectLostSelection
        //------------------------------------------------------------------------------
        private void goView1_ObjectLostSelection(object sender, Northwoods.Go.GoSelectionEventArgs e)
        {
            // Same rule as ObjectGotSelection. Once set to the grid source it stays there until a
            // caller-side method resets it to 0.
            if (_selectionSource == 0)
                _selectionSource = _SELECT_FROM_GRID;
            if (_selectionSource == _SELECT_FROM_GRID)
                selectionChanged();
        }

        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        private void goView1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Only flips the flag on the first paint; nothing else happens here.
            if (_firstPaint == true)
            {
                _firstPaint = false;
            }
        }

        //------------------------------------------------------------------------------
        //  GoView checks to see if Purge Tower has been dragged to a tab
        //------------------------------------------------------------------------------
        private void goView1_SelectionMoved(object sender, System.EventArgs e)
        {
            PointF dragFirst = new PointF();
            PointF dragLast = new PointF();
            PointF dragDisplace = new PointF();

            // FirstInput and LastInput give the document points where the drag started and where
            // it ended.
            dragFirst = goView1.FirstInput.DocPoint;
            dragLast = goView1.LastInput.DocPoint;

            //adjust last input, if purge tower, to snap within tab
            bool purgeOnTabSnap = SnapPurgeTowerToTab(ref dragLast); 	//dragLast could be altered

            double X_ref = dragLast.X;
            dragDisplace.X = (float)(X_ref - dragFirst.X);

            double Y_ref = dragLast.Y;
            dragDisplace.Y = (float)(Y_ref - dragFirst.Y);
            // Resetting the tally lets the next DragEnter recompute limits for whatever is
            // selected then.
            _computeTally = 0;
            
            // A snapped purge tower is reported without clamping. Otherwise each component is
            // pulled back to 1 unit inside its limit. Example: _limitPosX 30 and dx 45 give 29;
            // _limitNegX 12 and dx −20 give −11.
            if (!purgeOnTabSnap)
            {
                float displaceX = dragDisplace.X;
                float pLimitX = _limitPosX;
                if (displaceX >= pLimitX) 
                        dragDisplace.X = pLimitX - 1.0f;

                float _X=dragDisplace.X;
                float nLimitX = _limitNegX;
                if (_X <= -nLimitX) 
                        dragDisplace.X = 1.0f - nLimitX;
                	
                double displaceY = dragDisplace.Y; 
                float pLimitY = _limitPosY;
                if (displaceY >= pLimitY) 
                        dragDisplace.Y = pLimitY - 1.0f;

                float _Y = dragDisplace.Y;
                float nLimitY = _limitNegY;
                if (_Y <= -nLimitY) 
                        dragDisplace.Y = 1.0f - nLimitY;
            }
        
            // Subscribers receive the final displacement in view units.
            raise_SelectedPartsMovedEvent(dragDisplace);
        }

        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        private void computeDisplaceLimits()
        {
            double envW_d;
            // Only the first call after SelectionMoved resets the tally does any work; later calls
            // in the same drag return at once.
            int tally = _computeTally;
            if (tally > 0)
                return;
            _computeTally = tally +1;
            
            _limitPosX = 99999.99f;
            _limitNegX = 99999.99f;
            _limitPosY = 99999.99f;
            _limitNegY = 99999.99f;
            
            envW_d = _envelopePixel;
            float envW = (float)envW_d;
            double H=_hw; 	//envelopesHeight/envelopeWidth
            float envHgt = (float)(H*envW_d);
            // The envelope height is the width scaled by _hw, and the tab takes its share of that
            // height. Example: _envelopePixel 300, envelope 10.3 × 10.3, tab 1.0: envHgt ≈ 329.1
            // and tabArea ≈ 329.1 × 1 / 11.3 ≈ 29.1.
            float tabArea = (float)(envHgt * _tabHeight / (_envelopeHeight + _tabHeight));

            GoCollectionEnumerator s_enumerator = goView1.Selection.Backwards;
            SizeF selectSize= new SizeF();
            float halfWidth,halfHeight,activeWidth,distanceLow,distanceHigh;
            if (s_enumerator.MoveNext())
            {
                do
                {
                    GoIconicNode node = s_enumerator.Current as GoIconicNode;
                    if (node != null)
                    {
                        selectSize = node.Icon.Size;
                        halfWidth = (selectSize.Width*0.5f);
                        halfHeight = (selectSize.Height*0.5f);
                        activeWidth = (float)(node.Icon.Center.X - halfWidth);
                        
                        distanceLow = activeWidth;
                        // The horizontal limits are the gaps from a part's left edge to 0 and from
                        // its right edge to envW. Example: a part centred at (100, 150) and 40
                        // wide gives 80 and 180.
                        distanceHigh = (float)(envW - (node.Icon.Center.X + halfWidth));

                        if (distanceLow < _limitNegX)
                            _limitNegX = distanceLow;

                        if (distanceHigh < _limitPosX)
                            _limitPosX = distanceHigh;

                        distanceLow = (float)(node.Icon.Center.Y - halfHeight - tabArea);
                        // The vertical limits are the gap above the part down to the tab band and
                        // the gap below it to envHgt. Continuing the example with height 60: 150 −
                        // 30 − 29.1 = 90.9 and 329.1 − 180 = 149.1. Each limit keeps the smallest
                        // value over the selection.
                        distanceHigh = (float)(envHgt - (node.Icon.Center.Y + halfHeight));

                        if (distanceLow < _limitNegY)
                            _limitNegY = distanceLow;

                        if (distanceHigh < _limitPosY)
                            _limitPosY = distanceHigh;   
                    }
                } while (s_enumerator.MoveNext());
            }	
        }

        //------------------------------------------------------------------------------
        //
        //------------------------------------------------------------------------------
        private void goView1_DragEnter(object sender, DragEventArgs e)
        {
            // Limits are taken when a drag enters the view, from the selection at that moment, and
            // are used by the next SelectionMoved.
            computeDisplaceLimits();
        }
	}
}
