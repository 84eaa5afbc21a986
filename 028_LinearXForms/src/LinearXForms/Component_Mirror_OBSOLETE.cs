/*
 * Hidden Mirror component that reflects geometry in a plane with Rhino's Transform.Mirror. It has
 * no transform output. Geometry and plane are both required, and the plane has no default.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_Mirror_OBSOLETE : GH_Component
  {
    public Component_Mirror_OBSOLETE() : base("Mirror", "Mirror", "Mirror an object.", "Transform", "Euclidean") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Mirror plane", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Mirrored geometry", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      Plane pln = Plane.Unset;

      // A missing geometry or plane ends the solve and leaves the output empty.
      if (!DA.GetData(0, ref goo)) { return; }
      if (!DA.GetData(1, ref pln)) { return; }
      if (!pln.IsValid) { return; }

      IGH_GeometricGoo rnm = goo.DuplicateGeometry();
      // Mirror reflects across the plane through its origin along its normal. Only the duplicate
      // is changed.
      rnm = rnm.Transform(Transform.Mirror(pln));

      DA.SetData(0, rnm);
    }

    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{A70BDAC1-1ED2-40d3-B687-3437BC150AF0}");
    protected override System.Drawing.Bitmap Icon => Resources.Mirror_24x24;

    #endregion
  }
}
