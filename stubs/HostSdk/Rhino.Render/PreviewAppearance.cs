// Stand-in for the host SDK's PreviewAppearance: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class PreviewAppearance : IDisposable
  {
    public object SceneScale { get; set; }
    /// <summary>
    /// Duplicate gives null and every getter here gives null or zero, and each setter, ToMetaData
    /// and FromMetaData does nothing, so no appearance state is ever kept. The SDK's class wraps a
    /// native preview appearance and reads and writes it.
    /// </summary>
    public Rhino.Render.PreviewAppearance Duplicate() => default;
    public void Dispose() { }
    public int Scale { get; set; }
    public object MetaData { get; set; }
    public void ToMetaData() { }

    public void ToMetaData(Rhino.Render.MetaDataProxy md) { }
    public void FromMetaData(object md) { }

    public void FromMetaData(Rhino.Render.DataSources.MetaData md) { }
    public object RotationType() => default;
    public object Lighting() => default;
    public object Background() => default;
    public object Geometry() => default;
    public void SetRotationY(double arg0) { }
    public double RotationY() => default;
    public void SetRotationX(double arg0) { }
    public double RotationX() => default;
    public object CppPointer { get; set; }
    public PreviewAppearance(object cppPointer) { }
  }
}
