/*
 * Narrows object picking to Rhino objects of type TObject whose geometry is TGeometry; anything
 * else is rejected before the base GetObject filter is asked, and matches are handed on to it.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class DimensionGetObject<TObject, TGeometry> : GetObject
    where TObject : RhinoObject
    where TGeometry : AnnotationBase
  {
    public override bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
    {
      var o = rhObject as TObject;
      var g = geometry as TGeometry;

      if (o == null || g == null)
      {
        return false;
      }

      return base.CustomGeometryFilter(rhObject, geometry, componentIndex);
    }
  }
}
