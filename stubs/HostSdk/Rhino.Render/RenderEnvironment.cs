// Stand-in for the host SDK's RenderEnvironment: a render content of the environment kind.
using System;

namespace Rhino.Render
{
  public class RenderEnvironment : RenderContent
  {
    public static RenderEnvironment NewBasicEnvironment(SimulatedEnvironment environment) => null;

    public object Document { get; set; }
  }
}
