// Stand-in for the host SDK's settings of a physically based material made from image files: the texture selection
// dialog it is given names an image file for each texture slot (its FileList, slot name to file); running it on a
// material puts a bitmap texture of each file into its slot and turns the slot on.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PBRPreCreationSettings
  {
    readonly Dictionary<string, string> m_files = new Dictionary<string, string>();

    public PBRPreCreationSettings(uint doc_serial, Rhino.UI.Controls.RdkDialog sd)
    {
      if (sd?.GetType().GetProperty("FileList")?.GetValue(sd) is IDictionary<string, string> files)
        foreach (var file in files)
          m_files[file.Key] = file.Value;
    }

    public void RunCreationCommand(RenderContent material)
    {
      foreach (var file in m_files)
      {
        var texture = RenderContent.NewRenderContent(ContentUuids.BitmapTextureType);
        texture.Filename = file.Value;
        material.SetChild(texture, file.Key);
        material.SetChildSlotOn(file.Key, true);
      }
    }
  }
}
