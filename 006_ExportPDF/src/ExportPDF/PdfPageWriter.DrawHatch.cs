/*
 * Fills a hatch with a gradient on a PDF page by clipping to the hatch's area and painting a
 * shading inside it. DrawGradientHatch builds one clip path. For a solid or pattern-less fill the
 * path comes from the hatch boundaries; for a line fill it comes from thin quads along each
 * pattern line. It then passes the gradient parameters to CreateShading and draws the result
 * inside a saved graphics state, so the clip ends with the call. Other fill types produce no path
 * and draw nothing.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Runtime;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.PdfFunctions;

namespace ExportPDF
{
  partial class PdfPageWriter : ViewCaptureWriter
  {
    protected override void DrawGradientHatch(DisplayPipeline pipeline,
      Hatch hatch, 
      HatchPattern pattern,
      Color[] gradientColors, 
      float[] gradientStops, 
      Point3d gradientPoint1, Point3d gradientPoint2, bool linearGradient, 
      Color boundaryColor, 
      double pointScale,
      double effectiveHatchScale)
    {
      PdfPath path = null;

      // A null pattern counts as a solid fill and takes the boundary-clip route; any non-solid
      // pattern leaves this false and falls to the line branch or to nothing.
      bool isGradientFill = true;
      if(pattern != null && pattern.FillType != HatchPatternFillType.Solid)
      {
        isGradientFill = false;
      }

      // transform 3d geometry to viewport 2d
      Transform worldToScreen = pipeline.Viewport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);

      if (isGradientFill)
      {
        // Passing true returns the outer boundary; the later call with false returns the inner
        // loops. An empty result leaves nothing to clip to, so nothing is drawn.
        var hatchCurves = hatch.Get3dCurves(true);
        if (hatchCurves.Length < 1)
          return;

        // outer boundary should be first curve
        var outerCurve = hatchCurves[0];
        // Transform changes this curve in place, so all later geometry is in screen coordinates.
        outerCurve.Transform(worldToScreen);

        // The outer loop is forced counterclockwise and inner loops clockwise. Under the
        // winding-number clip used later, a hole's winding then cancels the outer loop's, so holes
        // stay outside the clip.
        var orientation = outerCurve.ClosedCurveOrientation();
        if (orientation == CurveOrientation.Clockwise)
          outerCurve.Reverse();

        // convert to beziers to reduce file size
        BezierCurve[] beziers = BezierCurve.CreateCubicBeziers(outerCurve, 0.1, 0.1);
        for (int i = 0; i < beziers.Length; i++)
        {
          var bez = beziers[i];
          // Control vertices are read as 2D and multiplied by pointScale; a vertex at (200, 100)
          // with pointScale 0.75 lands at (150, 75).
          Point2d[] bezPoints = new Point2d[4];
          for (int j = 0; j < 4; j++)
          {
            bezPoints[j] = bez.GetControlVertex2d(j);
            bezPoints[j].X *= pointScale;
            bezPoints[j].Y *= pointScale;
          }

          if (path == null)
            path = new PdfPath();

          // Only the first segment starts a subpath; each later segment continues from the
          // previous end point, which the cubic chain shares with its next start.
          if (i == 0)
          { // first bezier
            path.StartSubpath(bezPoints[0].X, bezPoints[0].Y);
          }
          path.AddBezierTo(bezPoints[1].X, bezPoints[1].Y, bezPoints[2].X, bezPoints[2].Y, bezPoints[3].X, bezPoints[3].Y);
        }

        // Reached when the outer boundary yielded no Bezier segments.
        if (path == null)
          return;

        // inner
        hatchCurves = hatch.Get3dCurves(false);
        foreach (var crv in hatchCurves)
        {
          crv.Transform(worldToScreen);
          orientation = crv.ClosedCurveOrientation();
          if (orientation == CurveOrientation.CounterClockwise)
            crv.Reverse();

          // Each inner loop becomes its own subpath in the same path object and is closed after
          // its last segment.
          beziers = BezierCurve.CreateCubicBeziers(crv, 0.1, 0.1);
          for (int i = 0; i < beziers.Length; i++)
          {
            var bez = beziers[i];
            Point2d[] bezPoints = new Point2d[4];
            for (int j = 0; j < 4; j++)
            {
              bezPoints[j] = bez.GetControlVertex2d(j);
              bezPoints[j].X *= pointScale;
              bezPoints[j].Y *= pointScale;
            }

            if (i == 0)
            { // first bezier
              path.StartSubpath(bezPoints[0].X, bezPoints[0].Y);
            }
            path.AddBezierTo(bezPoints[1].X, bezPoints[1].Y, bezPoints[2].X, bezPoints[2].Y, bezPoints[3].X, bezPoints[3].Y);
          }
          path.CloseSubpath();
        }
      } // end if (isGradientFill)
      else if (   pattern != null && 
                  pattern.FillType == HatchPatternFillType.Lines)
      {
        // hatching using the pattern's line definitions.
        Curve[] dynamicWires;
        Line[] displayWires;
        Brep brep;
        // Only the display lines are used; the curves and Brep that are also produced are disposed
        // at once.
        hatch.CreateDisplayGeometry(pattern, effectiveHatchScale, out dynamicWires, out displayWires, out brep);

        if( dynamicWires != null)
        {
          foreach (var c in dynamicWires)
            c.Dispose();
        }
        if (brep != null)
          brep.Dispose();

        // Each pattern line becomes a filled quad because the path serves as a clip region rather
        // than being stroked, and a bare line encloses no area.
        for (int j = 0; j < displayWires.Length; j++)
        {
          Line line = new Line(displayWires[j].From, displayWires[j].To);
          line.Transform(worldToScreen);

          line.FromX *= pointScale;
          line.FromY *= pointScale;
          line.FromZ = 0.0;

          line.ToX *= pointScale;
          line.ToY *= pointScale;
          line.ToZ = 0.0;

          // draw as thick wires
          Vector3d dir = line.Direction;
          // A quarter turn about Z followed by unitizing gives the perpendicular, scaled so the
          // quad is pointScale wide on one side of the line. A line from (0,0) to (10,0) at scale
          // 1 gives the quad (0,0), (10,0), (10,1), (0,1).
          dir.Rotate(Math.PI / 2.0, Vector3d.ZAxis);
          dir.Unitize();
          dir.X *= pointScale;
          dir.Y *= pointScale;

          // quad along the wire
          PdfPoint[] points = new PdfPoint[4];
          points[0] = new PdfPoint(line.FromX, line.FromY);
          points[1] = new PdfPoint(line.ToX, line.ToY);
          points[2] = new PdfPoint(line.ToX + dir.X, line.ToY + dir.Y);
          points[3] = new PdfPoint(line.FromX + dir.X, line.FromY + dir.Y);

          if (path == null)
            path = new PdfPath();
          path.AddPolygon(points);
        }
      }

      // Null here means a pattern that is neither solid nor lines, or a line pattern with no
      // display lines.
      if (path == null)
        return;

      // Saving first and restoring afterwards confines the clip to this shading; WindingNumber
      // relies on the loop orientations set above.
      m_graphics.SaveGraphicsState();
      m_graphics.SetClip(path, PdfFillMode.WindingNumber);

      // false requests colour values rather than an alpha mask.
      PdfShading shading = CreateShading(gradientColors, gradientStops, gradientPoint1, gradientPoint2, linearGradient, pointScale, false);

      m_graphics.DrawShading(shading);

      m_graphics.RestoreGraphicsState();
    }

    /// <summary>
    /// Builds an axial or radial PDF shading from a colour ramp. forSoftMask replaces every colour
    /// with one gray value taken from its alpha channel.
    /// </summary>
    static PdfShading CreateShading(Color[] gradientColors,
      float[] gradientStops,
      Point3d gradientPoint1, Point3d gradientPoint2, bool linearGradient,
      double pointScale,
      bool forSoftMask)
    {
      // The stitching function splits the 0..1 domain at the interior stops and gives each piece a
      // linear (exponent 1) blend between two neighbouring colours.
      var stitch = new PdfStitchingFunction();
      stitch.Domain = new double[] { 0, 1 };
      int count = gradientColors.Length - 1;
      for (int i = 0; i < count; i++)
      {
        var subFunction = new PdfExponentialFunction();
        Color color0 = gradientColors[i];
        Color color1 = gradientColors[i + 1];
        subFunction.Exponent = 1;
        subFunction.Domain = new double[] { 0, 1 };
        if (forSoftMask)
        {
          // Alpha 0..255 becomes gray 0..1, so 128 becomes about 0.502.
          double col0 = (double)color0.A / 255;
          double col1 = (double)color1.A / 255;
          subFunction.C0 = new double[] { col0 };
          subFunction.C1 = new double[] { col1 };
        }
        else
        {
          subFunction.C0 = new double[] { (double)color0.R / 255, (double)color0.G / 255, (double)color0.B / 255 };
          subFunction.C1 = new double[] { (double)color1.R / 255, (double)color1.G / 255, (double)color1.B / 255 };
        }
        stitch.Functions.Add(subFunction);
      }

      // Bounds hold only the interior stops, and encode maps each piece back to 0..1. Red, green
      // and blue with stops {0, 0.4, 1} give count 2, bounds {0.4} and encode {0,1,0,1}, so
      // red-to-green spans 0..0.4 and green-to-blue spans 0.4..1. gradientStops must hold at least
      // count entries.
      double[] bounds = new double[count - 1];
      double[] encode = new double[2 * count];
      for (int i = 0; i < count; i++)
      {
        if (i < bounds.Length)
        {
          bounds[i] = gradientStops[i + 1];
        }
        encode[2 * i] = 0;
        encode[2 * i + 1] = 1;
      }
      stitch.Bounds = bounds;
      stitch.Encode = encode;

      // Point3d is a value type, so scaling these parameters changes only the local copies; Z is
      // zeroed because the shading is placed in 2D.
      gradientPoint1.X *= pointScale;
      gradientPoint1.Y *= pointScale;
      gradientPoint1.Z = 0;
      gradientPoint2.X *= pointScale;
      gradientPoint2.Y *= pointScale;
      gradientPoint2.Z = 0;

      PdfShading shading;
      if (linearGradient)
      {
        var linear = new PdfAxialShading();
        shading = linear;
        linear.StartPoint = new PdfPoint(gradientPoint1.X, gradientPoint1.Y);
        linear.EndPoint = new PdfPoint(gradientPoint2.X, gradientPoint2.Y);

        // if only 2 stops in a linear gradient...
        if (count < 2)
        {
          // Two colours need no stitching, so the end colours, or their alphas as gray, are set
          // directly and the function built above goes unused.
          if (forSoftMask)
          {
            double col0 = (double)gradientColors[0].A / 255;
            double col1 = (double)gradientColors[gradientColors.Length - 1].A / 255;
            linear.StartColor = new PdfGrayColor(col0);
            linear.EndColor = new PdfGrayColor(col1);
          }
          else
          {
            linear.StartColor = ToPdfColor(gradientColors[0]);
            linear.EndColor = ToPdfColor(gradientColors[gradientColors.Length - 1]);
          }
        }
        else
        {
          if (forSoftMask)
          {
            // Three or more colours use the stitching function, paired with a colour space that
            // matches its output: one component for gray, three for RGB.
            linear.Function = stitch;
            linear.ColorSpace = new PdfGrayColorSpace();
          }
          else
          {
            linear.Function = stitch;
            linear.ColorSpace = new PdfRgbColorSpace();
          }
        }
      }
      else
      {
        var radial = new PdfRadialShading();
        radial.StartCircleCenter = new PdfPoint(gradientPoint1.X, gradientPoint1.Y);
        // Both circles share the first point as centre, and the end radius is the scaled distance
        // to the second point; (0,0) and (3,4) at scale 1 give radius 5.
        radial.EndCircleCenter = radial.StartCircleCenter;
        radial.EndCircleRadius = (gradientPoint2 - gradientPoint1).Length;

        shading = radial;

        // if only 2 stops in a radial gradient...
        if (count < 2)
        {
          if (forSoftMask)
          {
            double col0 = (double)gradientColors[0].A / 255;
            double col1 = (double)gradientColors[gradientColors.Length - 1].A / 255;
            radial.StartColor = new PdfGrayColor(col0);
            radial.EndColor = new PdfGrayColor(col1);
          }
          else
          {
            radial.StartColor = ToPdfColor(gradientColors[0]);
            radial.EndColor = ToPdfColor(gradientColors[gradientColors.Length - 1]);
          }
        }
        else
        {
          if (forSoftMask)
          {
            radial.Function = stitch;
            radial.ColorSpace = new PdfGrayColorSpace();
          }
          else
          {
            radial.Function = stitch;
            radial.ColorSpace = new PdfRgbColorSpace();
          }
        }
      }
      return shading;
    }
  }
}
