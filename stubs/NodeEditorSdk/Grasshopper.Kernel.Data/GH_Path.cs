// Stand-in for the node editor's data tree path: a list of integers such as {0;2;1}, ordered element by element.
using System;
using System.Linq;

namespace Grasshopper.Kernel.Data
{
  /// <summary>
  /// Keeps its integers in a private array that constructors and Indices copy in and out;
  /// AppendElement, PrependElement and Increment return new paths, while FromString replaces the
  /// array in place. Paths compare element by element, and a shorter prefix sorts first, so {0;1}
  /// precedes {0;1;0}.
  /// </summary>
  public class GH_Path : IComparable<GH_Path>
  {
    int[] m_indices;

    public GH_Path() : this(0) { }

    public GH_Path(params int[] args) { m_indices = args?.ToArray() ?? new int[0]; }

    public GH_Path(GH_Path other) : this(other.m_indices) { }

    public int[] Indices
    {
      get => m_indices.ToArray();
      set => m_indices = value?.ToArray() ?? new int[0];
    }

    public int Length => m_indices.Length;

    public int this[int index] => m_indices[index];

    public bool Valid => m_indices.Length > 0 && m_indices.All(i => i >= 0);

    public GH_Path AppendElement(int element) => new GH_Path(m_indices.Concat(new[] { element }).ToArray());

    public GH_Path PrependElement(int element) => new GH_Path(new[] { element }.Concat(m_indices).ToArray());

    public bool IsValid => Valid;

    /// <summary>Reads "{0;1;2}" (braces optional); false when the text is no path.</summary>
    public bool FromString(string text)
    {
      if (text == null)
        return false;
      text = text.Trim().TrimStart('{').TrimEnd('}').Trim();
      if (text.Length == 0)
        return false;
      var parts = text.Split(';', ',');
      var values = new int[parts.Length];
      for (int i = 0; i < parts.Length; i++)
        if (!int.TryParse(parts[i].Trim(), out values[i]))
          return false;
      m_indices = values;
      return true;
    }

    /// <summary>Adds offset to the element at index.</summary>
    public GH_Path Increment(int index) => Increment(index, 1);

    public GH_Path Increment(int index, int offset)
    {
      var indices = m_indices.ToArray();
      indices[index] += offset;
      return new GH_Path(indices);
    }

    public int CompareTo(GH_Path other)
    {
      for (int i = 0; i < Math.Min(Length, other.Length); i++)
        if (m_indices[i] != other.m_indices[i])
          return m_indices[i].CompareTo(other.m_indices[i]);
      return Length.CompareTo(other.Length);
    }

    public override bool Equals(object obj) => obj is GH_Path other && other.m_indices.SequenceEqual(m_indices);

    public override int GetHashCode() => m_indices.Aggregate(17, (h, i) => h * 31 + i);

    public override string ToString() => "{" + string.Join(";", m_indices) + "}";

    public static bool operator ==(GH_Path a, GH_Path b) => a is null ? b is null : a.Equals(b);
    public static bool operator !=(GH_Path a, GH_Path b) => !(a == b);
  
    /// <summary>The path without its first element (a path of one element stays as it is).</summary>
    public GH_Path CullFirstElement() => m_indices.Length > 1 ? new GH_Path(m_indices.Skip(1).ToArray()) : new GH_Path(this);
  }
}
