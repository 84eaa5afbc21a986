using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents
{
  /// <summary>
  /// Builds the part of the guide's infinite line that lies between its intersections with two
  /// planes.
  /// </summary>
  public class Component_Line2Plane : GH_Component
  {
    public Component_Line2Plane()
      : base("Line 2Plane", "Ln2Pl",
     "Create a line between two planes.", "Curve", "Primitive")
    {
    }

    /// <summary>
    /// Registers all the input parameters for this component.
    /// </summary>
    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Guide line.", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane A", "A", "First plane to intersect with the guide.", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane B", "B", "Second plane to intersect with the guide.", GH_ParamAccess.item);
    }

    /// <summary>
    /// Registers all the output parameters for this component.
    /// </summary>
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddLineParameter("Line", "L", "Line segment between A and B", GH_ParamAccess.item);
    }

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Data access
      Rhino.Geometry.Line guide = Rhino.Geometry.Line.Unset;
      if (!DA.GetData(0, ref guide)) { return; }
      Rhino.Geometry.Plane planeA = Rhino.Geometry.Plane.Unset;
      if (!DA.GetData(1, ref planeA)) { return; }
      Rhino.Geometry.Plane planeB = Rhino.Geometry.Plane.Unset;
      if (!DA.GetData(2, ref planeB)) { return; }

      // Validity check
      if (!guide.IsValid) { return; }
      if (!planeA.IsValid) { return; }
      if (!planeB.IsValid) { return; }

      // Processing
      double paramA = double.NaN;
      double paramB = double.NaN;

      // LinePlane fails when the guide is parallel to the plane; the returned parameter may lie
      // outside 0..1, so the result can extend beyond the guide.
      if (!Rhino.Geometry.Intersect.Intersection.LinePlane(guide, planeA, out paramA))
      {
        // An error stops the solve, so a failure on plane A means plane B is never tested.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Guide does not intersect with plane A");
        return;
      }

      if (!Rhino.Geometry.Intersect.Intersection.LinePlane(guide, planeB, out paramB))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Guide does not intersect with plane B");
        return;
      }

      // PointAt uses the line's normalized parameter, so 0 is the guide's start and 1 is its end.
      Rhino.Geometry.Point3d projA = guide.PointAt(paramA);
      Rhino.Geometry.Point3d projB = guide.PointAt(paramB);

      // Output
      DA.SetData(0, new Rhino.Geometry.Line(projA, projB));
    }

    /// <summary>
    /// Determine the exposure of the component.
    /// </summary>
    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.primary | GH_Exposure.obscure; }
    }

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Line2Pl_24x24; }
    }

    /// <summary>
    /// Each component must have a unique Guid to identify it. 
    /// It is vital this Guid doesn't change otherwise old ghx files 
    /// that use the old ID will partially fail during loading.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{510C4A63-B9BF-42e7-9D07-9D71290264DA}"); }
    }
  }
}
