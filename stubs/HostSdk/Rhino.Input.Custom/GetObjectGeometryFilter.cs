// Stand-in for the host SDK's custom object filter of an object prompt.
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);
}
