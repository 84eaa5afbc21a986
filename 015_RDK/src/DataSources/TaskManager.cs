/*
 * Find returns the default UICommand value for every id it is given.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class TaskManager
  {
    public Rhino.Render.UICommands.UICommand Find(Guid uuidTaskModeGrid) => default;
  }
}
