// Stand-in for the host SDK's PreviewSettings: how a thumbnail list shows its contents (mode, size, thumbnail size, labels),
// kept in memory from the host's defaults (a tree of medium thumbnails with labels); the host keeps no preview metadata here.
using System;
using System.Collections.Generic;

namespace Rhino.Render.DataSources
{
  public class PreviewSettings
  {
    public void AddMetaData(Rhino.Render.MetaDataProxy md) { }
    public void ClearMetaData() { }
    public Rhino.Render.DataSources.MetaData MetaDataForContent(Rhino.Render.RenderContent c) => default;
    Modes m_mode = Modes.Tree;
    Sizes m_size = Sizes.Medium;
    int m_size_percentage = 50;

    public bool ShowUnits() => false;
    public Rhino.Render.DataSources.Modes Mode() => m_mode;

    /// <summary>Sets the thumbnail size (0 to 100); false for a size out of that range.</summary>
    public bool SetSizePercentage(int percent)
    {
      if (percent < 0 || percent > 100)
        return false;
      m_size_percentage = percent;
      return true;
    }

    public int GetSizePercentage() => m_size_percentage;

    public Rhino.Render.DataSources.MetaData NextMetaData() => default;

    public void ResetMetaDataIterator() { }

    public void SetSize(Rhino.Render.DataSources.Sizes size) => m_size = size;

    public void SetMode(Rhino.Render.DataSources.Modes mode) => m_mode = mode;

    public Rhino.Render.DataSources.Sizes Size() => m_size;

    public void AddMetaData(object metaData) { }

    public bool ShowLabels() => true;
  }
}
