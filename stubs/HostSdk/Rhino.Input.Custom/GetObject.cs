// Stand-in for the host SDK's object prompt: objects are picked by their numbers in the host's `List`,
// separated by blanks or commas (`all` picks every object), filtered by type and by the custom filter.
// A part of a mesh is picked as object:part, the part a face `f`, a topology edge `e` or a topology vertex
// `v` and its index (`2:f5` is face 5 of object 2), where the filter takes that kind of part; a grip of an object whose
// grips are on as `g` and its index (`0:g1`).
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

    /// <summary>Whether a SubD is handed out as a brep made from it; no SubD is made here, so it changes nothing.</summary>
    public bool ProxyBrepFromSubD { get; set; } = true;
    public bool GroupSelect { get; set; }
    public bool DeselectAllBeforePostSelect { get; set; } = true;
    public bool ReferenceObjectSelect { get; set; } = true;

    /// <summary>Takes only curves that are closed (or open); other objects pass by their type.</summary>
    public GeometryAttributeFilter GeometryAttributeFilter { get; set; }

    /// <summary>Picks through a layout's details; this host has no layouts.</summary>
    public bool InactiveDetailPickEnabled { get; set; }

    /// <summary>Objects are picked one at a time at the prompt here anyway.</summary>
    public bool OneByOnePostSelect { get; set; }

    public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { }
    /// <summary>With post-selection off, the prompt takes what is already selected and asks nothing.</summary>
    public void EnablePostSelect(bool enable) => m_postSelect = enable;

    bool m_postSelect = true;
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

    /// <summary>The view the objects were picked in: the active view (picks are typed here).</summary>
    public Display.RhinoView View() => RhinoDoc.ActiveDoc?.Views.ActiveView;

    static readonly (char Letter, ComponentIndexType Type, ObjectType Filter)[] g_parts =
    {
      ('f', ComponentIndexType.MeshFace, ObjectType.MeshFace),
      ('e', ComponentIndexType.MeshTopologyEdge, ObjectType.MeshEdge),
      ('v', ComponentIndexType.MeshTopologyVertex, ObjectType.MeshVertex),
    };

    /// <summary>Reads a mesh part (`f5`, `e2`, `v0`) that the object has.</summary>
    static bool TryPart(RhinoObject obj, string text, out ComponentIndex part)
    {
      part = ComponentIndex.Unset;
      var kind = g_parts.FirstOrDefault(k => text.Length > 1 && k.Letter == char.ToLowerInvariant(text[0]));
      if (!(obj.Geometry is Mesh mesh) || kind.Letter == 0 || !int.TryParse(text.Substring(1), out var index) || index < 0)
        return false;
      var count = kind.Type == ComponentIndexType.MeshFace ? mesh.Faces.Count : kind.Type == ComponentIndexType.MeshTopologyEdge ? mesh.TopologyEdges.Count : mesh.TopologyVertices.Count;
      part = new ComponentIndex(kind.Type, index);
      return index < count;
    }

    /// <summary>The object's type, or the part's where a part is picked.</summary>
    static ObjectType PickType(RhinoObject obj, ComponentIndex part) =>
      part.IsUnset() ? obj.ObjectType : g_parts.First(k => k.Type == part.ComponentIndexType).Filter;

    /// <summary>Closed and open curves as the attribute filter asks (it leaves other geometry to the type filter); the parts of surfaces it names are not picked here.</summary>
    bool HasAttributes(GeometryBase geometry) =>
      GeometryAttributeFilter == 0 || !(geometry is Curve curve)
        || (GeometryAttributeFilter & GeometryAttributeFilter.ClosedCurve) != 0 && curve.IsClosed || (GeometryAttributeFilter & GeometryAttributeFilter.OpenCurve) != 0 && !curve.IsClosed;

    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      if (!m_postSelect)
      {
        var selected = RhinoDoc.ActiveDoc.Objects.SelectMany(o => o.GetGrips().Prepend(o)).Where(o => o.IsSelected(false) > 0 && (PickType(o, ComponentIndex.Unset) & GeometryFilter) != 0
          && HasAttributes(o.Geometry) && (m_filter == null || m_filter(o, o.Geometry, ComponentIndex.Unset)) && CustomGeometryFilter(o, o.Geometry, ComponentIndex.Unset)).ToList();
        if (selected.Count < Math.Max(minimumNumber, 1) || (maximumNumber > 0 && selected.Count > maximumNumber))
          return SetResult(GetResult.Nothing);
        m_objects.Clear();
        m_objects.AddRange(selected.Select(o => new ObjRef(o, ComponentIndex.Unset)));
        return SetResult(GetResult.Object);
      }
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        var doc = RhinoDoc.ActiveDoc;
        var all = doc.Objects.ToList();
        if (TakeNumber(answer))
          return SetResult(GetResult.Number);
        var picked = new List<(RhinoObject Object, ComponentIndex Part)>();
        foreach (var word in answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
          var part = ComponentIndex.Unset;
          var number = word.Split(':')[0];
          if (word.Equals("all", StringComparison.OrdinalIgnoreCase))
            picked.AddRange(all.Select(o => (o, part)));
          else if (int.TryParse(number, out var i) && i >= 0 && i < all.Count && (number == word || TryPart(all[i], word.Substring(number.Length + 1), out part)))
            picked.Add((all[i], part));
          else if (int.TryParse(number, out var o) && o >= 0 && o < all.Count && word.Length > number.Length + 2 && char.ToLowerInvariant(word[number.Length + 1]) == 'g'
            && int.TryParse(word.Substring(number.Length + 2), out var g) && g >= 0 && g < all[o].GetGrips().Length)
            picked.Add((all[o].GetGrips()[g], part));
          else
            RhinoApp.WriteLine($"\"{word}\" is no object number.");
        }
        // Hidden and locked objects can't be picked.
        var accepted = picked.Distinct().Where(p => p.Object.IsNormal && (PickType(p.Object, p.Part) & GeometryFilter) != 0 && HasAttributes(p.Object.Geometry)
          && (m_filter == null || m_filter(p.Object, p.Object.Geometry, p.Part)) && CustomGeometryFilter(p.Object, p.Object.Geometry, p.Part)).ToList();
        if (accepted.Count < picked.Count)
          RhinoApp.WriteLine($"{picked.Count - accepted.Count} object(s) not accepted.");
        if (accepted.Count >= Math.Max(minimumNumber, 1) && (maximumNumber <= 0 || accepted.Count <= maximumNumber))
        {
          m_objects.Clear();
          m_objects.AddRange(accepted.Select(p => new ObjRef(p.Object, p.Part)));
          return SetResult(GetResult.Object);
        }
        RhinoApp.WriteLine(maximumNumber > 0 && accepted.Count > maximumNumber ? $"Pick at most {maximumNumber} object(s)." : $"Pick at least {Math.Max(minimumNumber, 1)} object(s).");
      }
    }

  }
}
