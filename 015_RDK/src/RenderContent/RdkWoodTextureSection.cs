using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class RdkWoodTextureSection
  {
    public void OnViewModelActivated(RDK.ContentUIAgent.WoodTextureUIAgent arg0, EventArgs arg1) { }
  }
}
