using System;
using System.Collections.Generic;

namespace RDK.RenderContent
{
  internal class RdkPlasterMaterialSection
  {
    public void OnViewModelActivated(RDK.ContentUIAgent.PlasterMaterialUIAgent arg0, EventArgs arg1) { }
  }
}
