// Stand-in for the host SDK's layer: its name, place in the table and parent.
using System;

namespace Rhino.DocObjects
{
  public class Layer
  {
    public Guid Id { get; } = Guid.NewGuid();

    public string Name { get; set; }

    public int Index { get; internal set; } = -1;

    public int SortIndex { get; set; }

    public Guid ParentLayerId { get; set; }
  }
}
