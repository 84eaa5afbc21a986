// Stand-in for the host SDK's interop helpers: a managed object's "native pointer" is a handle back to it; this
// host has no macOS fonts, so a font has no NSFont.
using System;
using System.Runtime.InteropServices;

namespace Rhino.Runtime
{
  public static class Interop
  {
    public static IntPtr NativeNonConstPointer(Display.ViewCaptureSettings settings) =>
      settings == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(settings, GCHandleType.Weak));

    /// <summary>The object behind a pointer from NativeNonConstPointer.</summary>
    internal static object FromPointer(IntPtr pointer) => pointer == IntPtr.Zero ? null : GCHandle.FromIntPtr(pointer).Target;

    public static IntPtr NSFontFromFont(DocObjects.Font font) => IntPtr.Zero;

    public static IntPtr NativeGeometryConstPointer(Geometry.GeometryBase geometry) =>
      geometry == null ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(geometry, GCHandleType.Weak));

    /// <summary>The geometry behind a pointer from NativeGeometryConstPointer; null for any other.</summary>
    public static Geometry.GeometryBase CreateFromNativePointer(IntPtr pGeometry) => FromPointer(pGeometry) as Geometry.GeometryBase;
  }
}
