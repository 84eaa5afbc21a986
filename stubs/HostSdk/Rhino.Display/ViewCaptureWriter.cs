// Stand-in for the host SDK's view capture writer: Draw projects the document's objects through the captured
// viewport onto the page (in points, y down) and hands them to the writer's draw hooks: curves and mesh edges as
// paths, points as dots, text as screen text, each between the pipeline's PreDrawObject and PostDrawObject events
// (visible objects only; with "selected only", the selected ones; without locked objects, the unlocked ones).
// What the host's display would add beyond that (shaded surfaces, hatches, images, grid) is not drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Display
{
  public abstract class ViewCaptureWriter
  {
    /// <summary>A stroke: its colour, width in points, and whether it is dashed.</summary>
    public class Pen
    {
      public Color Color { get; set; }

      public float Width { get; set; }

      public bool Dashed { get; set; }
    }

    /// <summary>pageSize is in points; Draw takes the page and its resolution from the capture settings.</summary>
    protected ViewCaptureWriter(double dpi, Size pageSize) { }

    protected abstract void DrawPath(PathPoint[] points, Pen pen, Color brushColor);

    protected abstract void DrawBitmap(Bitmap bitmap, double m11, double m12, double m21, double m22, double dx, double dy);

    protected abstract void DrawScreenText(string text, Color textColor, double x, double y, float angleDegrees, int horizontalAlignment, float heightPoints, DocObjects.Font font);

    protected abstract void SetClipPath(PathPoint[] points);

    protected abstract void FillPolygon(PointF[] points, Color fillColor);

    protected abstract void DrawCircle(PointF center, float diameter, Color fillColor, float strokeWidth, Color strokeColor);

    protected abstract void DrawRectangle(RectangleF rect, Color fillColor, float strokeWidth, Color strokeColor, float cornerRadius);

    protected abstract void DrawGradientHatch(DisplayPipeline pipeline, Hatch hatch, HatchPattern pattern, Color[] gradientColors, float[] gradientStops,
      Point3d gradientPoint1, Point3d gradientPoint2, bool linearGradient, Color boundaryColor, double pointScale, double effectiveHatchScale);

    /// <summary>Draw hands each shape to the hooks as it goes, so nothing waits to be flushed.</summary>
    protected void Flush() { }

    protected void PushClipPath(RectangleF rect)
    {
      SetClipPath(new[]
      {
        new PathPoint(new PointF(rect.Left, rect.Top), PointType.MoveTo),
        new PathPoint(new PointF(rect.Right, rect.Top), PointType.LineTo),
        new PathPoint(new PointF(rect.Right, rect.Bottom), PointType.LineTo),
        new PathPoint(new PointF(rect.Left, rect.Bottom), PointType.LineTo),
        new PathPoint(new PointF(rect.Left, rect.Top), PointType.CloseLoop),
      });
    }

    /// <summary>Draws the capture that settingsPointer (from Interop.NativeNonConstPointer) stands for; false when it is not valid.</summary>
    public bool Draw(IntPtr settingsPointer, RhinoDoc doc)
    {
      var settings = Runtime.Interop.FromPointer(settingsPointer) as ViewCaptureSettings;
      if (settings == null || !settings.IsValid || doc == null)
        return false;
      var viewport = settings.Viewport;
      var toScreen = viewport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);
      // Screen pixels to page points: the view fills the print area (scale to fit), or the model is drawn at
      // the asked page length per model unit; either way centred in the print area.
      var toPoints = 72.0 / settings.Resolution;
      var crop = settings.CropRectangle;
      double pointScale;
      if (settings.ScaleToFit)
        pointScale = Math.Min((double)crop.Width / viewport.Size.Width, (double)crop.Height / viewport.Size.Height) * toPoints;
      else
        pointScale = settings.PageMillimetersPerModelUnit * 72 / 25.4 * viewport.UnitsPerPixel;
      var cx = (crop.Left + crop.Width / 2.0) * toPoints;
      var cy = (crop.Top + crop.Height / 2.0) * toPoints;
      PointF Page(Point3d p)
      {
        var s = toScreen * p;
        return new PointF((float)(cx + (s.X - viewport.Size.Width / 2.0) * pointScale), (float)(cy + (s.Y - viewport.Size.Height / 2.0) * pointScale));
      }
      var pen = new Pen { Color = Color.Black, Width = (float)(settings.DefaultPrintWidthMillimeters * 72 / 25.4) };
      var pipeline = new DisplayPipeline(viewport);
      foreach (var obj in doc.Objects)
      {
        // Hidden objects and objects on hidden layers are not drawn; with "selected only", neither are the others.
        if (!obj.Visible || doc.Layers.FindIndex(obj.Attributes.LayerIndex)?.IsVisible == false || (settings.DrawSelectedObjectsOnly && obj.IsSelected(false) == 0))
          continue;
        // Without locked objects, neither locked objects nor objects on locked layers are drawn.
        if (!settings.DrawLockedObjects && (obj.IsLocked || doc.Layers.FindIndex(obj.Attributes.LayerIndex)?.IsLocked == true))
          continue;
        var e = new DrawObjectEventArgs(pipeline, obj, doc);
        DisplayPipeline.OnPreDrawObject(e);
        switch (obj.Geometry)
        {
          case LineCurve line:
            DrawPath(Polyline(new[] { Page(line.Line.From), Page(line.Line.To) }), pen, Color.Empty);
            break;
          case PolylineCurve polyline:
            var points = new PointF[polyline.PointCount];
            for (int i = 0; i < points.Length; i++)
              points[i] = Page(polyline.Point(i));
            DrawPath(Polyline(points), pen, Color.Empty);
            break;
          case Mesh mesh:
            DrawPath(MeshEdges(mesh, v => Page(mesh.Vertices[v])), pen, Color.Empty);
            break;
          case Geometry.Point point:
            DrawCircle(Page(point.Location), pen.Width * 4, Color.Black, 0, Color.Empty);
            break;
          case TextEntity text:
            var at = Page(text.Plane.Origin);
            var along = Page(text.Plane.Origin + text.Plane.XAxis);
            var angle = Math.Atan2(at.Y - along.Y, along.X - at.X) * 180 / Math.PI;
            var height = Page(text.Plane.Origin + text.Plane.YAxis * text.TextHeight);
            var heightPoints = Math.Sqrt((height.X - at.X) * (height.X - at.X) + (height.Y - at.Y) * (height.Y - at.Y));
            DrawScreenText(text.PlainText, Color.Black, at.X, at.Y, (float)angle, 0, (float)heightPoints, text.Font);
            break;
        }
        DisplayPipeline.OnPostDrawObject(e);
      }
      return true;
    }

    static PathPoint[] Polyline(PointF[] points)
    {
      var path = new PathPoint[points.Length];
      for (int i = 0; i < points.Length; i++)
        path[i] = new PathPoint(points[i], i == 0 ? PointType.MoveTo : PointType.LineTo);
      return path;
    }

    /// <summary>Each edge of the mesh's faces once, as a move and a line.</summary>
    static PathPoint[] MeshEdges(Mesh mesh, Func<int, PointF> page)
    {
      var seen = new HashSet<(int, int)>();
      var path = new List<PathPoint>();
      foreach (var face in mesh.Faces)
      {
        var corners = face.IsQuad ? new[] { face.A, face.B, face.C, face.D } : new[] { face.A, face.B, face.C };
        for (int i = 0; i < corners.Length; i++)
        {
          int a = corners[i], b = corners[(i + 1) % corners.Length];
          if (!seen.Add((Math.Min(a, b), Math.Max(a, b))))
            continue;
          path.Add(new PathPoint(page(a), PointType.MoveTo));
          path.Add(new PathPoint(page(b), PointType.LineTo));
        }
      }
      return path.ToArray();
    }
  }
}
