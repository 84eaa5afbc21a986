/*
 * GetCommands returns a new UserInterfaceCommandArray on each call. The other members do nothing
 * or return defaults, so ObjectSelectionContains gives OSC_ObjectsWithScreenTextures (0).
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class TextureMapping
  {
    public RDK.DataSources.TextureMapping_OSCFlags ObjectSelectionContains() => default;
    public void EditChannel_Execute(int chid, string newName) { }
    public void EditChannel_SetOn(bool value) { }
    public bool EditChannel_On() => default;
    public void SetObjectSelection(Rhino.DocObjects.RhinoObject[] objs) { }
    public UserInterfaceCommandArray GetCommands() => new UserInterfaceCommandArray();
  }
}
