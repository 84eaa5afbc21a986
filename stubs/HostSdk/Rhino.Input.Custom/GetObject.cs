// Stand-in for the host SDK's object prompt: objects are picked by their numbers in the host's `List`,
// separated by blanks or commas (`all` picks every object), filtered by type and by the custom filter.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetObject : GetBaseClass
  {
    readonly List<ObjRef> m_objects = new List<ObjRef>();
    GetObjectGeometryFilter m_filter;

    public ObjectType GeometryFilter { get; set; } = ObjectType.AnyObject;
    public bool SubObjectSelect { get; set; } = true;
    public bool GroupSelect { get; set; }
    public bool DeselectAllBeforePostSelect { get; set; } = true;
    public bool ReferenceObjectSelect { get; set; } = true;

    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { }
    public void EnablePostSelect(bool enable) { }
    public void DisablePreSelect() { }

    /// <summary>Objects are picked at the prompt here; the host has no selection to start from.</summary>
    public bool ObjectsWerePreselected => false;
    public void EnableUnselectObjectsOnExit(bool enable) { }
    public void EnableClearObjectsOnEntry(bool enable) { }
    public void EnablePressEnterWhenDonePrompt(bool enable) { }

    /// <summary>A subclass's own test of each picked object.</summary>
    public virtual bool CustomGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex) => true;

    public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => m_filter = filter;

    public void ClearObjects() => m_objects.Clear();

    public int ObjectCount => m_objects.Count;

    public ObjRef Object(int index) => m_objects[index];

    public ObjRef[] Objects() => m_objects.ToArray();

    public GetResult Get() => GetMultiple(1, 1);

    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        var doc = RhinoDoc.ActiveDoc;
        var all = doc.Objects.ToList();
        var picked = new List<RhinoObject>();
        foreach (var word in answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
          if (word.Equals("all", StringComparison.OrdinalIgnoreCase))
            picked.AddRange(all);
          else if (int.TryParse(word, out var i) && i >= 0 && i < all.Count)
            picked.Add(all[i]);
          else
            RhinoApp.WriteLine($"\"{word}\" is no object number.");
        }
        // Hidden and locked objects can't be picked.
        var accepted = picked.Distinct().Where(o => o.IsNormal && (o.ObjectType & GeometryFilter) != 0 && (m_filter == null || m_filter(o, o.Geometry, ComponentIndex.Unset)) && CustomGeometryFilter(o, o.Geometry, ComponentIndex.Unset)).ToList();
        if (accepted.Count < picked.Count)
          RhinoApp.WriteLine($"{picked.Count - accepted.Count} object(s) not accepted.");
        if (accepted.Count >= Math.Max(minimumNumber, 1) && (maximumNumber <= 0 || accepted.Count <= maximumNumber))
        {
          m_objects.Clear();
          m_objects.AddRange(accepted.Select(o => new ObjRef(o)));
          return SetResult(GetResult.Object);
        }
        RhinoApp.WriteLine(maximumNumber > 0 && accepted.Count > maximumNumber ? $"Pick at most {maximumNumber} object(s)." : $"Pick at least {Math.Max(minimumNumber, 1)} object(s).");
      }
    }
  }
}
