using System;
using System.Collections.Generic;

namespace RDK
{
  internal class DisplacementDynamicAccess : IDisposable
  {
    public Rhino.Commands.Result ExecuteDisplacementCommand(uint runtimeSerialNumber, Rhino.Commands.RunMode mode) => default;
    public Rhino.UI.ThickeningParameters ThickeningParameters(uint runtimeSerialNumber) => default;
    public Rhino.UI.Controls.DisplacementParameters DisplacementParameters(uint runtimeSerialNumber) => default;
    public Rhino.UI.ShutLiningParameters ShutLiningParameters(object runtimeSerialNumber) => default;
    public Rhino.UI.EdgeSofteningParameters EdgeSofteningParameters(uint runtimeSerialNumber) => default;
    public Rhino.UI.CurvePipingParameters CurvePipingParameters(uint runtimeSerialNumber) => default;

    public void Dispose() { }
  }
}
