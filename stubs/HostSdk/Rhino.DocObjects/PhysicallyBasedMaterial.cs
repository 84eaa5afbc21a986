// Stand-in for the host SDK's physically based part of a display material: its channel values, kept as set.
using Rhino.Display;

namespace Rhino.DocObjects
{
  public class PhysicallyBasedMaterial
  {
    readonly Material m_material;

    internal PhysicallyBasedMaterial(Material material) { m_material = material; }

    /// <summary>Sets the material's legacy values from the physically based ones: diffuse from the base colour,
    /// transparency from the opacity, emission from the emission colour.</summary>
    public void SynchronizeLegacyMaterial()
    {
      m_material.DiffuseColor = BaseColor.AsSystemColor();
      m_material.Transparency = 1.0 - Opacity;
      m_material.EmissionColor = Emission.AsSystemColor();
    }

    public Color4f BaseColor { get; set; } = Color4f.White;

    public double Subsurface { get; set; }

    public Color4f SubsurfaceScatteringColor { get; set; } = Color4f.White;

    public double SubsurfaceScatteringRadius { get; set; }

    public double Metallic { get; set; }

    public double Specular { get; set; } = 0.5;

    public double SpecularTint { get; set; }

    public double Roughness { get; set; } = 0.5;

    public double Anisotropic { get; set; }

    public double AnisotropicRotation { get; set; }

    public double Sheen { get; set; }

    public double SheenTint { get; set; }

    public double Clearcoat { get; set; }

    public double ClearcoatRoughness { get; set; }

    public double OpacityIOR { get; set; } = 1.52;

    public double Opacity { get; set; } = 1;

    public double OpacityRoughness { get; set; }

    public double Alpha { get; set; } = 1;

    public Color4f Emission { get; set; } = Color4f.Black;
  }
}
