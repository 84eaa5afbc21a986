/*
 * Values run from 0 to 4 implicitly rather than as bits, so 1 | 2 gives 3, OSC_OnlyObjects.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal enum TextureMapping_OSCFlags
  {
    OSC_ObjectsWithScreenTextures,
    OSC_ObjectsWithEmapTextures,
    OSC_ObjectsWithWCSTextures,
    OSC_OnlyObjects,
    OSC_MappingWidget,
  }
}
