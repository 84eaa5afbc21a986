// Stand-in for the host SDK's list of objects a transform command moves, with the grips among them and their owners.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Collections
{
  public class TransformObjectList : IEnumerable<DocObjects.RhinoObject>, System.IDisposable
  {
    readonly List<DocObjects.RhinoObject> m_objects = new List<DocObjects.RhinoObject>();

    public void Add(DocObjects.RhinoObject rhinoObject)
    {
      if (rhinoObject != null)
        m_objects.Add(rhinoObject);
    }

    /// <summary>Adds the objects the prompt picked; grips among them only when allowGrips.</summary>
    public int AddObjects(Input.Custom.GetObject go, bool allowGrips)
    {
      var before = m_objects.Count;
      foreach (var obj in go.Objects().Select(r => r.Object()))
        if (obj != null && (allowGrips || !(obj is DocObjects.GripObject)))
          Add(obj);
      return m_objects.Count - before;
    }

    /// <summary>The grips in the list.</summary>
    public DocObjects.GripObject[] GripArray() => m_objects.OfType<DocObjects.GripObject>().ToArray();

    /// <summary>The objects that own the grips in the list, each once.</summary>
    public DocObjects.RhinoObject[] GripOwnerArray() =>
      GripArray().Select(g => g.Owner).Where(o => o != null).Distinct().ToArray();

    public void Clear() => m_objects.Clear();

    public int Count => m_objects.Count;

    public void Dispose() => Clear();

    public IEnumerator<DocObjects.RhinoObject> GetEnumerator() => m_objects.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
