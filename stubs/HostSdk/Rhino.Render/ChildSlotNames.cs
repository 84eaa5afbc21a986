// Stand-in for the host SDK's ChildSlotNames: the names of the standard texture slots. A physically based slot is
// named as the field it textures.
using System;

namespace Rhino.Render
{
  public static class ChildSlotNames
  {
    public static class PhysicallyBased
    {
      public const string BaseColor = ParameterNames.PhysicallyBased.BaseColor;
      public const string Subsurface = ParameterNames.PhysicallyBased.Subsurface;
      public const string SubsurfaceScatteringColor = ParameterNames.PhysicallyBased.SubsurfaceScatteringColor;
      public const string SubsurfaceScatteringRadius = ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius;
      public const string Metallic = ParameterNames.PhysicallyBased.Metallic;
      public const string Specular = ParameterNames.PhysicallyBased.Specular;
      public const string SpecularTint = ParameterNames.PhysicallyBased.SpecularTint;
      public const string Roughness = ParameterNames.PhysicallyBased.Roughness;
      public const string Anisotropic = ParameterNames.PhysicallyBased.Anisotropic;
      public const string AnisotropicRotation = ParameterNames.PhysicallyBased.AnisotropicRotation;
      public const string Sheen = ParameterNames.PhysicallyBased.Sheen;
      public const string SheenTint = ParameterNames.PhysicallyBased.SheenTint;
      public const string Clearcoat = ParameterNames.PhysicallyBased.Clearcoat;
      public const string ClearcoatRoughness = ParameterNames.PhysicallyBased.ClearcoatRoughness;
      public const string ClearcoatBump = ParameterNames.PhysicallyBased.ClearcoatBump;
      public const string OpacityIor = ParameterNames.PhysicallyBased.OpacityIor;
      public const string Opacity = ParameterNames.PhysicallyBased.Opacity;
      public const string OpacityRoughness = ParameterNames.PhysicallyBased.OpacityRoughness;
      public const string Emission = ParameterNames.PhysicallyBased.Emission;
      public const string AmbientOcclusion = ParameterNames.PhysicallyBased.AmbientOcclusion;
      public const string Bump = ParameterNames.PhysicallyBased.Bump;
      public const string Displacement = ParameterNames.PhysicallyBased.Displacement;
      public const string Alpha = ParameterNames.PhysicallyBased.Alpha;

      /// <summary>The slot of a display texture type: the base colour for a bitmap, else the slot of its name.</summary>
      public static string FromTextureType(TextureType textureType)
      {
        if (textureType == TextureType.Bitmap)
          return BaseColor;
        var name = textureType.ToString();
        return name.StartsWith("PBR_") ? name.Substring(4).Replace("_", "") : name;
      }
    }
  }
}
