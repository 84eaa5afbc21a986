// Stand-in for the host SDK's ParameterNames: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public static class ParameterNames
  {
    public static class PhysicallyBased
    {
      public const string BaseColor = "BaseColor";
      public const string SubsurfaceScatteringColor = "SubsurfaceScatteringColor";
      public const string Emission = "Emission";
      public const string Bump = "Bump";
      public const string ClearcoatBump = "ClearcoatBump";
      public const string Metallic = "Metallic";
      public const string Subsurface = "Subsurface";
      public const string SubsurfaceScatteringRadius = "SubsurfaceScatteringRadius";
      public const string Specular = "Specular";
      public const string SpecularTint = "SpecularTint";
      public const string Roughness = "Roughness";
      public const string Anisotropic = "Anisotropic";
      public const string AnisotropicRotation = "AnisotropicRotation";
      public const string Sheen = "Sheen";
      public const string SheenTint = "SheenTint";
      public const string Clearcoat = "Clearcoat";
      public const string ClearcoatRoughness = "ClearcoatRoughness";
      public const string Opacity = "Opacity";
      public const string OpacityIor = "OpacityIor";
      public const string OpacityRoughness = "OpacityRoughness";
      public const string Alpha = "Alpha";
      public const string AmbientOcclusion = "AmbientOcclusion";
      public const string Displacement = "Displacement";
    }
  }
}
