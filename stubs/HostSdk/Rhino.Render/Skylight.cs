// Stand-in for the host SDK's Skylight: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class Skylight
  {
    public bool CustomEnvironmentOn { get; set; }
    public bool Enabled { get; set; }
  }
}
