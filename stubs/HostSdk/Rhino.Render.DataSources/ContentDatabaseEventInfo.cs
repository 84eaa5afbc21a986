// Stand-in for the host SDK's ContentDatabaseEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class ContentDatabaseEventInfo : IDisposable
  {
    public Rhino.Render.DataSources.ContentDatabaseEventInfo.Types Type() => default;
    public Rhino.Render.RenderContent Content() => default;
    public ContentDatabaseEventInfo(object eventInfoPtr) { }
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
