// Stand-in for the host SDK's linetype table: the document's linetypes in memory (deleted ones stay, marked deleted);
// the built-in Continuous has index -1. A new document holds none until the defaults are loaded.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  public class LinetypeTable : IEnumerable<Linetype>
  {
    readonly List<Linetype> m_linetypes = new List<Linetype>();
    readonly Linetype m_continuous = Linetype.Of("Continuous");

    internal LinetypeTable(RhinoDoc doc) { Document = doc; }

    RhinoDoc Document { get; }

    public int Count => m_linetypes.Count;

    /// <summary>The scale every linetype's pattern is drawn at.</summary>
    public double LinetypeScale { get; set; } = 1;

    public Linetype this[int index] => FindIndex(index);

    /// <summary>The linetype at the index; -1 is Continuous.</summary>
    public Linetype FindIndex(int index) => index == -1 ? m_continuous : index >= 0 && index < m_linetypes.Count ? m_linetypes[index] : null;

    /// <summary>The index of the linetype of that name; -1 when there is none.</summary>
    public int Find(string name) => FindName(name)?.Index ?? -1;

    public Linetype FindName(string name) => m_linetypes.Find(l => !l.IsDeleted && string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Adds a copy of the linetype under a name no other has; its index, or -1.</summary>
    public int Add(Linetype linetype)
    {
      if (string.IsNullOrWhiteSpace(linetype?.Name) || FindName(linetype.Name) != null)
        return -1;
      var copy = linetype.Duplicate();
      copy.IsSystemComponent = linetype.IsSystemComponent;
      copy.Index = m_linetypes.Count;
      copy.Document = Document;
      m_linetypes.Add(copy);
      return copy.Index;
    }

    /// <summary>Marks the linetype deleted; the host's own can't be deleted.</summary>
    public bool Delete(int index, bool quiet)
    {
      var linetype = FindIndex(index);
      if (linetype == null || index < 0 || linetype.IsDeleted || linetype.IsSystemComponent)
        return false;
      linetype.IsDeleted = true;
      return true;
    }

    /// <summary>A name no linetype has: "Linetype 01", "Linetype 02", …</summary>
    public string GetUnusedLinetypeName()
    {
      for (int i = 1; ; i++)
      {
        var name = $"Linetype {i:00}";
        if (FindName(name) == null)
          return name;
      }
    }

    /// <summary>Adds the host's default linetypes the table does not have.</summary>
    public void LoadDefaultLinetypes()
    {
      foreach (var linetype in new[]
      {
        Linetype.Of("Border", 1, -0.5, 1, -0.5, 0.25, -0.5), Linetype.Of("Center", 2, -0.5, 0.5, -0.5),
        Linetype.Of("DashDot", 0.5, -0.25, 0.01, -0.25), Linetype.Of("Dashed", 0.5, -0.25), Linetype.Of("Dots", 0.01, -0.25),
        Linetype.Of("Hidden", 0.25, -0.125),
      })
        if (FindName(linetype.Name) == null)
          Add(linetype);
    }

    public IEnumerator<Linetype> GetEnumerator() => m_linetypes.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
