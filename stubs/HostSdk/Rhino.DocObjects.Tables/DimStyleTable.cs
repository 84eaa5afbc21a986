// Stand-in for the host SDK's annotation style table: the document's styles in memory; a new document has the style
// "Default", which is current.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  public class DimStyleTable : IEnumerable<DimensionStyle>
  {
    readonly List<DimensionStyle> m_styles = new List<DimensionStyle>();

    internal DimStyleTable() { Add(new DimensionStyle { Name = "Default" }, false); }

    public int Count => m_styles.Count;

    public int CurrentIndex { get; private set; }

    public DimensionStyle Current => FindIndex(CurrentIndex);

    public Guid CurrentId => Current?.Id ?? Guid.Empty;

    public bool SetCurrent(int index, bool quiet)
    {
      if (FindIndex(index) == null)
        return false;
      CurrentIndex = index;
      return true;
    }

    public DimensionStyle Find(Guid id, bool ignoreDeleted) => m_styles.Find(s => s.Id == id);

    public DimensionStyle FindId(Guid id) => Find(id, true);

    public DimensionStyle FindIndex(int index) => index >= 0 && index < m_styles.Count ? m_styles[index] : null;

    public DimensionStyle FindName(string name) => m_styles.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Adds a copy-free style (the table keeps it) under a name no other style has; -1 when the name is taken or empty.</summary>
    public int Add(DimensionStyle dimstyle, bool reference)
    {
      if (dimstyle == null || string.IsNullOrWhiteSpace(dimstyle.Name) || FindName(dimstyle.Name) != null || m_styles.Any(s => s.Id == dimstyle.Id))
        return -1;
      dimstyle.Index = m_styles.Count;
      m_styles.Add(dimstyle);
      return dimstyle.Index;
    }

    public IEnumerator<DimensionStyle> GetEnumerator() => m_styles.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
