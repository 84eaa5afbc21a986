// Stand-in for the host SDK's FileRename: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class FileRename
  {
    public void SetOn(bool arg0) { }
    public bool On() => default;
    public bool Execute(string fullPath, string old_path) => default;

    public bool Execute(string fullPath, object newPath) => default;
  }
}
