// Stand-in for the host SDK's RenderingToneMapping: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingToneMapping : IDisposable
  {
    public enum Methods
    {
      None,
      BlackWhitePoint,
      Logarithmic,
    }

    public float WhitePoint { get; set; }

    public float BlackPoint { get; set; }

    public bool ApplyWhileRendering { get; set; }

    public Methods Method { get; set; }

    public void Dispose() { }

    public void LoadFromDefaults(bool arg0) { }

    public void SaveToDefaults() { }

    public float LogExposure { get; set; }

    public float LogContrast { get; set; }

    public float LogBias { get; set; }
  }
}
