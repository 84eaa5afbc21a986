// Stand-in for the host SDK's list of objects a transform command moves.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.Collections
{
  public class TransformObjectList : IEnumerable<DocObjects.RhinoObject>
  {
    readonly List<DocObjects.RhinoObject> m_objects = new List<DocObjects.RhinoObject>();

    public void Add(DocObjects.RhinoObject rhinoObject)
    {
      if (rhinoObject != null)
        m_objects.Add(rhinoObject);
    }

    public int Count => m_objects.Count;

    public IEnumerator<DocObjects.RhinoObject> GetEnumerator() => m_objects.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
