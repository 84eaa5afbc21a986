/*
 * Provides a checkable menu item that adds or removes groups of physically based material settings
 * through a shared view model, and static filename rules that map texture file names to PBR
 * parameter names. The constructor and each click read group visibility from the view model
 * through UIGroupIsShown, so the check mark and the toggle direction follow the current state.
 * Clicks write group names, or chosen files and their parameters, back into the view model inside
 * undo helper scopes. The strings "All" and "Automatic" select batch modes, and any other string
 * is treated as one group name. GuessPBRParamName drops the material-name token, delegates to
 * GuessPBRParamNameImpl and falls back to the whole name, and RegressionForPBRGuessSystem checks
 * sample names against that chain.
 */
#pragma warning disable 1591

using Rhino.Render;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RDK
{
  namespace RenderContent
  {
    class AddParamCommand : Eto.Forms.CheckMenuItem
    {
      /// <summary>
      /// Either a single group name that this item toggles, or one of the mode strings "All" and
      /// "Automatic" that OnClick branches on; it is fixed at construction.
      /// </summary>
      readonly string m_param;
      /// <summary>
      /// Supplies the Show...UI visibility flags read by UIGroupIsShown and receives the add,
      /// remove and file-list assignments made by OnClick.
      /// </summary>
      RdkPBRMaterialViewModel m_view_model;

      public AddParamCommand(string title, string param, RdkPBRMaterialViewModel view_model)
      {
        m_param = param;
        m_view_model = view_model;

        Text = title;
        // For a single group, the check mark starts out as that group's visibility flag. For a
        // string that matches no group, UIGroupIsShown gives false, so the item starts unchecked
        // unless the "All" test below sets it.
        Checked = UIGroupIsShown(m_param);

        // The nested ifs act as one conjunction: "All" is checked only when all ten groups are
        // shown, and a single hidden group leaves Checked as set above.
        if (m_param.Equals("All") && UIGroupIsShown(UIParamGroup.BasicMetalRough))
          if (UIGroupIsShown(UIParamGroup.AmbientOcclusion))
            if (UIGroupIsShown(UIParamGroup.Anisotropy))
              if (UIGroupIsShown(UIParamGroup.BumpDisplacement))
                if (UIGroupIsShown(UIParamGroup.Clearcoat))
                  if (UIGroupIsShown(UIParamGroup.Emission))
                    if (UIGroupIsShown(UIParamGroup.Opacity))
                      if (UIGroupIsShown(UIParamGroup.Sheen))
                        if (UIGroupIsShown(UIParamGroup.Specularity))
                          if (UIGroupIsShown(UIParamGroup.Subsurface))
                          {
                            Checked = true;
                          }
      }

      protected override void OnCheckedChanged(EventArgs e)
      {
      }

      protected override void OnClick(EventArgs e)
      {
        base.OnClick(e);

        // "All" toggles as a batch: when all ten groups are already shown they are all removed,
        // otherwise all ten are added.
        if (m_param.Equals("All"))
        {
          if (UIGroupIsShown(UIParamGroup.BasicMetalRough))
            if (UIGroupIsShown(UIParamGroup.AmbientOcclusion))
              if (UIGroupIsShown(UIParamGroup.Anisotropy))
                if (UIGroupIsShown(UIParamGroup.BumpDisplacement))
                  if (UIGroupIsShown(UIParamGroup.Clearcoat))
                    if (UIGroupIsShown(UIParamGroup.Emission))
                      if (UIGroupIsShown(UIParamGroup.Opacity))
                        if (UIGroupIsShown(UIParamGroup.Sheen))
                          if (UIGroupIsShown(UIParamGroup.Specularity))
                            if (UIGroupIsShown(UIParamGroup.Subsurface))
                            {
                              // All ten removals share one undo helper scope, so they undo as a
                              // single step. The return then skips the add branch below.
                              using (m_view_model.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Remove all PBR settings", 1706)))
                              {
                                m_view_model.RemoveParamGroup = UIParamGroup.BasicMetalRough;
                                m_view_model.RemoveParamGroup = UIParamGroup.AmbientOcclusion;
                                m_view_model.RemoveParamGroup = UIParamGroup.Anisotropy;
                                m_view_model.RemoveParamGroup = UIParamGroup.BumpDisplacement;
                                m_view_model.RemoveParamGroup = UIParamGroup.Clearcoat;
                                m_view_model.RemoveParamGroup = UIParamGroup.Emission;
                                m_view_model.RemoveParamGroup = UIParamGroup.Opacity;
                                m_view_model.RemoveParamGroup = UIParamGroup.Sheen;
                                m_view_model.RemoveParamGroup = UIParamGroup.Specularity;
                                m_view_model.RemoveParamGroup = UIParamGroup.Subsurface;
                              }
                              return;
                            }

          // This branch is reached when at least one group is hidden. Every group is assigned,
          // including groups that were already shown.
          using (m_view_model.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Add all PBR settings", 1707)))
          {
            // UseDefaultValues is switched off only for this batch and set back to true before the
            // undo scope closes, so it is left true afterwards.
            m_view_model.UseDefaultValues = false;

            m_view_model.AddParamGroup = UIParamGroup.BasicMetalRough;
            m_view_model.AddParamGroup = UIParamGroup.AmbientOcclusion;
            m_view_model.AddParamGroup = UIParamGroup.Anisotropy;
            m_view_model.AddParamGroup = UIParamGroup.BumpDisplacement;
            m_view_model.AddParamGroup = UIParamGroup.Clearcoat;
            m_view_model.AddParamGroup = UIParamGroup.Emission;
            m_view_model.AddParamGroup = UIParamGroup.Opacity;
            m_view_model.AddParamGroup = UIParamGroup.Sheen;
            m_view_model.AddParamGroup = UIParamGroup.Specularity;
            m_view_model.AddParamGroup = UIParamGroup.Subsurface; 

            m_view_model.UseDefaultValues = true;
          }
        }
        else if (m_param.Equals("Automatic"))
        {

          // Automatic mode: the user picks texture files, a selection dialog assigns each file to
          // a PBR parameter, and both lists are written to the view model.
          var cf = new Eto.Forms.OpenFileDialog();
          cf.Title = Rhino.UI.Localization.LocalizeString("Select textures", 1708);
          // The using block disposes the file dialog only after the whole automatic flow ends,
          // which includes the texture selection dialog.
          using (var c = cf)
          {
            // The combined filter lists every extension of the single-format filters below plus
            // ".exr". It is made the current filter so that all supported images are visible at
            // first.
            var all_supported_pictures = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("All supported formats", 1709),
              Extensions = new[]
              {
              ".bmp",
              ".jpg", ".jpeg", ".jpe",
              ".png",
              ".tif", ".tiff",
              ".tga",
              ".dds",
              ".hdr", ".hdri",
              ".exr"
            }
            };

            var bmp = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("Windows Bitmap (*.bmp)", 1710),
              Extensions = new[]
              {
              ".bmp"
            }
            };

            var jpg = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("JPEG - JFIF Compliant (*.jpg, *.jpeg, *.jpe)", 1711),
              Extensions = new[]
              {
              ".jpg",
              ".jpeg",
              ".jpe"
            }
            };

            var png = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("Portable Network Graphics (*.png)", 1712),
              Extensions = new[]
              {
              ".png"
            }
            };

            var tif = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("Tagged Image File Format (*.tif, *.tiff)", 1713),
              Extensions = new[]
              {
              ".tif",
              ".tiff"
            }
            };

            var targa = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("Truevision Targa (*.tga)", 1714),
              Extensions = new[]
              {
              ".tga"
            }
            };

            var dds = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("DDS files (*.dds)", 1715),
              Extensions = new[]
              {
              ".dds"
            }
            };

            var hdri = new Eto.Forms.FileFilter()
            {
              Name = Rhino.UI.Localization.LocalizeString("HDRi files (*.hdri, *.hdri)", 1716),
              Extensions = new[]
              {
              ".hdr",
              ".hdri"
            }
            };

            c.Filters.Add(all_supported_pictures);
            c.Filters.Add(bmp);
            c.Filters.Add(jpg);
            c.Filters.Add(png);
            c.Filters.Add(tif);
            c.Filters.Add(targa);
            c.Filters.Add(dds);
            c.Filters.Add(hdri);
            c.CurrentFilter = all_supported_pictures;
            // Multiple selection lets one pass pick a whole texture set, such as the albedo,
            // normal and roughness maps of one material.
            c.MultiSelect = true;

            var rc = c.ShowDialog(Rhino.UI.RhinoEtoApp.MainWindow);
            // Cancelling ends the click with no view model change and no undo record.
            if (rc != Eto.Forms.DialogResult.Ok)
            {
              return;
            }

            // The chosen names are copied into a list that is passed to TextureSelectionDlg.
            var files = new List<string>();
            foreach (var file in c.Filenames)
            {
              files.Add(file);
            }

            // An OK with no files selected also ends the click without changes.
            if (files.Count == 0)
              return;

            var content = m_view_model.RenderContentCollection;
            // Only the first content in the collection is consulted. The serial number stays 0
            // when the collection is null or empty, or when that first content has no associated
            // document.
            uint doc_sn = 0;
            if (content != null)
            {
              using (var iterator = content.Iterator())
              {
                var rc2 = iterator.First();

                if (rc2 != null)
                {
                  if (rc2.DocumentAssoc != null)
                  {
                    doc_sn = rc2.DocumentAssoc.RuntimeSerialNumber;
                  }
                }
              }
            }
            var dlg = new PBRMaterial.TextureSelectionDlg(files, doc_sn, "");
            var mt = dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);

            // Only a confirmed selection dialog goes on to change the view model.
            if (mt == false)
              return;

            // The file list is assigned before the parameter list, and both assignments sit in one
            // undo scope so they undo together.
            using (m_view_model.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Create PBR from files", 1719)))
            {
              m_view_model.FileList = dlg.FileList;
              m_view_model.AddParamList = dlg.ParamList;
            }
          }
        }
        else
        {
          // Any other string is a single group. The click removes the group when it is shown and
          // adds it when it is hidden, each as its own undo step.
          if (UIGroupIsShown(m_param))
          {
            using (m_view_model.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Remove PBR setting", 1720)))
            {
              m_view_model.RemoveParamGroup = m_param;
            }
          }
          else
          {
            using (m_view_model.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Add PBR setting", 1721)))
            {
              m_view_model.AddParamGroup = m_param;
            }
          }
        }


      }



#region PBR guess system

      /// <summary>
      /// Returns false at the first sample name whose guessed parameter differs from the expected
      /// one, and true only when all 31 samples match. The samples cover underscore, hyphen and
      /// mixed delimiters, size tokens such as "1k" and "2K", and short forms such as "ao", "nor",
      /// "disp" and "metalness".
      /// </summary>
      internal static bool RegressionForPBRGuessSystem()
      {
        if (Rhino.Render.ParameterNames.PhysicallyBased.BaseColor != GuessPBRParamName("alien-metal_albedo")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion != GuessPBRParamName("alien-metal_ao")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Displacement != GuessPBRParamName("alien-metal_height")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Bump != GuessPBRParamName("alien-metal_normal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Roughness != GuessPBRParamName("alien-metal_roughness")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Metallic != GuessPBRParamName("alien-metal_metallic")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.BaseColor != GuessPBRParamName("bamboo-wood-semigloss-albedo")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion != GuessPBRParamName("bamboo-wood-semigloss-ao")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Metallic != GuessPBRParamName("bamboo-wood-semigloss-metal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Bump != GuessPBRParamName("bamboo-wood-semigloss-normal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Roughness != GuessPBRParamName("bamboo-wood-semigloss-roughness")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.BaseColor != GuessPBRParamName("greasy-metal-pan1-albedo")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Roughness != GuessPBRParamName("greasy-metal-pan1-roughness")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Metallic != GuessPBRParamName("greasy-metal-pan1-metal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Bump != GuessPBRParamName("greasy-metal-pan1-normal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.BaseColor != GuessPBRParamName("wornpaintedcement-albedo")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion != GuessPBRParamName("wornpaintedcement-ao")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Metallic != GuessPBRParamName("wornpaintedcement-metalness")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Bump != GuessPBRParamName("wornpaintedcement-norrmal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Roughness != GuessPBRParamName("wornpaintedcement-roughness")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion != GuessPBRParamName("church_bricks_02_ao_1k")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.BaseColor != GuessPBRParamName("church_bricks_02_diff_png_1k")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Displacement != GuessPBRParamName("church_bricks_02_disp_1k")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Bump != GuessPBRParamName("church_bricks_02_nor_1k")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Roughness != GuessPBRParamName("church_bricks_02_rough_1k")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.BaseColor != GuessPBRParamName("MetalWalkway007_2K_Color")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Displacement != GuessPBRParamName("MetalWalkway007_2K_Displacement")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Metallic != GuessPBRParamName("MetalWalkway007_2K_Metalness")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Bump != GuessPBRParamName("MetalWalkway007_2K_Normal")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Opacity != GuessPBRParamName("MetalWalkway007_2K_Opacity")) return false;
        if (Rhino.Render.ParameterNames.PhysicallyBased.Roughness != GuessPBRParamName("MetalWalkway007_2K_Roughness")) return false;
        return true;
      }

      /// <summary>
      /// Returns the text before the first occurrence of the highest-priority delimiter present:
      /// underscore, then hyphen, then space. For "alien-metal_albedo" the underscore wins, giving
      /// "alien-metal". A name with no delimiter is returned whole, and a name that starts with the
      /// chosen delimiter yields an empty string.
      /// </summary>
      public static string GuessPBRMaterialName(string filename)
      {
        var f = filename;
        if (f.Contains('_'))
        {
          var ary = f.Split('_');
          return ary[0];
        }
        else if (f.Contains('-'))
        {
          var ary = f.Split('-');
          return ary[0];
        }
        else if (f.Contains(' '))
        {
          var ary = f.Split(' ');
          return ary[0];
        }
        else
          return f;
      }

      /// <summary>
      /// The first token is treated as the material name, and the guess is made from the remaining
      /// tokens joined without separators, so words in the material name cannot trigger a match.
      /// For "MetalWalkway007_2K_Color" the tail is "2KColor", which matches "col" and gives
      /// BaseColor. The whole name would have matched "metal" first. If the tail matches nothing,
      /// or the name has only one token, the whole filename is tried instead.
      /// </summary>
      public static string GuessPBRParamName(string filename)
      {
        string[] delim = { "_", "-", " " };
        // RemoveEmptyEntries drops the empty tokens between repeated delimiters, so "a__b" splits
        // into two tokens, not three.
        var split = filename.Split(delim, StringSplitOptions.RemoveEmptyEntries);
        if (split.Length > 1)
        {
          var str = "";
          for (int i = 1; i < split.Length; i++) //i = 0 Contains the matname.
          {
            str += split[i];
          }
          var name = GuessPBRParamNameImpl(str);
          if (!name.Equals(""))
          {
            return name;
          }
        }
        return GuessPBRParamNameImpl(filename);
      }

      /// <summary>
      /// Tests substrings of the lowercased name with delimiters removed and returns the first rule
      /// that fits, so the order of the rules matters. Compound words such as "speculartint",
      /// "sheentint" and the clearcoat variants are tested before the shorter words they contain,
      /// and full words come before the abbreviations at the end. Returns an empty string when
      /// nothing matches.
      /// </summary>
      public static string GuessPBRParamNameImpl(string filename)
      {
        var f = filename;
        var lc_name = f.ToLowerInvariant();

        // Removing delimiters lets split words still match, so "Specular_Tint" becomes
        // "speculartint".
        lc_name = lc_name.Replace("_", "");
        lc_name = lc_name.Replace("-", "");
        lc_name = lc_name.Replace(" ", "");
        lc_name = lc_name.Trim();
        if (lc_name.Contains("subsurface") || lc_name.Contains("scatter"))
        {
          if (lc_name.Contains("color"))
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringColor;
          }
          else if (lc_name.Contains("radius"))
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius;
          }
          else
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.Subsurface;
          }
        }
        if (lc_name.Contains("speculartint"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.SpecularTint;
        }
        if (lc_name.Contains("specular"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Specular;
        }
        if (lc_name.Contains("anisotrop"))
        {
          if (lc_name.Contains("rotation") || lc_name.Contains("angle"))
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.AnisotropicRotation;
          }
          return Rhino.Render.ParameterNames.PhysicallyBased.Anisotropic;
        }
        if (lc_name.Contains("sheentint"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.SheenTint;
        }
        if (lc_name.Contains("sheen"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Sheen;
        }
        // Clearcoat is tested before the general "rough" rule, so "clearcoatroughness" gives
        // ClearcoatRoughness rather than Roughness.
        if (lc_name.Contains("clearcoat"))
        {
          if (lc_name.Contains("rough"))
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatRoughness;
          }
          if (lc_name.Contains("bump"))
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatBump;
          }

          return Rhino.Render.ParameterNames.PhysicallyBased.Clearcoat;
        }
        if (lc_name.Contains("ior"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.OpacityIor;
        }
        
        // Mask and alpha are tested before opacity, so a name that contains both words maps to
        // Alpha.
        if (lc_name.Contains("mask") || lc_name.Contains("alpha"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Alpha;
        }
        if (lc_name.Contains("opacity"))
        {
          if (lc_name.Contains("rough"))
          {
            return Rhino.Render.ParameterNames.PhysicallyBased.OpacityRoughness;
          }
          return Rhino.Render.ParameterNames.PhysicallyBased.Opacity;
        }
        if (lc_name.Contains("transp"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Alpha;
        }
        if (lc_name.Contains("cutout"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Alpha;
        }
        if (lc_name.Contains("emission") || lc_name.Contains("emissive"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Emission;
        }
        if (lc_name.Contains("occlusion"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion;
        }
        if (lc_name.Contains("displace") ||
          lc_name.Contains("height"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Displacement;
        }
        if (lc_name.Contains("bump") ||
          lc_name.Contains("normal") ||
          lc_name.Contains("nrm"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Bump;
        }

        // The two-letter "ao" is tested only after the occlusion, displacement and bump words, so
        // those win when a name contains more than one of them. For "bricks02ao1k" none of them
        // match, and this rule gives AmbientOcclusion.
        if (lc_name.Contains("ao"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.AmbientOcclusion;
        }

        // Color words are tested before roughness and metal. For the tail "metalalbedo" of
        // "alien-metal_albedo", this rule matches before the metal rule and gives BaseColor.
        if (lc_name.Contains("albedo") ||
          lc_name.Contains("base") ||
          lc_name.Contains("diffuse"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.BaseColor;
        }
        if (lc_name.Contains("rough"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Roughness;
        }
        if (lc_name.Contains("metal"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Metallic;
        }

        // Abbrvs
        if (lc_name.Contains("col") ||
          lc_name.Contains("diff"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.BaseColor;
        }
        if (lc_name.Contains("alb"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.BaseColor;
        }
        if (lc_name.Contains("mtl"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Metallic;
        }
        // "nor" is tested after the color and metal abbreviations, so "bricks02nor1k" gives Bump
        // only because none of those abbreviations match it.
        if (lc_name.Contains("norrmal") ||
          lc_name.Contains("nor"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Bump;
        }
        if (lc_name.Contains("disp"))
        {
          return Rhino.Render.ParameterNames.PhysicallyBased.Displacement;
        }

        // An empty result makes GuessPBRParamName retry with the whole filename, and an empty
        // result from that retry is returned to the caller.
        return "";
      }

#endregion

      /// <summary>
      /// Maps a group name to its visibility flag on the view model. A null flag, or a name that
      /// matches none of the ten groups, gives false.
      /// </summary>
      bool UIGroupIsShown(string param)
      {
        bool show_ui = false;
        if (param.Equals(UIParamGroup.BasicMetalRough))
        {
          show_ui = m_view_model.ShowBasicMetalRoughUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.AmbientOcclusion))
        {
          show_ui = m_view_model.ShowAmbientOcclusionUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Anisotropy))
        {
          show_ui = m_view_model.ShowAnisotropyUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.BumpDisplacement))
        {
          show_ui = m_view_model.ShowBumpDisplacementUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Clearcoat))
        {
          show_ui = m_view_model.ShowClearcoatUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Emission))
        {
          show_ui = m_view_model.ShowEmissionUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Opacity))
        {
          show_ui = m_view_model.ShowOpacityUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Sheen))
        {
          show_ui = m_view_model.ShowSheenUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Specularity))
        {
          show_ui = m_view_model.ShowSpecularityUI.GetValueOrDefault();
        }
        else if (param.Equals(UIParamGroup.Subsurface))
        {
          show_ui = m_view_model.ShowSubsurfaceUI.GetValueOrDefault();
        }

        return show_ui;
      }

    }
  }
}
