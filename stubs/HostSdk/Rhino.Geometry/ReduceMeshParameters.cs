// Stand-in for the host SDK's mesh reduction settings: the values the caller sets, kept for the kernel.
using System;
using System.Threading;

namespace Rhino.Geometry
{
  public class ReduceMeshParameters
  {
    public int DesiredPolygonCount { get; set; }
    public bool AllowDistortion { get; set; }
    public int Accuracy { get; set; }
    public bool NormalizeMeshSize { get; set; }
    public CancellationToken CancelToken { get; set; }
    public IProgress<double> ProgressReporter { get; set; }
    public ComponentIndex[] LockedComponents { get; set; }
  }
}
