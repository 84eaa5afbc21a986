/*
 * Hidden point-mirror component that applies the same P - F(q - P) matrix to geometry. It outputs
 * no transform data, and every input must be present; it keeps its own component GUID.
 */
using System;

using Grasshopper.Kernel;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_CameraObscura_OBSOLETE : GH_Component
  {
    public Component_CameraObscura_OBSOLETE() : base("Camera Obscura", "CO", "Camera Obscura (point mirror) transformation.", "Transform", "Morph") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddPointParameter("Point", "P", "Mirror point", GH_ParamAccess.item, Point3d.Origin);
      pManager.AddNumberParameter("Factor", "F", "Scaling factor", GH_ParamAccess.item, 1);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Mirrored geometry", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      Point3d pt = Point3d.Unset;
      double fac = double.NaN;

      // Any missing input, geometry included, ends the solve with nothing output, because geometry
      // is not marked optional here.
      if (!DA.GetData(0, ref goo)) { return; }
      if (!DA.GetData(1, ref pt)) { return; }
      if (!DA.GetData(2, ref fac)) { return; }
      if (!pt.IsValid) { return; }
      if (!Rhino.RhinoMath.IsValidDouble(fac)) { return; }

      // The copy is made before the matrix is built; the order has no effect because only the copy
      // is transformed.
      IGH_GeometricGoo rnm = goo.DuplicateGeometry();

      // The -F diagonal scales and inverts about the origin, and the (1+F)P column moves that
      // centre to P. With F=2 and P at the origin, (1,1,1) maps to (-2,-2,-2).
      Transform x = Transform.Identity;
      x.M00 = -fac;
      x.M11 = -fac;
      x.M22 = -fac;
      x.M33 = 1;

      x.M03 = (1 + fac) * pt.X;
      x.M13 = (1 + fac) * pt.Y;
      x.M23 = (1 + fac) * pt.Z;

      rnm = rnm.Transform(x);

      DA.SetData(0, rnm);
    }

    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{7EE33EDE-4CE1-482c-AB1A-EB7F9151FBC5}");
    protected override System.Drawing.Bitmap Icon => Resources.CameraObscura_24x24;

    #endregion
  }
}
