// Stand-in for the host SDK's RenderPlugIn: a plug-in that renders. The host here has no renderer of its own, so no
// render plug-in is current and none supports a feature.
using System;
using System.Collections.Generic;

namespace Rhino.PlugIns
{
  public abstract class RenderPlugIn : PlugIn
  {
    /// <summary>The render-settings sections the plug-in keeps (by type id); the others are hidden. Empty: keeps none of its own.</summary>
    public virtual List<Guid> GetRenderSettingsSections() => new List<Guid>();

    /// <summary>Adds the plug-in's own sections to the sun panel; none here.</summary>
    public virtual void SunCustomSections(List<Rhino.UI.Controls.ICollapsibleSection> sections) { }

    /// <summary>Adds the plug-in's own sections to the render-settings panel; none here.</summary>
    public virtual void RenderSettingsCustomSections(List<Rhino.UI.Controls.ICollapsibleSection> sections) { }

    /// <summary>Whether the current renderer supports the feature: the host's own renderer (the `Render` command), as the native query answers.</summary>
    public static bool CurrentRendererSupportsFeature(RenderFeature feature) => UnsafeNativeMethods.RdkCurrentRendererSupportsFeature(feature);

    public enum RenderFeature
    {
      Materials = 0,
      Environments = 1,
      Textures = 2,
      PostEffects = 3,
      Sun = 4,
      CustomRenderMeshes = 5,
      Decals = 6,
      GroundPlane = 7,
      SkyLight = 8,
      CustomDecalProperties = 9,
      LinearWorkflow = 10,
      Exposure = 11,
      ShadowOnlyGroundPlane = 12,
      RenderBlowup = 13,
      RenderWindow = 14,
      RenderInWindow = 15,
      RenderViewSource = 16,
      RenderArctic = 17,
      RenderChannels = 18,
      FocalBlur = 19,
      RenderingSettingsMetaData = 20,
    }
  }
}
