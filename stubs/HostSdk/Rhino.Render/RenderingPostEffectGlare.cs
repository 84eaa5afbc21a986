// Stand-in for the host SDK's RenderingPostEffectGlare: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffectGlare
  {
    public bool PreviewOn { get; set; }
    public bool PhotometricInfoAvailable { get; set; }
    public bool WorksWithCurrentImage { get; set; }
    public double Gain { get; set; }
    public double AreaMultiplier { get; set; }
    public bool UsePhotometric { get; set; }
    public float WhitePoint { get; set; }
    public void DisplayHelp(string arg0) { }
    public void DisplayPreview() { }

    /// <summary>The luminance columns of the rendering the glare works on: none, as nothing renders here.</summary>
    public int[] GetHistogram(int width, int height, float fMin, float fMax, bool bPhotometric, bool bUseAlpha, bool bLogarithmic) => new int[0];
  }
}
