// Stand-in for the host SDK's text; nothing in this host makes text, and placing it is kernel work.
using System;

namespace Rhino.Geometry
{
  public class TextEntity : GeometryBase
  {
    TextEntity() { }

    public Guid DimensionStyleId { get; set; }

    public bool Transform(Transform transform, DocObjects.DimensionStyle style) => false;

    public override bool Transform(Transform xform) => false;
  }
}
