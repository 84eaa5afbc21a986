// Stand-in for the host SDK's panel event data.
using System;

namespace Rhino.UI
{
  public class PanelEventArgs : EventArgs
  {
    internal PanelEventArgs(Guid panelId, uint documentSerialNumber)
    {
      PanelId = panelId;
      DocumentSerialNumber = documentSerialNumber;
    }

    public Guid PanelId { get; }

    public uint DocumentSerialNumber { get; }
  }
}
