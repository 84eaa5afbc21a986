// Stand-in for the host SDK's object table of a model file, in memory.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public class File3dmObjectTable
  {
    readonly List<Tuple<GeometryBase, ObjectAttributes>> m_objects = new List<Tuple<GeometryBase, ObjectAttributes>>();

    Guid Add(GeometryBase geometry, ObjectAttributes attributes)
    {
      if (geometry == null)
        return Guid.Empty;
      m_objects.Add(Tuple.Create(geometry, attributes?.Duplicate() ?? new ObjectAttributes()));
      // Unlike the SDK, the returned id is not kept with the object.
      return Guid.NewGuid();
    }

    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);

    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
  }
}
