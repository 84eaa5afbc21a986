// Stand-in for the host SDK's RenderMaterial: a render content of the material kind, with its standard texture slots.
using System;
using System.Linq;

namespace Rhino.Render
{
  public class RenderMaterial : RenderContent
  {
    public enum StandardChildSlots
    {
      None = 0,
      Diffuse = 1,
      Transparency = 2,
      Bump = 3,
      Environment = 4,
      PbrBaseColor = 100,
      PbrSubsurface,
      PbrSubsurfaceScattering,
      PbrSubsurfaceScatteringRadius,
      PbrMetallic,
      PbrSpecular,
      PbrSpecularTint,
      PbrRoughness,
      PbrAnisotropic,
      PbrAnisotropicRotation,
      PbrSheen,
      PbrSheenTint,
      PbrClearcoat,
      PbrClearcoatRoughness,
      PbrOpacityIor,
      PbrOpacityRoughness,
      PbrEmission,
      PbrAmbientOcclusion,
      PbrDisplacement,
      Pbr_Displacement = PbrDisplacement,
      PbrClearcoatBump,
      PbrAlpha,
      PbrTransparency,
      PbrBump,
    }

    public enum ChildSlotUsage
    {
      None,
      DiffuseColor,
      TransparencyColor,
      EnvironmentColor,
      EmissionColor,
    }

    /// <summary>The child slot name of a standard slot: a physically based slot is named as its field ("BaseColor"),
    /// the others by their name in lower case ("diffuse").</summary>
    public string TextureChildSlotName(StandardChildSlots slot)
    {
      if (!Enum.IsDefined(typeof(StandardChildSlots), slot))
        return null;
      var name = slot.ToString();
      return name.StartsWith("Pbr") ? name.Substring(3).TrimStart('_') : name.ToLowerInvariant();
    }

    public RenderTexture GetTextureFromUsage(StandardChildSlots slot) => FindChild(TextureChildSlotName(slot) ?? "") as RenderTexture;

    public bool GetTextureOnFromUsage(StandardChildSlots slot) => ChildSlotOn(TextureChildSlotName(slot) ?? "");

    public double GetTextureAmountFromUsage(StandardChildSlots slot) => ChildSlotAmount(TextureChildSlotName(slot) ?? "");

    /// <summary>What a child slot's texture colours: the standard slot whose name it has, else nothing.</summary>
    public ChildSlotUsage TextureUsage(string childSlotName)
    {
      var slot = Enum.GetValues(typeof(StandardChildSlots)).Cast<StandardChildSlots>().FirstOrDefault(s => TextureChildSlotName(s) == childSlotName);
      switch (slot)
      {
        case StandardChildSlots.Diffuse: return ChildSlotUsage.DiffuseColor;
        case StandardChildSlots.Transparency: return ChildSlotUsage.TransparencyColor;
        case StandardChildSlots.Environment: return ChildSlotUsage.EnvironmentColor;
        case StandardChildSlots.PbrEmission: return ChildSlotUsage.EmissionColor;
        default: return ChildSlotUsage.None;
      }
    }

    /// <summary>The material simulated for display: a new one that SimulateMaterial fills in.</summary>
    public DocObjects.Material ToMaterial(RenderTexture.TextureGeneration tg)
    {
      var material = new DocObjects.Material();
      SimulateMaterial(ref material, tg);
      return material;
    }

    public virtual void SimulateMaterial(ref DocObjects.Material simulation, RenderTexture.TextureGeneration tg) { }

    /// <summary>Makes this the render material of the referenced object; false when it refers to none.</summary>
    public bool AssignTo(DocObjects.ObjRef objRef)
    {
      var obj = objRef?.Object();
      if (obj == null)
        return false;
      obj.RenderMaterial = this;
      return true;
    }

    /// <summary>A new material of the host's basic type with the display material's name and colour; in no document's table.</summary>
    public static RenderMaterial CreateBasicMaterial(DocObjects.Material material, RhinoDoc doc)
    {
      var basic = new RenderMaterial { BuiltInType = (ContentUuids.BasicMaterialType, "BasicMaterial"), Name = material?.Name };
      basic.Fields.AddTextured("diffuse", new Display.Color4f(material?.DiffuseColor ?? System.Drawing.Color.White), "Color", false);
      return basic;
    }
  }
}
