/*
 * Splits the render meshes of one picked Brep, mesh or extrusion into fragments at unwelded edges.
 * It unwraps all fragments together with the LSCM method and adds them to the document as new
 * meshes.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using System.Collections.Generic;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestRHCUnwrapMeshCommand : Command
  {
    private static TestRHCUnwrapMeshCommand _instance;

    /// <summary>
    /// Each construction overwrites _instance, so Instance returns the latest command object.
    /// </summary>
    public TestRHCUnwrapMeshCommand()
    {
      _instance = this;
    }

    public static TestRHCUnwrapMeshCommand Instance => _instance;

    public override string EnglishName => "TestRHCUnwrapMesh";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      ObjRef rhobj;
      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt("Select object");
        go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.Extrusion;

        GetResult rc = go.Get();
        if (rc != GetResult.Object)
        {
          return go.CommandResult();
        }

        rhobj = go.Object(0);
      }

      RhinoObject obj = doc.Objects.FindId(rhobj.ObjectId);
      if (obj != null)
      {
        List<Mesh> meshesToUnwrap = new List<Mesh>();

        Mesh[] meshes = obj.GetMeshes(MeshType.Render);
        foreach (Mesh mesh in meshes)
        {
          // Fragments from every render mesh go into one list, which a single unwrapper processes.
          Mesh[] fragments = mesh.ExplodeAtUnweldedEdges();
          foreach (Mesh fragment in fragments)
          {
            meshesToUnwrap.Add(fragment);
          }
        }

        Rhino.Geometry.MeshUnwrapper unwrapper = new Rhino.Geometry.MeshUnwrapper(meshesToUnwrap);

        // Unwrap works on the listed fragment meshes themselves. If it returns false, nothing is
        // added to the document.
        if(unwrapper.Unwrap(MeshUnwrapMethod.LSCM))
        {
          foreach(Mesh mesh in meshesToUnwrap)
          {
            mesh.ClearSurfaceData();
            doc.Objects.AddMesh(mesh);
          }
        }
      }

      return Result.Success;
    }
  }
}
