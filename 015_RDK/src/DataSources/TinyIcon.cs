using System;

namespace RDK.DataSources
{
  /// <summary>
  /// One tiny icon of a thumbnail: its image and tool tip.
  /// </summary>
  public class TinyIcon : IDisposable
  {
    public TinyIcon(System.Drawing.Bitmap dib, string toolTip)
    {
      m_dib = dib;
      m_tool_tip = toolTip;
    }

    readonly System.Drawing.Bitmap m_dib;
    readonly string m_tool_tip;

    public System.Drawing.Bitmap Dib() => m_dib;

    public string ToolTip() => m_tool_tip;

    public void Dispose() { }
  }
}
