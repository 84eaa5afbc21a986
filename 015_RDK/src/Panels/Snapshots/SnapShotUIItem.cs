/*
 * Plain record of one snapshot client's name, category, Id and state.
 */
using System;
using Rhino.UI;

namespace RDK.Panels.Snapshots
{
  class SnapShotUIItem
  {
    public string Name;
    public string Category;
    public Guid Id;
    public eSnapshotClientState State;
  }
}
