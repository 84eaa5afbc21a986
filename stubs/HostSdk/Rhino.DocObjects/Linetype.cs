// Stand-in for the host SDK's linetype: a name and its pattern of segments (lengths, drawn or a gap), its index in a
// document's table (-1: the built-in Continuous, or outside a table). Linetypes are read from the text files of
// linetype definitions (.lin: "*NAME,description" then "A,dash,gap,..." lines, a negative length a gap, 0 a dot;
// a length that doesn't parse refuses its linetype).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Rhino.DocObjects
{
  public class Linetype
  {
    List<(double Length, bool IsSolid)> m_segments = new List<(double, bool)>();

    public string Name { get; set; } = "";

    public int Index { get; internal set; } = -1;

    public int LinetypeIndex => Index;

    public bool IsDeleted { get; internal set; }

    /// <summary>The host's own linetypes (Continuous and the defaults) can't be changed or deleted.</summary>
    public bool IsSystemComponent { get; internal set; }

    /// <summary>Linetypes are the document's own here (no linked files).</summary>
    public bool IsReference => false;

    /// <summary>The first defaults keep their place in the table.</summary>
    public bool IndexIsLocked => IsSystemComponent;

    internal RhinoDoc Document { get; set; }

    public int SegmentCount => m_segments.Count;

    /// <summary>A continuous linetype of no segments, named "Continuous" until named otherwise.</summary>
    public void Default()
    {
      Name = "Continuous";
      m_segments.Clear();
    }

    public bool GetSegment(int index, out double length, out bool isSolid)
    {
      var found = index >= 0 && index < m_segments.Count;
      length = found ? m_segments[index].Length : 0;
      isSolid = found && m_segments[index].IsSolid;
      return found;
    }

    /// <summary>Sets a segment; an index one past the last adds one. A built-in linetype's segments stay.</summary>
    public bool SetSegment(int index, double length, bool isSolid)
    {
      if (IsSystemComponent || index < 0 || index > m_segments.Count || length < 0)
        return false;
      if (index == m_segments.Count)
        m_segments.Add((length, isSolid));
      else
        m_segments[index] = (length, isSolid);
      return true;
    }

    /// <summary>The pattern as alternating lengths: positive drawn, 0 a dot, negative a gap. A built-in linetype's stays.</summary>
    public bool SetSegments(IEnumerable<double> segments)
    {
      var list = segments?.ToList();
      if (list == null || IsSystemComponent)
        return false;
      m_segments = list.Select(s => (Math.Abs(s), s >= 0)).ToList();
      return true;
    }

    /// <summary>Keeps the changes in the document (they are live here); false for a linetype of no document.</summary>
    public bool CommitChanges() => Document != null;

    internal Linetype Duplicate()
    {
      var copy = (Linetype)MemberwiseClone();
      copy.m_segments = new List<(double, bool)>(m_segments);
      copy.Index = -1;
      copy.Document = null;
      copy.IsSystemComponent = false;
      return copy;
    }

    internal static Linetype Of(string name, params double[] segments)
    {
      var linetype = new Linetype { Name = name };
      linetype.SetSegments(segments);
      linetype.IsSystemComponent = true;
      return linetype;
    }

    /// <summary>The linetypes defined in a linetype file (.lin or .txt); none from other files (a .3dm is not read here).</summary>
    public static Linetype[] ReadFromFile(string path)
    {
      var linetypes = new List<Linetype>();
      if (!File.Exists(path) || Path.GetExtension(path).Equals(".3dm", StringComparison.OrdinalIgnoreCase))
        return linetypes.ToArray();
      string name = null;
      foreach (var raw in File.ReadAllLines(path))
      {
        var line = raw.Trim();
        if (line.StartsWith("*"))
          name = line.Substring(1).Split(',')[0].Trim();
        else if (name != null && line.StartsWith("A", StringComparison.OrdinalIgnoreCase) && line.Contains(","))
        {
          var lengths = line.Split(',').Skip(1).Select(s => double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : double.NaN).ToList();
          var linetype = new Linetype { Name = name };
          if (!lengths.Any(double.IsNaN) && linetype.SetSegments(lengths))
            linetypes.Add(linetype);
          name = null;
        }
      }
      return linetypes.ToArray();
    }
  }
}
