using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class RdkPlasticMaterialSection
  {
    public void OnViewModelActivated(RDK.ContentUIAgent.PlasticMaterialUIAgent arg0, EventArgs arg1) { }
  }
}
