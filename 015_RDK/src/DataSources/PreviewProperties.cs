using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  /// <summary>
  /// The preview properties data source a controller holds: how the previews of the contents it edits are made
  /// (geometry, size, rotation, background, lighting, the environment of a custom background). The host's native side
  /// keeps them for each content; this reads and writes them through the data source's native pointer. A value the
  /// contents don't share reads as -1 (no choice of its kind; an angle out of 0..360 shows "Varies").
  /// </summary>
  internal class PreviewProperties
  {
    public enum RotationTypes
    {
      Camera,
      Object,
    }
    public enum Geometries
    {
      Scene,
      Plane,
      Torus,
      Pyramid,
      Cone,
      Cube,
      Sphere,
    }

    readonly IntPtr m_cpp;

    public PreviewProperties(IntPtr pPreviewProperties)
    {
      m_cpp = pPreviewProperties;
    }

    double Value(UnsafeNativeMethods.PreviewProperty property) => UnsafeNativeMethods.RdkPreviewProperties_Value(m_cpp, property);

    void SetValue(UnsafeNativeMethods.PreviewProperty property, double value) => UnsafeNativeMethods.RdkPreviewProperties_SetValue(m_cpp, property, value);

    bool IsEnabled(UnsafeNativeMethods.PreviewProperty property, int value) => UnsafeNativeMethods.RdkPreviewProperties_IsEnabled(m_cpp, property, value);

    public void SetSize(double d) => SetValue(UnsafeNativeMethods.PreviewProperty.Size, d);

    public double Size() => Value(UnsafeNativeMethods.PreviewProperty.Size);

    public bool IsLightingEnabled(Rhino.Render.Lightings l) => IsEnabled(UnsafeNativeMethods.PreviewProperty.Lighting, (int)l);

    public bool IsGeometryEnabled(object g) => IsEnabled(UnsafeNativeMethods.PreviewProperty.Geometry, (int)g);

    public bool IsBackgroundEnabled(Rhino.UI.Controls.Backgrounds b) => IsEnabled(UnsafeNativeMethods.PreviewProperty.Background, (int)b);

    /// <summary>Defaults are saved from the contents' shared values: there must be contents.</summary>
    public bool IsSaveAsDefaultsEnabled() => UnsafeNativeMethods.RdkPreviewProperties_ContentCount(m_cpp) > 0;

    public void SetEnvironmentInstanceId(Guid uuid) => UnsafeNativeMethods.RdkPreviewProperties_SetEnvironment(m_cpp, uuid);

    /// <summary>The environments the contents' previews show on a custom background (each once).</summary>
    public void GetEnvironments(Rhino.Render.RenderContentCollection collection) => UnsafeNativeMethods.RdkPreviewProperties_Environments(m_cpp, collection);

    public bool LoadFromDefaults() => UnsafeNativeMethods.RdkPreviewProperties_LoadFromDefaults(m_cpp);

    public bool SaveAsDefaults() => UnsafeNativeMethods.RdkPreviewProperties_SaveAsDefaults(m_cpp);

    public void SetLighting(Rhino.Render.Lightings l) => SetValue(UnsafeNativeMethods.PreviewProperty.Lighting, (int)l);

    public Rhino.Render.Lightings Lighting() => (Rhino.Render.Lightings)(int)Value(UnsafeNativeMethods.PreviewProperty.Lighting);

    public void SetBackground(Rhino.UI.Controls.Backgrounds b) => SetValue(UnsafeNativeMethods.PreviewProperty.Background, (int)b);

    /// <summary>The environment control picks the environment of a custom background.</summary>
    public bool IsEnvCtrlEnabled() => Background() == Rhino.UI.Controls.Backgrounds.Custom;

    public Rhino.UI.Controls.Backgrounds Background() => (Rhino.UI.Controls.Backgrounds)(int)Value(UnsafeNativeMethods.PreviewProperty.Background);

    public void SetRotationYDegrees(double d) => SetValue(UnsafeNativeMethods.PreviewProperty.RotationY, d);

    public double RotationYDegrees() => Value(UnsafeNativeMethods.PreviewProperty.RotationY);

    public void SetRotationXDegrees(double d) => SetValue(UnsafeNativeMethods.PreviewProperty.RotationX, d);

    public double RotationXDegrees() => Value(UnsafeNativeMethods.PreviewProperty.RotationX);

    public void SetRotationType(object r) => SetValue(UnsafeNativeMethods.PreviewProperty.RotationType, (int)r);

    public RDK.DataSources.PreviewProperties.RotationTypes RotationType() => (RotationTypes)(int)Value(UnsafeNativeMethods.PreviewProperty.RotationType);

    public void SetGeometry(RDK.DataSources.PreviewProperties.Geometries g) => SetValue(UnsafeNativeMethods.PreviewProperty.Geometry, (int)g);

    public RDK.DataSources.PreviewProperties.Geometries Geometry() => (Geometries)(int)Value(UnsafeNativeMethods.PreviewProperty.Geometry);
  }
}
