// Stand-in for the host SDK's content UI: the user interface of a content in one editor (its id, its editor's id,
// whether it shows, and the section holder it fills).
using System;

namespace Rhino.Render.DataSources
{
  public class ContentUI
  {
    readonly Guid m_uuid, m_editor_uuid;

    public ContentUI(Guid uuid, Guid editorUuid, UI.Controls.ICollapsibleSectionHolder holder)
    {
      m_uuid = uuid;
      m_editor_uuid = editorUuid;
      Holder = holder;
    }

    UI.Controls.ICollapsibleSectionHolder Holder { get; }

    public Guid Uuid() => m_uuid;

    public Guid EditorUuid() => m_editor_uuid;

    public bool IsShown() => Holder != null;

    public UI.Controls.ICollapsibleSectionHolder ContentUIHolder() => Holder;
  }
}
