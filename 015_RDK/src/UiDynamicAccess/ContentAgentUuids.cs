using System;
using System.Collections.Generic;

namespace RDK.UiDynamicAccess
{
  internal static class ContentAgentUuids
  {
    public static Guid uuidTextureAdjustmentTextureType { get; set; }
    public static object uuidHDRTextureType { get; set; }
    public static object uuidBitmapTextureType { get; set; }
  }
}
