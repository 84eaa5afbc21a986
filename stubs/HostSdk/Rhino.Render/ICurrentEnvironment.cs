// Stand-in for the host SDK's ICurrentEnvironment: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public interface ICurrentEnvironment
  {
    Rhino.Render.RenderEnvironment ForLighting { get; }
    Rhino.Render.RenderEnvironment ForReflectionAndRefraction { get; }
    Rhino.Render.RenderEnvironment ForBackground { get; }
  }
}
