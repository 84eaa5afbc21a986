/*
 * Every getter returns a default and every setter does nothing, so a value that is set is never
 * read back. For example, after SetXyzSize, XyzSize still yields Point3d(0, 0, 0).
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class TextureMapping_Mappings
  {
    /// <summary>
    /// Both counts are 0, so code looping over mappings runs no iterations.
    /// </summary>
    public int CountMappings() => default;
    public int NumMappingWidgets() => default;
    /// <summary>
    /// The Variant getters return the default Variant value.
    /// </summary>
    public Rhino.Render.Variant CustomName() => default;
    public void SetLockUvwRepeatOn(bool b) { }
    public Rhino.Render.Variant LockUvwRepeatOn() => default;
    public void SetUvwRotation(Rhino.Geometry.Point3d point) { }
    /// <summary>
    /// The out getters must assign, so each writes the default Point3d, the origin.
    /// </summary>
    public void UvwRotation(out Rhino.Geometry.Point3d point) { point = default; }
    public void SetUvwRepeat(Rhino.Geometry.Point3d point) { }
    public void UvwRepeat(out Rhino.Geometry.Point3d point) { point = default; }
    public void SetUvwOffset(Rhino.Geometry.Point3d point) { }
    public void UvwOffset(out Rhino.Geometry.Point3d point) { point = default; }
    public void SetLockXyzSizeOn(bool b) { }
    public Rhino.Render.Variant LockXyzSizeOn() => default;
    public void SetXyzSize(Rhino.Geometry.Point3d point) { }
    public void XyzSize(out Rhino.Geometry.Point3d point) { point = default; }
    public void SetXyzRotation(Rhino.Geometry.Point3d point) { }
    public void XyzRotation(out Rhino.Geometry.Point3d point) { point = default; }
    public void SetXyzPosition(Rhino.Geometry.Point3d point) { }
    public void XyzPosition(out Rhino.Geometry.Point3d point) { point = default; }
    /// <summary>
    /// The enum getters return member 0: Unknown for texture space, projection and type.
    /// </summary>
    public RDK.DataSources.TextureMapping_TexSpaces TextureSpace() => default;
    public void SetTextureSpace(RDK.DataSources.TextureMapping_TexSpaces value) { }
    public RDK.DataSources.TextureMapping_Projs Projection() => default;
    public void SetProjection(RDK.DataSources.TextureMapping_Projs value) { }
    public RDK.DataSources.TextureMapping_Types Type() => default;
    public void SetType(RDK.DataSources.TextureMapping_Types value) { }
    public Rhino.Render.Variant Name() => default;
    public void SetName(string value) { }
  }
}
