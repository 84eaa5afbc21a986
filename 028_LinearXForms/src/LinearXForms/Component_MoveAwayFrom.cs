/*
 * Pushes geometry away from an emitter by a fixed distance. The direction runs from a point tied
 * to the emitter toward the centre of the geometry's bounding box, and negative distances move it
 * toward the emitter. FindRepelPoint picks that point.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using XformComponents.Properties;

namespace LinearXForms
{
  public partial class Component_MoveAwayFrom : GH_Component
  {
    public Component_MoveAwayFrom() : base("Move Away From", "MoveAway", "Translate (move) an object away from another object.", "Transform", "Euclidean") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Geometry to move", GH_ParamAccess.item);
      pManager.AddGeometryParameter("Emitter", "E", "Geometry to move away from", GH_ParamAccess.item);
      pManager.AddNumberParameter("Distance", "D", "Distance to move (negative values move towards)", GH_ParamAccess.item, 10.00);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Translated geometry", GH_ParamAccess.item);
      pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      // Both geometries are required; a missing or null item ends the solve with nothing output.
      if (!DA.GetData(0, ref goo)) { return; }
      if (goo == null) { return; }

      IGH_GeometricGoo emitter = null;
      if (!DA.GetData(1, ref emitter)) { return; }
      if (emitter == null) { return; }

      double fac = 0.00;
      if (!DA.GetData(2, ref fac)) { return; }

      // A zero distance returns the input unchanged with an identity transform, before any
      // bounding box or repel point is computed.
      if (fac == 0.00)
      {
        DA.SetData(0, goo);
        DA.SetData(1, Transform.Identity);
        return;
      }

      BoundingBox gb = goo.Boundingbox;
      Point3d gbc = gb.Center;
      // The offset runs from the point FindRepelPoint returns to the box centre, so a positive
      // distance increases the gap.
      Point3d mp = FindRepelPoint(emitter, gbc);
      Vector3d v = gbc - mp;
      // If that point coincides with the centre there is no direction, so the geometry passes
      // through with a zero translation.
      if (v.IsZero)
      {
        DA.SetData(0, goo);
        DA.SetData(1, Transform.Translation(Vector3d.Zero));
        return;
      }

      // Unitizing and then scaling makes the move exactly |D| long. For example, v=(3,4,0) with
      // D=10 becomes (6,8,0).
      v.Unitize();
      v *= fac;

      ITransform a = new Translation(v);
      IGH_GeometricGoo r = goo.DuplicateGeometry();
      r = r.Transform(a.ToMatrix());

      DA.SetData(0, r);
      DA.SetData(1, a);
    }
    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{DD9F597A-4DB0-42B1-9CB2-5607EC97DB09}");
    protected override System.Drawing.Bitmap Icon => Resources.MoveAwayFrom_24x24;

    #endregion
  }
}
