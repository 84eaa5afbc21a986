// Stand-in for the host SDK's arguments of a change of a document's annotation style table.
using System;

namespace Rhino.DocObjects.Tables
{
  public enum DimStyleTableEventType
  {
    Added = 0,
    Deleted = 1,
    Undeleted = 2,
    Modified = 3,
    Sorted = 4,
    /// <summary>A style made the current one.</summary>
    Made = 6,
    Table = 7
  }

  public class DimStyleTableEventArgs : EventArgs
  {
    internal DimStyleTableEventArgs(RhinoDoc doc, DimStyleTableEventType type, DimensionStyle oldState, DimensionStyle newState)
    {
      Document = doc;
      EventType = type;
      OldState = oldState;
      NewState = newState;
    }

    public RhinoDoc Document { get; }

    public DimStyleTableEventType EventType { get; }

    public DimensionStyle OldState { get; }

    public DimensionStyle NewState { get; }
  }
}
