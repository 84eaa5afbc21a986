/*
 * Prompts for one mesh, brep or SubD object and a texture mapping channel, then reads that
 * object's mapping on the channel. If the mapping holds a custom mapping mesh, that mesh is added
 * to the document as a new object. Otherwise a message names the channel and says which lookup
 * failed. After a successful pick, the command reports Success even when nothing was added.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Commands.Commands.Developer
{
  // Example for getting a custom unwrapping mesh from a channel
  [CommandStyle(Style.TestCommand)]
  public class TestRHCTryGetMappingMeshCommand : Command
  {
    /// <summary>
    /// Set by the constructor, so Instance returns the most recently constructed command object, or
    /// null before one exists.
    /// </summary>
    private static TestRHCTryGetMappingMeshCommand _instance;

    public TestRHCTryGetMappingMeshCommand()
    {
      _instance = this;
    }

    public static TestRHCTryGetMappingMeshCommand Instance
    {
      get { return _instance; }
    }

    public override string EnglishName
    {
      get { return "TestRHCTryGetMappingMesh"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      ObjRef objref = null;
      // The channel starts at 1 and can be changed at the prompt before picking.
      Rhino.Input.Custom.OptionInteger channel_option = new Rhino.Input.Custom.OptionInteger(1);
      using (Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject())
      {
        go.SetCommandPrompt("Select object to get custom mapping mesh from");
        go.GeometryFilter = Rhino.DocObjects.ObjectType.Mesh | Rhino.DocObjects.ObjectType.Brep | Rhino.DocObjects.ObjectType.SubD;
        go.AddOptionInteger("Channel", ref channel_option);

        Rhino.Input.GetResult rc = Rhino.Input.GetResult.Option;
        // Each option click prompts again. The loop ends on a pick, a cancel or any other result.
        while (rc == Rhino.Input.GetResult.Option)
          rc = go.Get();

        // Anything other than a picked object returns the getter's own result, such as Cancel
        // after Escape.
        if (rc != Rhino.Input.GetResult.Object)
          return go.CommandResult();
        objref = go.Object(0);
      }

      int channel = channel_option.CurrentValue;
      // The object is looked up again by id. If it is not found, nothing happens and Success is
      // still returned.
      RhinoObject rhino_object = doc.Objects.FindId(objref.ObjectId);
      if (null != rhino_object)
      {
        Rhino.Render.TextureMapping tm = rhino_object.GetTextureMapping(channel);
        if (null != tm)
        {
          Rhino.Geometry.Mesh custom_mesh;
          if (tm.TryGetMappingMesh(out custom_mesh))
          {
            doc.Objects.AddMesh(custom_mesh);
          }
          else
          {
            RhinoApp.WriteLine("There is no custom mapping mesh on texture mapping channel {0}", channel);
          }
        }
        else
        {
          RhinoApp.WriteLine("Object does not have mapping channel {0}", channel);
        }
      }
      return Result.Success;
    }
  }
}
