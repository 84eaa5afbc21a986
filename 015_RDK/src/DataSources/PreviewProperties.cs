using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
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

    public void SetSize(double d) { }

    public double Size() => default;

    public bool IsLightingEnabled(Rhino.Render.Lightings l) => default;

    public bool IsGeometryEnabled(object g) => default;

    public bool IsBackgroundEnabled(Rhino.UI.Controls.Backgrounds b) => default;

    public bool IsSaveAsDefaultsEnabled() => default;

    public void SetEnvironmentInstanceId(Guid uuid) { }

    public void GetEnvironments(Rhino.Render.RenderContentCollection collection) { }

    public bool LoadFromDefaults() => default;

    public bool SaveAsDefaults() => default;

    public void SetLighting(Rhino.Render.Lightings l) { }

    public Rhino.Render.Lightings Lighting() => default;

    public void SetBackground(Rhino.UI.Controls.Backgrounds b) { }

    public bool IsEnvCtrlEnabled() => default;

    public Rhino.UI.Controls.Backgrounds Background() => default;

    public void SetRotationYDegrees(double d) { }

    public double RotationYDegrees() => default;

    public void SetRotationXDegrees(double d) { }

    public double RotationXDegrees() => default;

    public void SetRotationType(object r) { }

    public RDK.DataSources.PreviewProperties.RotationTypes RotationType() => default;

    public void SetGeometry(RDK.DataSources.PreviewProperties.Geometries g) { }

    public RDK.DataSources.PreviewProperties.Geometries Geometry() => default;
  }
}
