using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the picture material section. The values are the section's: kept as set, each change raising PropertyChanged.
  /// </summary>
  internal class RdkPictureMaterialViewModel : RdkSectionViewModel
  {
    double m_objectTransparency;
    public double ObjectTransparency
    {
      get => m_objectTransparency;
      set
      {
        if (Equals(m_objectTransparency, value))
          return;
        m_objectTransparency = value;
        OnPropertyChanged();
      }
    }
    string m_fileName = "";
    public string FileName
    {
      get => m_fileName;
      set
      {
        if (Equals(m_fileName, value))
          return;
        m_fileName = value;
        OnPropertyChanged();
      }
    }
    double m_tolerance;
    public double Tolerance
    {
      get => m_tolerance;
      set
      {
        if (Equals(m_tolerance, value))
          return;
        m_tolerance = value;
        OnPropertyChanged();
      }
    }
    bool m_colorMask;
    public bool ColorMask
    {
      get => m_colorMask;
      set
      {
        if (Equals(m_colorMask, value))
          return;
        m_colorMask = value;
        OnPropertyChanged();
      }
    }
    bool m_alphaChannel;
    public bool AlphaChannel
    {
      get => m_alphaChannel;
      set
      {
        if (Equals(m_alphaChannel, value))
          return;
        m_alphaChannel = value;
        OnPropertyChanged();
      }
    }
    bool m_greyScale;
    public bool GreyScale
    {
      get => m_greyScale;
      set
      {
        if (Equals(m_greyScale, value))
          return;
        m_greyScale = value;
        OnPropertyChanged();
      }
    }
    bool m_selfIlluminated;
    public bool SelfIlluminated
    {
      get => m_selfIlluminated;
      set
      {
        if (Equals(m_selfIlluminated, value))
          return;
        m_selfIlluminated = value;
        OnPropertyChanged();
      }
    }

    /// <summary>Tells the section to show the values again.</summary>
    public override void DisplayData() => OnPropertyChanged(string.Empty);
  }
}
