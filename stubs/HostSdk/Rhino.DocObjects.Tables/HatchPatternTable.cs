// Stand-in for the host SDK's hatch pattern table: the document's hatch patterns as an in-memory list, each
// knowing its index; a new document holds none.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class HatchPatternTable : IEnumerable<HatchPattern>
  {
    readonly List<HatchPattern> m_patterns = new List<HatchPattern>();

    internal HatchPatternTable() { }

    /// <summary>The pattern at the index; null outside the table.</summary>
    public HatchPattern this[int index] => index >= 0 && index < m_patterns.Count ? m_patterns[index] : null;

    /// <summary>The pattern of that name (names are compared ignoring case); null when there is none.</summary>
    public HatchPattern FindName(string name) => m_patterns.Find(p => !p.IsDeleted && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

    public int Count => m_patterns.Count;

    /// <summary>Marks the pattern at the index deleted (it keeps its index; its name is free again).</summary>
    public bool Delete(int index)
    {
      if (this[index] == null || this[index].IsDeleted)
        return false;
      this[index].IsDeleted = true;
      return true;
    }

    /// <summary>Renames the table's pattern; false when the name is empty or another pattern has it.</summary>
    public bool Rename(HatchPattern pattern, string name)
    {
      if (pattern == null || !m_patterns.Contains(pattern) || string.IsNullOrWhiteSpace(name) || (FindName(name) ?? pattern) != pattern)
        return false;
      pattern.Name = name;
      return true;
    }

    /// <summary>Gives the pattern at the index the definition passed (it keeps its index and id); false when there is none or another has the name.</summary>
    public bool Modify(HatchPattern pattern, int hatchPatternIndex, bool quiet)
    {
      var current = this[hatchPatternIndex];
      if (current == null || current.IsDeleted || string.IsNullOrEmpty(pattern?.Name) || (FindName(pattern.Name) ?? current) != current)
        return false;
      current.Name = pattern.Name;
      current.FillType = pattern.FillType;
      return true;
    }

    public IEnumerator<HatchPattern> GetEnumerator() => m_patterns.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Adds a copy of the pattern; its index, or -1 when it has no name or the name is taken.</summary>
    public int Add(HatchPattern pattern)
    {
      if (string.IsNullOrEmpty(pattern?.Name) || FindName(pattern.Name) != null)
        return -1;
      m_patterns.Add(new HatchPattern { Name = pattern.Name, FillType = pattern.FillType, Index = m_patterns.Count, Id = pattern.Id });
      return m_patterns.Count - 1;
    }
  }
}
