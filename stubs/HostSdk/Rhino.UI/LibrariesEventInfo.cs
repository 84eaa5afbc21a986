// Stand-in for the host SDK's LibrariesEventInfo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class LibrariesEventInfo
  {
    public enum Operations
    {
      UpdateToSize,
      SelectAll,
      RenameStart,
      Select,
      ThumbSize,
      Refresh,
      Rename,
      ThumbImage,
      Delete,
    }
    public Rhino.UI.LibrariesEventInfo.Operations Operation() => default;
    public LibrariesEventInfo(object eventInfoPtr) { }
  }
}
