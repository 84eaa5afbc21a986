// Stand-in for the host SDK's text dot object of the document.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public class TextDotObject : RhinoObject
  {
    internal TextDotObject(TextDot geometry, ObjectAttributes attributes) : base(geometry, attributes) { }

    public TextDot TextDotGeometry => Geometry as TextDot;
  }
}
