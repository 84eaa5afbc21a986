// Stand-in for the host SDK's UndoRedo: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class UndoRedo
  {
    public static event EventHandler<Rhino.Render.RenderPropertyChangedEvent> UndoRedoEndedChanged;
  }
}
