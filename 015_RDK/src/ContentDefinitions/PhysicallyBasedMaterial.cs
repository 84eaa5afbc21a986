/*
 * Defines a render material that keeps its physically based parameters as named fields and child
 * texture slots, and turns them into a render hash, a simulated Material and unit-scaled values.
 * The constructor registers every field with its default and sets the starting child-slot amounts.
 * MatchData fills this material from an earlier one when content is swapped, copying values and
 * textures and switching on the "pbr-show-ui-*" flag for each slot it fills. GetParameter and
 * SimulateMaterial both apply the emission multiplier when reading emission, and SimulateMaterial
 * also pushes every texture channel into the Material. ConvertUnits rescales the length-based
 * values.
 */
using RDK.RenderContent;
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Render;
using System;
using System.Runtime.InteropServices;

namespace RDK.ContentDefinitions
{
  using RenderContent = Rhino.Render.RenderContent;
  // Set the physically based parameters for a material.
  [Guid("5A8D7B9B-CDC9-49DE-8C16-2EF64FB097AB")]
  [CustomRenderContent("", false, "General", false, false, false, IsElevated = true, IsBuiltIn = true)]
  public class PhysicallyBasedMaterial : PBRMaterialBase
  {
    /// <summary>
    /// Field name of the emission multiplier. GetParameter and SimulateMaterial scale the RGB of
    /// the emission color by this value when they read it.
    /// </summary>
    const string paramNameEmissionMultiplier = "emission-multiplier";
    /// <summary>
    /// Field name of a boolean that SimulateMaterial copies into Material.AlphaTransparency.
    /// </summary>
    const string paramNameAlphaTransparency = "alpha-transparency";

    public override string TypeName => Rhino.UI.Localization.LocalizeString("Physically Based", this, 1674);

    public override string TypeDescription => Rhino.UI.Localization.LocalizeString("Physically Based material - Disney BRDF 2012 specification plus additional channels.", this, 1676);

    public PhysicallyBasedMaterial()
    {
      // The base color is stored as a color field with showInUI false. Every other PBR scalar
      // below is a double field with showInUI true.
      AddColorField(ParameterNames.PhysicallyBased.BaseColor, new Color4f(0.98f, 0.98f, 0.98f, 1f), "Base color", showInUI: false);
      AddDoubleField(ParameterNames.PhysicallyBased.Subsurface, 0, "Subsurface", showInUI: true);
      // The radius UI range runs from 0 to 1e9. ConvertUnits rescales this value, so it is stored
      // in model units.
      AddDoubleField(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, 0, "Subsurface Scattering Radius", showInUI: true, uiMinimum: 0, uiMaximum: 1000000000);
      AddDoubleField(ParameterNames.PhysicallyBased.Metallic, 0, "Metallic", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Specular, 0.5, "Specular", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.SpecularTint, 0, "Specular Tint", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Roughness, 0.2, "Roughness", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Anisotropic, 0, "Anisotropic", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.AnisotropicRotation, 0, "Anisotropic Rotation", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Sheen, 0, "Sheen", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.SheenTint, 0, "Sheen Tint", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Clearcoat, 0, "Clearcoat", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.ClearcoatRoughness, 0, "Clearcoat Roughness", showInUI: true);
      // The index of refraction defaults to 1.52, while opacity defaults to 1, which is fully
      // opaque.
      AddDoubleField(ParameterNames.PhysicallyBased.OpacityIor, 1.52, "Opacity IOR", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Opacity, 1, "Opacity", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.OpacityRoughness, 0, "Opacity Roughness", showInUI: true);
      AddDoubleField(ParameterNames.PhysicallyBased.Alpha, 1.0, "Alpha", showInUI: true);

      // Emission defaults to black, so a new material emits nothing whatever the multiplier is.
      AddColorField(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, Color4f.White, "Subsurface Scattering Color", showInUI: false);
      AddColorField(ParameterNames.PhysicallyBased.Emission, Color4f.Black, "Emission", showInUI: false);
      // With a multiplier of 1.0, reading emission through GetParameter returns the stored color
      // unchanged.
      AddDoubleField(paramNameEmissionMultiplier, 1.0, "Emission Multiplier", showInUI: true);

      // Added with Fields.Add, so this field takes no UI range. Its value is true.
      Fields.Add(paramNameAlphaTransparency, true, "Alpha Transparency");
      AddDoubleField("pbr-ambient-occlusion", 1.0, "Ambient Occlusion", showInUI: true);
      // Bump and clearcoat bump are color fields whose UI range is -100 to 100, unlike the 0 to 1
      // style scalars above.
      AddColorField("pbr-bump", Color4f.Black, "Bump / Normal", showInUI: true, uiMinimum: -100, uiMaximum: 100);
      AddDoubleField("pbr-displacement", 0, "Displacement", showInUI: true, uiMinimum: -1000000000, uiMaximum: 1000000000);
      AddColorField("pbr-clearcoat-bump", Color4f.Black, "Clearcoat Bump / Normal", showInUI: true, uiMinimum: -100, uiMaximum: 100);

      // UI grouping flags, all false at first. MatchData sets a flag true whenever it puts a
      // texture into a slot of that group. CalculateRenderHash2 skips every field whose name
      // starts with "pbr-show-ui", so toggling them never changes the hash.
      Fields.Add("pbr-show-ui-basic-metalrough", false);
      Fields.Add("pbr-show-ui-subsurface", false);
      Fields.Add("pbr-show-ui-specularity", false);
      Fields.Add("pbr-show-ui-anisotropy", false);
      Fields.Add("pbr-show-ui-sheen", false);
      Fields.Add("pbr-show-ui-clearcoat", false);
      Fields.Add("pbr-show-ui-opacity", false);
      Fields.Add("pbr-show-ui-emission", false);
      Fields.Add("pbr-show-ui-bump-displacement", false);
      Fields.Add("pbr-show-ui-ambient-occlusion", false);

      // Starting child-slot amounts are 1.0 for the scattering radius, 0.1 for displacement and 30
      // for bump. ChangeContexts.Ignore is used because these are defaults set during
      // construction. ConvertUnits later rescales the first two.
      SetChildSlotAmount(ChildSlotNames.PhysicallyBased.SubsurfaceScatteringRadius, 1.0, Rhino.Render.RenderContent.ChangeContexts.Ignore);
      SetChildSlotAmount(ChildSlotNames.PhysicallyBased.Displacement, 0.1, Rhino.Render.RenderContent.ChangeContexts.Ignore);
      SetChildSlotAmount(ChildSlotNames.PhysicallyBased.Bump, 30, Rhino.Render.RenderContent.ChangeContexts.Ignore);

      // The first argument adds no styles. The second removes TextureSynthesis from the content's
      // styles.
      this.ModifyRenderContentStyles(RenderContentStyles.None, RenderContentStyles.TextureSynthesis);
    }

    /// <summary>
    /// Builds the render hash by folding field values into a CRC, starting from a fixed seed.
    /// Fields are visited in collection order, so the same values in a different field order give a
    /// different hash. Only double, Color4f and bool values count. Fields of any other type, and
    /// fields with null values, add nothing.
    /// </summary>
    protected override uint CalculateRenderHash2(CrcRenderHashFlags flags, string[] excludeParameterNames)
    {
      uint crc = 0x12341234;
      foreach (var field in Fields)
      {
        // The exclusion match ignores case, so "Metallic" excludes "metallic". The array must not
        // be null, because Array.Exists throws on a null array.
        if (Array.Exists(excludeParameterNames, s => s.Equals(field.Name, StringComparison.InvariantCultureIgnoreCase)))
          continue;

        // UI flags and ".gh-" fields are left out, so changing them never forces a re-render.
        if (field.Name.StartsWith("pbr-show-ui") || field.Name.StartsWith(".gh-"))
          continue;

        var obj = field.ValueAsObject();
        if (obj == null)
          continue;

        var t = obj.GetType();
        // A double contributes its value and also the on-state and amount of the child slot that
        // shares the field's name. Switching a texture slot on or off therefore changes the hash
        // even when the value stays the same.
        if (t == typeof(double))
        {
          var d = field.GetValue<double>();
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, d);
          var is_on = ChildSlotOn(field.Name);
          crc = RhinoMath.CRC32(crc, is_on ? 1 : 0);
          var amount = ChildSlotAmount(field.Name);
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, amount);
        }
        else if (t == typeof(Color4f))
        {
          // All four color channels are hashed, alpha included, followed by the same child-slot
          // on-state and amount as a double.
          var c = field.GetValue<Color4f>();
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, c.R);
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, c.G);
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, c.B);
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, c.A);
          var is_on = ChildSlotOn(field.Name);
          crc = RhinoMath.CRC32(crc, is_on ? 1 : 0);
          var amount = ChildSlotAmount(field.Name);
          crc = UnsafeNativeMethods.Rdk_DoubleCRC(crc, amount);
        }
        else if (t == typeof(bool))
        {
          // A boolean is folded in as 1 or 0 and has no child-slot data.
          var b = field.GetValue<bool>();
          crc = RhinoMath.CRC32(crc, b ? 1 : 0);
        }
      }
      return crc;
    }

    /// <summary>
    /// Fills this material from oldContent and always returns All. If oldContent is not a
    /// RenderMaterial, old_mat is null, so both the parameter copy and the texture loop are skipped
    /// and every field keeps its current value.
    /// </summary>
    public override Rhino.Render.RenderContent.MatchDataResult MatchData(Rhino.Render.RenderContent oldContent)
    {
      var old_mat = oldContent as RenderMaterial;
      if (old_mat != null)
      {
        // A source of the same type has each value read through GetParameter. The emission
        // multiplier is copied as a separate value.
        if (oldContent is PhysicallyBasedMaterial)
        {
          var pbr = oldContent as PhysicallyBasedMaterial;

          SetParameter(ParameterNames.PhysicallyBased.BaseColor, pbr.GetParameter(ParameterNames.PhysicallyBased.BaseColor));
          SetParameter(ParameterNames.PhysicallyBased.Subsurface, pbr.GetParameter(ParameterNames.PhysicallyBased.Subsurface));
          SetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, pbr.GetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius));
          SetParameter(ParameterNames.PhysicallyBased.Metallic, pbr.GetParameter(ParameterNames.PhysicallyBased.Metallic));
          SetParameter(ParameterNames.PhysicallyBased.Specular, pbr.GetParameter(ParameterNames.PhysicallyBased.Specular));
          SetParameter(ParameterNames.PhysicallyBased.SpecularTint, pbr.GetParameter(ParameterNames.PhysicallyBased.SpecularTint));
          SetParameter(ParameterNames.PhysicallyBased.Roughness, pbr.GetParameter(ParameterNames.PhysicallyBased.Roughness));
          SetParameter(ParameterNames.PhysicallyBased.Anisotropic, pbr.GetParameter(ParameterNames.PhysicallyBased.Anisotropic));
          SetParameter(ParameterNames.PhysicallyBased.AnisotropicRotation, pbr.GetParameter(ParameterNames.PhysicallyBased.AnisotropicRotation));
          SetParameter(ParameterNames.PhysicallyBased.Sheen, pbr.GetParameter(ParameterNames.PhysicallyBased.Sheen));
          SetParameter(ParameterNames.PhysicallyBased.SheenTint, pbr.GetParameter(ParameterNames.PhysicallyBased.SheenTint));
          SetParameter(ParameterNames.PhysicallyBased.Clearcoat, pbr.GetParameter(ParameterNames.PhysicallyBased.Clearcoat));
          SetParameter(ParameterNames.PhysicallyBased.ClearcoatRoughness, pbr.GetParameter(ParameterNames.PhysicallyBased.ClearcoatRoughness));
          SetParameter(ParameterNames.PhysicallyBased.OpacityIor, pbr.GetParameter(ParameterNames.PhysicallyBased.OpacityIor));
          SetParameter(ParameterNames.PhysicallyBased.Opacity, pbr.GetParameter(ParameterNames.PhysicallyBased.Opacity));
          SetParameter(ParameterNames.PhysicallyBased.OpacityRoughness, pbr.GetParameter(ParameterNames.PhysicallyBased.OpacityRoughness));
          SetParameter(ParameterNames.PhysicallyBased.Alpha, pbr.GetParameter(ParameterNames.PhysicallyBased.Alpha));
          SetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, pbr.GetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor));
          // Emission is read straight from Fields rather than through pbr.GetParameter. The
          // override on that call would return the color already scaled by the multiplier, and
          // copying the multiplier as well would then apply it twice.
          if (pbr.Fields.TryGetValue(ParameterNames.PhysicallyBased.Emission, out Color4f pbr_em))
            SetParameter(ParameterNames.PhysicallyBased.Emission, pbr_em);
          SetParameter(RdkPBRMaterialViewModel.EmissionMultiplierParamName, pbr.GetParameter(RdkPBRMaterialViewModel.EmissionMultiplierParamName));

        }
        else
        {
          // Any other material is first turned into a plain Material. Its PhysicallyBased section
          // is used if it has one, and the legacy properties are used if not.
          var rdk_mat = old_mat.ToMaterial(RenderTexture.TextureGeneration.Allow); // 'Allow' handles textures by simulating them.

          // Set the field values.
          if (rdk_mat.IsPhysicallyBased)
          {
            SetParameter(ParameterNames.PhysicallyBased.BaseColor, rdk_mat.PhysicallyBased.BaseColor);
            SetParameter(ParameterNames.PhysicallyBased.Subsurface, rdk_mat.PhysicallyBased.Subsurface);
            SetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, rdk_mat.PhysicallyBased.SubsurfaceScatteringRadius);
            SetParameter(ParameterNames.PhysicallyBased.Metallic, rdk_mat.PhysicallyBased.Metallic);
            SetParameter(ParameterNames.PhysicallyBased.Specular, rdk_mat.PhysicallyBased.Specular);
            SetParameter(ParameterNames.PhysicallyBased.SpecularTint, rdk_mat.PhysicallyBased.SpecularTint);
            SetParameter(ParameterNames.PhysicallyBased.Roughness, rdk_mat.PhysicallyBased.Roughness);
            SetParameter(ParameterNames.PhysicallyBased.Anisotropic, rdk_mat.PhysicallyBased.Anisotropic);
            SetParameter(ParameterNames.PhysicallyBased.AnisotropicRotation, rdk_mat.PhysicallyBased.AnisotropicRotation);
            SetParameter(ParameterNames.PhysicallyBased.Sheen, rdk_mat.PhysicallyBased.Sheen);
            SetParameter(ParameterNames.PhysicallyBased.SheenTint, rdk_mat.PhysicallyBased.SheenTint);
            SetParameter(ParameterNames.PhysicallyBased.Clearcoat, rdk_mat.PhysicallyBased.Clearcoat);
            SetParameter(ParameterNames.PhysicallyBased.ClearcoatRoughness, rdk_mat.PhysicallyBased.ClearcoatRoughness);
            SetParameter(ParameterNames.PhysicallyBased.OpacityIor, rdk_mat.PhysicallyBased.OpacityIOR);
            SetParameter(ParameterNames.PhysicallyBased.Opacity, rdk_mat.PhysicallyBased.Opacity);
            SetParameter(ParameterNames.PhysicallyBased.OpacityRoughness, rdk_mat.PhysicallyBased.OpacityRoughness);
            SetParameter(ParameterNames.PhysicallyBased.Alpha, rdk_mat.PhysicallyBased.Alpha);
            SetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, rdk_mat.PhysicallyBased.SubsurfaceScatteringColor);
            SetParameter(ParameterNames.PhysicallyBased.Emission, rdk_mat.PhysicallyBased.Emission);
            // The emission color is taken as it stands, so the multiplier is set to 1.0 and the
            // effective emission matches the source.
            SetParameter(RdkPBRMaterialViewModel.EmissionMultiplierParamName, 1.0);
          }
          else
          {
            // A legacy material counts as metal only when it has no Fresnel reflections and its
            // reflectivity is above 0.9. For example, reflectivity 0.95 without Fresnel gives base
            // color = reflection color, metallic 1 and roughness 0.05. Reflectivity 0.5 gives base
            // color = diffuse color, metallic 0 and roughness 0.5. Parameters this branch does not
            // set keep their current values.
            var is_metal = !rdk_mat.FresnelReflections && rdk_mat.Reflectivity > 0.9;
            SetParameter(ParameterNames.PhysicallyBased.BaseColor, is_metal ? rdk_mat.ReflectionColor : rdk_mat.DiffuseColor);
            SetParameter(ParameterNames.PhysicallyBased.Metallic, is_metal ? 1.0 : 0.0);
            // Transparency 0.3 becomes opacity 0.7.
            SetParameter(ParameterNames.PhysicallyBased.Opacity, 1.0 - rdk_mat.Transparency);
            SetParameter(ParameterNames.PhysicallyBased.Emission, rdk_mat.EmissionColor);

            // Just a guess...
            SetParameter(ParameterNames.PhysicallyBased.Roughness, 1.0 - rdk_mat.Reflectivity);
          }
        }
      }

      // Now add in the textures...
      var slots = new slot_data[] {
        new slot_data(RenderMaterial.StandardChildSlots.PbrBaseColor,                     "pbr-show-ui-basic-metalrough",  TextureType.Bitmap),
        new slot_data(RenderMaterial.StandardChildSlots.PbrAmbientOcclusion,              "pbr-show-ui-ambient-occlusion", TextureType.PBR_AmbientOcclusion),
        new slot_data(RenderMaterial.StandardChildSlots.PbrAnisotropic,                   "pbr-show-ui-anisotropy",        TextureType.PBR_Anisotropic),
        new slot_data(RenderMaterial.StandardChildSlots.PbrAnisotropicRotation,           "pbr-show-ui-anisotropy",        TextureType.PBR_Anisotropic_Rotation),
        new slot_data(RenderMaterial.StandardChildSlots.PbrClearcoat,                     "pbr-show-ui-clearcoat",         TextureType.PBR_Clearcoat),
        new slot_data(RenderMaterial.StandardChildSlots.PbrClearcoatBump,                 "pbr-show-ui-clearcoat",         TextureType.PBR_ClearcoatBump),
        new slot_data(RenderMaterial.StandardChildSlots.PbrClearcoatRoughness,            "pbr-show-ui-clearcoat",         TextureType.PBR_ClearcoatRoughness),
        new slot_data(RenderMaterial.StandardChildSlots.PbrDisplacement,                  "pbr-show-ui-bump-displacement", TextureType.PBR_Displacement),
        new slot_data(RenderMaterial.StandardChildSlots.PbrEmission,                      "pbr-show-ui-emission",          TextureType.PBR_Emission),
        new slot_data(RenderMaterial.StandardChildSlots.PbrMetallic,                      "pbr-show-ui-basic-metalrough",  TextureType.PBR_Metallic),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSpecular,                      "pbr-show-ui-specularity",       TextureType.PBR_Specular),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSpecularTint,                  "pbr-show-ui-specularity",       TextureType.PBR_SpecularTint),
        new slot_data(RenderMaterial.StandardChildSlots.PbrTransparency,                  "pbr-show-ui-opacity",           TextureType.Transparency),
        new slot_data(RenderMaterial.StandardChildSlots.PbrOpacityIor,                    "pbr-show-ui-opacity",           TextureType.PBR_OpacityIor),
        new slot_data(RenderMaterial.StandardChildSlots.PbrOpacityRoughness,              "pbr-show-ui-opacity",           TextureType.PBR_OpacityRoughness),
        new slot_data(RenderMaterial.StandardChildSlots.PbrRoughness,                     "pbr-show-ui-basic-metalrough",  TextureType.PBR_Roughness),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSheen,                         "pbr-show-ui-sheen",             TextureType.PBR_Sheen),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSheenTint,                     "pbr-show-ui-sheen",             TextureType.PBR_SheenTint),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSubsurface,                    "pbr-show-ui-subsurface",        TextureType.PBR_Subsurface),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSubsurfaceScattering,          "pbr-show-ui-subsurface",        TextureType.PBR_SubsurfaceScattering),
        new slot_data(RenderMaterial.StandardChildSlots.PbrSubsurfaceScatteringRadius,    "pbr-show-ui-subsurface",        TextureType.PBR_SubsurfaceScatteringRadius),
        new slot_data(RenderMaterial.StandardChildSlots.PbrBump,                          "pbr-show-ui-bump-displacement", TextureType.Bump),
        new slot_data(RenderMaterial.StandardChildSlots.PbrAlpha,                         "pbr-show-ui-opacity",           TextureType.PBR_Alpha),
      };

      // Each slot is filled from the old material's render texture in that slot when one exists.
      // Otherwise it falls back to the texture of the simulated Material for the slot's
      // TextureType. Slots where neither exists are left as they were.
      if (old_mat != null)
      foreach (var slot in slots)
      {
        // The channel name from the standard slot is the child-slot name used by every SetChild
        // and SetChildSlot call below.
        var channel_name = TextureChildSlotName(slot.slot);
        var rc_tex = old_mat.GetTextureFromUsage(slot.slot);
        if (rc_tex != null)
        {
          // Great, good. Just copy it in.
          SetChild(rc_tex.MakeCopy(), channel_name);
          var tex_on = old_mat.GetTextureOnFromUsage(slot.slot);
          SetChildSlotOn(channel_name, tex_on, Rhino.Render.RenderContent.ChangeContexts.Program);
          var tex_amount = old_mat.GetTextureAmountFromUsage(slot.slot);
          SetChildSlotAmount(channel_name, tex_amount, Rhino.Render.RenderContent.ChangeContexts.Program);
          // Sets the matching "pbr-show-ui-*" flag true. Several slots share one flag, so any
          // texture in the group sets it.
          SetParameter(slot.category, true);
        }
        else
        {
          // No RC version, so currently using DRDK version.
          // Mutate the DRDK version to an RC version and set that instead.
          var drdk_mat = old_mat.ToMaterial(RenderTexture.TextureGeneration.Allow);
          var drdk_tex = drdk_mat.GetTexture(slot.tt);
          if (drdk_tex != null)
          {
            var tex = new SimulatedTexture(DocumentAssoc, drdk_tex);
            if (tex != null)
            {
              // The simulated texture is wrapped as a new bitmap render texture in this material's
              // document.
              SetChild(RenderTexture.NewBitmapTexture(tex, DocumentAssoc), channel_name);

              // Now set the additional parameters that RC needs...
              SetChildSlotOn(channel_name, drdk_tex.Enabled, Rhino.Render.RenderContent.ChangeContexts.Program);
              // Only the first alpha-blend value is used, scaled by 100 to give the slot amount.
              // For example, a1 = 0.5 becomes 50. The other outputs are ignored.
              double a1 = 1.0, a2, u1, u2, v1;
              drdk_tex.GetAlphaBlendValues(out a1, out a2, out u1, out u2, out v1);
              SetChildSlotAmount(channel_name, a1 * 100.0, Rhino.Render.RenderContent.ChangeContexts.Program);

              // This gets the UI onto the correct tabs based on the parameter being set.
              SetParameter(slot.category, true);
            }
          }
        }
      }

      return Rhino.Render.RenderContent.MatchDataResult.All;
    }

    // Override GetParameter so we can do on-the-fly emission multiplier.
    public override object GetParameter(string name)
    {
      if (name == ParameterNames.PhysicallyBased.Emission)
      {
        if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Emission, out Color4f em) && 
            Fields.TryGetValue(paramNameEmissionMultiplier, out double mult))
        {
          var _mult = (float)mult;
          var _r = em.R * _mult;
          var _g = em.G * _mult;
          var _b = em.B * _mult;
          var _a = em.A;
          return new Color4f(_r, _g, _b, _a);
        }
      }

      return base.GetParameter(name);
    }

    /// <summary>
    /// The base class fills the Material first. The Material is then switched to physically based,
    /// and each PBR property is overwritten only if its field exists with the expected type.
    /// </summary>
    public override void SimulateMaterial(ref Material simulation, RenderTexture.TextureGeneration tg)
    {
      base.SimulateMaterial(ref simulation, tg);

      simulation.ToPhysicallyBased();
      var pbr = simulation.PhysicallyBased;

      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.BaseColor, out Color4f col))
        pbr.BaseColor = col;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, out col))
        pbr.SubsurfaceScatteringColor = col;
      // The raw emission color is stored here. The multiplier is applied further down, after all
      // scalars are copied.
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Emission, out col))
        pbr.Emission = col;

      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Subsurface, out double param))
        pbr.Subsurface = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, out param))
        pbr.SubsurfaceScatteringRadius = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Metallic, out param))
        pbr.Metallic = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Specular, out param))
        pbr.Specular = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.SpecularTint, out param))
        pbr.SpecularTint = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Roughness, out param))
        pbr.Roughness = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Anisotropic, out param))
        pbr.Anisotropic = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.AnisotropicRotation, out param))
        pbr.AnisotropicRotation = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Sheen, out param))
        pbr.Sheen = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.SheenTint, out param))
        pbr.SheenTint = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Clearcoat, out param))
        pbr.Clearcoat = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.ClearcoatRoughness, out param))
        pbr.ClearcoatRoughness = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.OpacityIor, out param))
        pbr.OpacityIOR = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Opacity, out param))
        pbr.Opacity = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.OpacityRoughness, out param))
        pbr.OpacityRoughness = param;
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.Alpha, out param))
        pbr.Alpha = param;

      // Emission multiplier.
      var mult = 1.0;
      // Scales the emission RGB by the multiplier in the same way GetParameter does, leaving alpha
      // alone. The same mult is later passed as the amount of the emission texture.
      if (Fields.TryGetValue(paramNameEmissionMultiplier, out mult))
      {
        var _mult = (float)mult;
        var _r = pbr.Emission.R * _mult;
        var _g = pbr.Emission.G * _mult;
        var _b = pbr.Emission.B * _mult;
        var _a = pbr.Emission.A;
        pbr.Emission = new Color4f(_r, _g, _b, _a);
      }

      // Alpha Transparency
      bool alpha = true;
      // The Material's AlphaTransparency is replaced only when the boolean field can be read.
      if (Fields.TryGetValue(paramNameAlphaTransparency, out alpha))
        simulation.AlphaTransparency = alpha;

      // With TextureGeneration.Skip no textures are added, and the Material keeps only the scalar
      // and color values.
      if (tg != RenderTexture.TextureGeneration.Skip)
      {
        // Each call adds this material's texture for one channel to the simulation. Every channel
        // except emission passes an amount of 1.0.
        AddTexture(simulation, TextureType.Bitmap, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_SubsurfaceScattering, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Emission, tg, false, mult);
        AddTexture(simulation, TextureType.PBR_SubsurfaceScatteringRadius, tg, false, 1.0);
        // The bump channels use the overload that names the field explicitly, "pbr-bump" and
        // "pbr-clearcoat-bump", because those are the color fields registered in the constructor.
        AddTexture(simulation, "pbr-bump", TextureType.Bump, tg, false, 1.0);
        AddTexture(simulation, "pbr-clearcoat-bump", TextureType.PBR_ClearcoatBump, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Subsurface, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Metallic, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Specular, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_SpecularTint, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Roughness, tg, false, 1.0);

        AddTexture(simulation, TextureType.PBR_Anisotropic, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Anisotropic_Rotation, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Sheen, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_SheenTint, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Clearcoat, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_ClearcoatRoughness, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_OpacityIor, tg, false, 1.0);
        AddTexture(simulation, TextureType.Transparency, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_OpacityRoughness, tg, false, 1.0);

        AddTexture(simulation, TextureType.PBR_AmbientOcclusion, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Displacement, tg, false, 1.0);
        AddTexture(simulation, TextureType.PBR_Alpha, tg, false, 1.0);
      }

      // Runs after every PBR value and texture has been set on the Material.
      pbr.SynchronizeLegacyMaterial();
    }

    /// <summary>
    /// Rescales length-based values by RhinoMath.UnitScale(from, to). For example, going from
    /// millimeters to meters gives a factor of 0.001, so a scattering radius of 5 becomes 0.005.
    /// </summary>
    public override void ConvertUnits(UnitSystem from, UnitSystem to)
    {
      base.ConvertUnits(from, to);

      // The radius field is scaled only if it can be read as a double. The two slot amounts below
      // are scaled whether or not it can.
      if (Fields.TryGetValue(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, out double scattering_radius))
      {
        scattering_radius *= RhinoMath.UnitScale(from, to);
        Fields.Set(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, scattering_radius);
      }
      
      // The scattering-radius and displacement slot amounts are scaled by the same factor, so a
      // displacement amount of 0.1 in millimeters becomes 0.0001 in meters.
      var scattering_radius_amount = ChildSlotAmount(ChildSlotNames.PhysicallyBased.SubsurfaceScatteringRadius);
      scattering_radius_amount *= RhinoMath.UnitScale(from, to);
      SetChildSlotAmount(ChildSlotNames.PhysicallyBased.SubsurfaceScatteringRadius, scattering_radius_amount, Rhino.Render.RenderContent.ChangeContexts.Program);

      var displacement_amount = ChildSlotAmount(ChildSlotNames.PhysicallyBased.Displacement);
      displacement_amount *= RhinoMath.UnitScale(from, to);
      SetChildSlotAmount(ChildSlotNames.PhysicallyBased.Displacement, displacement_amount, Rhino.Render.RenderContent.ChangeContexts.Program);
    }

    /// <summary>
    /// Only calls the base implementation and copies nothing of its own.
    /// </summary>
    protected override void OnMakeCopy(ref Rhino.Render.RenderContent newContent)
    {
      base.OnMakeCopy(ref newContent);
    }

    /// <summary>
    /// Links one standard child slot to the "pbr-show-ui-*" flag that MatchData sets when it fills
    /// that slot. It also holds the legacy TextureType used to fetch the fallback texture from a
    /// simulated Material.
    /// </summary>
    public class slot_data
    {
      /// <summary>
      /// Used by MatchData both to look up the old material's texture and to derive the child-slot
      /// name.
      /// </summary>
      public RenderMaterial.StandardChildSlots slot;
      /// <summary>
      /// Name of the boolean UI flag field that is set true when this slot receives a texture.
      /// </summary>
      public string category;
      /// <summary>
      /// Passed to Material.GetTexture on the fallback path when the old material has no render
      /// texture in the slot.
      /// </summary>
      public TextureType tt;
      public slot_data(RenderMaterial.StandardChildSlots _slot, string _category, TextureType _tt)
      {
        slot = _slot;
        category = _category;
        tt = _tt;
      }
    }
  }
}
