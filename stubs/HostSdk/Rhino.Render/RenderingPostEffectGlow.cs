// Stand-in for the host SDK's RenderingPostEffectGlow: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectGlow
  {
    public bool PreviewOn { get; set; }
    public void SetItem(int i, bool enable, float sensitivity, System.Drawing.Color the_color) { }
    public bool WorksWithCurrentImage { get; set; }
    public bool GetItem(int i, ref bool enable, ref float sensitivity, ref System.Drawing.Color color) => default;
    public double Gain { get; set; }
    public double AreaMultiplier { get; set; }
    public void DisplayHelp(string arg0) { }
    public void DisplayPreview() { }
  }
}
