// Stand-in for the host SDK's ContentParamEventInfo: what of a content changed (its name, ...), as a data source event
// tells it.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentParamEventInfo : IDisposable
  {
    public enum Types
    {
      Modified,
      ContentList,
      Param,
      Notes,
      ParentPreChangeListItem,
      Kind,
      Assigned,
      Changed2,
      Child,
      ContentSelectionChanged,
      Changed,
      Name,
      Tags,
      DisplayName,
      PlugInExtension,
      ChildSlotName,
      ChildSlotChanged,
      New,
    }

    readonly Types m_type;
    readonly RenderContent m_content;

    /// <summary>The host's event: what of a content changed (its name, ...).</summary>
    internal ContentParamEventInfo(Types type, RenderContent content)
    {
      m_type = type;
      m_content = content;
    }

    public Rhino.Render.DataSources.ContentParamEventInfo.Types Type() => m_type;

    /// <summary>The details of the event the pointer points to (none for no pointer).</summary>
    public ContentParamEventInfo(object eventInfoPtr)
    {
      if (eventInfoPtr is IntPtr p && p != IntPtr.Zero && System.Runtime.InteropServices.GCHandle.FromIntPtr(p).Target is ContentParamEventInfo info)
      {
        m_type = info.m_type;
        m_content = info.m_content;
      }
    }

    public Rhino.Render.RenderContent Content() => m_content;

    public void Dispose() { }
  }
}
