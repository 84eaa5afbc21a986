// Stand-in for the host SDK's SnapShotsAnimationSettings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class SnapShotsAnimationSettings
  {
    public SnapShotsAnimationSettings(IntPtr pSettings) { }
    public double UnitsPerFrame { get; set; }
    public double Frames { get; set; }
    public double Delay { get; set; }
    public bool ConstantSpeed { get; set; }
    public bool? Animate { get; set; }
  }
}
