/*
 * Builds an arc by restricting a circle of the given radius on the given plane to an angle
 * interval, and outputs the arc with its length. The input defaults let the component produce a
 * result with nothing connected. An invalid plane, interval or radius ends the solve without
 * output.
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
  /// This component has been superseeded in the default components
  /// </summary>
  public class Component_Arc_OBSOLETE : GH_Component
  {
    public Component_Arc_OBSOLETE()
      : base("Arc [OBSOLETE]", "Arc", "Create an arc defined by base plane, radius and angle domain.", "Curve", "Primitive")
    { }

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddPlaneParameter("Plane", "P", "Base plane of arc", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddNumberParameter("Radius", "R", "Radius of arc", GH_ParamAccess.item, 1.0);
      // Angles are in radians; at radius 1 the default domain of 0 to π gives a half circle of
      // length π.
      pManager.AddIntervalParameter("Angle", "A", "Angle domain in radians", GH_ParamAccess.item, new Interval(0, Math.PI));
    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.AddCurveParameter("Arc", "A", "Resulting arc", GH_ParamAccess.item);
      pManager.AddNumberParameter("Length", "L", "Arc length", GH_ParamAccess.item);
    }

    /// <summary>
    /// Hidden exposure keeps the component off the toolbar while it stays loadable from documents
    /// that contain it.
    /// </summary>
    public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Plane pn = Plane.Unset;
      double r = Double.NaN;
      Interval iv = Interval.Unset;
      if (!DA.GetData(0, ref pn)) return;
      if (!DA.GetData(1, ref r)) return;
      if (!DA.GetData(2, ref iv)) return;

      if (!pn.IsValid) return;
      if (!iv.IsValid) return;
      if (!RhinoMath.IsValidDouble(r)) return;

      // The arc takes the plane and radius of the circle and keeps only the part within iv.
      Arc arc = new Arc(new Circle(pn, r), iv);
      DA.SetData(0, arc);
      DA.SetData(1, arc.Length);
    }

    public override Guid ComponentGuid { get { return new Guid("{FD9FE288-A188-4e9b-A464-1148876D18ED}"); } }
    protected override System.Drawing.Bitmap Icon
    {
      get { return Properties.Resources.Arc_24x24; }
    }
  }
}
