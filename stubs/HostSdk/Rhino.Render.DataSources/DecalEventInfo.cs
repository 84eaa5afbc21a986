// Stand-in for the host SDK's DecalEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class DecalEventInfo
  {
    public enum Operations
    {
      Modify,
      Delete,
      Move,
    }
    public Operations Operation() => Operations.Modify;
    public DecalEventInfo(IntPtr eventInfoPtr) { }

    /// <summary>The decal the event is about (after a change); null, as the host raises no decal events.</summary>
    public Rhino.Render.Decal Decal() => null;

    public int OldCRC() => default;
  }
}
