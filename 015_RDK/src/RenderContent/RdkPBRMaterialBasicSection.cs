using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class RdkPBRMaterialBasicSection
  {
    public void OnViewModelActivated(RDK.ContentUIAgent.PBRUIAgent arg0, EventArgs arg1) { }
  }
}
