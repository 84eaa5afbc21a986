using System;
using System.Collections.Generic;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;

namespace CurveComponents
{

  /// <summary>
  /// Hidden legacy version of the polyarc component. Its first segment passes through the first
  /// three points, and each later segment continues tangent from the one before.
  /// </summary>
  public class Component_PolyArc_OBSOLETE : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the Component_PolyArc_OBSOLETE class.
    /// </summary>
    public Component_PolyArc_OBSOLETE()
      : base("Poly Arc", "PArc",
          "Create a polycurve consisting of arc and line segments.",
          "Curve", "Spline")
    { }

    /// <summary>
    /// Gets the exposure of this component in the ribbon.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Vertices", "V", "Polyarc vertex coordinates", GH_ParamAccess.list);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("PolyArc", "Crv", "Resulting polyarc curve", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      List<GH_Point> P = new List<GH_Point>();

      if (!DA.GetDataList(0, P))
        return;

      List<Point3d> X = new List<Point3d>();
      foreach (GH_Point p in P)
      {
        // Null and invalid points are skipped, so the two- and three-point checks below count only
        // usable points.
        if (p is null) continue;
        if (!p.IsValid) continue;
        X.Add(p.Value);
      }

      if (X.Count < 2)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Insufficient points for a polyarc.");
        return;
      }

      if (X.Count == 2)
      {
        DA.SetData(0, new Line(X[0], X[1]));
        return;
      }

      PolyCurve crvP = new PolyCurve();
      // The first three points define the opening arc, or a line if they are collinear in order. A
      // null result, caused by the first and third points coinciding, ends the solve with no
      // output.
      Curve crv = Component_PolyArc.Curve3Pt(X[0], X[1], X[2]);
      if (crv is null)
        return;
      crvP.Append(crv);

      // The loop starts at 3 because the first segment already ends at X[2]. Each new segment
      // starts where the last one ended, using the end tangent of the previous segment.
      for (int i = 3; i < X.Count; i++)
      {
        crv = Component_PolyArc.Curve_SED(X[i - 1], X[i], crv.TangentAt(crv.Domain.Max));
        if (crv is null)
          return;
        crvP.Append(crv);
      }

      DA.SetData(0, crvP);
    }

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{A5E4F966-417E-465d-AFA9-F6607AFEA056}");

    /// <summary>
    /// Gets the icon for this component.
    /// </summary>
    protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.Polyarc_24x24;
  }
}
