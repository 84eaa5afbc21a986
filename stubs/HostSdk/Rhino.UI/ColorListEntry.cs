// Stand-in for the host SDK's ColorListEntry: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class ColorListEntry
  {
    public ColorListEntry(string arg0, Eto.Drawing.Color arg1) { }
  }
}
