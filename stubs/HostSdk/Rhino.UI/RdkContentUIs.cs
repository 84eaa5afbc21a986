// Stand-in for the host SDK's content UIs data source: the editors' content UIs.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class RdkContentUIs
  {
    public Rhino.Render.DataSources.ContentUIArray GetUIs() => new Rhino.Render.DataSources.ContentUIArray();
  }
}
