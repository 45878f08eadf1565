/*
 * Builds the WPF 3D model for one packed part copy, drawing the part's shared mesh with a diffuse
 * plus specular material whose two brushes are faded together. The second constructor chains the
 * part's orientation transforms with the copy's packing translation and then appends the caller's
 * view rotation for display. It also builds a second chain without the view rotation that ends by
 * undoing the coordinate-system rotation, which TransformedSTLPoints uses to return packed vertex
 * positions. Both chains hold the same transform instances, so later edits to those transforms
 * show up in the model and in the returned points.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;


using Telnedex.Geometry3D;

using System.Windows.Media;
using System.Windows.Media.Animation;
using Telnedex.Jobs;

namespace Telnedex.Parts.STLPacking
{
  public class PartCopyGeometry3D
  {
    public PartCopyGeometry3D()
    {
      this.Geometry = new GeometryModel3D();
      this.diffuseBrush = new SolidColorBrush(Colors.LightSteelBlue);
      DiffuseMaterial diffuseMat = new DiffuseMaterial(this.diffuseBrush);
      this.specularBrush = new SolidColorBrush(Colors.White);
      // A specular power of 40 gives a fairly tight white highlight on top of the steel-blue
      // diffuse color.
      SpecularMaterial specularMat = new SpecularMaterial(this.specularBrush, 40);
      MaterialGroup matGroup = new MaterialGroup();
      matGroup.Children.Add(diffuseMat);
      matGroup.Children.Add(specularMat);
      this.Geometry.Material = matGroup;
    }

    /// <summary>
    /// Runs the parameterless constructor first, so the material is already set before the mesh and
    /// transforms are attached.
    /// </summary>
    public PartCopyGeometry3D(PartCopyInPack newPartCopy, 
                            Transform3DGroup transGroupRotateView) : this()
    {
      this.PartCopy = newPartCopy;
      PartInPack part = newPartCopy.Part;
      this.Geometry.Geometry = part.PartMesh;
      // Order matters: center the part at the origin, scale it, rotate the frame, apply the X, Z,
      // then Y rotations, re-center, and finally move it to its packed spot.
      Transform3DGroup transGroup = new Transform3DGroup();
      transGroup.Children.Add(part.TranslateToOriginTransform);
      transGroup.Children.Add(part.ScalePartTransform);
      transGroup.Children.Add(PartInPack.RotateCoordSystemTransform);
      transGroup.Children.Add(part.RotatePartXAxisTransform);
      transGroup.Children.Add(part.RotatePartZAxisTransform);
      transGroup.Children.Add(part.RotatePartYAxisTransform);
      transGroup.Children.Add(part.TranslateToOriginAfterOrientationTransform);
      transGroup.Children.Add(newPartCopy.TranslateForPackingTransform);

      //Get a transformed group of the STL points without
      //the transGroupRotateView, which rotates the view.
      this.transGroupFinalSTL = new Transform3DGroup();
      this.transGroupFinalSTL.Children.Add(part.TranslateToOriginTransform);
      this.transGroupFinalSTL.Children.Add(part.ScalePartTransform);
      this.transGroupFinalSTL.Children.Add(PartInPack.RotateCoordSystemTransform);
      this.transGroupFinalSTL.Children.Add(part.RotatePartXAxisTransform);
      this.transGroupFinalSTL.Children.Add(part.RotatePartZAxisTransform);
      this.transGroupFinalSTL.Children.Add(part.RotatePartYAxisTransform);
      this.transGroupFinalSTL.Children.Add(part.TranslateToOriginAfterOrientationTransform);
      this.transGroupFinalSTL.Children.Add(newPartCopy.TranslateForPackingTransform);
      // Undoing the frame rotation last returns the packed points to the mesh's own coordinate
      // frame; the inverse is taken once, here.
      this.transGroupFinalSTL.Children.Add((Transform3D)PartInPack.RotateCoordSystemTransform.Inverse);

      // The view rotations are copied in after the packing translation, so they act on the whole
      // packed scene and never affect transGroupFinalSTL.
      foreach (Transform3D trans in transGroupRotateView.Children)
      {
        transGroup.Children.Add(trans);
      }
      this.Geometry.Transform = transGroup;
    }

    public GeometryModel3D Geometry { get; protected set; }
    public double Opacity
    {
      get { return this.diffuseBrush.Opacity; }
      set
      {
        this.diffuseBrush.Opacity = value;
        this.specularBrush.Opacity = value;
      }
    }

    public PartCopyInPack PartCopy { get; protected set; }

    public Point3D[] TransformedSTLPoints 
    { 
      get
      {
        // The cast assumes the second constructor set a MeshGeometry3D; after the parameterless
        // constructor Geometry.Geometry is still unset.
        MeshGeometry3D mesh = (MeshGeometry3D)this.Geometry.Geometry;
        Point3D[] transformedSTLPoints = new Point3D[mesh.Positions.Count];
        // Works on a copy, so transforming the array in place leaves the shared mesh positions
        // untouched.
        mesh.Positions.CopyTo(transformedSTLPoints, 0);
        this.transGroupFinalSTL.Transform(transformedSTLPoints);
        return transformedSTLPoints;
      }
    }
    #region Public methods and private fields.

    public void SetOpacityForJob(int jobNum)
    {
      // Copies start with JobNum -1, so an unassigned copy is hidden for every job number except
      // -1.
      if (this.PartCopy.JobNum == jobNum)
      {
        this.Opacity = 1;
      }
      else
      {
        this.Opacity = 0;
      }
    }
    private Transform3DGroup transGroupFinalSTL;
    private Brush diffuseBrush;
    private Brush specularBrush;
    #endregion
  }
}
