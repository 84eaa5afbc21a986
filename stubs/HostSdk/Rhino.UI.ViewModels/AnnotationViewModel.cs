// Stand-in for the host SDK's annotation view model: the text of one annotation being made, or of document annotations
// being edited. Edits show on the objects at once (the preview); a commit keeps them, a cancel puts the originals back.
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.UI.ViewModels
{
  public abstract class AnnotationViewModel : ViewModel
  {
    /// <summary>The marker after the name of a font that is not installed.</summary>
    public static string NotInstalledString => "(not installed)";

    /// <summary>How a font picked while editing applies to the rich text (kept for the session).</summary>
    public static RtfFontApplyModes RtfFontApplyMode { get; set; }

    readonly AnnotationBase m_annotation;
    readonly AnnotationObjectBase[] m_objects = new AnnotationObjectBase[0];
    readonly List<GeometryBase> m_originals = new List<GeometryBase>();

    /// <summary>A view model of an annotation being made in the style.</summary>
    protected AnnotationViewModel(uint documentSerialNumber, RhinoDoc doc, AnnotationBase annotation, DimensionStyle style)
    {
      Document = doc;
      m_annotation = annotation;
      ParentDimensionStyle = style;
    }

    /// <summary>A view model of document annotations being edited: the first one's values show.</summary>
    protected AnnotationViewModel(uint documentSerialNumber, RhinoDoc doc, IEnumerable<AnnotationObjectBase> objects)
    {
      Document = doc;
      m_objects = objects?.Where(o => o != null).ToArray() ?? new AnnotationObjectBase[0];
      m_originals.AddRange(m_objects.Select(o => o.Geometry.Duplicate()));
      m_annotation = m_objects.FirstOrDefault()?.AnnotationGeometry;
      ParentDimensionStyle = doc?.DimStyles.Find(m_annotation?.DimensionStyleId ?? System.Guid.Empty, true) ?? doc?.DimStyles.Current;
    }

    protected RhinoDoc Document { get; }

    /// <summary>The annotations the view model changes.</summary>
    IEnumerable<AnnotationBase> Annotations => m_objects.Length > 0 ? m_objects.Select(o => o.AnnotationGeometry) : new[] { m_annotation };

    protected void Change(System.Action<AnnotationBase> change)
    {
      foreach (var annotation in Annotations.Where(a => a != null))
        change(annotation);
    }

    /// <summary>The text as written (fields included).</summary>
    public string TextString
    {
      get => m_annotation?.RichText ?? "";
      set
      {
        Change(a => a.RichText = value);
        RaisePropertyChanged(nameof(TextString));
      }
    }

    /// <summary>The text as plain text.</summary>
    public string PlainText
    {
      get => m_annotation?.PlainText ?? "";
      set => Change(a => a.PlainText = value);
    }

    public DimensionStyle ParentDimensionStyle { get; private set; }

    /// <summary>The style by name: choosing one makes it the document's current style and the annotation's.</summary>
    public string ParentDimensionStyleName
    {
      get => ParentDimensionStyle?.Name;
      set
      {
        var style = Document?.DimStyles.FindName(value);
        if (style == null)
          return;
        ParentDimensionStyle = style;
        Document.DimStyles.SetCurrent(style.Index, true);
        Change(a => a.DimensionStyleId = style.Id);
        RaisePropertyChanged(nameof(ParentDimensionStyleName));
      }
    }

    /// <summary>The names of the document's annotation styles, in the table's order.</summary>
    public IEnumerable<string> AnnotationStyleNames => Document?.DimStyles.Select(s => s.Name).ToList() ?? new List<string>();

    /// <summary>Keeps the edits of document annotations.</summary>
    public void CommitTextString()
    {
      foreach (var obj in m_objects)
        obj.CommitChanges();
      m_originals.Clear();
      m_originals.AddRange(m_objects.Select(o => o.Geometry.Duplicate()));
    }

    /// <summary>Puts the document annotations back as they were before the last commit.</summary>
    public void CancelPreviewAndDiscardUncommittedChanges()
    {
      for (int i = 0; i < m_objects.Length; i++)
        m_objects[i].Geometry = m_originals[i].Duplicate();
    }
  }
}
