// Stand-in for the host SDK's annotation style table: the document's styles in memory; a new document has the style
// "Default", which is current. A deleted style keeps its place (and index) marked deleted. Changes raise the document's
// DimensionStyleTableEvent. The styles handed out are the table's own (a change to one shows at once; Modify commits
// another style's values into it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  public class DimStyleTable : IEnumerable<DimensionStyle>
  {
    readonly List<DimensionStyle> m_styles = new List<DimensionStyle>();

    readonly RhinoDoc m_doc;

    internal DimStyleTable(RhinoDoc doc)
    {
      m_doc = doc;
      Add(new DimensionStyle { Name = "Default" }, false);
    }

    void Raise(DimStyleTableEventType type, DimensionStyle oldState, DimensionStyle newState) =>
      m_doc?.OnDimensionStyleTableEvent(new DimStyleTableEventArgs(m_doc, type, oldState, newState));

    public DimensionStyle this[int index] => FindIndex(index);

    static DimensionStyle[] g_built_in;

    /// <summary>The host's own styles a new style can start from (in millimetres and inches); none is in a document.</summary>
    public DimensionStyle[] BuiltInStyles => (g_built_in ?? (g_built_in = new[]
    {
      BuiltIn("Millimeter Small", 2.5, 2, 1),
      BuiltIn("Millimeter Large", 5, 2, 1),
      BuiltIn("Inch Decimal", 0.125, 3, 25.4),
    })).Select(s => { var copy = s.Duplicate(); copy.Id = s.Id; return copy; }).ToArray();

    static DimensionStyle BuiltIn(string name, double textHeight, int resolution, double millimetersPerUnit)
    {
      var style = new DimensionStyle { Name = name, LengthResolution = resolution };
      style.ScaleLengthValues(textHeight);
      style.TextHeight = textHeight;
      style.AlternateLengthFactor = millimetersPerUnit == 1 ? 1 / 25.4 : 25.4;
      return style;
    }

    /// <summary>The current style's name (without a number it ends in) and "01", "02", …: the first such name no style has.</summary>
    public string GetUnusedStyleName() => GetUnusedStyleName(Current?.Name);

    /// <summary>The name (without a number it ends in) and "01", "02", …: the first such name no style has.</summary>
    public string GetUnusedStyleName(string rootName)
    {
      var stem = System.Text.RegularExpressions.Regex.Replace(rootName ?? "", @" \d+$", "");
      if (stem.Length == 0)
        stem = "Style";
      for (var i = 1; ; i++)
      {
        var name = $"{stem} {i:00}";
        if (FindName(name) == null)
          return name;
      }
    }

    /// <summary>Adds a style of default values under a name no other style has; -1 when the name is taken or empty.</summary>
    public int Add(string name) => Add(new DimensionStyle { Name = name ?? "" }, false);

    public int Count => m_styles.Count;

    public int CurrentIndex { get; private set; }

    public DimensionStyle Current => FindIndex(CurrentIndex);

    public Guid CurrentId => Current?.Id ?? Guid.Empty;

    public bool SetCurrent(int index, bool quiet)
    {
      var style = FindIndex(index);
      if (style == null || style.IsDeleted)
        return false;
      CurrentIndex = index;
      Raise(DimStyleTableEventType.Made, null, style);
      return true;
    }

    /// <summary>Gives the style of that id the other style's values (its name too, when that name is free); false when there is no such style.</summary>
    public bool Modify(DimensionStyle newSettings, Guid dimstyleId, bool quiet)
    {
      var style = FindId(dimstyleId);
      if (style == null || style.IsDeleted || newSettings == null)
        return false;
      var old = style.Duplicate();
      if (!ReferenceEquals(style, newSettings))
      {
        style.CopyFrom(newSettings);
        if (!string.IsNullOrWhiteSpace(newSettings.Name) && (FindName(newSettings.Name) ?? style) == style)
          style.Name = newSettings.Name;
      }
      Raise(DimStyleTableEventType.Modified, old, style);
      return true;
    }

    /// <summary>Deletes the style: not the current one, nor one the document's annotations use; false then.</summary>
    public bool Delete(DimensionStyle item)
    {
      var style = item == null ? null : FindId(item.Id);
      if (style == null || style.IsDeleted || style.Index == CurrentIndex
        || m_doc?.Objects.Any(o => o.Geometry is Geometry.AnnotationBase a && a.DimensionStyleId == style.Id) == true)
        return false;
      style.IsDeleted = true;
      Raise(DimStyleTableEventType.Deleted, style, null);
      return true;
    }

    public DimensionStyle Find(Guid id, bool ignoreDeleted) => m_styles.Find(s => s.Id == id);

    public DimensionStyle FindId(Guid id) => Find(id, true);

    public DimensionStyle FindIndex(int index) => index >= 0 && index < m_styles.Count ? m_styles[index] : null;

    public DimensionStyle FindName(string name) => m_styles.Find(s => !s.IsDeleted && string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));

    /// <summary>Adds a copy-free style (the table keeps it) under a name no other style has; -1 when the name is taken or empty.</summary>
    public int Add(DimensionStyle dimstyle, bool reference)
    {
      if (dimstyle == null || string.IsNullOrWhiteSpace(dimstyle.Name) || FindName(dimstyle.Name) != null || m_styles.Any(s => s.Id == dimstyle.Id))
        return -1;
      dimstyle.Index = m_styles.Count;
      dimstyle.Table = this;
      m_styles.Add(dimstyle);
      Raise(DimStyleTableEventType.Added, null, dimstyle);
      return dimstyle.Index;
    }

    public IEnumerator<DimensionStyle> GetEnumerator() => m_styles.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
