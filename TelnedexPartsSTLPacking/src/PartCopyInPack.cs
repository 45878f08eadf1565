/*
 * Holds one placed copy of a part: its own packing translation, its job assignment, and its
 * translated bounds and center. SetPackingTranslation changes the translation's offsets in place
 * and then recomputes the bounds and center. Until that happens, or CalcBoundsAndCenter is called,
 * Bounds and Center keep their default values.
 */
using System.Windows.Media.Media3D;
using System.Windows;
using Telnedex.Geometry3D;

namespace Telnedex.Parts.STLPacking
{
  public class PartCopyInPack
  {
    #region Constructors
    public PartCopyInPack(PartInPack part)
    {
      // The translation is created once and later only has its offsets changed, so anything
      // holding the instance sees each new placement.
      this.InitializeTransforms();
      this.Part = part;
      // -1 marks a copy with no job yet.
      this.JobNum = -1;
    }
    #endregion Constructors

    #region Public Properties

    public Rect3D Bounds { get; protected set; }

    public Point3D Center { get; protected set; }

    public PartInPack Part { get; protected set; }

    public TranslateTransform3D TranslateForPackingTransform { get; protected set; }
    #endregion Public Properties
    #region Public job properties
    public int JobNum { get; set; }

    public int PreviousJobNum { get; set; }
    #endregion
    #region Public methods
    public void CalcBoundsAndCenter()
    {
      // Only translates the part's bounds; for example, bounds with X from 0 to 10 and an X offset
      // of 20 give X from 20 to 30.
      this.Bounds = this.TranslateForPackingTransform.TransformBounds(this.Part.Bounds);
      this.Center = Geometry3DHelper.CenterOfBoundingBox(this.Bounds);
    }

    public void SetPackingTranslation(double offsetX, double offsetY, double offsetZ)
    {
      this.TranslateForPackingTransform.OffsetX = offsetX;
      this.TranslateForPackingTransform.OffsetY = offsetY;
      this.TranslateForPackingTransform.OffsetZ = offsetZ;
      // Bounds and Center would stay stale without this recalculation.
      this.CalcBoundsAndCenter();
    }
    #endregion Public methods
    #region Private methods
    private void InitializeTransforms()
    {
      this.TranslateForPackingTransform = new TranslateTransform3D(
                                          new Vector3D(0, 0, 0));
    }

    #endregion Private methods
  }
}
