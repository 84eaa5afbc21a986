// Stand-in for the host SDK's content UIs data source: the editors' content UIs.
using System;
using System.Collections.Generic;

namespace Rhino.UI
{
  public class RdkContentUIs
  {
    /// <summary>The content UIs the host made for the editors it serves (a content editor's back end: its selection's).</summary>
    internal readonly List<Rhino.Render.DataSources.ContentUI> UIs = new List<Rhino.Render.DataSources.ContentUI>();

    public Rhino.Render.DataSources.ContentUIArray GetUIs() => new Rhino.Render.DataSources.ContentUIArray(UIs);
  }
}
