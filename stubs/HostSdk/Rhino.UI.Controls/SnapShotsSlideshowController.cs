// Stand-in for the host SDK's SnapShotsSlideshowController: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.Controls
{
  public class SnapShotsSlideshowController
  {
    public SnapShotsSlideshowController(IntPtr controller) { }
    public bool IsCancelled() => default;
    public bool Restore(string name, bool bNoAnimation) => default;
    public void Cancel() { }
    /// <summary>The snapshot the slideshow starts with, and the names of the document's snapshots: the host's native snapshots are not here.</summary>
    public string StartSnapshot() => null;

    public string[] Snapshots() => new string[0];
    public int Delay { get; set; }
    public bool StepAutomatic { get; set; }
    public bool RepeatAtEnd { get; set; }
  }
}
