/*
 * Hidden component that flattens geometry onto a plane with Rhino's planar projection. It outputs
 * only the result, with no transform data. Geometry and plane are both required.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_Project_OBSOLETE : GH_Component
  {
    public Component_Project_OBSOLETE() : base("Project", "Project", "Project an object onto a plane.", "Transform", "Affine") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Projection plane", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Projected geometry", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      Plane pln = Plane.Unset;

      // A missing geometry or plane, or an invalid plane, ends the solve with no output.
      if (!DA.GetData(0, ref goo)) { return; }
      if (!DA.GetData(1, ref pln)) { return; }
      if (!pln.IsValid) { return; }

      IGH_GeometricGoo rnm = goo.DuplicateGeometry();

      // PlanarProjection moves each point straight along the plane normal onto the plane. A point
      // 4 units above the plane lands at its foot, and extent along the normal is lost.
      Transform x = Transform.PlanarProjection(pln);
      rnm = rnm.Transform(x);

      DA.SetData(0, rnm);
    }

    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{24E913C9-7530-436d-B81D-BC3AA27296A4}");
    protected override System.Drawing.Bitmap Icon => Resources.Project_24x24;

    #endregion
  }
}
