/*
 * For one picked Brep, mesh or extrusion, reports which mapping channel the diffuse, transparency
 * and bump textures of its render material use, and what type of mapping the object has on that
 * channel. Only slots whose texture is on and projected through a mapping channel are printed. A
 * missing object or material prints nothing.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Render;
using System;
using System.Collections.Generic;
using static Rhino.Render.RenderMaterial;

namespace Commands.Commands.Developer
{
  [CommandStyle(Style.ScriptRunner)]
  public class TestRHCUsedMappingChannelsCommand : Command
  {
    private static TestRHCUsedMappingChannelsCommand _instance;

    public TestRHCUsedMappingChannelsCommand()
    {
      // Each construction overwrites _instance, so Instance returns the latest command object.
      _instance = this;
    }

    public static TestRHCUsedMappingChannelsCommand Instance => _instance;

    public override string EnglishName => "TestRHCUsedMappingChannels";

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
        RenderMaterial mat = obj.GetRenderMaterial(true);
        if (mat != null)
        {
          List<StandardChildSlots> slots = new List<StandardChildSlots>();
          slots.Add(StandardChildSlots.Diffuse);
          slots.Add(StandardChildSlots.Transparency);
          slots.Add(StandardChildSlots.Bump);

          foreach (StandardChildSlots slot in slots)
          {
            // A slot is inspected only when its texture is switched on. An assigned texture that
            // is off is skipped.
            if (mat.GetTextureOnFromUsage(slot))
            {
              RenderTexture tex = mat.GetTextureFromUsage(slot);
              // Textures using any other projection mode have no mapping channel to report, so
              // they produce no line.
              if ((tex != null) && (tex.GetProjectionMode() == TextureProjectionMode.MappingChannel))
              {
                int channel = tex.GetMappingChannel();
                // A texture can name a channel that the object has no mapping for, which gives the
                // "<channel does not exist>" line. For example, a texture on channel 2 of an
                // object mapped only on channel 1.
                TextureMapping mapping = obj.GetTextureMapping(channel);
                if (mapping != null)
                {
                  RhinoApp.WriteLine(slot.ToString() + " texture uses mapping channel " + channel.ToString() + ": " + mapping.MappingType.ToString());
                }
                else
                {
                  RhinoApp.WriteLine(slot.ToString() + " texture uses mapping channel " + channel.ToString() + ": " + "<channel does not exist>");
                }
              }
            }
          }
        }
      }

      return Result.Success;
    }
  }
}
