// Stand-in for the host SDK's array of snapshot client data the snapshot dialogs are given (a native array: the host
// has no snapshot clients, so it is empty).
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class SnapShotsClientDataArray
  {
    readonly List<SnapShostClientData> m_items = new List<SnapShostClientData>();

    public SnapShotsClientDataArray(IntPtr nativeArray) { }

    public int Count() => m_items.Count;

    public SnapShostClientData At(int index) => index >= 0 && index < m_items.Count ? m_items[index] : null;
  }
}
