using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class RdkPBRMaterialSubsurfaceSection
  {
    public void OnViewModelActivated(RDK.ContentUIAgent.PBRUIAgent arg0, EventArgs arg1) { }
  }
}
