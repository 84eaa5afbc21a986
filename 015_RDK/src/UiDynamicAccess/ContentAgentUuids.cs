/*
 * Holds three render content type ids as settable static properties, each starting at the matching
 * value from Rhino's ContentUuids.
 */
using System;
using System.Collections.Generic;

namespace RDK.UiDynamicAccess
{
  internal static class ContentAgentUuids
  {
    public static Guid uuidTextureAdjustmentTextureType { get; set; } = Rhino.Render.ContentUuids.TextureAdjustmentTextureType;
    public static Guid uuidHDRTextureType { get; set; } = Rhino.Render.ContentUuids.HDRTextureType;
    public static Guid uuidBitmapTextureType { get; set; } = Rhino.Render.ContentUuids.BitmapTextureType;
  }
}
