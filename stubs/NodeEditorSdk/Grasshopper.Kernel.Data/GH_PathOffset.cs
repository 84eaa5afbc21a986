// Stand-in for the node editor SDK's path offset: a relative move in a data tree, written "{±p;…}[±i]" (path part optional; a bare "+1" moves items).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Grasshopper.Kernel.Data
{
  public class GH_PathOffset
  {
    int[] m_path = new int[0];
    int m_item;

    public bool PathWrap { get; set; }
    public bool ItemWrap { get; set; }

    /// <summary>Reads a mask; null when it is no offset.</summary>
    public static GH_PathOffset ParseString(string mask)
    {
      if (mask == null)
        return null;
      var m = Regex.Match(mask.Trim(), @"^(\{(?<path>[^}]*)\})?\s*(\[(?<item>[^\]]*)\]|(?<bare>[+-]?\d+))?$");
      if (!m.Success || mask.Trim().Length == 0)
        return null;
      var offset = new GH_PathOffset();
      if (m.Groups["path"].Success)
      {
        var parts = m.Groups["path"].Value.Split(';', ',');
        var values = new List<int>();
        foreach (var p in parts)
        {
          int v;
          if (!int.TryParse(p.Trim(), out v)) return null;
          values.Add(v);
        }
        offset.m_path = values.ToArray();
      }
      string item = m.Groups["item"].Success ? m.Groups["item"].Value : m.Groups["bare"].Value;
      if (item.Length > 0 && !int.TryParse(item.Trim(), out offset.m_item))
        return null;
      return offset;
    }

    /// <summary>The path and index the offset reaches from an item; false when it leaves the tree and wrapping does not bring it back.</summary>
    public bool OffsetPath<T>(GH_Path path, int index, GH_Structure<T> structure, out GH_Path target, out int targetIndex) where T : Types.IGH_Goo
    {
      target = path;
      targetIndex = index;
      if (m_path.Length > 0 && m_path.Any(v => v != 0))
      {
        var indices = path.Indices;
        int shift = indices.Length - m_path.Length;
        var moved = (int[])indices.Clone();
        for (int i = 0; i < m_path.Length; i++)
          if (shift + i >= 0)
            moved[shift + i] += m_path[i];
        target = new GH_Path(moved);
        if (!structure.PathExists(target))
        {
          if (!PathWrap) return false;
          var paths = structure.Paths;
          int position = paths.IndexOf(path) + m_path.Last();
          target = paths[((position % paths.Count) + paths.Count) % paths.Count];
        }
      }
      var branch = structure.get_DataList(target);
      if (branch == null || branch.Count == 0)
        return false;
      targetIndex = index + m_item;
      if (targetIndex < 0 || targetIndex >= branch.Count)
      {
        if (!ItemWrap) return false;
        targetIndex = ((targetIndex % branch.Count) + branch.Count) % branch.Count;
      }
      return true;
    }
  }
}
