/*
 * Drops geometry onto a plane by translating it along the plane normal. The move ends when the
 * lowest point of its bounding box, measured in the plane's own frame, lies on the plane. Two
 * switches can leave geometry in place when it sits wholly above the plane or reaches below it.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_MoveOntoPlane : GH_Component
  {
    public Component_MoveOntoPlane() : base("Move To Plane", "MoveToPlane", "Translate (move) an object onto a plane.", "Transform", "Euclidean") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Target plane", GH_ParamAccess.item, Plane.WorldXY);
      pManager.AddBooleanParameter("Above", "A", "Move when above plane", GH_ParamAccess.item, true);
      pManager.AddBooleanParameter("Below", "B", "Move when below plane", GH_ParamAccess.item, true);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Translated geometry", GH_ParamAccess.item);
      pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      if (!DA.GetData(0, ref goo)) { return; }
      if (goo == null) { return; }

      Plane p = Plane.Unset;
      if (!DA.GetData(1, ref p)) { return; }
      if (!p.IsValid) { return; }

      bool above = true;
      bool below = true;
      if (!DA.GetData(2, ref above)) { return; }
      if (!DA.GetData(3, ref below)) { return; }

      // PlaneToPlane maps plane coordinates to world XY. In the resulting box, Z is signed height
      // above p, and Min.Z is the lowest height.
      Transform x = Transform.PlaneToPlane(p, Plane.WorldXY);
      // Measuring the box through x aligns it with the plane, so a tilted plane still yields
      // heights along its normal.
      BoundingBox gb = goo.GetBoundingBox(x);
      if (!above)
      {
        // Min.Z > 0 means the whole box is above the plane. With Above off, such geometry stays
        // put with an identity transform.
        if (gb.Min.Z > 0)
        {
          DA.SetData(0, goo);
          DA.SetData(1, new Identity());
          return;
        }
      }

      if (!below)
      {
        // Min.Z < 0 means some part is below the plane, even if the rest is above. With Below off,
        // it stays put.
        if (gb.Min.Z < 0)
        {
          DA.SetData(0, goo);
          DA.SetData(1, new Identity());
          return;
        }
      }

      // The move is -Min.Z along the normal. Min.Z = 5 shifts 5 units against the normal, and
      // Min.Z = -3 shifts 3 units along it; both leave the lowest point on the plane.
      Vector3d t = -p.ZAxis;
      t *= gb.Min.Z;
      ITransform a = new Translation(t);
      // Min.Z of exactly 0 means the geometry already touches the plane, so no copy is made.
      if (t.IsZero)
      {
        DA.SetData(0, goo);
        DA.SetData(1, new Identity());
        return;
      }

      IGH_GeometricGoo r = goo.DuplicateGeometry();
      r = r.Transform(a.ToMatrix());

      DA.SetData(0, r);
      DA.SetData(1, a);
    }
    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{4FE87EF8-49E4-4605-9859-87940D62E1DE}");
    protected override System.Drawing.Bitmap Icon => Resources.MoveToPlane_24x24;

    #endregion
  }
}
