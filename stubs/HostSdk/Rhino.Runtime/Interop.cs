// Stand-in for the host SDK's interop helpers: a managed object's "native pointer" is a handle back to it; this
// host has no macOS fonts, so a font has no NSFont. The legacy wrappers (MIROZO.OpenNURBS) hold copies of the geometry.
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

    /// <summary>A legacy wrapper holding a copy of the geometry; null for null.</summary>
    public static MIROZO.OpenNURBS.OnCurve ToOnCurve(Geometry.Curve curve) => curve == null ? null : new MIROZO.OpenNURBS.OnCurve(curve.DuplicateCurve());
    public static MIROZO.OpenNURBS.OnSurface ToOnSurface(Geometry.Surface surface) => surface == null ? null : new MIROZO.OpenNURBS.OnSurface((Geometry.Surface)surface.Duplicate());
    public static MIROZO.OpenNURBS.OnBrep ToOnBrep(Geometry.Brep brep) => brep == null ? null : new MIROZO.OpenNURBS.OnBrep(brep.DuplicateBrep());
    public static MIROZO.OpenNURBS.OnMesh ToOnMesh(Geometry.Mesh mesh) => mesh == null ? null : new MIROZO.OpenNURBS.OnMesh(mesh.DuplicateMesh());

    /// <summary>A copy of the geometry a legacy wrapper holds; null for null.</summary>
    public static Geometry.Curve FromOnCurve(MIROZO.OpenNURBS.IOnCurve curve) => (curve as MIROZO.OpenNURBS.OnCurve)?.m_curve.DuplicateCurve();
    public static Geometry.Surface FromOnSurface(MIROZO.OpenNURBS.IOnSurface surface) => (Geometry.Surface)(surface as MIROZO.OpenNURBS.OnSurface)?.m_surface.Duplicate();
    public static Geometry.Brep FromOnBrep(MIROZO.OpenNURBS.IOnBrep brep) => (brep as MIROZO.OpenNURBS.OnBrep)?.m_brep.DuplicateBrep();
    public static Geometry.Mesh FromOnMesh(MIROZO.OpenNURBS.IOnMesh mesh) => (mesh as MIROZO.OpenNURBS.OnMesh)?.m_mesh.DuplicateMesh();
  }
}
