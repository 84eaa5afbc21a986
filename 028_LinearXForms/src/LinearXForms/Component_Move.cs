/*
 * Translates geometry by a vector and outputs the translation as transform data. If geometry is
 * connected, it also outputs a moved copy. It implements IGH_InitCodeAware, so text entered when
 * the component is placed becomes the vector input's initial value.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;
using Rhino.DocObjects;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_Move : GH_Component, IGH_InitCodeAware
  {
    public Component_Move() : base("Move", "Move", "Translate (move) an object along a vector.", "Transform", "Euclidean") { }


    #region Zui

    /// <summary>
    /// Index 1 is the Motion vector input, so init code sets the vector and not the geometry.
    /// </summary>
    void IGH_InitCodeAware.SetInitCode(String code) => base.AssignInitCodeToInputParameter(1, code);

    #endregion


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      // The default motion is (0,0,10). Geometry is optional so the component can supply just the
      // transform.
      pManager.AddVectorParameter("Motion", "T", "Translation vector", GH_ParamAccess.item, new Vector3d(0, 0, 10));

      pManager[0].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Translated geometry", GH_ParamAccess.item);
      pManager.AddTransformParameter("Transform", "X", "Transformation data", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      IGH_GeometricGoo goo = null;
      DA.GetData(0, ref goo);

      Vector3d t = Vector3d.Unset;
      if (!DA.GetData(1, ref t)) { return; }
      if (!t.IsValid) { return; }

      ITransform x = new Translation(t);
      // This is set before the geometry check, so the transform output is filled even with no
      // geometry.
      DA.SetData(1, x);

      if (goo == null) { return; }

      // A zero vector passes the original goo through without duplicating it, while the transform
      // output still holds the zero translation.
      if (t.IsZero)
      {
        DA.SetData(0, goo);
        return;
      }

      IGH_GeometricGoo r = goo.DuplicateGeometry();
      r = r.Transform(x.ToMatrix());

      DA.SetData(0, r);
    }
    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.primary;
    public override Guid ComponentGuid => new Guid("{E9EB1DCF-92F6-4d4d-84AE-96222D60F56B}");
    protected override System.Drawing.Bitmap Icon => Resources.Move_24x24;

    #endregion
  }
}
