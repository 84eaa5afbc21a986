// Stand-in for the host SDK's rendering data source: a rendering session the render window shows. The host renders
// nothing, so a controller never provides one; its members answer as for no session. It is the host's Rendering as a
// data source (its luminance range and its end come from there).
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class Rendering : Rhino.Render.Rendering
  {
    public enum CommandFilters
    {
      Toolbar,
      Menu,
    }

    public bool CopyToClipboard() => default;

    public bool Save(string sFileName, bool bUseAlpha) => default;

    public void SetWindowSize(int arg0, int arg1) { }

    /// <summary>The render window's commands for its menu or toolbar: none, with no session.</summary>
    public Rhino.Render.RenderCommandArray GetCommands(Rhino.Render.DataSources.Rendering.CommandFilters cf) => new Rhino.Render.RenderCommandArray();


    public bool HasAnyChannelChanged() => default;

    public bool IsToolbarVisible { get; set; }

    public string GetStatusText(StatusTexts text) => "";

    public enum StatusTexts
    {
      Zoom,
      WindowSize,
      DataAtMouse,
    }

    public Rhino.Render.Rendering.SessionState GetSessionState() => default;

    public int[] GetHistogram(int width, int height, float fMin, float fMax) => default;

    public void ChangeZoom(int arg0) { }

    public float Zoom { get; set; }

    /// <summary>The rendered image; null, as nothing is rendering.</summary>
    public System.Drawing.Bitmap GetRenderedImage() => null;

    public Guid SessionId() => Guid.Empty;

    public uint RhinoDocumentId() => 0;

    /// <summary>Whether the render window shows its side pane: it does until the user hides it.</summary>
    public bool MainSidePaneVisible { get; set; } = true;

    public string Caption() => default;

    public void StopRendering() { }

    public bool IsRendering() => default;

    public IntPtr Session() => default;
  }
}
