/*
 * No member here uses its arguments. The array-filling getters leave the passed SimpleArrayInt as
 * given, and GetMappingChanNameAndType, by object id or by int item, leaves its ref strings
 * unchanged. Both bool queries return false.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class TextureMapping_Channels
  {
    public void SetChannelSelection(Rhino.Runtime.InteropWrappers.SimpleArrayInt array) { }
    public void GetChannelSelection(Rhino.Runtime.InteropWrappers.SimpleArrayInt array) { }
    public void GetMappingChanNameAndType(object id, ref string chan, ref string name, ref string type) { }

    public void GetMappingChanNameAndType(int item, ref string chan, ref string name, ref string type) { }
    public void GetChannelDisplayList(Rhino.Runtime.InteropWrappers.SimpleArrayInt list) { }
    public void SetUsingMultipleMappingChannels(bool value) { }
    public bool UsingMultipleMappingChannels() => default;
    public bool EnableMultipleMappingChannels() => default;
  }
}
