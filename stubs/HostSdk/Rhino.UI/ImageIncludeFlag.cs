// Stand-in for the host SDK's image-include flags: which image file formats a save-image dialog offers.
using System;

namespace Rhino.UI
{
  [Flags]
  public enum ImageIncludeFlag : uint
  {
    None = 0,
    rdk_psi_IncludeHDR = 1,
    rdk_psi_IncludeEXR = 2,
  }
}
