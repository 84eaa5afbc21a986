// Stand-in for the host SDK's display material: colours, transparency, textures by use and, once asked for, its
// physically based values; all kept as set.
using System;
using System.Collections.Generic;
using Rhino.Render;

namespace Rhino.DocObjects
{
  public class Material
  {
    readonly Dictionary<TextureType, Texture> m_textures = new Dictionary<TextureType, Texture>();

    public string Name { get; set; }

    public Guid RenderMaterialInstanceId { get; set; }

    public System.Drawing.Color DiffuseColor { get; set; } = System.Drawing.Color.White;

    public System.Drawing.Color EmissionColor { get; set; } = System.Drawing.Color.Black;

    public System.Drawing.Color ReflectionColor { get; set; } = System.Drawing.Color.White;

    public System.Drawing.Color PreviewColor => DiffuseColor;

    public double Transparency { get; set; }

    public double Reflectivity { get; set; }

    public bool FresnelReflections { get; set; }

    public bool AlphaTransparency { get; set; }

    public bool IsPhysicallyBased => PhysicallyBased != null;

    /// <summary>The physically based values; null until ToPhysicallyBased makes them.</summary>
    public PhysicallyBasedMaterial PhysicallyBased { get; private set; }

    public void ToPhysicallyBased()
    {
      if (PhysicallyBased == null)
        PhysicallyBased = new PhysicallyBasedMaterial(this) { BaseColor = new Display.Color4f(DiffuseColor), Opacity = 1.0 - Transparency };
    }

    public Texture GetTexture(TextureType which) => m_textures.TryGetValue(which, out var texture) ? texture : null;

    public bool SetTexture(Texture texture, TextureType which)
    {
      if (texture == null)
        return m_textures.Remove(which);
      m_textures[which] = texture;
      return true;
    }

    public IntPtr ConstPointer() => IntPtr.Zero;

    /// <summary>The host's material for objects that have none of their own.</summary>
    public static Material DefaultMaterial { get; } = new Material { Name = "Default" };

    RenderMaterial m_render_material;

    /// <summary>The render material of this material: a basic material made from it when first asked for.</summary>
    public RenderMaterial RenderMaterial => m_render_material ?? (m_render_material = RenderMaterial.CreateBasicMaterial(this, null));

    public bool IsSystemComponent { get; set; }
  }
}
