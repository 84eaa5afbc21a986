// Stand-in for the host SDK's layer: its name, colour, visibility, place in the table and parent.
using System;
using System.Drawing;

namespace Rhino.DocObjects
{
  public class Layer
  {
    public string Name { get; set; }

    public Color Color { get; set; }

    public bool IsVisible { get; set; } = true;

    public bool IsLocked { get; set; }

    public Guid Id { get; } = Guid.NewGuid();

    public int Index { get; internal set; } = -1;

    public int SortIndex { get; set; }

    public Guid ParentLayerId { get; set; }

    /// <summary>The linetype of the layer's objects; -1 is Continuous.</summary>
    public int LinetypeIndex { get; set; } = -1;
  }
}
