// Stand-in for the host SDK's mesh vertex colours.
using System.Collections.Generic;
using System.Drawing;

namespace Rhino.Geometry.Collections
{
  public class MeshVertexColorList : List<Color>
  {
  }
}
