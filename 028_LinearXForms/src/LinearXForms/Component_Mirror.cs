/*
 * Reflects geometry in a plane and outputs the reflection as Grasshopper transform data. When
 * geometry is connected, it also outputs a mirrored copy. The reflection is expressed as a
 * non-uniform scale about the plane.
 */
using System;

using Grasshopper.Kernel;

using Rhino.Geometry;

using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Types.Transforms;

using XformComponents.Properties;

namespace LinearXForms
{
  public class Component_Mirror : GH_Component
  {
    public Component_Mirror() : base("Mirror", "Mirror", "Mirror an object.", "Transform", "Euclidean") { }


    #region Overrides

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "P", "Mirror plane", GH_ParamAccess.item, Plane.WorldYZ);

      // Geometry may be left empty. The plane defaults to World YZ, which reflects across X.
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

      Plane pln = Plane.Unset;
      if (!DA.GetData(1, ref pln)) { return; }
      if (!pln.IsValid) { return; }

      // Scaling by -1 along the plane's Z axis and by 1 along its X and Y axes flips points
      // through the plane. With World YZ, (3,2,1) becomes (-3,2,1).
      ITransform x = new Scale(pln, 1, 1, -1);
      DA.SetData(1, x);

      if (goo == null) { return; }

      IGH_GeometricGoo rnm = goo.DuplicateGeometry();
      // ToMatrix turns the typed transform into the Rhino matrix that goo.Transform takes.
      rnm = rnm.Transform(x.ToMatrix());
      
      DA.SetData(0, rnm);
    }

    #endregion


    #region Properties

    public override GH_Exposure Exposure => GH_Exposure.primary;
    public override Guid ComponentGuid => new Guid("{F12DAA2F-4FD5-48c1-8AC3-5DEA476912CA}");
    protected override System.Drawing.Bitmap Icon => Resources.Mirror_24x24;

    #endregion
  }
}
