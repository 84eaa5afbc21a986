/*
 * Lets the user pick Breps, meshes or extrusions. If enabled, it recomputes texture coordinates on
 * each object's render meshes from the object's texture mapping on the chosen channel. It then
 * adds those render meshes to the document as ordinary meshes so they can be inspected. The
 * Channel, SetTextureCoordinates and Lazy options are read only after selection ends.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestRHCSetRenderMeshTCsCommand : Command
  {
    private static TestRHCSetRenderMeshTCsCommand _instance;

    /// <summary>
    /// Each construction overwrites _instance, so Instance returns the most recently built command,
    /// or null before any exists.
    /// </summary>
    public TestRHCSetRenderMeshTCsCommand()
    {
      _instance = this;
    }

    public static TestRHCSetRenderMeshTCsCommand Instance => _instance;

    public override string EnglishName => "TestRHCSetRenderMeshTCs";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      ObjRef[] rhobjs;
      OptionInteger opChannel = new OptionInteger(1);
      OptionToggle opSetTCs = new OptionToggle(true, "No", "Yes");
      OptionToggle opLazy = new OptionToggle(true, "No", "Yes");
      using (GetObject go = new GetObject())
      {
        go.SetCommandPrompt("Select objects");
        go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.Extrusion;
        go.AddOptionInteger("Channel", ref opChannel);
        go.AddOptionToggle("SetTextureCoordinates", ref opSetTCs);
        go.AddOptionToggle("Lazy", ref opLazy);

        // Starting at Option makes GetMultiple run at least once. Choosing an option returns
        // Option and prompts again, so the loop ends only on a selection, a cancel or another
        // result.
        GetResult rc = GetResult.Option;
        while (rc == GetResult.Option)
        {
          rc = go.GetMultiple(0, 0);
        }
        if (rc != GetResult.Object)
        {
          return go.CommandResult();
        }

        rhobjs = go.Objects();
      }

      int channel = opChannel.CurrentValue;
      foreach (ObjRef objref in rhobjs)
      {
        RhinoObject obj = doc.Objects.FindId(objref.ObjectId);
        if (obj != null)
        {
          // A null result skips the object entirely, including the mesh-adding step.
          Mesh[] meshes = obj.GetMeshes(MeshType.Render);
          if (meshes != null)
          {
            if (opSetTCs.CurrentValue) //set texture coordinates to render meshes from texture mapping
            {
              Transform uvw;
              // uvw receives the mapping's object transform, which is passed on to
              // SetTextureCoordinates. If the channel has no mapping, the meshes keep their
              // existing coordinates.
              TextureMapping mapping = obj.GetTextureMapping(channel, out uvw);

              if (mapping != null)
              {
                foreach (Mesh mesh in meshes)
                {
                  mesh.SetTextureCoordinates(mapping, uvw, opLazy.CurrentValue);
                }
              }
            }

            //Add render meshes to doc as regular meshes to check if they look right.
            foreach (Mesh mesh in meshes)
            {
              // Meshes are added whether or not coordinates were set, so with
              // SetTextureCoordinates off the render meshes appear as they were.
              doc.Objects.AddMesh(mesh);
            }
          }
        }
      }

      return Result.Success;
    }
  }
}
