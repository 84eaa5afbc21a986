// Stand-in for the host SDK's TextureType: the members the rendering-kit UI part calls.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public enum TextureType
  {
    PBR_Alpha,
    Bump,
    PBR_SubsurfaceScatteringRadius,
    PBR_SubsurfaceScattering,
    PBR_Subsurface,
    PBR_SheenTint,
    PBR_Sheen,
    PBR_Roughness,
    PBR_OpacityRoughness,
    PBR_OpacityIor,
    Transparency,
    PBR_SpecularTint,
    PBR_Specular,
    PBR_Metallic,
    PBR_Emission,
    PBR_Displacement,
    PBR_ClearcoatRoughness,
    PBR_ClearcoatBump,
    PBR_Clearcoat,
    PBR_Anisotropic_Rotation,
    PBR_Anisotropic,
    PBR_AmbientOcclusion,
    Bitmap,
  }
}
