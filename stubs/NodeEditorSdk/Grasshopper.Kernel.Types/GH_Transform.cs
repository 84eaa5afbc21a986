// Stand-in for the node editor's transform goo: a list of fragments, its matrix their product (the first applies
// first), cached until ClearCaches.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types.Transforms;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
  public class GH_Transform : GH_Goo<Transform>
  {
    private readonly List<ITransform> m_compound = new List<ITransform>();
    private bool m_cached;

    public GH_Transform() { }

    public GH_Transform(ITransform transform) { m_compound.Add(transform); }

    public GH_Transform(Transform transform) { m_compound.Add(new Generic(transform)); }

    public List<ITransform> CompoundTransforms => m_compound;

    public void ClearCaches() => m_cached = false;

    public override Transform Value
    {
      get
      {
        if (!m_cached)
        {
          var xform = Transform.Identity;
          foreach (var t in m_compound)
            xform = t.ToMatrix() * xform;
          m_value = xform;
          m_cached = true;
        }
        return m_value;
      }
      set
      {
        m_compound.Clear();
        m_compound.Add(new Generic(value));
        m_cached = false;
      }
    }

    /// <summary>The inverse of the whole matrix; a singular matrix has none and gives null.</summary>
    public GH_Transform GetInverse() => Value.TryGetInverse(out var inverse) ? new GH_Transform(inverse) : null;

    public override bool IsValid => true;

    public override string TypeName => "Transform";

    public override string TypeDescription => "A transformation matrix";

    public override IGH_Goo Duplicate()
    {
      var dup = new GH_Transform();
      foreach (var t in m_compound)
        dup.m_compound.Add(t.Duplicate());
      return dup;
    }

    public override bool CastFrom(object source)
    {
      switch (source)
      {
        case GH_Transform goo: Value = goo.Value; return true;
        case Transform xform: Value = xform; return true;
        case ITransform fragment: m_compound.Clear(); m_compound.Add(fragment); m_cached = false; return true;
      }
      return false;
    }

    /// <summary>The kind of transform and its matrix, rows split by ';'.</summary>
    public override string ToString()
    {
      var m = Value;
      var rows = string.Join(";", Enumerable.Range(0, 4).Select(r => FormattableString.Invariant($"{m[r, 0]:0.###},{m[r, 1]:0.###},{m[r, 2]:0.###},{m[r, 3]:0.###}")));
      return (m_compound.Count == 1 ? $"{m_compound[0].GetType().Name} Transform" : $"Compound Transform ({m_compound.Count})") + $" ({rows})";
    }
  }
}
