// Stand-in for the host SDK's RenderingHistogram: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingHistogram
  {
    public enum HistogramType
    {
      Color,
      Luminance,
    }
    public enum HistogramFlags
    {
      Simple,
      Logarithmic,
      UseAlpha,
      Photometric,
      None,
    }

    public int[] GetHistogram(int width, int height, float fMin, float fMax, object luminance, object flags) => default;

    public int[] GetHistogram(int width, int height, float fMin, float fMax, Rhino.Render.RenderingHistogram.HistogramType graphtype, Rhino.Render.RenderingHistogram.HistogramFlags flags) => default;
  }
}
