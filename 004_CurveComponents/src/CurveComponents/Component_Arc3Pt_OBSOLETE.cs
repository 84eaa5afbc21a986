/*
 * Fits an arc through a start point, an interior point and an end point, and outputs the arc with
 * its plane and radius. SolveInstance returns without output when any input is missing or is not a
 * valid point. Otherwise every output is set from the Arc built from the three points, with no
 * validity check on that arc.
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
  /// This component has been superceeded by the default "Arc 3Pt" component
  /// </summary>
  public class Component_Arc3Pt_OBSOLETE : GH_Component
  {
    public Component_Arc3Pt_OBSOLETE()
      : base("Arc 3Pt [OBSOLETE]", "Arc", "Create an arc through three points.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPointParameter("Point A", "A", "Start point of arc", GH_ParamAccess.item);
      pManager.AddPointParameter("Point B", "B", "Point on arc interior", GH_ParamAccess.item);
      pManager.AddPointParameter("Point C", "C", "End point of arc", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Arc", "A", "Resulting arc", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Arc plane", GH_ParamAccess.item);
      pManager.AddNumberParameter("Radius", "R", "Arc radius", GH_ParamAccess.item);

      // The plane output is left out of the viewport preview, so only the arc is drawn by default.
      pManager.HideParameter(1);
    }

    /// <summary>
    /// Hidden exposure keeps the component off the toolbar, while documents that already contain it
    /// can still load it.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Point3d pt1 = Point3d.Unset;
      Point3d pt2 = Point3d.Unset;
      Point3d pt3 = Point3d.Unset;
      if (!DA.GetData(0, ref pt1)) return;
      if (!DA.GetData(1, ref pt2)) return;
      if (!DA.GetData(2, ref pt3)) return;

      if (!pt1.IsValid) return;
      if (!pt2.IsValid) return;
      if (!pt3.IsValid) return;

      Arc arc = new Arc(pt1, pt2, pt3);
      DA.SetData(0, arc);
      DA.SetData(1, arc.Plane);
      DA.SetData(2, arc.Radius);
    }

    /// <summary>
    /// Saved documents locate the component by this GUID; changing it stops them from loading it.
    /// </summary>
    public override Guid ComponentGuid { get { return new Guid("{32C57B97-B653-47dd-B78F-121E89FDD01C}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Arc3Pt_24x24; }
    }
  }
}
