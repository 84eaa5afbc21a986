/*
 * Replaces an object's texture mapping on a chosen channel with a custom mesh mapping baked from
 * its render meshes. For each selected brep, SubD or mesh that already has a mapping on that
 * channel, the render meshes are joined into one mesh. That mesh is optionally unwelded, then
 * given texture coordinates from the existing mapping and its transform. The result is wrapped as
 * a custom mesh mapping and set on the same channel. Objects with no mapping on that channel are
 * left unchanged. The Unweld toggle starts at No, and the channel starts at 1.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Render;

namespace Commands.Commands.Developer
{
  // Example for assigning "unwrapping" to an object based on rendermesh
  [CommandStyle(Style.TestCommand)]
  public class TestRenderMeshMappingCommand : Command
  {
    /// <summary>
    /// Set by the constructor, so Instance returns the most recently constructed command object, or
    /// null before one exists.
    /// </summary>
    private static TestRenderMeshMappingCommand _instance;
    public TestRenderMeshMappingCommand()
    {
      _instance = this;
    }

    ///<summary>The only instance of the TestRenderMeshMappingCommand command.</summary>
    public static TestRenderMeshMappingCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return "TestRenderMeshMapping"; }
    }
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      Rhino.DocObjects.ObjRef[] objects = null;
      Rhino.Input.Custom.OptionInteger channel_option = new Rhino.Input.Custom.OptionInteger(1);
      Rhino.Input.Custom.OptionToggle unweld_option = new Rhino.Input.Custom.OptionToggle(false, "No", "Yes");
      using (Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject())
      {
        go.SetCommandPrompt("Select objects");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.SubD | Rhino.DocObjects.ObjectType.Mesh;
        go.AddOptionInteger("Channel", ref channel_option);
        go.AddOptionToggle("Unweld", ref unweld_option);
        Rhino.Input.GetResult rc = Rhino.Input.GetResult.Option;
        // Option clicks prompt again, and the loop ends on a selection, a cancel or any other
        // result.
        while (rc == Rhino.Input.GetResult.Option)
          rc = go.GetMultiple(0, 0);

        // Anything other than picked objects returns the getter's own result.
        if (rc != Rhino.Input.GetResult.Object)
          return go.CommandResult();
        objects = go.Objects();
      }

      int channel = channel_option.CurrentValue;
      foreach (Rhino.DocObjects.ObjRef objref in objects)
      {
        Rhino.DocObjects.RhinoObject rhino_object = doc.Objects.FindId(objref.ObjectId);
        if (null != rhino_object)
        {
          Transform texture_transform;
          TextureMapping texture_mapping = rhino_object.GetTextureMapping(channel, out texture_transform);
          if (null != texture_mapping)
          {
            Mesh[] meshes = rhino_object.GetMeshes(MeshType.Render);
            // All render meshes are appended into one mesh, so an object meshed in several pieces
            // gets a single combined custom mapping.
            Mesh mesh = new Mesh();
            foreach (Mesh temp in meshes)
              mesh.Append(temp);
            // Unweld(0, false) uses a zero angle tolerance and leaves normals unmodified. Faces
            // then get separate vertices, so the coordinates written next need not agree across
            // those edges.
            if (unweld_option.CurrentValue)
              mesh.Unweld(0, false);

            //custom texture mapping setting code
            mesh.SetTextureCoordinates(texture_mapping, texture_transform, false);
            // The existing transform was already applied when the coordinates were computed, so
            // the new mapping is stored with the identity transform to avoid applying it twice.
            TextureMapping custom_mapping = TextureMapping.CreateCustomMeshMapping(mesh);
            rhino_object.SetTextureMapping(channel, custom_mapping, Transform.Identity);
          }
        }
      }
      return Result.Success;
    }
  }
}
