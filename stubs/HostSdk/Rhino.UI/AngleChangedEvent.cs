// Stand-in for the host SDK's arguments of a dial's angle change: what kind of change it is.
using System;

namespace Rhino.UI
{
  public class AngleChangedEvent : EventArgs
  {
    public AngleChangedType Type { get; set; }
  }
}
