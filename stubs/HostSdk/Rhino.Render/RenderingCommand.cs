// Stand-in for the host SDK's RenderingCommand: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingCommand
  {
    public bool IsRadio { get; set; }
    public enum States
    {
      On,
    }
    public Rhino.Render.RenderingCommand.States GetState { get; set; }
    public uint Id { get; set; }
    public string ToolTipString() => default;
    public bool Enabled { get; set; }
    /// <summary>The command's image at that size; none (the host has no image assets).</summary>
    public System.Drawing.Bitmap Image(System.Drawing.Size size) => null;
    public string MenuString() => default;
    public bool MenuSeparatorAfter { get; set; }
    public string MenuCategory { get; set; }
    public Rhino.Render.RenderCommandArray GetSubCommands() => default;
    public bool Execute() => default;

    public bool ToolBarSeparatorAfter { get; set; }
  }
}
