// Stand-in for the host SDK's RdkObjectManagerListener: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class RdkObjectManagerListener
  {
    public static event EventHandler<Rhino.Render.ObjectManagerItemEventArgs> DataChanged;
    public static event EventHandler<Rhino.Render.ObjectManagerItemEventArgs> ItemChanged;
    public static event EventHandler<Rhino.Render.ObjectManagerItemEventArgs> ItemDeleted;
    public static event EventHandler<Rhino.Render.ObjectManagerItemEventArgs> ItemAdded;
  }
}
