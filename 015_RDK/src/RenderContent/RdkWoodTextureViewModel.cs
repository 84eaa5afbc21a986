using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  /// <summary>
  /// View model of the wood texture section. The values are the section's: kept as set, each change raising PropertyChanged.
  /// </summary>
  internal class RdkWoodTextureViewModel : RdkSectionViewModel
  {

    /// <summary>Tells the section to show the values again.</summary>
    public override void DisplayData() => OnPropertyChanged(string.Empty);
  }
}
