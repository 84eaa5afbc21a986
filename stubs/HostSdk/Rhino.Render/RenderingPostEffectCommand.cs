// Stand-in for the host SDK's RenderingPostEffectCommand: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectCommand
  {
    public bool Execute() => default;
    public bool MenuSeparatorAfter { get; set; }
    public string MenuString() => default;
    public Rhino.Render.RenderingPostEffectCommand.States GetState { get; set; }
    public enum States
    {
      Down,
      StateChecked,
    }
    /// <summary>The command's image at that size; none (the host has no image assets).</summary>
    public System.Drawing.Bitmap Image(System.Drawing.Size size) => null;
    public bool Enabled { get; set; }
    public uint Id { get; set; }
    public string ToolTipString() => default;
  }
}
