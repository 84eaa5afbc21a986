// Stand-in for the host SDK's RenderingPostEffects: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffects : IDisposable
  {
    public RenderingPostEffectCommand DefaultCmd { get; set; }
    /// <summary>The post effects in their order: none, as the host's native session holds them.</summary>
    public RenderingPostEffectsIterator Iterator() => new RenderingPostEffectsIterator(new RenderingPostEffect[0]);
    /// <summary>The on or off picture of a post effect's row: none here.</summary>
    public System.Drawing.Bitmap GetOnOffImage(bool on, System.Drawing.Size sz) => null;
    public Guid Selection { get; set; }
    public void SetPepOn(Guid idPep, object newstate) { }
    public bool IsPepOn(Guid idPep) => default;
    /// <summary>The commands of the post effects of a type: none, as the host's native side holds them.</summary>
    public Rhino.Render.RenderingPostEffectsCommandArray GetCommands(Rhino.Render.PostEffects.PostEffectType type) => new RenderingPostEffectsCommandArray();

    public Rhino.Render.RenderingPostEffectsCommandArray GetCommands() => default;
    public void SetPepShown(Guid item_pep_id, bool arg1) { }
    public void SetSelection(Guid item_pep_id, Rhino.Render.PostEffects.PostEffectType type) { }
    public int GetSplitterPosition(Guid splitter_id) => default;
    public bool SetSplitterPosition(Guid splitter_id, int relative_position) => default;
    public void ResetToFactoryDefaults(Guid arg0) { }
    public void DisplayHelp(Guid arg0) { }
    public bool GetParameter(Guid arg0, string sS_DITHERING, ref Rhino.Render.Variant methods_value) => default;

    /// <summary>The post effects of a type: none, as the host's native side holds them.</summary>
    public Rhino.Render.PostEffect[] GetPostEffects(object toneMapping) => new PostEffect[0];
    public bool SaveToDocumentDefaults() => default;
    public bool LoadFromDocumentDefaults() => default;
    public bool GetDepth(int x, int y, ref float dist) => default;
    public bool SetParameter(Guid arg0, string sS_PEP_FOG_COLOR, Rhino.Render.Variant value) => default;
    public bool GetColor(int x, int y, bool arg2, ref Rhino.Display.Color4f color) => default;
    public Guid GetSelection(Rhino.Render.PostEffects.PostEffectType type) => default;
    public bool IsPepShown(Guid arg0) => default;

    public bool IsPepShown(object id) => default;
    public Guid BuiltInPepId(string arg0) => default;

    public void Dispose() { }
  }
}
