using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the two-colour texture section (swap colours, super sample). The values are the section's: kept as set, each change raising PropertyChanged.
  /// </summary>
  internal class RdkTwoColorViewModel : RdkSectionViewModel
  {
    bool? m_superSample = false;
    public bool? SuperSample
    {
      get => m_superSample;
      set
      {
        if (Equals(m_superSample, value))
          return;
        m_superSample = value;
        OnPropertyChanged();
      }
    }
    bool? m_swapColors = false;
    public bool? SwapColors
    {
      get => m_swapColors;
      set
      {
        if (Equals(m_swapColors, value))
          return;
        m_swapColors = value;
        OnPropertyChanged();
      }
    }

    /// <summary>Tells the section to show the values again.</summary>
    public override void DisplayData() => OnPropertyChanged(string.Empty);
  }
}
