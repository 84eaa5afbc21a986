/*
 * Creates an arc from a start point, an end point and a tangent at the start, and outputs it with
 * its plane and radius. The geometry comes from Component_PolyArc.ARC_SED. SolveInstance gathers
 * and checks the three inputs before that call. It writes nothing when the returned arc is not
 * valid.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace CurveComponents
{
  /// <summary>
  /// This component has been superceeded in the default components
  /// </summary>
  public class Component_ArcSED_OBSOLETE : GH_Component
  {
    public Component_ArcSED_OBSOLETE()
      : base("Arc SED [OBSOLETE]", "Arc", "Create an arc defined by start point, end point and a tangent vector.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Start", "S", "Start point of arc", GH_ParamAccess.item);
      pManager.AddPointParameter("End", "E", "End point of arc", GH_ParamAccess.item);
      pManager.AddVectorParameter("Direction", "D", "Direction (tangent) at start", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Arc", "A", "Resulting arc", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Arc plane", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Arc radius", GH_ParamAccess.item);

      // Only the arc is previewed; the plane output stays hidden.
      pManager.HideParameter(1);
    }

    /// <summary>
    /// Hidden exposure removes the component from the toolbar, while documents that contain it can
    /// still load it.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d pt1 = Point3d.Unset;
      Point3d pt3 = Point3d.Unset;
      Vector3d dir = Vector3d.Unset;
      if (!DA.GetData(0, ref pt1)) return;
      if (!DA.GetData(1, ref pt3)) return;
      if (!DA.GetData(2, ref dir)) return;

      if (!pt1.IsValid) return;
      if (!pt3.IsValid) return;
      if (!dir.IsValid) return;

      Arc arc = Component_PolyArc.ARC_SED(pt1, pt3, dir);
      // Checking validity here means the outputs stay empty instead of receiving an invalid arc.
      if (!arc.IsValid) return;
      DA.SetData(0, arc);
      DA.SetData(1, arc.Plane);
      DA.SetData(2, arc.Radius);
    }

    /// <summary>
    /// Saved documents locate the component by this GUID; changing it stops them from loading it.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{F17C37AE-B44A-481a-BD65-B4398BE55EC8}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.ArcSED_24x24; }
    }
  }
}
