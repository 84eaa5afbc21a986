/*
 * Unknown is 0, so an unset texture space reads as Unknown.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal enum TextureMapping_TexSpaces
  {
    Unknown,
    Varies,
    Divided,
    Single,
  }
}
