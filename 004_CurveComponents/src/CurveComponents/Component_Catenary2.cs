/*
 * Reads two endpoints, parallel lists of segment lengths and per-length weights, and a gravity
 * direction. It then validates them. Missing or invalid items and empty lists stop evaluation
 * without a message. A length and weight count mismatch stops it with an error.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// Variable catenary component whose segments each carry their own length and weight.
  /// </summary>
  public class Component_Catenary2 : GH_Component
  {
    public Component_Catenary2()
      : base("Catenary Ex", "CatEx", "Create a variable catenary chain between two points.", "Curve", "Spline") { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "Start point of catenary", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "End point of catenary", GH_ParamAccess.item);
      pManager.AddNumberParameter("Lengths", "L", "Length of catenary chain segments", GH_ParamAccess.list);
      pManager.AddNumberParameter("Weights", "W", "Weight (per length unit) of catenargy chain segments", GH_ParamAccess.list);
      // Gravity defaults to -Z when nothing is connected.
      pManager.AddVectorParameter("Gravity", "G", "Direction of gravity", GH_ParamAccess.item, -Vector3d.ZAxis);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Catenary", "C", "Catenary chain", GH_ParamAccess.item);
      pManager.AddCurveParameter("Segments", "S", "Catenary segments", GH_ParamAccess.list);
    }

    public override GH_Exposure Exposure
    {
      // Hidden exposure keeps the component off the toolbar panels.
      get { return GH_Exposure.hidden; }
    }

    public override Guid ComponentGuid
    {
      get
      {
        return new Guid("{769F9064-17F5-4C4A-921F-C3A0EE05BA3A}");
      }
    }

    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return Properties.Resources.Catenary_24x24;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d A = Point3d.Unset;
      Point3d B = Point3d.Unset;
      // Filled by GetDataList with one value per segment.
      List<double> Lens = new List<double>();
      List<double> Wghs = new List<double>();
      Vector3d G = Vector3d.Unset;

      if (!DA.GetData(0, ref A))
        return;
      if (!DA.GetData(1, ref B))
        return;
      if (!DA.GetDataList(2, Lens))
        return;
      if (!DA.GetDataList(3, Wghs))
        return;
      if (!DA.GetData(4, ref G))
        return;

      if (!A.IsValid)
        return;
      if (!B.IsValid)
        return;
      if (!G.IsValid)
        return;

      // Empty lists end the solve silently.
      if (Lens.Count == 0)
        return;
      if (Wghs.Count == 0)
        return;

      // Each segment needs one length and one weight. For example, 3 lengths with 2 weights raise
      // this error.
      if (Lens.Count != Wghs.Count)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "This component requires equal numbers of segment lengths and segment weights");
        return;
      }

    }
  }
}
