// Stand-in for the host SDK's snapshot client data: one snapshot client (what a snapshot stores: views, layers,
// lights, ...) as the snapshot dialogs list it, with the state of its tick.
using System;

namespace Rhino.UI
{
  /// <summary>The state of a snapshot client's tick in the snapshot dialogs.</summary>
  public enum eSnapshotClientState
  {
    eNotMarked,
    Enabled,
    Indeterminate,
    Disabled,
  }

  public class SnapShostClientData
  {
    readonly Guid m_id;
    readonly string m_category, m_name;
    eSnapshotClientState m_state;

    public SnapShostClientData(Guid id, string category, string name, eSnapshotClientState state)
    {
      m_id = id;
      m_category = category;
      m_name = name;
      m_state = state;
    }

    public void SetState(eSnapshotClientState state) => m_state = state;
    public eSnapshotClientState GetState() => m_state;
    public Guid Id() => m_id;
    public string Category() => m_category;
    public string Name() => m_name;
  }
}
