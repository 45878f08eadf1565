/*
 * Loads one STL part in the background, fits its scale to a build envelope, and exposes its size,
 * scale, orientation and copy count as bindable properties for a packing layout. Loading runs in
 * stages: the mesh is parsed on a worker thread, then units, scale limits and bounds are set, then
 * orientation thumbnails are built on a separate STA dispatcher thread, and only after that is
 * PartLoaded set on the UI thread. Geometry passes through a chain of WPF transforms: translate to
 * origin, scale, a fixed coordinate rotation, three part rotations, and a final translate. Changes
 * to scale, envelope, units or rotation angles recompute the pre-orientation points and then the
 * post-orientation bounds, in that order, and raise RequiresRepack so listeners can lay the parts
 * out again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Threading;
using System.Configuration;
using GalaSoft.MvvmLight.Threading;
using System.Globalization;
using Telnedex.Media3D;
using Telnedex.Parts.STLUtility;
using Telnedex.Geometry3D;
using Telnedex.Units;

namespace Telnedex.Parts.STLPacking
{
    /// <summary>
    /// Until PartLoaded is true, most getters return "", 0 or stored defaults rather than reading
    /// PartSTLFile or Bounds, and several setters skip their recomputation.
    /// </summary>
    public class PartInPack : INotifyPropertyChanged
    {
        // min parts dimensions in inches
        const double MinPartSizeX = .1;
        const double MinPartSizeY = .1;
        const double MinPartSizeZ = .05;

        #region constructor

        /// <summary>
        /// Returns immediately and leaves the part unloaded; fname is parsed on a BackgroundWorker,
        /// and errors are reported later through PartError and PartErrorMessage instead of being
        /// thrown here.
        /// </summary>
        public PartInPack(string fname, BuildEnvelope benv, UnitSystems unitSystem)
        {
            // set flag to loaded = false so get methods return dummy values and RaiseNotifyPropertyChanged doesn't throw exceptions
            PartLoaded = false;
            PartError = false;
            buildEnvelope = benv;
            this.unitSystem = unitSystem;
            InitializeTransforms();
            // Must follow InitializeTransforms, because the STLUnitScale setter writes to
            // ScalePartTransform. PartLoaded is still false here, so the setter only updates that
            // transform and raises its notification. Inches are the starting unit until the loader
            // picks the final one.
            STLUnitScale = DisplayUnits.ScaleToInternal(DisplayUnitTypes.Size, UnitSystems.English);
            PartSTLFile = null;
            PartMesh = null;
            PtsPreOrient = null;
            Name = System.IO.Path.GetFileNameWithoutExtension(fname);
            scale = 1;
            PartCopies = new List<PartCopyInPack>();
            // The part always starts with one copy, and NumCopies never lets the count drop below
            // one.
            PartCopies.Add(new PartCopyInPack(this));

            // load stl file asynchronously
            BackgroundWorker bwLoadSTL = new BackgroundWorker();
            bwLoadSTL.DoWork += new DoWorkEventHandler(bwLoadSTL_DoWork);
            bwLoadSTL.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bwLoadSTL_RunWorkerCompleted);
            // The file name is passed as the worker argument. DoWork parses it and
            // RunWorkerCompleted finishes setup.
            bwLoadSTL.RunWorkerAsync(fname);
        }


        #endregion

        #region public properties

        // dimensional figures for the STL part and scale values are stored in inches
        private BuildEnvelope buildEnvelope;
        public BuildEnvelope BuildEnvelope
        {
            get
            {
                return buildEnvelope;
            }
            set
            {
                if (value != buildEnvelope)
                {
                    buildEnvelope = value;
                    System.Diagnostics.Trace.WriteLine(string.Format("* PartInPack.BuildEnvelope set to {0}, {1}, {2}", buildEnvelope.Width, buildEnvelope.Depth, buildEnvelope.Height));

                    // The mesh is null until the worker has parsed a valid file, so an envelope
                    // set before then is only stored. It is used once loading completes.
                    if (PartMesh != null)
                    {
                        // Scale limits are refreshed first because they may clamp scale. The
                        // points are then rebuilt from the clamped scale, and the post-orientation
                        // pass recalculates MaxScale for the new envelope.
                        SetScaleData();
                        CalcPreOrientBoundsAndCenter();
                        CalcPostOrientBoundsAndCenter(true);

                        // raise repack event
                        OnRequiresRepack(EventArgs.Empty);
                    }
                }
            }
        }

        public STLFile PartSTLFile { get; protected set; }
        public string Name { get; protected set; }
        private const string FilenamePropertyName = "Filename";
        public string Filename
        {
            get
            {
                // PartSTLFile is not read until loading has finished, so bindings see an empty
                // string instead of a null reference.
                if (!PartLoaded)
                {
                    return "";
                }
                else
                {
                    return PartSTLFile.Filename;
                }
            }
        }
        private const string DirectoryNamePropertyName = "DirectoryName";
        public string DirectoryName
        {
            get
            {
                if (!PartLoaded)
                {
                    return "";
                }
                else
                {
                    return PartSTLFile.DirectoryName;
                }
            }
        }
        public MeshGeometry3D PartMesh { get; protected set; }
        public List<PartCopyInPack> PartCopies { get; protected set; }
        private const string ScalePropertyName = "Scale";

        // mesh scale value
        private double scale = 1.0;
        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                // Equal values return early, with no notification and no repack event.
                if (value != scale)
                {
                    // The limits come from SetScaleData and CalcPostOrientBoundsAndCenter, and
                    // both start at 0. Example: with MinScale 0.2 and MaxScale 3, a value of 5
                    // stores 3 and sets AutoScaled to true, while 1.5 is stored as given and
                    // clears AutoScaled.
                    if (value < MinScale)
                    {
                        scale = MinScale;
                        AutoScaled = true;
                    }
                    else if (value > MaxScale)
                    {
                        scale = MaxScale;
                        AutoScaled = true;
                    }
                    else
                    {
                        scale = value;
                        AutoScaled = false;
                    }

                    // The transform applies the unit factor times the user scale, so scale stays
                    // unitless relative to the STL's own units.
                    ScalePartTransform.ScaleX = stlUnitScale * scale;
                    ScalePartTransform.ScaleY = stlUnitScale * scale;
                    ScalePartTransform.ScaleZ = stlUnitScale * scale;

                    if (PartLoaded)
                    {
                        // recalculate bounds and center
                        CalcPreOrientBoundsAndCenter();
                        // False stops MaxScale from being derived again from the scale that was
                        // just set by the user.
                        CalcPostOrientBoundsAndCenter(false);
                    }
                    
                    // raise property changed event
                    RaisePropertyChanged(ScalePropertyName);

                    // raise repack event
                    OnRequiresRepack(EventArgs.Empty);
                }
            }
        }

        private UnitSystems unitSystem;
        public UnitSystems UnitSystem
        {
            get
            {
                return unitSystem;
            }
            set
            {
                if (unitSystem != value)
                {
                    unitSystem = value;

                    // raise property changed event
                    RaisePropertyChanged(DimensionsPropertyName);
                }
            }
        }

        private double stlUnitScale = 1.0;
        private const string STLUnitScalePropertyName = "STLUnitScale";
        public double STLUnitScale
        {
            get
            {
                return stlUnitScale;
            }
            set
            {
                // The combined factor on the transform changes even when scale stays the same.
                // Because SetScaleData divides its limits by stlUnitScale, MinScale and MaxScale
                // are rescaled to the new unit.
                if (stlUnitScale != value)
                {
                    stlUnitScale = value;

                    ScalePartTransform.ScaleX = stlUnitScale * scale;
                    ScalePartTransform.ScaleY = stlUnitScale * scale;
                    ScalePartTransform.ScaleZ = stlUnitScale * scale;

                    if (PartLoaded)
                    {
                        // When loaded, the limits are recomputed before the bounds, because
                        // SetScaleData may clamp scale and redo the bounds itself.
                        SetScaleData();

                        // recalculate bounds and center
                        CalcPreOrientBoundsAndCenter();
                        CalcPostOrientBoundsAndCenter(true);

                        // raise repack event
                        OnRequiresRepack(EventArgs.Empty);
                    }
                    
                    // raise property changed event
                    RaisePropertyChanged(STLUnitScalePropertyName);
                }
            }
        }

        private const string DimensionsPropertyName = "Dimensions";
        public string Dimensions
        {
            get
            {
                string rtn = "";

                if (PartLoaded)
                {
                    Double displaySizeX, displaySizeY, displaySizeZ;
                    string units;
                    // Displayed Y and Z are swapped relative to Bounds. The fixed -90 degree X
                    // rotation maps the STL's Z onto the internal Y axis, so this reports sizes
                    // along the STL's own axes.
                    DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Size, Bounds.SizeX, out displaySizeX, out units);
                    DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Size, Bounds.SizeZ, out displaySizeY, out units);
                    DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Size, Bounds.SizeY, out displaySizeZ, out units);

                    // The converter's unit label is replaced by an inch mark in the English
                    // system.
                    if (unitSystem == UnitSystems.English)
                    {
                        units = "\"";
                    }
                    // English sizes use three significant digits and metric sizes use four. For
                    // example, 2.5432 inches shows as 2.54" and 64.597 (metric) as 64.6 with the
                    // converter's label.
                    if (unitSystem == UnitSystems.English)
                    {
                        rtn = string.Format("{0:g3}{3} x {1:g3}{3} x {2:g3}{3}",
                            displaySizeX,
                            displaySizeY,
                            displaySizeZ,
                            units);
                    }
                    else
                    {
                        rtn = string.Format("{0:g4}{3} x {1:g4}{3} x {2:g4}{3}",
                            displaySizeX,
                            displaySizeY,
                            displaySizeZ,
                            units);
                    }
                }

                return rtn;
            }
        }

        private const string SizeXPropertyName = "SizeX";
        public double SizeX
        {
            get
            {
                // Each size getter returns 0 until loaded and converts from the internal inch
                // bounds to the current unit system. SizeY and SizeZ use the same Y/Z swap as
                // Dimensions.
                double sizeX = 0;
                if (PartLoaded)
                {
                    string units;
                    DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Size, Bounds.SizeX, out sizeX, out units);
                }
                return sizeX;
            }
        }
        private const string SizeYPropertyName = "SizeY";
        public double SizeY
        {
            get
            {
                double sizeY = 0;
                if (PartLoaded)
                {
                    string units;
                    DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Size, Bounds.SizeZ, out sizeY, out units);
                }
                return sizeY;
            }
        }
        private const string SizeZPropertyName = "SizeZ";
        public double SizeZ
        {
            get
            {
                double sizeZ = 0;
                if (PartLoaded)
                {
                    string units;
                    DisplayUnits.ConvertFromInternalToDisplay(unitSystem, DisplayUnitTypes.Size, Bounds.SizeY, out sizeZ, out units);
                }
                return sizeZ;
            }
        }

        private const string MaxScalePropertyName = "MaxScale";
        private double maxScale;
        public double MaxScale
        {
            get
            {
                return maxScale;
            }
            // MaxScale can only be set from inside the class, by SetScaleData and
            // CalcPostOrientBoundsAndCenter.
            protected set
            {
                if (maxScale != value)
                {
                    maxScale = value;

                    // raise property changed event
                    RaisePropertyChanged(MaxScalePropertyName);
                }
            }
        }

        private const string MinScalePropertyName = "MinScale";
        private double minScale;
        public double MinScale
        {
            get
            {
                return minScale;
            }
            set
            {
                // Unlike MaxScale, this setter raises a notification even when the value is
                // unchanged.
                minScale = value;

                // raise property changed event
                RaisePropertyChanged(MinScalePropertyName);
            }
        }

        private const string OrientXPropertyName = "OrientX";
        public double OrientX
        {
            get
            {
                // The getter returns the current Angle, which includes any running animation
                // value.
                return rotatePartXAxisAngleRotation.Angle;
            }
            set
            {
                if (rotatePartXAxisAngleRotation.Angle != value)
                {
                    // Changing Angle fires the rotation's Changed event. Its handler recomputes
                    // scale limits and bounds, raises OrientX and requests a repack, so the setter
                    // itself raises nothing.
                    rotatePartXAxisAngleRotation.Angle = value;
                }
            }
        }

        private const string OrientYPropertyName = "OrientY";
        public double OrientY
        {
            get
            {
                return rotatePartYAxisAngleRotation.Angle;
            }
            set
            {
                if (rotatePartYAxisAngleRotation.Angle != value)
                {
                    rotatePartYAxisAngleRotation.Angle = value;
                }
            }
        }

        private const string OrientZPropertyName = "OrientZ";
        public double OrientZ
        {
            get
            {
                return rotatePartZAxisAngleRotation.Angle;
            }
            set
            {
                if (rotatePartZAxisAngleRotation.Angle != value)
                {
                    rotatePartZAxisAngleRotation.Angle = value;
                }
            }
        }

        private const string NumCopiesPropertyName = "NumCopies";
        public int NumCopies
        {
            get
            {
                return PartCopies.Count;
            }
            set
            {
                // Before loading the setter does nothing, not even notify, so the list keeps its
                // single initial copy.
                if (PartLoaded)
                {
                    int val;
                    // Values below 1, including 0 and negatives, become 1.
                    if (value < 1)
                    {
                        val = 1;
                    }
                    else
                    {
                        val = value;
                    }

                    // Each copy is created or removed one at a time, and each raises AddCopy or
                    // RemoveCopy with that copy so listeners can track them individually.
                    if (val > PartCopies.Count)
                    {
                        // add copies
                        while (PartCopies.Count < val)
                        {
                            PartCopyInPack copy = new PartCopyInPack(this);
                            PartCopies.Add(copy);
                            OnAddCopy(new PartCopyEventArgs(copy));
                        }
                    }
                    else if (val < PartCopies.Count)
                    {
                        // remove copies
                        int j = PartCopies.Count - 1;

                        // Copies are removed from the end. Example: with 3 copies and a value of
                        // 1, index 2 is removed, then index 1, leaving index 0.
                        while (PartCopies.Count > val)
                        {
                            PartCopyInPack copy = PartCopies[j];
                            PartCopies.RemoveAt(j--);
                            OnRemoveCopy(new PartCopyEventArgs(copy));
                        }
                    }

                    RaisePropertyChanged(NumCopiesPropertyName);
                }
            }
        }

        private const string OrientationChoicesPropertyName = "OrientationChoices";
        private PartOrientationCollection orientationChoices;
        public PartOrientationCollection OrientationChoices
        {
            get
            {
                return orientationChoices;
            }
            protected set
            {
                // Assigned once thumbnails are generated, on the thumbnail thread, and it raises
                // its notification on every assignment.
                orientationChoices = value;

                // raise property changed event
                RaisePropertyChanged(OrientationChoicesPropertyName);
            }
        }

        /// <summary>
        /// These three hold the mesh after translate, scale and coordinate rotation, before any
        /// part rotation. CalcPreOrientBoundsAndCenter fills them, and the post-orientation pass
        /// reads them.
        /// </summary>
        public Point3D[] PtsPreOrient { get; protected set; }
        public Rect3D BoundsPreOrient { get; protected set; }
        public Point3D CenterPreOrient { get; protected set; }

        private Rect3D bounds;
        public Rect3D Bounds
        {
            get
            {
                return bounds;
            }
            protected set
            {
                // Bounds is post-orientation and in internal inches. Only Dimensions is notified,
                // not SizeX, SizeY or SizeZ.
                if (bounds != value)
                {
                    bounds = value;

                    RaisePropertyChanged(DimensionsPropertyName);
                }
            }
        }
        public Point3D Center { get; protected set; }

        public TranslateTransform3D TranslateToOriginTransform { get; protected set; }
        public ScaleTransform3D ScalePartTransform { get; protected set; }
        public static RotateTransform3D RotateCoordSystemTransform { get; protected set; }
        public RotateTransform3D RotatePartXAxisTransform { get; protected set; }
        public RotateTransform3D RotatePartYAxisTransform { get; protected set; }
        public RotateTransform3D RotatePartZAxisTransform { get; protected set; }
        public TranslateTransform3D TranslateToOriginAfterOrientationTransform { get; protected set; }

        /// <summary>
        /// The static constructor creates one transform shared by every PartInPack: a -90 degree
        /// turn about X that maps the STL's Z axis onto the internal Y axis.
        /// </summary>
        static PartInPack()
        {
            RotateCoordSystemTransform = new RotateTransform3D();
            RotateCoordSystemTransform.Rotation = new AxisAngleRotation3D(new Vector3D(1, 0, 0), -90);
        }

        private const string PartErrorPropertyName = "PartError";
        private bool partError;
        public bool PartError
        {
            get
            {
                return partError;
            }
            protected set
            {
                if (value != partError)
                {
                    partError = value;
                    RaisePropertyChanged(PartErrorPropertyName);
                }
            }
        }

        private const string PartErrorMessageHeaderPropertyName = "PartErrorMessageHeader";
        private string partErrorMessageHeader;
        public string PartErrorMessageHeader
        {
            get
            {
                return partErrorMessageHeader;
            }
            protected set
            {
                if (value != partErrorMessageHeader)
                {
                    partErrorMessageHeader = value;
                    RaisePropertyChanged(PartErrorMessageHeaderPropertyName);
                }
            }
        }

        private const string PartErrorMessagePropertyName = "PartErrorMessage";
        private string partErrorMessage;
        public string PartErrorMessage
        {
            get
            {
                return partErrorMessage;
            }
            protected set
            {
                if (value != partErrorMessage)
                {
                    partErrorMessage = value;
                    RaisePropertyChanged(PartErrorMessagePropertyName);
                }
            }
        }

        private const string PartLoadedPropertyName = "PartLoaded";
        private bool partLoaded;
        public bool PartLoaded
        {
            get
            {
                return partLoaded;
            }
            protected set
            {
                // if not to previous value
                if (value != partLoaded)
                {
                    // set new value
                    partLoaded = value;
                    // Every property whose getter depends on PartLoaded is raised, so bindings
                    // read real values once loading completes.
                    RaisePropertyChanged(PartLoadedPropertyName);
                    RaisePropertyChanged(FilenamePropertyName);
                    RaisePropertyChanged(DirectoryNamePropertyName);
                    RaisePropertyChanged(DimensionsPropertyName);
                    RaisePropertyChanged(SizeXPropertyName);
                    RaisePropertyChanged(SizeYPropertyName);
                    RaisePropertyChanged(SizeZPropertyName);
                }
            }
        }

        /// <summary>
        /// returns the index of the selected orientation in the orientation list
        /// </summary>
        public int OrientationIndex
        {
            get
            {
                // Returns -1 when no choice matches. Angles are compared with exact equality, so a
                // value that is off by a rounding amount does not match. OrientationChoices must
                // already be set, or accessing OrientList throws.
                int indexFound = -1;
                for (int i=0; i<OrientationChoices.OrientList.Count; i++)
                {
                    OrientationInfo oInfo = OrientationChoices.OrientList[i];
                    if (oInfo.OrientX == OrientX && oInfo.OrientY == OrientY && oInfo.OrientZ == OrientZ)
                    {
                        indexFound = i;
                        break;
                    }
                }
                return indexFound;
            }
        }

        private const string AutoScaledPropertyName = "AutoScaled";
        private bool autoScaled;
        public bool AutoScaled
        {
            get
            {
                return autoScaled;
            }
            protected set
            {
                // if not to previous value
                if (value != autoScaled)
                {
                    // set new value
                    autoScaled = value;

                    // raise property changed event
                    RaisePropertyChanged(AutoScaledPropertyName);
                }
            }
        }
        #endregion

        #region events
        public event RequiresRepackEventHandler RequiresRepack;
        protected virtual void OnRequiresRepack(EventArgs e)
        {
            // Each On... method checks for subscribers before invoking, so raising with no
            // listeners does nothing.
            if (RequiresRepack != null)
                RequiresRepack(this, e);
        }

        public event PartCopyEventHandler AddCopy;
        protected virtual void OnAddCopy(PartCopyEventArgs e)
        {
            if (AddCopy != null)
                AddCopy(this, e);
        }

        public event PartCopyEventHandler RemoveCopy;
        protected virtual void OnRemoveCopy(PartCopyEventArgs e)
        {
            if (RemoveCopy != null)
                RemoveCopy(this, e);
        }
        #endregion
        #region private methods
        /// <summary>
        /// Requires PtsPreOrient from CalcPreOrientBoundsAndCenter. Part rotations act on those
        /// points, so this pass alone is enough when only an angle changes.
        /// </summary>
        private void CalcPostOrientBoundsAndCenter(bool recalcMaxScale)
        {
            // rotate
            Rect3D bndsPostOrient;
            Point3D ctrPostOrient;
            double qminZ;
            // The helper receives the part rotations in X, Z, Y order together with the envelope
            // size. It returns the rotated bounds and center, the factor read as qminZ, and
            // updates the final translate transform.
            Geometry3DHelper.RotateXYZAndTransToOrigin(PtsPreOrient,
                RotatePartXAxisTransform, RotatePartZAxisTransform, RotatePartYAxisTransform,
                buildEnvelope.Width, buildEnvelope.Height, buildEnvelope.Depth, 0,
                TranslateToOriginAfterOrientationTransform,
                out bndsPostOrient, out ctrPostOrient, out qminZ);

            // save orientation results
            Bounds = bndsPostOrient;
            Center = ctrPostOrient;

            // recalculate max scale
            if (recalcMaxScale)
            {
                // Example: with Scale 2 and qminZ 0.8, MaxScale becomes 1.6. Because 2 is greater
                // than 1.6, scale is clamped to 1.6.
                double newMaxScale = Scale * qminZ;
                MaxScale = newMaxScale;

                // if scale > new max scale then set to new max scale
                if (Scale > newMaxScale)
                {
                    // The field is written directly instead of through Scale to skip Scale's own
                    // clamping, repack event and further recursion.
                    AutoScaled = true;
                    scale = newMaxScale;

                    ScalePartTransform.ScaleX = stlUnitScale * scale;
                    ScalePartTransform.ScaleY = stlUnitScale * scale;
                    ScalePartTransform.ScaleZ = stlUnitScale * scale;

                    // recalculate bounds and center.
                    CalcPreOrientBoundsAndCenter();
                    // Passing false limits recursion to one level, so the clamp is applied once
                    // and not recomputed from the clamped scale.
                    CalcPostOrientBoundsAndCenter(false);

                    // raise scale changed event
                    RaisePropertyChanged(ScalePropertyName);
                }
            }

            // recalc copies
            if (PartCopies != null)
            {
                // Each copy recalculates its own bounds and center after the part's bounds change.
                foreach (PartCopyInPack pCopy in PartCopies)
                {
                    pCopy.CalcBoundsAndCenter();
                }
            }
        }
        /// <summary>
        /// Requires a non-null PartMesh. The mesh is translated so its minimum corner sits at the
        /// origin, then scaled, then turned by the shared coordinate rotation.
        /// </summary>
        private void CalcPreOrientBoundsAndCenter()
        {
            Point3D[] ptsPreOrient;
            Rect3D boundsPreOrient;
            Point3D ctrPreOrient;
            Geometry3DHelper.TranslateScaleRotate(PartMesh,
                this.TranslateToOriginTransform,
                this.ScalePartTransform,
                RotateCoordSystemTransform,
                out ptsPreOrient, out boundsPreOrient, out ctrPreOrient);

            PtsPreOrient = ptsPreOrient;
            BoundsPreOrient = boundsPreOrient;
            CenterPreOrient = ctrPreOrient;
            // The three part rotations are re-centered on the new center, so orientation changes
            // pivot about the scaled part's middle instead of the origin.
            ResetRotationCenter(CenterPreOrient);
        }
        /// <summary>
        /// The transforms are built once and then only mutated, so objects bound to them stay
        /// valid. The scale starts at the current stlUnitScale times 1.
        /// </summary>
        private void InitializeTransforms()
        {
            TranslateToOriginTransform = new TranslateTransform3D(new Vector3D(0, 0, 0));
            ScalePartTransform = new ScaleTransform3D(new Vector3D(stlUnitScale * 1, stlUnitScale * 1, stlUnitScale * 1));
            RotatePartXAxisTransform = new RotateTransform3D();
            rotatePartXAxisAngleRotation = new AxisAngleRotation3D(new Vector3D(1, 0, 0), 0);
            // Hooking Changed routes every angle change, whether from the Orient setters or from
            // animation, into the recompute handlers below.
            rotatePartXAxisAngleRotation.Changed += new EventHandler(rotatePartXAxisAngleRotation_Changed);
            RotatePartXAxisTransform.Rotation = rotatePartXAxisAngleRotation;
            RotatePartYAxisTransform = new RotateTransform3D();
            rotatePartYAxisAngleRotation = new AxisAngleRotation3D(new Vector3D(0, 1, 0), 0);
            rotatePartYAxisAngleRotation.Changed += new EventHandler(rotatePartYAxisAngleRotation_Changed);
            RotatePartYAxisTransform.Rotation = rotatePartYAxisAngleRotation;
            RotatePartZAxisTransform = new RotateTransform3D();
            rotatePartZAxisAngleRotation = new AxisAngleRotation3D(new Vector3D(0, 0, 1), 0);
            rotatePartZAxisAngleRotation.Changed += new EventHandler(rotatePartZAxisAngleRotation_Changed);
            RotatePartZAxisTransform.Rotation = rotatePartZAxisAngleRotation;
            TranslateToOriginAfterOrientationTransform = new TranslateTransform3D(new Vector3D(0, 0, 0));
        }
        /// <summary>
        /// All three axes share one pivot so combined rotations stay about the same point.
        /// </summary>
        private void ResetRotationCenter(Point3D newCenter)
        {
            RotatePartXAxisTransform.CenterX = newCenter.X;
            RotatePartXAxisTransform.CenterY = newCenter.Y;
            RotatePartXAxisTransform.CenterZ = newCenter.Z;

            RotatePartYAxisTransform.CenterX = newCenter.X;
            RotatePartYAxisTransform.CenterY = newCenter.Y;
            RotatePartYAxisTransform.CenterZ = newCenter.Z;

            RotatePartZAxisTransform.CenterX = newCenter.X;
            RotatePartZAxisTransform.CenterY = newCenter.Y;
            RotatePartZAxisTransform.CenterZ = newCenter.Z;
        }

        /// <summary>
        /// The helper finds the smallest and largest combined scale at which the mesh, in its
        /// current orientation, fits the envelope and stays above the minimum part size. The
        /// minimum sizes are given in inches by the constants at the top.
        /// </summary>
        private void SetScaleData()
        {
            try
            {
                double minScl, maxScl;
                Geometry3DHelper.MinMaxScaleAfterRotation(PartMesh, PartInPack.RotateCoordSystemTransform,
                    this.RotatePartXAxisTransform, this.RotatePartZAxisTransform, this.RotatePartYAxisTransform,
                    buildEnvelope.Width, buildEnvelope.Depth, buildEnvelope.Height, MinPartSizeX, MinPartSizeY, MinPartSizeZ, 0,
                    out minScl, out maxScl);

                // Example: if the helper returns a maximum of 0.5 and stlUnitScale is 0.04,
                // MaxScale becomes 12.5 in the user's scale terms.
                MaxScale = maxScl / stlUnitScale; // internal part scale value is relative to stlUnitScale
                MinScale = minScl / stlUnitScale; // internal part scale value is relative to stlUnitScale

                // Clamps the current scale into the new range. Example: with a range of 0.3 to
                // 12.5, a scale of 20 becomes 12.5 and 0.1 becomes 0.3. When scale is already in
                // range, AutoScaled is left as it was.
                double newScale = Math.Max(Math.Min(scale, MaxScale), MinScale);
                if (newScale != scale)
                {
                    AutoScaled = true;
                    scale = newScale;

                    ScalePartTransform.ScaleX = stlUnitScale * scale;
                    ScalePartTransform.ScaleY = stlUnitScale * scale;
                    ScalePartTransform.ScaleZ = stlUnitScale * scale;

                    // recalculate bounds and center
                    CalcPreOrientBoundsAndCenter();
                    CalcPostOrientBoundsAndCenter(false);

                    // raise scale changed event
                    RaisePropertyChanged(ScalePropertyName);
                }
            }
            catch (Exception exp)
            {
                // On failure the exception is only traced. The limits and scale keep their
                // previous values.
                System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in PartInPack.SetScaleData(). {0}", exp.ToString()));
            }
        }
        #endregion

        #region animation
        private AxisAngleRotation3D rotatePartXAxisAngleRotation;
        private AxisAngleRotation3D rotatePartYAxisAngleRotation;
        private AxisAngleRotation3D rotatePartZAxisAngleRotation;

        /// <summary>
        /// These fields store the final angles of the last AnimateToOrientation call for the
        /// completion handlers.
        /// </summary>
        private double targetX;
        private double targetY;
        private double targetZ;

        private void animX_Completed(object sender, EventArgs e)
        {
            // FillBehavior.Stop returns Angle to its base value when an animation ends. Writing
            // the target here makes the animated angle persist.
            OrientX = targetX;
        }
        private void animY_Completed(object sender, EventArgs e)
        {
            OrientY = targetY;
        }
        private void animZ_Completed(object sender, EventArgs e)
        {
            OrientZ = targetZ;
        }
        #endregion


        #region STL Load
        /// <summary>
        /// Runs on a worker thread and touches only PartSTLFile and PartMesh. Everything that
        /// raises notifications waits for RunWorkerCompleted.
        /// </summary>
        void bwLoadSTL_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                System.Diagnostics.Trace.WriteLine("=> PartInPack.bwLoadSTL_DoWork");
                string fname = e.Argument as string;
                PartSTLFile = new STLFile(fname);
                // PartMesh is only set for a valid file. For an invalid file it stays null, and
                // the completed handler reports the file's load exception.
                if (PartSTLFile.ValidSTLFile)
                {
                    PartMesh = PartSTLFile.FileContents.Mesh;
                }
            }
            catch (Exception exp)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in PartInPack.bwLoadSTL_DoWork: {0}", exp.ToString()));
            }
        }
        void bwLoadSTL_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // This branch requires PartSTLFile to have been assigned by DoWork.
            if (PartSTLFile.ValidSTLFile)
            {
                try
                {
                    // default part units auto-sizing      
                    bool autoSelectSTLUnits = true;
                    bool ssAutoSelectSTLUnits;
                    // AutoSelectSTLUnits defaults to true when the setting is missing or does not
                    // parse as a boolean.
                    if (Boolean.TryParse(System.Configuration.ConfigurationManager.AppSettings["AutoSelectSTLUnits"], out ssAutoSelectSTLUnits))
                    {
                        autoSelectSTLUnits = ssAutoSelectSTLUnits;
                    }
                    string targetSTLUnits = "inches";
                    string ssDefaultSTLUnits = System.Configuration.ConfigurationManager.AppSettings["DefaultSTLUnits"];
                    if (!string.IsNullOrEmpty(ssDefaultSTLUnits))
                    {
                        // Only "millimeters", compared case-insensitively, changes the default.
                        // Any other value leaves it as inches.
                        if (ssDefaultSTLUnits.ToLowerInvariant() == "millimeters")
                        {
                            targetSTLUnits = "millimeters";
                        }
                    }

                    Telnedex.Units.UnitConverter unitConverter = new UnitConverter();
                    System.Diagnostics.Trace.WriteLine("--- STL Units auto-selection ---");
                    System.Diagnostics.Trace.WriteLine(string.Format("autoSelectSTLUnits = {0}", autoSelectSTLUnits));
                    System.Diagnostics.Trace.WriteLine(string.Format("targetSTLUnits = {0}", targetSTLUnits));
                    System.Diagnostics.Trace.WriteLine(string.Format("Part bounds: X={0}, Y={1}, Z={2}", this.PartMesh.Bounds.SizeX, this.PartMesh.Bounds.SizeY, this.PartMesh.Bounds.SizeZ));
                    System.Diagnostics.Trace.WriteLine(string.Format("Build env bound: X={0}, Y={1}, Z={2}", this.buildEnvelope.Width, this.buildEnvelope.Depth, this.buildEnvelope.Height));

                    if (autoSelectSTLUnits && targetSTLUnits == "inches")
                    {
                        // The raw STL extents are compared with 2.5 times the envelope, with mesh
                        // Y against depth and mesh Z against height. Example: with an envelope
                        // width of 8, a raw X extent of 50 exceeds 20, so the file is treated as
                        // millimeters.
                        if (this.PartMesh.Bounds.SizeX > 2.5 * this.buildEnvelope.Width
                            || this.PartMesh.Bounds.SizeY > 2.5 * this.buildEnvelope.Depth
                            || this.PartMesh.Bounds.SizeZ > 2.5 * this.buildEnvelope.Height)
                        {
                            targetSTLUnits = "millimeters";
                            System.Diagnostics.Trace.WriteLine("* STL Units switching to millimeters");
                        }
                    }
                    else if (autoSelectSTLUnits && targetSTLUnits == "millimeters"
                        && (unitConverter.Convert(PartMesh.Bounds.SizeX, "millimeters", "inches") < .5
                            || unitConverter.Convert(PartMesh.Bounds.SizeY, "millimeters", "inches") < .5
                            || unitConverter.Convert(PartMesh.Bounds.SizeZ, "millimeters", "inches") < .5))
                    {
                        // Reached only when millimeters were configured and some extent is under
                        // half an inch once read as millimeters. Example: 10 mm is about 0.39 in,
                        // so the file is treated as inches.
                        targetSTLUnits = "inches";
                        System.Diagnostics.Trace.WriteLine("* STL Units switching to inches");
                    }
                    System.Diagnostics.Trace.WriteLine("--------------------------------");
                    // PartLoaded is still false, so the STLUnitScale setter only updates the
                    // transform. The limits and bounds are computed explicitly below.
                    if (targetSTLUnits == "millimeters")
                    {
                        this.STLUnitScale = DisplayUnits.ScaleToInternal(DisplayUnitTypes.Size, UnitSystems.Metric);
                    }
                    else
                    {
                        this.STLUnitScale = DisplayUnits.ScaleToInternal(DisplayUnitTypes.Size, UnitSystems.English);
                    }

                    SetScaleData();


                    // The offsets move the raw mesh's minimum corner to the origin before the
                    // scale and rotations apply.
                    this.TranslateToOriginTransform.OffsetX = -1 * this.PartMesh.Bounds.X;
                    this.TranslateToOriginTransform.OffsetY = -1 * this.PartMesh.Bounds.Y;
                    this.TranslateToOriginTransform.OffsetZ = -1 * this.PartMesh.Bounds.Z;


                    // recalculate bounds and center
                    CalcPreOrientBoundsAndCenter();
                    // True lets the envelope cap MaxScale from the first real bounds.
                    CalcPostOrientBoundsAndCenter(true);

                    // MaxScale is relative to stlUnitScale, so it is multiplied back to give the
                    // file an absolute scale factor.
                    PartSTLFile.MaxScale = stlUnitScale * maxScale; // MaxScale is an internal value and internal part scale value is relative to stlUnitScale

                    // Thumbnail and orientation generation runs on its own STA dispatcher thread,
                    // and PartLoaded is set only after it succeeds.
                    BackgroundStaDispatcher bwGenerateThumbnails = new BackgroundStaDispatcher("ThumbGen");
                    bwGenerateThumbnails.BeginInvoke(new Action(threadProc_GeneratePartThumbnails));
                }
                catch (Exception exp)
                {
                    System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in PartInPack.bwLoadSTL_RunWorkerCompleted: {0}", exp.ToString()));
                    SetPartErrorInfo(exp);
                }
            }
            else
            {
                SetPartErrorInfo(PartSTLFile.FileLoadException);
            }
        }

        /// <summary>
        /// Works from any thread: the error properties are set through the UI dispatcher so their
        /// notifications reach bindings on the UI thread.
        /// </summary>
        private void SetPartErrorInfo(Exception loadException)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    PartError = true;
                    PartErrorMessageHeader = Telnedex.Parts.STLPacking.GlobalResources.Resources.ErrorWhileLoadingPart;
                    if (loadException != null)
                    {
                        // The message shows the exception text followed by its type name in
                        // brackets on a second line. A null exception leaves the message empty
                        // while the header is still set.
                        PartErrorMessage = string.Format("{0}\n[{1}]", loadException.Message, loadException.GetType().ToString());
                    }
                    else
                    {
                        PartErrorMessage = "";
                    }

                }
            );
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Pre-orientation points do not depend on the part rotations, so only the limits and the
        /// post-orientation pass are redone. SetScaleData may clamp scale first for the new
        /// orientation.
        /// </summary>
        void rotatePartXAxisAngleRotation_Changed(object sender, EventArgs e)
        {
            SetScaleData();

            CalcPostOrientBoundsAndCenter(true);

            // raise orientation changed property change notification
            RaisePropertyChanged(OrientXPropertyName);

            // raise repack event
            OnRequiresRepack(EventArgs.Empty);
        }
        void rotatePartYAxisAngleRotation_Changed(object sender, EventArgs e)
        {
            SetScaleData();

            CalcPostOrientBoundsAndCenter(true);

            // raise orientation changed property change notification
            RaisePropertyChanged(OrientYPropertyName);

            // raise repack event
            OnRequiresRepack(EventArgs.Empty);
        }
        void rotatePartZAxisAngleRotation_Changed(object sender, EventArgs e)
        {
            SetScaleData();

            CalcPostOrientBoundsAndCenter(true);

            // raise orientation changed property change notification
            RaisePropertyChanged(OrientZPropertyName);

            // raise repack event
            OnRequiresRepack(EventArgs.Empty);
        }

        /// <summary>
        /// Runs on the thumbnail dispatcher thread started by the load handler, so the culture and
        /// any exceptions are handled here and not by the caller.
        /// </summary>
        public void threadProc_GeneratePartThumbnails()
        {
            try
            {
                // need to set culture info for this thread to match the culture for the app so resources are found
                string cultureName = System.Configuration.ConfigurationManager.AppSettings["UICulture"];
                if (!string.IsNullOrEmpty(cultureName))
                {
                    #region Set Culture
                    // Resources are looked up by the thread's UI culture, so this thread is set to
                    // the configured culture. When the setting is missing, the thread keeps its
                    // default.
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(cultureName);
                    #endregion
                }

                OrientationChoices = new StandardOrientationCollection(PartSTLFile,
                    new PartThumbnailGenerator3D());
                // PartLoaded is set on the UI thread because its setter raises many notifications
                // for bound properties.
                DispatcherHelper.CheckBeginInvokeOnUI(
                    () =>
                    {
                        PartLoaded = true;
                    }
               );
            }
            catch (Exception exp)
            {
                // A failure here leaves PartLoaded false and reports the error through the error
                // properties.
                System.Diagnostics.Trace.WriteLine(string.Format("*** Exception in PartInPack.GeneratePartThumbnails. {0}", exp.ToString()));
                SetPartErrorInfo(exp);
            }
        }
        #endregion
        #region public methods
        public void AnimateToOrientation(double orientX, double orientY, double orientZ)
        {
            // animate to orientation defined by orientation index
            Duration animTime = new Duration(new TimeSpan(0, 0, 0, 0, 400));
            // Each axis animates over 400 ms toward its target. Stop fill means the animated value
            // is dropped at the end, and the completion handlers then store the target as the real
            // angle.
            DoubleAnimation xAnimation = new DoubleAnimation(orientX, animTime, FillBehavior.Stop);
            xAnimation.Completed += new EventHandler(animX_Completed);
            targetX = orientX;

            DoubleAnimation yAnimation = new DoubleAnimation(orientY, animTime, FillBehavior.Stop);
            yAnimation.Completed += new EventHandler(animY_Completed);
            targetY = orientY;

            DoubleAnimation zAnimation = new DoubleAnimation(orientZ, animTime, FillBehavior.Stop);
            zAnimation.Completed += new EventHandler(animZ_Completed);
            targetZ = orientZ;

            // The three animations start together. Each angle change fires its Changed handler, so
            // bounds and repack events update as the part turns.
            rotatePartXAxisAngleRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, xAnimation);
            rotatePartYAxisAngleRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, yAnimation);
            rotatePartZAxisAngleRotation.BeginAnimation(AxisAngleRotation3D.AngleProperty, zAnimation);
        }

        public void ChangeOrientation(int orientIndex)
        {
            // The index must be valid for OrientList, and OrientationChoices must already be set.
            OrientationInfo oriInfo = OrientationChoices.OrientList[orientIndex];
            AnimateToOrientation(oriInfo.OrientX, oriInfo.OrientY, oriInfo.OrientZ);
        }

        public BitmapSource GenerateCustomThumbnail()
        {
            PartThumbnailGenerator3D ptg3d0 = new PartThumbnailGenerator3D();

            // Uses the current base mesh and orientation angles with a new generator. The result
            // is returned to the caller and not stored.
            BitmapSource bmp = ptg3d0.GeneratePartThumbnail(PartMesh, OrientX, OrientY, OrientZ, 64.0, true);

            return bmp;
        }
        #endregion
        #region INotifyPropertyChanged Members

        // Basic implementation of the INotifyPropertyChanged interface
        protected void RaisePropertyChanged(string propName)
        {
            // Every notification in the class goes through this method and is raised on the
            // calling thread.
            OnPropertyChanged(new PropertyChangedEventArgs(propName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
        #endregion
    }

}
