using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Telnedex.Geometry3D
{
    public static class Geometry3DHelper
    {
        /// <summary>
        /// Returns the new mins (x, y, z) which corresponds to the low left front of the bounding box for the set of 3d points pts. 
        /// Also returns out new size components of the bounding box to include all of these points.
        /// </summary>
        public static Point3D CalcNewMins(Point3D[] pts, out double sizeX, out double sizeY, out double sizeZ)
        {
            // pts must hold at least one point; an empty array throws IndexOutOfRangeException.
            // Seeding from the first point avoids using sentinel values.
            double mins_x = pts[0].X;
            double mins_y = pts[0].Y;
            double mins_z = pts[0].Z;

            double maxs_x = pts[0].X;
            double maxs_y = pts[0].Y;
            double maxs_z = pts[0].Z;

            foreach (Point3D position in pts)
            {
                mins_x = Math.Min(mins_x, position.X);
                mins_y = Math.Min(mins_y, position.Y);
                mins_z = Math.Min(mins_z, position.Z);

                maxs_x = Math.Max(maxs_x, position.X);
                maxs_y = Math.Max(maxs_y, position.Y);
                maxs_z = Math.Max(maxs_z, position.Z);
            }

            // The sizes are never negative. A single point gives all sizes of 0.
            sizeX = maxs_x - mins_x;
            sizeY = maxs_y - mins_y;
            sizeZ = maxs_z - mins_z;

            return new Point3D(mins_x, mins_y, mins_z);
        }

        /// <summary>
        /// Calculate the center of the bounding box passed in (as returned by the Bounds() of a Transform3D or Visual3D)
        /// </summary>
        public static Point3D CenterOfBoundingBox(Rect3D bounds)
        {
            // The centre is the minimum corner plus half the extent on each axis.
            double x = bounds.X + .5 * bounds.SizeX;
            double y = bounds.Y + .5 * bounds.SizeY;
            double z = bounds.Z + .5 * bounds.SizeZ;

            return new Point3D(x, y, z);
        }

        /// <summary>
        /// Calculate the bounding box of the vertices when x, y, z rotations are applied.  
        /// Use the minSize and maxSize components to calculate the minScale and maxScale after applying the rotations
        /// </summary>
        public static void MinMaxScaleAfterRotation(MeshGeometry3D geom, RotateTransform3D coordSystemTransform, RotateTransform3D rotateX, RotateTransform3D rotateY, RotateTransform3D rotateZ,
            double maxSizeX, double maxSizeY, double maxSizeZ,
            double minSizeX, double minSizeY, double minSizeZ,
            double buildEnvOuterGutter,
            out double minScale, out double maxScale)
        {
            maxScale = 1.0;
            minScale = 1.0;

            // apply the rotations
            Point3D[] rotatedPoints = new Point3D[geom.Positions.Count];
            geom.Positions.CopyTo(rotatedPoints, 0);

            // The order matters because rotations do not commute: the coordinate system turn comes
            // first, then X, Y and Z.
            coordSystemTransform.Transform(rotatedPoints);
            rotateX.Transform(rotatedPoints);
            rotateY.Transform(rotatedPoints);
            rotateZ.Transform(rotatedPoints);

            // y and z are switched for 3D printers
            double tmp = minSizeY;
            // The limits are swapped, not the rotated points, so the checks against sizeY and
            // sizeZ below use the swapped limits.
            minSizeY = minSizeZ;
            minSizeZ = tmp;

            tmp = maxSizeY;
            maxSizeY = maxSizeZ;
            maxSizeZ = tmp;

            // now check for a new bounding box
            double sizeX, sizeY, sizeZ;
            CalcNewMins(rotatedPoints, out sizeX, out sizeY, out sizeZ);

            // Calculate the maxScale

            // adding in the sizes; after the swap Y is the build height, which gets no gutter, and Z
            // the depth, which does, as in RotateXYZAndTransToOrigin
            double maxSizeXOrInterior = maxSizeX - 2.0 * buildEnvOuterGutter;
            double maxSizeYOrInterior = maxSizeY;

            // A model that is flat along an axis has size 0 there, so the division gives Infinity
            // (or NaN when the limit is also 0). Math.Min then ignores that axis unless every axis
            // is degenerate.
            double maxScaleX = maxSizeXOrInterior / sizeX;
            double maxScaleY = maxSizeYOrInterior / sizeY;
            double maxScaleZ = (maxSizeZ - 2.0 * buildEnvOuterGutter) / sizeZ;
            // The tightest axis decides the scale, so the whole model fits at once.
            maxScale = Math.Min(Math.Min(maxScaleX, maxScaleY), maxScaleZ);

            double minScaleX = minSizeX / sizeX;
            double minScaleY = minSizeY / sizeY;
            double minScaleZ = minSizeZ / sizeZ;

            // The largest ratio is needed so that every axis reaches its minimum size. If minScale
            // is greater than maxScale, no scale satisfies both limits.
            minScale = Math.Max(Math.Max(minScaleX, minScaleY), minScaleZ);
        }

        /// <summary>
        /// Applies the x, y and z rotations to a copy of the points, shifts the resulting bounds back to the origin
        /// and returns the new bounds, center and max scale.
        /// </summary>
        public static void RotateXYZAndTransToOrigin(Point3D[] points,
            RotateTransform3D rotateX, RotateTransform3D rotateY, RotateTransform3D rotateZ, double buildEnvWidth, double buildEnvHeight, double buildEnvDepth, double buildEnvOuterGutter,
            TranslateTransform3D translateToOrigin, out Rect3D newBounds, out Point3D newCenter, out double newMaxScale)
        {
            Point3D[] rotatedPoints = new Point3D[points.Length];
            points.CopyTo(rotatedPoints, 0);

            // apply the rotations
            rotateX.Transform(rotatedPoints);
            rotateY.Transform(rotatedPoints);
            rotateZ.Transform(rotatedPoints);

            // now recalc the bounding box
            double sizeX, sizeY, sizeZ;
            Point3D origin = CalcNewMins(rotatedPoints, out sizeX, out sizeY, out sizeZ);

            // Scale to fit on the printing machine
            double sizeXOrMaxSafety = buildEnvWidth - 2.0 * buildEnvOuterGutter;
            // Height gets no gutter, unlike width and depth, so the full build height is usable.
            double sizeYOrMaxSafety = buildEnvHeight;
            double sizeZOrMaxSafety = buildEnvDepth - 2.0 * buildEnvOuterGutter;

            newBounds = new Rect3D(origin, new Size3D(sizeX, sizeY, sizeZ));

            translateToOrigin.OffsetX = -1.0 * newBounds.X;
            translateToOrigin.OffsetY = -1.0 * newBounds.Y;
            // Z is shifted by its far edge (Z + SizeZ), not its minimum, so after translation the
            // box spans Z from -SizeZ to 0 while X and Y start at 0. Example: Z from 2 to 7 gives
            // OffsetZ = -7 and a new range of -5 to 0.
            translateToOrigin.OffsetZ = -1.0 * (newBounds.Z + newBounds.SizeZ);

            newBounds = translateToOrigin.TransformBounds(newBounds);
            newCenter = CenterOfBoundingBox(newBounds);

            double scaleX = sizeXOrMaxSafety / newBounds.SizeX;
            double scaleY = sizeYOrMaxSafety / newBounds.SizeY;
            double scaleZ = sizeZOrMaxSafety / newBounds.SizeZ;

            newMaxScale = Math.Min(Math.Min(scaleX, scaleY), scaleZ);
        }


        public static void TranslateScaleRotate(MeshGeometry3D geom,
            TranslateTransform3D translate, ScaleTransform3D scale, RotateTransform3D rotate, 
            out Point3D[] newGeom, out Rect3D newBounds, out Point3D newCenter)
        {
            // The bounds are transformed as boxes, not from the rotated vertices, so after a
            // rotation the box can be larger than the true bounds of newGeom.
            newBounds = translate.TransformBounds(geom.Bounds);
            newBounds = scale.TransformBounds(newBounds);
            newBounds = rotate.TransformBounds(newBounds);
            newCenter = CenterOfBoundingBox(newBounds);

            // The points are copied so geom.Positions stays untouched.
            newGeom = new Point3D[geom.Positions.Count];
            geom.Positions.CopyTo(newGeom, 0);

            translate.Transform(newGeom);
            scale.Transform(newGeom);
            rotate.Transform(newGeom);
        }

        public static void TranslateToOrigin(TranslateTransform3D translate, Rect3D bounds)
        {
            translate.OffsetX = -1.0 * bounds.X;
            translate.OffsetY = -1.0 * bounds.Y;
            // Same rule as RotateXYZAndTransToOrigin: X and Y minimums go to 0, and the far Z edge
            // goes to 0, so the model lies at negative Z.
            translate.OffsetZ = -1.0 * (bounds.Z + bounds.SizeZ);
        }
    }
}
