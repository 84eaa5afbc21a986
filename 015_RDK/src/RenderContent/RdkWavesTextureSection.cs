using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class RdkWavesTextureSection
  {
    public void OnViewModelActivated(RDK.ContentUIAgent.WavesTextureUIAgent arg0, EventArgs arg1) { }
  }
}
