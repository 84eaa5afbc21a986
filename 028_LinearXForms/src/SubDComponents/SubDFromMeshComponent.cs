/*
 * Grasshopper component that builds a SubD from a control mesh with SubD.CreateFromMesh. It takes
 * three extra inputs: crease and corner options as integers, each defaulting to 1, and an
 * interpolation flag defaulting to false. SolveInstance reads all four inputs and stops with no
 * output if any read fails. It then maps the two integers through switches on 1 and 2 into a
 * SubDCreationOptions. Any other value falls back to None with a warning. Finally it copies the
 * flag and outputs the created SubD.
 */
using Rhino.Geometry;

using System;
using System.Linq;
using System.Drawing;

using Rhino;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using XformComponents.Properties;

namespace SubDComponents
{
  public class SubDFromMeshComponent : GH_Component
  {
    public SubDFromMeshComponent()
      : base("SubD from Mesh", "SubDMesh",
          "Create a SubD from a control mesh",
          "Surface", "SubD")
    { }

    public override GH_Exposure Exposure => GH_Exposure.primary;

    public override Guid ComponentGuid => new Guid("{855A2C73-31C0-41D2-B061-57D54229D11B}");

    protected override Bitmap Icon => Resources.SubDFromMesh_24x24;

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddMeshParameter("Mesh", "M", "Control Mesh", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Creases", "Cr", "Subdivision crease option", GH_ParamAccess.item, 1);
      pManager.AddIntegerParameter("Corners", "Co", "Subdivision corner option", GH_ParamAccess.item, 1);
      pManager.AddBooleanParameter("Interpolate", "I", "Interpolate mesh vertices", GH_ParamAccess.item, false);

      // The indices 1 and 2 point at the crease and corner inputs registered just above, so these
      // casts depend on that registration order. Named values give users a pick list on the
      // integer parameters.
      var meManager = pManager[1] as Param_Integer;
      var mmManager = pManager[2] as Param_Integer;
      meManager.AddNamedValue("None", ((int)SubDCreationOptions.InteriorCreaseOption.None));
      meManager.AddNamedValue("At Mesh Edges", ((int)SubDCreationOptions.InteriorCreaseOption.AtMeshDoubleEdge));
      mmManager.AddNamedValue("None", ((int)SubDCreationOptions.ConvexCornerOption.None));
      mmManager.AddNamedValue("At Mesh Corners", ((int)SubDCreationOptions.ConvexCornerOption.AtMeshCorner));
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddSubDParameter("SubD", "S", "SubD", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      Mesh mesh = null;
      int c1 = 0;
      int c2 = 0;
      bool interp = false;

      if (!access.GetData(0, ref mesh)) return;
      if (!access.GetData(1, ref c1)) return;
      if (!access.GetData(2, ref c2)) return;
      if (!access.GetData(3, ref interp)) return;

      var options = new SubDCreationOptions();
      // Crease input: 1 means no interior creases and 2 means creases at double mesh edges.
      // Example: 5 adds a warning and uses None, the same result as the default 1.
      switch (c1)
      {
        case 1:
          options.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.None;
          break;
        case 2:
          options.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.AtMeshDoubleEdge;
          break;
        default:
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid crease option, revering to 'none'.");
          options.InteriorCreaseTest = SubDCreationOptions.InteriorCreaseOption.None;
          break;
      }

      // Corner input: 1 means no convex corners and 2 means corners at mesh corners. Any other
      // value warns and uses None.
      switch (c2)
      {
        case 1:
          options.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.None;
          break;
        case 2:
          options.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.AtMeshCorner;
          break;
        default:
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid corner option, revering to 'none'.");
          options.ConvexCornerTest = SubDCreationOptions.ConvexCornerOption.None;
          break;
      }

      // Copied straight from the boolean input, which defaults to false.
      options.InterpolateMeshVertices = interp;

      var subd = SubD.CreateFromMesh(mesh, options);
      access.SetData(0, subd);
    }
  }
}
