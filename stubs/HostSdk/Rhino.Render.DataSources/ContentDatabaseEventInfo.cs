// Stand-in for the host SDK's ContentDatabaseEventInfo: what happened to a content of a document's tables (attached,
// detaching, ...), as a data source event tells it.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentDatabaseEventInfo : IDisposable
  {
    readonly Types m_type;
    readonly RenderContent m_content;

    /// <summary>The host's event: a content of a document's tables and what happened to it.</summary>
    internal ContentDatabaseEventInfo(Types type, RenderContent content)
    {
      m_type = type;
      m_content = content;
    }

    public Rhino.Render.DataSources.ContentDatabaseEventInfo.Types Type() => m_type;
    public Rhino.Render.RenderContent Content() => m_content;

    /// <summary>The details of the event the pointer points to (none for no pointer).</summary>
    public ContentDatabaseEventInfo(object eventInfoPtr)
    {
      if (eventInfoPtr is IntPtr p && p != IntPtr.Zero && System.Runtime.InteropServices.GCHandle.FromIntPtr(p).Target is ContentDatabaseEventInfo info)
      {
        m_type = info.m_type;
        m_content = info.m_content;
      }
    }
    public enum Types
    {
      Added,
      Attached,
      Changed,
      ChooserChanged,
      Closed,
      ContentAddition,
      Detached,
      Detaching,
      ForcedChange,
      Hidden,
      New,
      Opened,
      PostInsert,
      PreInsert,
      PreRemove,
      Removed,
      Replaced,
      Replacing,
    }

    public ulong Extra() => default;

    public void Dispose() { }
  }
}
