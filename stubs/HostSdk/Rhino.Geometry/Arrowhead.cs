// Stand-in for the host SDK's arrowhead of an annotation: its kind, or the block it draws.
using System;

namespace Rhino.Geometry
{
  public class Arrowhead
  {
    public Arrowhead(DocObjects.DimensionStyle.ArrowType arrowType, Guid blockId)
    {
      ArrowheadType = arrowType;
      BlockId = blockId;
    }

    public DocObjects.DimensionStyle.ArrowType ArrowheadType { get; }

    public Guid BlockId { get; }
  }
}
