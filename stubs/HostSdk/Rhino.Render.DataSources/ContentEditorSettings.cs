// Stand-in for the host SDK's ContentEditorSettings: a content editor's settings (its kind and id; splitters and layout
// as the host has them when none are saved).
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentEditorSettings
  {
    public enum Splitters
    {
      HorizontalPreview,
      VerticalPreview,
      BreadCrumbHorz,
      BreadCrumbVert,
    }
    public enum Layouts
    {
      Horizontal,
      Vertical,
      Horz,
      Vert,
      Simple,
    }

    readonly RenderContentKind m_kind;
    readonly Guid m_editor_id;

    public ContentEditorSettings() { }

    /// <summary>The settings of a content editor: the kind of contents it edits and its id.</summary>
    internal ContentEditorSettings(RenderContentKind kind, Guid editorId)
    {
      m_kind = kind;
      m_editor_id = editorId;
    }

    public Rhino.Render.RenderContentKind Kind() => m_kind;

    public Guid EditorId() => m_editor_id;

    public void SetSplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter, int pos) { }

    public int SplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter) => default;

    public Rhino.Render.DataSources.ContentEditorSettings.Layouts Layout() => default;
  }
}
