/*
 * Places copies of an optional geometry item at evenly spaced points along a rail curve, each copy
 * reoriented from the curve's first perpendicular frame to the frame at its point. The geometry is
 * expected to sit at the curve start, because every transform is measured from frame 0. Transform
 * and geometry outputs stay parallel, with null geometry entries when no geometry is given.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

namespace MassXForms
{
  public class Component_ArrayCurve : GH_Component
  {
    public Component_ArrayCurve()
      : base("Curve Array", "ArrCurve", "Create an array of geometry along a curve.",
        "Transform", "Array")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curve", "C", "Array rail curve", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Count", "N", "Number of elements in the array.", GH_ParamAccess.item, 10);
      pManager[0].Optional = true;
    }

    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Arrayed geometry", GH_ParamAccess.list);
      pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo geometry = null;
      DA.GetData(0, ref geometry);

      Curve curve = null;
      if (!DA.GetData(1, ref curve)) { return; }
      if (curve == null) { return; }

      int count = 0;
      if (!DA.GetData(2, ref count)) { return; }
      if (count == 0) { return; }

      var transforms = new List<GH_Transform>();
      var geometries = new List<IGH_GeometricGoo>();

      // A single element is just the input itself: an identity transform and the original
      // geometry, with no division of the curve.
      if (count == 1)
      {
        transforms.Add(new GH_Transform(new Identity()));
        geometries.Add(geometry);
        DA.SetDataList(0, geometries);
        DA.SetDataList(1, transforms);
        return;
      }

      // DivideByCount with ends included returns one more point than segments on an open curve, so
      // asking for count - 1 segments yields count points; on a closed curve start and end
      // coincide, so count segments already give count points. For example, count 10 on an open
      // curve divides it into 9 segments and gives 10 frames.
      if (!curve.IsClosed) { count--; }

      var pts = curve.DivideByCount(count, true);
      var frames = curve.GetPerpendicularFrames(pts);

      for (int i = 0; i < frames.Length; i++)
      {
        // Frame 0 maps onto itself, so the first copy stays where the input geometry is.
        var origin = frames[0];
        var destination = frames[i];
        var xform = new Orientation(origin, destination);
        transforms.Add(new GH_Transform(xform));

        if (geometry != null)
        {
          var dupe = geometry.DuplicateGeometry();
          dupe = dupe.Transform(xform.ToMatrix());
          geometries.Add(dupe);
        }
        else { geometries.Add(null); }
      }

      DA.SetDataList(0, geometries);
      DA.SetDataList(1, transforms);
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary; }
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{C6F23658-617F-4AC8-916D-D0D9E7241B25}"); }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get { return XformComponents.Properties.Resources.CurveArray_24x24; }
    }
  }
}
