// Stand-in for the host SDK's linear workflow settings: gamma applied to colours and textures before rendering and to the
// image after it, kept as set.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class LinearWorkflow
  {
    public float PreProcessGamma { get; set; }
    public bool PreProcessColors { get; set; }
    public LinearWorkflow(Rhino.RhinoDoc doc) { }
    public bool PreProcessTextures { get; set; }
    public bool PostProcessGammaOn { get; set; }
    public double PostProcessGamma { get; set; }

    /// <summary>The host's native settings: not here.</summary>
    public IntPtr CppPointer => IntPtr.Zero;
  }
}
