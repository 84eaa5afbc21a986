/*
 * Grasshopper component that turns a SubD into a mesh with Mesh.CreateFromSubD, taking a density
 * input that defaults to 2. SolveInstance reads both inputs and returns with no output if either
 * read fails. It then clamps the density into the range 0..Limit, warning on whichever side was
 * exceeded, and writes the mesh to its only output.
 */
using Rhino.Geometry;

using System;
using System.Linq;
using System.Drawing;

using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using XformComponents.Properties;

namespace SubDComponents
{
  public class MeshFromSubDComponent : GH_Component
  {
    /// <summary>
    /// Upper bound for the density input; larger values are reduced to it before meshing.
    /// </summary>
    const int Limit = 6;

    public MeshFromSubDComponent()
      : base("Mesh from SubD", "MeshSubD", 
          "Get the approximation mesh of a SubD.", 
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.primary;

    public override Guid ComponentGuid => new Guid("{C0B3C6E9-D05D-4C51-A0DF-1CE2678C7A33}");

    protected override Bitmap Icon => Resources.MeshFromSubD_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Density", "D", "Subdivision density", GH_ParamAccess.item, 2);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Mesh approximation", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      SubD subd = null;
      int density = 0;

      if (!access.GetData(0, ref subd)) return;
      if (!access.GetData(1, ref density)) return;

      // The two clamps are independent, so at most one of them fires. Example: -3 becomes 0 with
      // the first warning.
      if (density < 0)
      {
        density = 0;
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Limit mesh density must be bigger than or equal to zero.");
      }

      // Example: a density of 9 becomes 6 and adds the capping warning, so the mesh is built at
      // density 6.
      if (density > Limit)
      {
        density = Limit;
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Limit mesh density is capped at a density of {Limit}.");
      }

      var mesh = Mesh.CreateFromSubD(subd, density);
      access.SetData(0, mesh);
    }
  }
}
