// Stand-in for the host SDK's RenderEnvironment: a render content of the environment kind.
using System;

namespace Rhino.Render
{
  public class RenderEnvironment : RenderContent
  {
    /// <summary>A new environment of the host's own basic type (not in any document).</summary>
    public static RenderEnvironment NewBasicEnvironment(SimulatedEnvironment environment) => new BasicEnvironment();

    /// <summary>The document the environment is in; null for one in none.</summary>
    public RhinoDoc Document => DocumentOwner;
  }
}
