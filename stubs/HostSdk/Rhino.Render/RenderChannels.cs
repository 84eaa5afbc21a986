// Stand-in for the host SDK's RenderChannels: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderChannels
  {
    public enum Modes
    {
      Custom,
      Automatic,
    }

    public Guid[] CustomList { get; set; }

    public Rhino.Render.RenderChannels.Modes Mode { get; set; }
  }
}
