// Stand-in for the host SDK's PBRPreCreationSettings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PBRPreCreationSettings
  {
    public void RunCreationCommand(object material) { }
    public PBRPreCreationSettings(uint doc_serial, Rhino.UI.Controls.RdkDialog sd) { }
  }
}
