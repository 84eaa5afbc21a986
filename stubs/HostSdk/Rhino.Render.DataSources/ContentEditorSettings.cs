// Stand-in for the host SDK's ContentEditorSettings: the members the rendering-kit UI part calls.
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

    public Rhino.Render.RenderContentKind Kind() => default;

    public Guid EditorId() => default;

    public void SetSplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter, int pos) { }

    public int SplitterPos(Rhino.Render.DataSources.ContentEditorSettings.Splitters splitter) => default;

    public Rhino.Render.DataSources.ContentEditorSettings.Layouts Layout() => default;
  }
}
