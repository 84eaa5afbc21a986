/*
 * Builds a point reflection through a chosen point, scaled by a factor. It outputs the matrix and,
 * when geometry is supplied, a transformed copy of that geometry. SolveInstance reads the point
 * and factor, fills a 4x4 matrix by hand, emits it as transform data, and then applies it to a
 * duplicate of the input.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_CameraObscura : GH_Component
  {
    public Component_CameraObscura() : base("Camera Obscura", "CO", "Camera Obscura (point mirror) transformation.", "Transform", "Affine") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddPointParameter("Point", "P", "Mirror point", GH_ParamAccess.item, Point3d.Origin);
      pManager.AddNumberParameter("Factor", "F", "Scaling factor", GH_ParamAccess.item, 1);

      // Geometry is optional so the transform can be produced on its own, while the point and the
      // factor both have defaults.
      pManager[0].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Mirrored geometry", GH_ParamAccess.item);
      pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      DA.GetData(0, ref goo);

      Point3d pt = Point3d.Unset;
      if (!DA.GetData(1, ref pt)) { return; }
      if (!pt.IsValid) { return; }

      double fac = double.NaN;
      if (!DA.GetData(2, ref fac)) { return; }
      if (!Rhino.RhinoMath.IsValidDouble(fac)) { return; }

      // The matrix maps q to P - F(q - P): the diagonal holds -F and the last column holds the
      // translation (1+F)P. For example, P=(1,0,0), F=1 and q=(3,0,0) give -3 + 2 = -1, so
      // (-1,0,0). F=-1 yields the identity, and F=0 collapses everything onto P.
      Transform x = Transform.Identity;
      x.M00 = -fac;
      x.M11 = -fac;
      x.M22 = -fac;
      x.M33 = 1;

      x.M03 = (1 + fac) * pt.X;
      x.M13 = (1 + fac) * pt.Y;
      x.M23 = (1 + fac) * pt.Z;

      // The transform output is set before the geometry check, so it is filled even when no
      // geometry is connected.
      ITransform xg = new Generic(x);
      DA.SetData(1, xg);

      if (goo == null) { return; }

      // Only the duplicate is transformed, so the upstream goo is left as it was.
      IGH_GeometricGoo rnm = goo.DuplicateGeometry();
      rnm = rnm.Transform(x);

      DA.SetData(0, rnm);
    }

    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{407E35C6-7C40-4652-BD80-FDE1EB7EC034}");
    protected override System.Drawing.Bitmap Icon => Resources.CameraObscura_24x24;

    #endregion
  }
}
