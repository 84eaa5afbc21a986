using System;
using System.Drawing;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;

namespace RDK.ContentDefinitions
{
  /// <summary>
  /// Base for the bump textures: each subclass supplies only its built-in icon id, and the icon
  /// drawing is shared here.
  /// </summary>
  public abstract class SimpleBumpTexture : RenderTexture
  {
    // Subclass needs to return a built-in dib icon id (RhinoDib icon)
    protected abstract uint IconId();

    public override bool VirtualIcon(Size size, out Bitmap bitmap)
    {
      // Use  built-in RDK icons
      IntPtr dib = UnsafeNativeMethods.CRhinoDib_New();
      // If no native dib could be allocated, report failure with no bitmap.
      if (dib == IntPtr.Zero)
      {
        bitmap = null;
        return false;
      }

      bool success = UnsafeNativeMethods.Rdk_Globals_RhRdkDibIcon(IconId(), size.Width, size.Height, dib);
      bitmap = RhinoDib.ToBitmap(dib, true);
      return success;
    }

  }
}
