// Stand-in for the host SDK's InstanceDefinitionTableEventArgs: a change to a document's block definitions
// (RhinoDoc.InstanceDefinitionTableEvent).
using System;

namespace Rhino.DocObjects.Tables
{
  public class InstanceDefinitionTableEventArgs : EventArgs
  {
    internal InstanceDefinitionTableEventArgs(RhinoDoc doc, InstanceDefinitionTableEventType type, InstanceDefinition newState, InstanceDefinition oldState)
    {
      Document = doc;
      EventType = type;
      NewState = newState;
      OldState = oldState;
    }

    public RhinoDoc Document { get; }
    public InstanceDefinitionTableEventType EventType { get; }
    public int InstanceDefinitionIndex => NewState?.Index ?? OldState?.Index ?? -1;
    public InstanceDefinition NewState { get; }
    public InstanceDefinition OldState { get; }
  }
}
