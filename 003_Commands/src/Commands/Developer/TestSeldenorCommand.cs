/*
 * Hidden test command that builds a box, adds it to the document, computes a hidden-line drawing
 * of it for a default viewport, and adds each visible segment as a curve. For every visible
 * segment it prints the segment index, the source tag, the silhouette type and the component it
 * came from. At the end it prints the count.
 */
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino;
using System;
using System.Linq;
using System.Text;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.Hidden)]
  public class TestSeldenorCommand : Command
  {
    public override string EnglishName => "TestSeldenor";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RhinoApp.WriteLine("Running TestSeldenor");

      // The plane's X axis is world Z and its Y axis is world Y, so its normal is world -X. The
      // box therefore spans world X from -5 to 10, Y from -1 to 3 and Z from 0 to 1.
      var box = new Box(new Plane(Point3d.Origin, new Vector3d(0, 0, 1), new Vector3d(0, 1, 0)),
        new Interval(0, 1),
        new Interval(-1, 3),
        new Interval(-10, 5));

      var brep = Brep.CreateFromBox(box);
      doc.Objects.AddBrep(brep);

      var hldrawingparams = new HiddenLineDrawingParameters();
      // The tag given here is what parent.SourceObject.Tag prints in each segment message.
      hldrawingparams.AddGeometry(brep, "Box1");

      var viewportInfo = new ViewportInfo();

      hldrawingparams.SetViewport(viewportInfo);

      HiddenLineDrawing hldrawing = HiddenLineDrawing.Compute(hldrawingparams, false);

      var bbox = hldrawing.BoundingBox(false);

      int visibleCurveCount = 0;

      foreach (HiddenLineDrawingSegment hldrawingseg in hldrawing.Segments)
      {
        var parent = hldrawingseg.ParentCurve;
        var valid = parent.IsValid;
        var projecting = parent.IsProjecting;
        var silType = parent.SilhouetteType;
        var parentsegs = parent.Segments;

        if (hldrawingseg.SegmentVisibility == HiddenLineDrawingSegment.Visibility.Visible)
        {
          ++visibleCurveCount;
          doc.Objects.AddCurve(hldrawingseg.CurveGeometry);

          StringBuilder message = new StringBuilder();
          message.AppendFormat("Segment {0} from Object {1} is a {2} from {3} {4}.",
            hldrawingseg.Index,
            parent.SourceObject.Tag,
            parent.SilhouetteType.ToString(),
            parent.SourceObjectComponentIndex.ComponentIndexType.ToString(),
            parent.SourceObjectComponentIndex.Index.ToString());
          RhinoApp.WriteLine(message.ToString());
        }
      }

      RhinoApp.WriteLine("{0} visible curves were added.", visibleCurveCount);

      doc.Views.Redraw();
      return Result.Success;
    }
  }
}
