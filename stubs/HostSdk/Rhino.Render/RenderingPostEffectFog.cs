// Stand-in for the host SDK's RenderingPostEffectFog: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectFog
  {
    public bool PreviewOn { get; set; }
    public bool WorksWithCurrentImage { get; set; }
    public double Strength { get; set; }
    public double Noise { get; set; }
    public double Feathering { get; set; }
    public bool? FogBackground { get; set; }
    public void DisplayHelp(string arg0) { }
    public void DisplayPreview() { }
    public System.Drawing.RectangleF Rectangle { get; set; }
    public float Height { get; set; }
    public float Width { get; set; }
    public bool PickRectangleOnImage(ref System.Drawing.Rectangle r) => default;
    public bool IsPickRectangleOnImageImplemented { get; set; }
    public double EndDistance { get; set; }
    public double StartDistance { get; set; }
    public bool GetChannelValue(Guid channelId, int xPos, int yPos, ref float distance) => default;
    public bool GetChannelValues(Guid[] arg0, int xPos, int yPos, ref float[] rGB, int arg4) => default;
    public bool PickPointOnImage(ref int xPos, ref int yPos) => default;
    public bool IsPickPointOnImageImplemented { get; set; }
    public System.Drawing.Color Color { get; set; }
  }
}
