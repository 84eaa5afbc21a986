/*
 * Evaluates a curve at a parameter and outputs the point, the curvature vector and the osculating
 * circle there. The circle's radius comes from the length of the curvature vector. When that
 * length is near zero, a long tangent line is output in the circle's place along with a warning.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_CurveCurvature : GH_Component
  {
    public Component_CurveCurvature()
      : base("Curvature", "Curvature", "Evaluate the curvature of a curve at a specified parameter.", "Curve",
        "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on curve at {t}", GH_ParamAccess.item);
      pManager.AddVectorParameter("Curvature", "K", "Curvature vector at {t}", GH_ParamAccess.item);
      pManager.AddCurveParameter("Curvature", "C", "Curvature circle at {t}", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve))
        return;

      double t = double.NaN;
      if (!DA.GetData(1, ref t))
        return;
      if (!RhinoMath.IsValidDouble(t))
        return;

      Point3d p = curve.PointAt(t);
      Vector3d tangent = curve.TangentAt(t);

      Vector3d curvature = curve.CurvatureAt(t);
      // The curvature vector's length is the curvature, the reciprocal of the radius.
      var length = curvature.Length;

      DA.SetData(0, p);
      DA.SetData(1, curvature);

      // Below SqrtEpsilon the radius would be enormous, so the C output gets a line reaching 100
      // unit tangents either side of p instead. P and K were already set above, so they are
      // present in this branch too.
      if (length < RhinoMath.SqrtEpsilon)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Curvature is infinite at: {t}");
        var plane = new Line(p - tangent * 100, p + tangent * 100);
        DA.SetData(2, plane);
        return;
      }

      // Dividing by the squared length gives a vector from p to the circle centre whose length is
      // the radius: curvature 0.5 gives 0.5 / 0.25 = 2.
      Vector3d r = curvature / (length * length);
      // p + 2r is the point opposite p on the circle, and together with the tangent at p it fixes
      // the circle.
      Circle output = new Circle(p, tangent, p + r * 2);

      // An invalid circle leaves the C output empty while P and K stay set.
      if (!output.IsValid)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Error occured during curvature calculation");
        return;
      }

      DA.SetData(2, output);
    }

    public override GH_Exposure Exposure => GH_Exposure.obscure | GH_Exposure.tertiary;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{AAA665BD-FD6E-4ccb-8D2C-C5B33072125D}");

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveCurvature_24x24;
  }
}
