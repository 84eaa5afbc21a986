// Stand-in for the host SDK's hatch pattern table: the document's hatch patterns as an in-memory list, each
// knowing its index; a new document holds none.
using System;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public class HatchPatternTable
  {
    readonly List<HatchPattern> m_patterns = new List<HatchPattern>();

    internal HatchPatternTable() { }

    /// <summary>The pattern at the index; null outside the table.</summary>
    public HatchPattern this[int index] => index >= 0 && index < m_patterns.Count ? m_patterns[index] : null;

    /// <summary>The pattern of that name (names are compared ignoring case); null when there is none.</summary>
    public HatchPattern FindName(string name) => m_patterns.Find(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Adds a copy of the pattern; its index, or -1 when it has no name or the name is taken.</summary>
    public int Add(HatchPattern pattern)
    {
      if (string.IsNullOrEmpty(pattern?.Name) || FindName(pattern.Name) != null)
        return -1;
      m_patterns.Add(new HatchPattern { Name = pattern.Name, FillType = pattern.FillType, Index = m_patterns.Count });
      return m_patterns.Count - 1;
    }
  }
}
