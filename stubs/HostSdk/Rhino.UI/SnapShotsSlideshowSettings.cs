// Stand-in for the host SDK's SnapShotsSlideshowSettings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class SnapShotsSlideshowSettings
  {
    public SnapShotsSlideshowSettings(IntPtr pSettings) { }
    public double Delay { get; set; }
    public bool? StepAutomatic { get; set; }
    public bool? RepeatAtEnd { get; set; }
    public bool? MaximizedView { get; set; }
    public bool? Fullscreen { get; set; }
    public bool? FloatingView { get; set; }
  }
}
