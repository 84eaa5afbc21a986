// Stand-in for the host SDK's ContentParamEventInfo: the members the rendering-kit UI part calls.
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

    public Rhino.Render.DataSources.ContentParamEventInfo.Types Type() => default;

    public ContentParamEventInfo(object eventInfoPtr) { }

    public Rhino.Render.RenderContent Content() => default;

    public void Dispose() { }
  }
}
