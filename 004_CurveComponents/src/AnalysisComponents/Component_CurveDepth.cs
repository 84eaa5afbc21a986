/*
 * Colours a planar curve by its local depth: the distance across the curve to its nearest opposite
 * wall, measured perpendicular to the curve within its plane. SolveInstance samples the curve at
 * evenly spaced parameters and builds a DepthMeasurement at each. It then joins neighbouring
 * samples into coloured DepthDisplay segments, stored in _display with their extents in _bounds.
 * BeforeSolveInstance empties both before a solution, so every iteration of that solution adds to
 * the same preview, which ClippingBox and DrawViewportWires read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.GUI.Gradient;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace AnalysisComponents
{
  public class Component_CurveDepth : GH_Component
  {
    /// <summary>
    /// Union of the boxes of all segments in the preview; reset to Empty before each solution.
    /// </summary>
    private BoundingBox _bounds;
    /// <summary>
    /// Segments added by every iteration of the current solution.
    /// </summary>
    private readonly List<DepthDisplay> _display = new List<DepthDisplay>();

    public Component_CurveDepth()
      : base("Curve Depth", "Depth", "Measure the depth of a curve.", "Curve", "Analysis")
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
      pManager.AddNumberParameter("Minimum", "Min", "Minimum depth", GH_ParamAccess.item, 1.0);
      pManager.AddNumberParameter("Maximum", "Max", "Maximum depth", GH_ParamAccess.item, 10.0);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddNumberParameter("Minimum Parameter", "tMin", "Parameter along curve where minimum depth occurred.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Minimum Depth", "dMin", "Minimum depth of curve.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Maximum Parameter", "tMax", "Parameter along curve where maximum depth occurred.", GH_ParamAccess.item);
      pManager.AddNumberParameter("Maximum Depth", "dMax", "Maximum depth of curve.", GH_ParamAccess.item);
    }

    protected override void BeforeSolveInstance()
    {
      _display.Clear();
      _bounds = BoundingBox.Empty;
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve))
        return;

      var min = double.NaN;
      var max = double.NaN;
      if (!DA.GetData(1, ref min))
        return;
      if (!DA.GetData(2, ref max))
        return;

      if (curve is null)
        return;

      if (!curve.IsPlanar())
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Only planar curves have a sensible depth metric.");
        return;
      }

      // Probe length is 1.1 times the bounding box diagonal, so a probe from any point on the
      // curve reaches past its far side.
      var span = 1.1 * curve.GetBoundingBox(false).Diagonal.Length;
      if (!curve.TryGetPlane(out var plane))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve plane could not be determined.");
        return;
      }

      // Gradient keyed on depth: from min to max it blends lime green to green, and a grip with
      // two colours makes a hard step at that depth, so depths just outside the range jump to
      // orange; the orange-red grip at zero is only added when min is positive.
      var gradient = new GH_Gradient();
      if (min > 0)
      {
        gradient.AddGrip(0, Color.OrangeRed);
      }
      gradient.AddGrip(min, Color.Orange, Color.LimeGreen);
      gradient.AddGrip(max, Color.Green, Color.Orange);
      if (max < double.MaxValue)
      {
        gradient.AddGrip(1.5 * max, Color.OrangeRed);
        // Both grips sit at 1.5 × max, so depths beyond that step from orange-red to crimson and
        // fade toward dark red; for max = 10 the step is at 15.
        gradient.AddGrip(1.5 * max, Color.Crimson);
        gradient.AddGrip(double.MaxValue, Color.DarkRed);
      }
      var domain = curve.Domain;

      // Fifty samples per span: a curve with 2 spans gives count = 100 and 101 samples, spaced
      // evenly in parameter rather than in length.
      var count = curve.SpanCount * 50;
      var measurements = new DepthMeasurement[count + 1];

      for (var i = 0; i <= count; i++)
      {
        var ratio = (double)i/count;
        var t = domain.ParameterAt(ratio);
        measurements[i] = new DepthMeasurement(curve, t, span, plane);
      }

      // Each of the count segments joins sample i to sample i + 1.
      for (var i = 0; i < measurements.Length - 1; i++)
      {
        var d = new DepthDisplay(measurements[i], measurements[i + 1], gradient);
        _bounds.Union(d.Line.BoundingBox);
        _display.Add(d);
      }
    }

    public override BoundingBox ClippingBox
    {
      get
      {
        var box = base.ClippingBox;
        // Adding the segment bounds keeps zoom extents and viewport clipping from cutting off the
        // preview.
        box.Union(_bounds);
        return box;
      }
    }

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      foreach (var d in _display)
        d.Draw(args.Display);
    }

    public override Guid ComponentGuid => new Guid("{A583F722-240A-4FC9-AA1D-021720A4516A}");

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    protected override Bitmap Icon => null;

    /// <summary>
    /// Depth at one curve parameter is the nearest self-intersection along two probes that leave
    /// the point perpendicular to the tangent, one on each side, within the curve plane; it stays
    /// positive infinity when neither probe hits the curve.
    /// </summary>
    private readonly struct DepthMeasurement
    {
      private readonly double _depth;
      private readonly double _parameter;
      private readonly Point3d _point;

      public DepthMeasurement(Curve curve, double parameter, double span, Plane plane)
      {
        var point = curve.PointAt(parameter);
        var tangent = curve.TangentAt(parameter);

        _depth = double.PositiveInfinity;
        _parameter = parameter;
        _point = point;

        // A quarter turn about the plane normal gives the in-plane perpendicular on one side.
        tangent.Rotate(Math.PI / 2.0, plane.ZAxis);
        // The probe starts 0.02 units out so the sample point itself is not reported as an
        // intersection.
        var line = new Line(point + 0.02 * tangent, point + span * tangent);
        // Intersection tolerance 0.01 and overlap tolerance 0.02, in model units.
        var events = Intersection.CurveCurve(curve, new LineCurve(line), 1e-2, 2e-2);
        if (events != null && events.Count > 0)
        {
          // Every intersection event is measured so the nearest one is kept.
          for (var k = 0; k < events.Count; k++)
            _depth = Math.Min(_depth, events[k].PointA.DistanceTo(point));
        }

        // A further half turn points the same vector to the other side.
        tangent.Rotate(Math.PI, plane.ZAxis);
        line = new Line(point + 0.02 * tangent, point + span * tangent);
        events = Intersection.CurveCurve(curve, new LineCurve(line), 1e-2, 2e-2);
        if (events != null && events.Count > 0)
        {
          for (var k = 0; k < events.Count; k++)
            _depth = Math.Min(_depth, events[k].PointA.DistanceTo(point));
        }
      }

      public double Depth => _depth;

      public double Parameter => _parameter;

      public Point3d Point => _point;
    }

    private readonly struct DepthDisplay
    {
      private readonly Line _line;
      private readonly Color _color;

      public DepthDisplay(DepthMeasurement m0, DepthMeasurement m1, GH_Gradient gradient)
      {
        _line = new Line(m0.Point, m1.Point);

        // The segment takes the smaller depth of its two ends, so a narrow sample colours both
        // segments that touch it.
        var depth = Math.Min(m0.Depth, m1.Depth);
        _color = gradient.ColourAt(depth);
      }

      public Line Line => _line;

      public void Draw(DisplayPipeline pipeline)
      {
        pipeline.DrawLine(_line, _color, 3);
      }
    }
  }
}
