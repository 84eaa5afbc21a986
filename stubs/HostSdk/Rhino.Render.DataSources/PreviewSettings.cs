// Stand-in for the host SDK's PreviewSettings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class PreviewSettings
  {
    public void AddMetaData(Rhino.Render.MetaDataProxy md) { }
    public void ClearMetaData() { }
    public Rhino.Render.DataSources.MetaData MetaDataForContent(Rhino.Render.RenderContent c) => default;
    public bool ShowUnits() => default;
    public Rhino.Render.DataSources.Modes Mode() => default;
    public bool SetSizePercentage(int percent) => default;
    public int GetSizePercentage() => default;

    public Rhino.Render.DataSources.MetaData NextMetaData() => default;

    public void ResetMetaDataIterator() { }

    public void SetSize(Rhino.Render.DataSources.Sizes size) { }

    public void SetMode(Rhino.Render.DataSources.Modes mode) { }

    public Rhino.Render.DataSources.Sizes Size() => default;

    public void AddMetaData(object metaData) { }

    public bool ShowLabels() => default;
  }
}
