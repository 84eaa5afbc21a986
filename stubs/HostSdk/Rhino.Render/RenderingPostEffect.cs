// Stand-in for the host SDK's RenderingPostEffect: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderingPostEffect
  {
    public bool On { get; set; }
    public Guid Id { get; set; }
    public string Name { get; set; }
  }
}
