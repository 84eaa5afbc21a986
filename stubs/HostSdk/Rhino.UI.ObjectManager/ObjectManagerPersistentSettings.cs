// Stand-in for the host SDK's ObjectManagerPersistentSettings: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.UI.ObjectManager
{
  public class ObjectManagerPersistentSettings
  {
    public void SaveToSettings() { }
    public Eto.Forms.ContextMenu ContextMenu() => default;
    public int Size { get; set; }
    public void ReadFromSettings() { }
  }
}
