// Stand-in for the host SDK's snapshots unsaved-data controller: what a snapshot restore would lose (given by the host as
// a native pointer), and whether to warn about it.
using System;

namespace Rhino.Render.DataSources
{
  public class SnapShotsUnsavedDataController
  {
    public SnapShotsUnsavedDataController(IntPtr controller) { }

    /// <summary>The report of the unsaved data; left as given, as the host reports none.</summary>
    public void Report(ref string report) { }

    /// <summary>Whether to warn about unsaved data before a restore.</summary>
    public bool UnsavedModelWarning { get; set; } = true;
  }
}
