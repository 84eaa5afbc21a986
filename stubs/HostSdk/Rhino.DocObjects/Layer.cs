// Stand-in for the host SDK's layer.
using System.Drawing;

namespace Rhino.DocObjects
{
  public class Layer
  {
    public string Name { get; set; }

    public Color Color { get; set; }

    public bool IsVisible { get; set; } = true;
  }
}
