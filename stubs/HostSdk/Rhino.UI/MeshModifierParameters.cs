// Stand-in for the host's mesh modifier data (displacement, thickening, edge softening, shut lining, curve piping) as
// the parameter classes hand it: each object keeps its own values for the session; a parameter set is made for the
// document's selected objects that the modifier is for (those the host meshes; curves for curve piping), a getter
// gives the first object's value, IsVaries* tells whether the objects disagree and a setter writes them all. A copy
// keeps the values it was made from. The host meshes nothing here, so no modifier changes a mesh.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.UI
{
  public abstract class MeshModifierParameters
  {
    // Each object's values, by the object's id and then by the modifier's value name.
    static readonly Dictionary<Guid, Dictionary<string, object>> g_values = new Dictionary<Guid, Dictionary<string, object>>();

    const ObjectType Meshable = ObjectType.Mesh | ObjectType.Surface | ObjectType.Brep | ObjectType.Extrusion | ObjectType.SubD;

    readonly List<Dictionary<string, object>> m_values;

    /// <summary>The parameters of the document's selected objects that the host meshes.</summary>
    protected MeshModifierParameters(RhinoDoc doc) : this(doc, Meshable) { }

    /// <summary>The parameters of the document's selected objects of the kinds the modifier is for.</summary>
    protected MeshModifierParameters(RhinoDoc doc, ObjectType types)
    {
      m_values = doc.Objects.GetSelectedObjects(false, false).Where(o => (o.ObjectType & types) != 0)
        .Select(o => g_values.TryGetValue(o.Id, out var values) ? values : g_values[o.Id] = new Dictionary<string, object>()).ToList();
    }

    /// <summary>A copy of the values the other parameters give.</summary>
    protected MeshModifierParameters(MeshModifierParameters other)
    {
      m_values = new List<Dictionary<string, object>> { new Dictionary<string, object>(other.m_values.FirstOrDefault() ?? new Dictionary<string, object>()) };
    }

    string Key(string name) => GetType().Name + "." + name;

    /// <summary>The first object's value (a number as the getter's kind); the kind's default where it has none.</summary>
    protected T Get<T>(string name)
    {
      if (m_values.Count == 0 || !m_values[0].TryGetValue(Key(name), out var value) || value == null)
        return default;
      return value is T t ? t : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
    }

    /// <summary>Whether the objects disagree in the value (an object that has none has the kind's default).</summary>
    protected bool Varies(string name)
    {
      var values = m_values.Select(v => v.TryGetValue(Key(name), out var value) ? value : null).ToList();
      var kind = values.FirstOrDefault(v => v != null)?.GetType();
      return values.Select(v => v ?? (kind != null && kind.IsValueType ? Activator.CreateInstance(kind) : null)).Distinct().Count() > 1;
    }

    /// <summary>Whether the objects disagree in the values whose names start with the prefix.</summary>
    protected bool VariesNames(string prefix) =>
      m_values.Select(v => string.Join(";", v.Where(p => p.Key.StartsWith(Key(prefix))).OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value))).Distinct().Count() > 1;

    /// <summary>Whether there are objects to edit.</summary>
    protected bool Enabled() => m_values.Count > 0;

    protected void Set(string name, object value)
    {
      foreach (var values in m_values)
        values[Key(name)] = value;
    }

    protected void Remove(string name)
    {
      foreach (var values in m_values)
        values.Remove(Key(name));
    }

    /// <summary>The names of the first object's values that start with the prefix, less the prefix.</summary>
    protected IEnumerable<string> Names(string prefix) =>
      m_values.Count == 0 ? Enumerable.Empty<string>() : m_values[0].Keys.Where(k => k.StartsWith(Key(prefix))).Select(k => k.Substring(Key(prefix).Length)).ToList();
  }
}
