/*
 * Lazily builds one physically based material content the first time any default is read, copies
 * its parameter values into static fields, and serves later reads from those fields. Each public
 * property calls InitializeDefaultContent before returning its field, so callers need no setup
 * call and the order of property reads does not matter. The cached content also serves as the
 * initialized marker and is never cleared in this class. Numeric parameters arrive as objects and
 * are converted to double, and colors are read as Color4f and converted to Eto colors.
 */
#pragma warning disable 1591

using Rhino.Render;
using Rhino.UI;

namespace RDK
{
  namespace RenderContent
  {
    class PBRMaterialDefaultValues
    {
      /// <summary>
      /// Null until the first property read. Once it is set, every field below has been filled, and
      /// later reads skip initialization.
      /// </summary>
      static Rhino.Render.RenderContent m_default_value_content = null;
      /// <summary>
      /// The cached numeric defaults hold meaningful values only after InitializeDefaultContent has
      /// run. Each one is read from the parameter of the same name on the default content.
      /// </summary>
      static double m_metallic;
      static double m_subsurface;
      static double m_subsurface_scattering_radius;
      static double m_specular;
      static double m_specular_tint;
      static double m_roughness;
      static double m_anisotropic;
      static double m_anisotropic_roatation;
      static double m_sheen;
      static double m_sheen_tint;
      static double m_clearcoat;
      static double m_clearcoat_roughness;
      static double m_opacity;
      static double m_opacity_ior;
      static double m_opacity_roughness;
      static double m_ambient_ooclusion;
      static double m_displacement;
      static double m_emission_multiplier;
      static double m_alpha;
      /// <summary>
      /// This is the only boolean default. It is read as a bool from the alpha transparency field
      /// rather than through GetParameter.
      /// </summary>
      static bool m_alpha_transparency;
     
      /// <summary>
      /// The cached color defaults are converted from Color4f through a System.Drawing color into
      /// the Eto type that the properties return.
      /// </summary>
      static Eto.Drawing.Color m_subsurface_scattering_color;
      static Eto.Drawing.Color m_base_color;
      static Eto.Drawing.Color m_emissio_color;
      static Eto.Drawing.Color m_bump_color;
      static Eto.Drawing.Color m_clearcoat_bump_color;

      /// <summary>
      /// Like every property here, this one triggers one-time initialization and then returns the
      /// cached value. The first read of any property pays the cost of creating the content and
      /// reading all the defaults.
      /// </summary>
      public static double Metallic
      {
        get
        {
          InitializeDefaultContent();
          return m_metallic;
        }
      }

      public static double Subsurface
      {
        get
        {
          InitializeDefaultContent();
          return m_subsurface;
        }
      }

      public static double SubsurfaceScatteringRadius
      {
        get
        {
          InitializeDefaultContent();
          return m_subsurface_scattering_radius;
        }
      }

      public static double Specular
      {
        get
        {
          InitializeDefaultContent();
          return m_specular;
        }
      }

      public static double SpecularTint
      {
        get
        {
          InitializeDefaultContent();
          return m_specular_tint;
        }
      }

      public static double Roughness
      {
        get
        {
          InitializeDefaultContent();
          return m_roughness;
        }
      }

      public static double Anisotropic
      {
        get
        {
          InitializeDefaultContent();
          return m_anisotropic;
        }
      }

      public static double AnisotropicRotation
      {
        get
        {
          InitializeDefaultContent();
          return m_anisotropic_roatation;
        }
      }

      public static double Sheen
      {
        get
        {
          InitializeDefaultContent();
          return m_sheen;
        }
      }

      public static double SheenTint
      {
        get
        {
          InitializeDefaultContent();
          return m_sheen_tint;
        }
      }

      public static double Clearcoat
      {
        get
        {
          InitializeDefaultContent();
          return m_clearcoat;
        }
      }

      public static double ClearcoatRoughness
      {
        get
        {
          InitializeDefaultContent();
          return m_clearcoat_roughness;
        }
      }

      public static double OpacityIor
      {
        get
        {
          InitializeDefaultContent();
          return m_opacity_ior;
        }
      }

      public static double Opacity
      {
        get
        {
          InitializeDefaultContent();
          return m_opacity;
        }
      }

      public static double OpacityRoughness
      {
        get
        {
          InitializeDefaultContent();
          return m_opacity_roughness;
        }
      }

      public static double AmbientOcclusion
      {
        get
        {
          InitializeDefaultContent();
          return m_ambient_ooclusion;
        }
      }

      public static double Displacement
      {
        get
        {
          InitializeDefaultContent();
          return m_displacement;
        }
      }

      public static double EmissionMultiplier
      {
        get
        {
          InitializeDefaultContent();
          return m_emission_multiplier;
        }
      }

      /// <summary>
      /// The first read of this property, or of any other, also fills every other cached default.
      /// </summary>
      public static bool AlphaTransparency
      {
        get
        {
          InitializeDefaultContent();
          return m_alpha_transparency;
        }
      }

      public static double Alpha
      {
        get
        {
          InitializeDefaultContent();
          return m_alpha;
        }
      }

     
      public static Eto.Drawing.Color BaseColor
      {
        get
        {
          InitializeDefaultContent();
          return m_base_color;
        }
      }

      public static Eto.Drawing.Color SubsurfaceScatteringColor
      {
        get
        {
          InitializeDefaultContent();
          return m_subsurface_scattering_color;
        }
      }

      public static Eto.Drawing.Color Emission
      {
        get
        {
          InitializeDefaultContent();
          return m_emissio_color;
        }
      }

      public static Eto.Drawing.Color Bump
      {
        get
        {
          InitializeDefaultContent();
          return m_bump_color;
        }
      }

      public static Eto.Drawing.Color ClearcoatBump
      {
        get
        {
          InitializeDefaultContent();
          return m_clearcoat_bump_color;
        }
      }

 
      /// <summary>
      /// Its body runs only while the cached content is null, and it reads every default in one
      /// pass. The content is assigned first, so this method does not repeat the reads on later
      /// calls.
      /// </summary>
      static void InitializeDefaultContent()
      {
        if (m_default_value_content == null)
        {
          // A fresh PBR material is created through the RenderContent factory, and its parameter
          // values become the source of every default.
          m_default_value_content = Rhino.Render.RenderContent.NewRenderContent(Rhino.Render.ContentUuids.PhysicallyBasedMaterialType, typeof(RenderMaterial));

          // The TryGetValue result is ignored, so the out color is converted whatever the lookup
          // produced. The same color variable is reused for each color read below.
          m_default_value_content.Fields.TryGetValue(Rhino.Render.ParameterNames.PhysicallyBased.BaseColor, out Rhino.Display.Color4f color);
          // The color is converted to a System.Drawing color and then to an Eto color, matching
          // the type of the property.
          m_base_color = color.AsSystemColor().ToEto();

          // Reads the alpha transparency field as a bool to fill AlphaTransparency.
          m_default_value_content.Fields.TryGetValue(RdkPBRMaterialViewModel.AlphTransparencyParamName, out bool alpha);
          m_alpha_transparency = alpha;

          m_default_value_content.Fields.TryGetValue(Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, out color);
          m_subsurface_scattering_color = color.AsSystemColor().ToEto();

          m_default_value_content.Fields.TryGetValue(Rhino.Render.ParameterNames.PhysicallyBased.Emission, out color);
          m_emissio_color = color.AsSystemColor().ToEto();

          var vobject = m_default_value_content.GetParameter(RdkPBRMaterialViewModel.EmissionMultiplierParamName);
          m_emission_multiplier = System.Convert.ToDouble(vobject);

          m_default_value_content.Fields.TryGetValue(Rhino.Render.ParameterNames.PhysicallyBased.Bump, out color);
          m_bump_color = color.AsSystemColor().ToEto();

          m_default_value_content.Fields.TryGetValue(Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatBump, out color);
          m_clearcoat_bump_color = color.AsSystemColor().ToEto();

          // The remaining numeric defaults follow the same pattern: read one parameter, convert it
          // to double, and store it in its field.
          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Metallic);
          m_metallic = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Subsurface);
          m_subsurface = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius);
          m_subsurface_scattering_radius = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Specular);
          m_specular = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.SpecularTint);
          m_specular_tint = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Roughness);
          m_roughness = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Anisotropic);
          m_anisotropic = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.AnisotropicRotation);
          m_anisotropic_roatation = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Sheen);
          m_sheen = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.SheenTint);
          m_sheen_tint = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Clearcoat);
          m_clearcoat = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.ClearcoatRoughness);
          m_clearcoat_roughness = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Opacity);
          m_opacity = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.OpacityIor);
          m_opacity_ior = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.OpacityRoughness);
          m_opacity_roughness = System.Convert.ToDouble(vobject);

          // Alpha is read as a number here, separately from the boolean alpha transparency field
          // read above.
          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Alpha);
          m_alpha = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.AmbientOcclusion);
          m_ambient_ooclusion = System.Convert.ToDouble(vobject);

          vobject = m_default_value_content.GetParameter(ParameterNames.PhysicallyBased.Displacement);
          m_displacement = System.Convert.ToDouble(vobject);
        }
      }
    }
  }
}
