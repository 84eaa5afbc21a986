#if (RHINO_ETO)
using Eto.Drawing;
using Eto.Forms;
using Rhino.PlugIns;
using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI.Controls;
using RDK.Controls;
using RDK.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  using RenderContent = Rhino.Render.RenderContent;

  /// <summary>
  /// Section that shows the detailed settings of a PBR material
  /// </summary>
  [Guid("58C4A8D3-34F2-4275-95EE-109FB518810E")]
  internal class RdkPBRMaterialAdvancedSection : PBRMaterialSection
  {
    #region LayoutStyle Enum
    /// <summary>
    /// Enum that can be used to control
    /// the layout of each section of the
    /// PBR material user interface
    /// </summary>
    private enum LayoutStyle
    {
      /// <summary>
      /// Each setting is separated by a line
      /// </summary>
      LineSeparator,
      /// <summary>
      /// Each setting is contained in a CustomGroupBox control
      /// </summary>
      CustomGroupBox,
      /// <summary>
      /// Each setting is contained in a Groupbox control
      /// </summary>
      GroupBox,
      /// <summary>
      /// Each setting has a bold title followed by its controls
      /// </summary>
      BoldTitle,
    }
    #endregion

    public static int ColorNumericSpaceWidth = 57;
    
    #region Initialization

    /// <summary>
    /// Section that holds the RDK layout
    /// </summary>
    public RdkPBRMaterialAdvancedSection()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    /// <summary>
    /// Sets the visible state of the model.
    /// </summary>
    /// <param name="visible">Visible state.</param>
    public override void HolderVisible(bool visible)
    {
      // Run the base method first to give the host a chance to 
      // add its child clientSections
      base.HolderVisible(visible);

      if (visible)
      {
        HookViewModel();
        RegisterControlEvents();
      }
      else
      {
        UnHookViewModel();
        UnRegisterControlEvents();
      }
    }

    /// <summary>
    /// Called when the section needs to redraw.
    /// </summary>
    /// <param name="e">empty event arguments.</param>
    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      Application.Instance.AsyncInvoke(() => SetLabelWidths());
    }

    private void InitializeComponents()
    {
      m_controls = new Dictionary<string, SubNodeCtrl>();
      m_checkboxes = new Dictionary<string, CustomCheckBox>();
      m_numeric_updowns = new Dictionary<string, CustomNumericUpDown>();
      m_buttons = new Dictionary<string, CustomGroupBox>();
      m_groupboxes = new Dictionary<string, Panel>();
      m_color_buttons = new Dictionary<string, ColorButton>();
      m_title_labels = new Dictionary<string, DynamicLabel>();

      // the color button needs more extra space on OSX
      if(HostUtils.RunningOnOSX) 
        ColorNumericSpaceWidth = 65;
    }

    public override Rhino.UI.LocalizeStringPair Caption
    {
      get
      {
        return new Rhino.UI.LocalizeStringPair("Detailed settings", Rhino.UI.Localization.LocalizeString("Detailed settings", 1553));
      }
    }

    public override int SectionHeight
    {
      get
      {
        if (HostUtils.RunningOnWindows)
        {
          float scale = ParentWindow == null ? 1f : ParentWindow.LogicalPixelSize;
          return (int)((m_table.Height + 2 * m_table_padding_int_value) * scale);
        }
        return m_table.Height + 2 * m_table_padding_int_value;
      }
    }

    public override Guid ViewModelId { get { return typeof(RdkPBRMaterialViewModel).GUID; } }

    public override bool Hidden
    {
      get
      {
        if (m_controls == null)
          return true;
        return m_controls.Count <= 0 || base.Hidden;
      }
    }

    private void InitializeLayout()
    {
      m_table_padding = (Padding)0;
      var container = new TableLayout()
      {
        Padding = m_table_padding
      };

      m_table = new TableLayout()
      {
        Spacing =
          new Size(0, 5)
      };

      SetLabelWidths();
      SortUI();
      ControlsUnHook();

      m_buttons.Clear();
      foreach (var keyValuePair in m_groupboxes)
      {
        TableLayout main_layout = null;
        if (m_layout == LayoutStyle.CustomGroupBox)
        {
          var button_group = new CustomGroupBox(keyValuePair.Key);
          button_group.Text = RdkPBRMaterialSection.GetLocalizedGroupParamName(keyValuePair.Key);
          m_buttons.Add(keyValuePair.Key, button_group);
          button_group.Content.Content = keyValuePair.Value;

          main_layout = new TableLayout();
          main_layout.Spacing = new Size(5, 5);
          main_layout.Rows.Add(new TableRow(new TableCell(button_group, true)));
          main_layout.Rows.Add(null);

          m_table.Rows.Add(new TableRow(main_layout));
        }
      }
      
      ControlsHook();

      container.Rows.Add(m_table);
      container.Rows.Add(null);

      Content = container;
    }

    private void SetLabelWidths()
    {
      float max_width = 0f;
      // find the maximum width of the labels
      foreach (var keyValuePair in m_title_labels)
      {
        float width = RdkUtilities.MeasureString(keyValuePair.Value.NormalText, keyValuePair.Value.Font).Width;
        if (width > max_width)
        {
          max_width = width;
        }
      }
      float title_width = 0;

      /// Special cases based on width
      /// Check size and window size and set the label width to appropriate number
      if (HostUtils.RunningOnWindows)
      {
        if (this.Width < 280)
        {
          title_width = 27;
        }
        else if (this.Width < 370)
        {
          title_width = 60;
        }
        else
        {
          title_width = max_width;
        }
      }
      if (HostUtils.RunningOnOSX)
      {
        if (this.Width < 310)
        {
          title_width = 40;
        }
        else if (this.Width < 400)
        {
          title_width = 60;
        }
        else
        {
          title_width = max_width;
        }
      }

      foreach (var keyValuePair in m_title_labels)
      {
        if (keyValuePair.Value.ID.Equals("normal"))
        {
          keyValuePair.Value.Width = (int)title_width;
        }
        else if (keyValuePair.Value.ID.Equals("extra-scaled-title"))
        {
          keyValuePair.Value.Width = (int)title_width + ColorNumericSpaceWidth;
        }
        else if (keyValuePair.Value.ID.Equals("non-scaled-title"))
        {
          // Do nothing, set when initializing controls
        }
      }
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void HookViewModel()
    {
      base.HookViewModel();
    }

    public override void UnHookViewModel()
    {
      // Unhook required events from the tree model
      base.UnHookViewModel();
    }

    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        ControlsHook();
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        ControlsUnHook();
        m_control_hook = false;
      }
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      ControlsInitialize();
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

          if (ViewModel == null) return;

      if (e.PropertyName.CompareTo("AddParamGroup") == 0)
      {
        AddParamGroup(ViewModel.AddParamGroup);
      }
      if (e.PropertyName.CompareTo("RemoveParamGroup") == 0)
      {
        RemoveUIGroup(ViewModel.RemoveParamGroup);
        InitializeLayout();
      }
      if (e.PropertyName.CompareTo("AddParamList") == 0)
      {
        AddParamList(ViewModel.AddParamList, ViewModel.FileList);
      }
      if (e.PropertyName.CompareTo("RenderContentCollection") == 0)
      {
        Application.Instance.AsyncInvoke(() =>
        {
          if (ViewModel == null)
            return;

          ControlsInitialize();
          InitializeLayout();
          ControlsDisplayData();
        });
        
      }
      if (e.PropertyName.CompareTo("MetallicNumeric") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Metallic);
      }
      if (e.PropertyName.CompareTo("Opacity") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Opacity);
      }
      if (e.PropertyName.CompareTo("Roughness") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Roughness);
      }
      if (e.PropertyName.CompareTo("BaseColor") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.BaseColor);
      }
      if (e.PropertyName.CompareTo("OpacityIOR") == 0)
      {
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.OpacityIor);
      }
      if (e.PropertyName.CompareTo("Undo") == 0)
      {
        SetAllNumericUpDownValue();
      }
    }

    #endregion

    #region Add/Remove Params
    public void AddParamGroup(string param)
    {
      if (m_groupboxes.ContainsKey(param))
        return;
      
          UnRegisterControlEvents();
      
          AddControlGroup(param);
          SetNewDefaultValues(param);
          InitializeLayout();

          RegisterControlEvents();
          ControlsDisplayData();
    }

    /// <summary>
    /// Populates the UI with different components based on a list
    /// </summary>
    /// <param name="param_list">List of parameters</param>
    /// <param name="file_list">Textures that have their parameters</param>
    public void AddParamList(List<string> param_list, Dictionary<string, string> file_list)
    {
      UnRegisterControlEvents();
      List<string> keys = new List<string>();
      foreach (var keyValuePair in m_groupboxes)
      {
        keys.Add(keyValuePair.Key);
      }
      foreach (var key in keys)
      {
        RemoveUIGroup(key);
      }
      m_controls.Clear();
      m_checkboxes.Clear();
      m_numeric_updowns.Clear();
      m_buttons.Clear();
      m_groupboxes.Clear();
      m_color_buttons.Clear();
      m_title_labels.Clear();

      for (int i = 0; i < param_list.Count; i++)
      {
        string param = param_list[i];
        if (!m_controls.ContainsKey(param))
        {
          var param_group = GetParamGroupFromPBRParam(param);
          AddControlGroup(param_group);
          SetNewDefaultValues(param_group);
        }
      }
      foreach (var keyValuePair in file_list)
      {
        var file = keyValuePair.Value;
        var tex_type = keyValuePair.Key;
        foreach (var ctrl in m_controls)
        {
          
          if (ctrl.Key.Equals(tex_type))
          {
            ctrl.Value.DisplayData();
            ctrl.Value.AddTextureFromFile(file);
            break;
          }
        }
      } 
      InitializeLayout();
      RegisterControlEvents();
    }

    /// <summary>
    /// Orders the parameter groups so that they are always shown in the same sequence
    /// </summary>
    private void SortUI()
    {
      string[] group_order =
      {
        UIParamGroup.BasicMetalRough,
        UIParamGroup.Subsurface,
        UIParamGroup.Specularity,
        UIParamGroup.Anisotropy,
        UIParamGroup.Sheen,
        UIParamGroup.Clearcoat,
        UIParamGroup.Opacity,
        UIParamGroup.Emission,
        UIParamGroup.BumpDisplacement,
        UIParamGroup.AmbientOcclusion,
      };

      var sorted_groupboxes = new Dictionary<string, Panel>();
      foreach (var param_group in group_order)
      {
        Panel panel;
        if (m_groupboxes.TryGetValue(param_group, out panel))
          sorted_groupboxes.Add(param_group, panel);
      }
      m_groupboxes = sorted_groupboxes;
    }

    /// <summary>
    /// We enable the correct UI group so that the old values are preserved
    /// </summary>
    /// <param name="param_group">parameter group name</param>
    /// <param name="bEnable">whether or not the content should be enabled</param>
    private void EnableUIGroup(string param_group, bool bEnable)
    {
          if (ViewModel == null)
            return;

      if (param_group.Equals(UIParamGroup.BasicMetalRough))
        ViewModel.ShowBasicMetalRoughUI = bEnable;
      else if (param_group.Equals(UIParamGroup.AmbientOcclusion))
        ViewModel.ShowAmbientOcclusionUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Anisotropy))
        ViewModel.ShowAnisotropyUI = bEnable;
      else if (param_group.Equals(UIParamGroup.BumpDisplacement))
        ViewModel.ShowBumpDisplacementUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Clearcoat))
        ViewModel.ShowClearcoatUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Emission))
        ViewModel.ShowEmissionUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Opacity))
        ViewModel.ShowOpacityUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Sheen))
        ViewModel.ShowSheenUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Specularity))
        ViewModel.ShowSpecularityUI = bEnable;
      else if (param_group.Equals(UIParamGroup.Subsurface))
        ViewModel.ShowSubsurfaceUI = bEnable;
    }

    private void AddControlGroup(string param_group)
    {
  
      if (m_groupboxes.ContainsKey(param_group)) return;
      EnableUIGroup(param_group, true);

          var panel = new Panel();
          m_groupboxes.Add(param_group, panel);

          var table = new TableLayout();
          table.Spacing = new Size(2, 2);

          if (param_group.Equals(UIParamGroup.BasicMetalRough))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_base_color = new TableRow();
        var row_metallic = new TableRow();
        var row_roughness = new TableRow();
              var row_opacity = new TableRow();

              AddParamControl(ParameterNames.PhysicallyBased.BaseColor, row_base_color);
              AddParamControl(RdkPBRMaterialViewModel.AlphTransparencyParamName, row_opacity);
              AddParamControl(ParameterNames.PhysicallyBased.Metallic, row_metallic);
              AddParamControl(ParameterNames.PhysicallyBased.Roughness, row_roughness);

              table.Rows.Add(row_base_color);
              table.Rows.Add(row_opacity);
              table.Rows.Add(row_metallic);
              table.Rows.Add(row_roughness);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Subsurface))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_subsurface = new TableRow();
        var row_color = new TableRow();
        var row_scattering_radius= new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Subsurface, row_subsurface);
              AddParamControl(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, row_color);
              AddParamControl(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, row_scattering_radius);

              table.Rows.Add(row_subsurface);
              table.Rows.Add(row_color);
              table.Rows.Add(row_scattering_radius);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Specularity))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_specular = new TableRow();
        var row_specular_tint = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Specular, row_specular);
              AddParamControl(ParameterNames.PhysicallyBased.SpecularTint, row_specular_tint);

              table.Rows.Add(row_specular);
              table.Rows.Add(row_specular_tint);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Anisotropy))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_anisotropic = new TableRow();
        var row_anisotropic_rot = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Anisotropic, row_anisotropic);
              AddParamControl(ParameterNames.PhysicallyBased.AnisotropicRotation, row_anisotropic_rot);

              table.Rows.Add(row_anisotropic);
              table.Rows.Add(row_anisotropic_rot);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Sheen))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_sheen = new TableRow();
        var row_sheen_tint = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Sheen, row_sheen);
              AddParamControl(ParameterNames.PhysicallyBased.SheenTint, row_sheen_tint);

              table.Rows.Add(row_sheen);
              table.Rows.Add(row_sheen_tint);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Clearcoat))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_clearcoat = new TableRow();
        var row_clearcoat_bump = new TableRow();
        var row_clearcoat_roughness = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Clearcoat, row_clearcoat);
              AddParamControl(ParameterNames.PhysicallyBased.ClearcoatBump, row_clearcoat_bump);
              AddParamControl(ParameterNames.PhysicallyBased.ClearcoatRoughness, row_clearcoat_roughness);

              table.Rows.Add(row_clearcoat);
              table.Rows.Add(row_clearcoat_bump);
              table.Rows.Add(row_clearcoat_roughness);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Opacity))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_opacity = new TableRow();
        var row_opacity_ior = new TableRow();
        var row_opacity_roughness = new TableRow();
        var row_opacity_alpha = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Opacity, row_opacity);
              AddParamControl(ParameterNames.PhysicallyBased.OpacityIor, row_opacity_ior);
              AddParamControl(ParameterNames.PhysicallyBased.OpacityRoughness, row_opacity_roughness);
              AddParamControl(ParameterNames.PhysicallyBased.Alpha, row_opacity_alpha);

              table.Rows.Add(row_opacity);
              table.Rows.Add(row_opacity_ior);
              table.Rows.Add(row_opacity_roughness);
              table.Rows.Add(row_opacity_alpha);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.Emission))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        var row_emission = new TableRow();
        var row_emission_multiplier = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Emission, row_emission);
              AddParamControl(RdkPBRMaterialViewModel.EmissionMultiplierParamName, row_emission_multiplier);

              table.Rows.Add(row_emission);
              table.Rows.Add(row_emission_multiplier);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.BumpDisplacement))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        TableRow row_bump = new TableRow();
        TableRow row_displacement = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.Bump, row_bump);
              AddParamControl(ParameterNames.PhysicallyBased.Displacement, row_displacement);

              table.Rows.Add(row_bump);
              table.Rows.Add(row_displacement);
              table.Rows.Add(null);
            }
          if (param_group.Equals(UIParamGroup.AmbientOcclusion))
          {
        // Columns should be added in the order: dynamic_label, color_button/numeric_updown, 
        //                          checkbox, texture_controls
        TableRow row_ambient_occlusion = new TableRow();
              AddParamControl(ParameterNames.PhysicallyBased.AmbientOcclusion, row_ambient_occlusion);

              table.Rows.Add(row_ambient_occlusion);
              table.Rows.Add(null);
            }
          // Add panel to groupbox 
          panel.Content = table;
        }

    /// <summary>
    /// Method that sets the new material values when a toggle it turned to enabled
    /// </summary>
    /// <param name="param_group">enabled parameter group</param>
    private void SetNewDefaultValues(string param_group)
    {
      if (!ViewModel.UseDefaultValues)
        return;

      if (param_group.Equals(UIParamGroup.BasicMetalRough))
      {
      }
      else if (param_group.Equals(UIParamGroup.Subsurface))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Subsurface, 0.2, false);
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, 0.005, true);
      }
      else if (param_group.Equals(UIParamGroup.Specularity))
      {
      }
      else if (param_group.Equals(UIParamGroup.Anisotropy))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Anisotropic, 0.5, false);
      }
      else if (param_group.Equals(UIParamGroup.Sheen))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Sheen, 0.5, false);
      }
      else if (param_group.Equals(UIParamGroup.Clearcoat))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Clearcoat, 1.0, false);
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.ClearcoatRoughness, 0.1, false);
      }
      else if (param_group.Equals(UIParamGroup.Opacity))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Opacity, 0.2, false);
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.OpacityRoughness, 0.0, false);
      }
      else if (param_group.Equals(UIParamGroup.Emission))
      {
        ViewModel.WriteParam(ParameterNames.PhysicallyBased.Emission, Colors.White);
      }
      else if (param_group.Equals(UIParamGroup.BumpDisplacement))
      {
      }
      else if (param_group.Equals(UIParamGroup.AmbientOcclusion))
      {
      }
    }

    private void AddParamControl(string param_pbr, TableRow row)
    {
      if (ViewModel == null) return;

          var table = new TableLayout();

          // each parameter will have these 3 elements
          // the settings panel will have a column for each element
          var title = new DynamicLabel();
          title.NormalText = RdkPBRMaterialSection.GetLocalizedParamNameNormal(param_pbr);
          title.SmallText = RdkPBRMaterialSection.GetLocalizedParamNameSmall(param_pbr);
          title.TinyText = RdkPBRMaterialSection.GetLocalizedParamNameTiny(param_pbr);
          title.ID = "normal";
          if (param_pbr.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
          {
            title.ID = "extra-scaled-title";
          }
          if (param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
          {
            title.ID = "non-scaled-title";
          }

          SubNodeCtrl texture_button = null;
          if (!param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName) &&
            !param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
          {
            texture_button = new SubNodeCtrl(string.Empty, ContentUuids.PhysicallyBasedMaterialType, this, param_pbr, true, true, false);
          }
          if (texture_button != null)
          {
            texture_button.ShowDecimals = false;
            texture_button.InitializeViewModel();
            if (param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) ||
              param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
            {
              texture_button.MinValue = -100.0f;
              texture_button.MaxValue = 100.0f;
            }
            if (param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement))
            {
              texture_button.Scale = 100;
              texture_button.DecimalPlaces = 2;
              texture_button.Increment = 0.01;
              texture_button.MinValue = -1e9f;
              texture_button.MaxValue = 1e9f;
              texture_button.NumericStepperSuffix = "";
            }
            if (param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
            {
              texture_button.Scale = 100;
              texture_button.DecimalPlaces = 2;
              texture_button.Increment = 0.01;
              texture_button.MinValue = 0f;
              texture_button.MaxValue = 1e9f;
              texture_button.NumericStepperSuffix = "";
            }
            
            m_controls.Add(param_pbr, texture_button);
          }

          ColorButton color_button = null;
          if (param_pbr.Equals(ParameterNames.PhysicallyBased.BaseColor) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Emission))
          {
            color_button = new ColorButton();
            color_button.SetController(this, param_pbr, param_pbr);
            color_button.Width = ColorNumericSpaceWidth;
            m_color_buttons.Add(param_pbr, color_button);
          }

          CustomNumericUpDown numeric_updown = null;
          if (param_pbr.Equals(ParameterNames.PhysicallyBased.Subsurface) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Metallic) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Specular) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.SpecularTint) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Roughness) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Anisotropic) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Sheen) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.SheenTint) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Clearcoat) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityIor) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Opacity) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityRoughness) ||
            param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName) ||
            param_pbr.Equals(ParameterNames.PhysicallyBased.Alpha))
          {
            numeric_updown = new CustomNumericUpDown(false);
            numeric_updown.MinValue = 0;
            numeric_updown.MaxValue = 1;
            numeric_updown.DecimalPlaces = 2;
            numeric_updown.Increment = 0.1;
            numeric_updown.AlternateText = Rhino.UI.Localization.LocalizeString("Varies", 1554);//'Varies'
            numeric_updown.HideAlternateTextWhenValueChanges = true;
            numeric_updown.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.Off;
            numeric_updown.TextAlignment = Eto.Forms.TextAlignment.Left;
            if (param_pbr.Equals(ParameterNames.PhysicallyBased.Metallic))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 1.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Roughness))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 2.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Subsurface))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 2.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 1e9;
              numeric_updown.DecimalPlaces = 4;
              numeric_updown.Increment = 0.001;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Specular))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 3.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SpecularTint))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 2.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Opacity))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 1.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Alpha))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 1.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityIor))
            {
              numeric_updown.CreateIORButton(ViewModel);
              numeric_updown.MinValue = 1.0;
              numeric_updown.MaxValue = 5.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Anisotropic))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 2.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 1.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Sheen))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 5.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SheenTint))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 2.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Clearcoat))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 10.0;
            }
            else if (param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 2.0;
            }
            else if (param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
            {
              numeric_updown.MinValue = 0.0;
              numeric_updown.MaxValue = 1e9;
            }
            numeric_updown.Param = param_pbr;
            double? db = ViewModel.GetParam(param_pbr);
            if (db != null)
            {
              numeric_updown.IsAlternateTextVisible = false;
              numeric_updown.Value = db.Value;
            }
            else
            {
              numeric_updown.IsAlternateTextVisible = true;
            }
            m_numeric_updowns.Add(param_pbr, numeric_updown);
          }

          CustomCheckBox checkbox = null;
          if (param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
          {
            checkbox = new CustomCheckBox();
            checkbox.Param = param_pbr;
            checkbox.ThreeState = false;
            bool? b = ViewModel.GetParamBool(param_pbr);
            checkbox.Checked = b;
            m_checkboxes.Add(param_pbr, checkbox);
          }
          var table_row = new TableRow();
          table_row.Cells.Add(new TableCell(title, false));
          if (color_button != null)
            table_row.Cells.Add(new TableCell(color_button, false));
          else if (numeric_updown != null)
            table_row.Cells.Add(new TableCell(numeric_updown, false));
          else if (checkbox != null)
            table_row.Cells.Add(new TableCell(checkbox, true));
          if (texture_button != null)
            table_row.Cells.Add(new TableCell(texture_button, true));
          else
          {
            table_row.Cells.Add(new TableCell("", true));
          }

          m_title_labels.Add(param_pbr, title);
          
          table.Rows.Add(table_row);
          row.Cells.Add(table);
        }

    /// <summary>
    /// Called from the controller which verify the parameter values
    /// are able to hold athe variation.
    /// </summary>
    /// <param name="can">
    /// If true, the parameter is able to carry variation
    /// and any value displayed are just for layout.
    /// </param>
    public override void CanVaries(bool can)
    {
    }

    public override void DisplayData()
    {
      if (ViewModel == null) return;

          // First initialize the parent model
          ViewModel.DisplayData();
          ControlsDisplayData();
    }
    #endregion

    #region For ViewModels

    #region Controls
    private void ControlsInitialize()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      RenderContentCollection rcc = ViewModel.RenderContentCollection;
      m_controls.Clear();
      m_checkboxes.Clear();
      m_numeric_updowns.Clear();
      m_buttons.Clear();
      m_groupboxes.Clear();
      m_color_buttons.Clear();
      m_title_labels.Clear();
      if (rcc != null)
      {
        // Basic parameters
        bool bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_base_color = rc.FindChild(ParameterNames.PhysicallyBased.BaseColor);
          RenderContent rc_metallic = rc.FindChild(ParameterNames.PhysicallyBased.Metallic);
          RenderContent rc_roughness = rc.FindChild(ParameterNames.PhysicallyBased.Roughness);

          if (rc_base_color == null && rc_metallic == null && rc_roughness == null && 
            ViewModel.ShowBasicMetalRoughUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.BasicMetalRough);

        // Subsurface parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_subsurface = rc.FindChild(ParameterNames.PhysicallyBased.Subsurface);
          RenderContent rc_subsurface_scattering_color = rc.FindChild(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor);
          RenderContent rc_subsurface_scattering_radius = rc.FindChild(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius); ;

          if (rc_subsurface == null && rc_subsurface_scattering_color == null && rc_subsurface_scattering_radius == null && 
            ViewModel.ShowSubsurfaceUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Subsurface);

        // Specularity parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_specular = rc.FindChild(ParameterNames.PhysicallyBased.Specular);
          RenderContent rc_specular_tint = rc.FindChild(ParameterNames.PhysicallyBased.SpecularTint);

          if (rc_specular == null && rc_specular_tint == null && 
            ViewModel.ShowSpecularityUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Specularity);

        // Anisotropy parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_anisotropic = rc.FindChild(ParameterNames.PhysicallyBased.Anisotropic);
          RenderContent rc_anisotropic_rotation = rc.FindChild(ParameterNames.PhysicallyBased.AnisotropicRotation);
          if (rc_anisotropic == null && rc_anisotropic_rotation == null && 
            ViewModel.ShowAnisotropyUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Anisotropy);

        // Clearcoat parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_clearcoat = rc.FindChild(ParameterNames.PhysicallyBased.Clearcoat);
          RenderContent rc_clearcoatroughness = rc.FindChild(ParameterNames.PhysicallyBased.ClearcoatRoughness);
          RenderContent rc_clearcoat_bump = rc.FindChild(ParameterNames.PhysicallyBased.ClearcoatBump);

          if (rc_clearcoat == null && rc_clearcoatroughness == null && rc_clearcoat_bump == null && 
            ViewModel.ShowClearcoatUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Clearcoat);

        // Opacity parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_opacity = rc.FindChild(ParameterNames.PhysicallyBased.Opacity);
          RenderContent rc_opacity_ior = rc.FindChild(ParameterNames.PhysicallyBased.OpacityIor);
          RenderContent rc_opacity_roughness = rc.FindChild(ParameterNames.PhysicallyBased.OpacityRoughness);
          RenderContent rc_opacity_alpha = rc.FindChild(ParameterNames.PhysicallyBased.Alpha);

          if (rc_opacity == null && rc_opacity_ior == null && rc_opacity_roughness == null && 
            rc_opacity_alpha == null && ViewModel.ShowOpacityUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Opacity);

        // Emission parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_emission = rc.FindChild(ParameterNames.PhysicallyBased.Emission);

          if (rc_emission == null && ViewModel.ShowEmissionUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Emission);

        // Sheen parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_sheen = rc.FindChild(ParameterNames.PhysicallyBased.Sheen);
          RenderContent rc_sheen_tint = rc.FindChild(ParameterNames.PhysicallyBased.SheenTint);

          if (rc_sheen == null && rc_sheen_tint == null && ViewModel.ShowSheenUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.Sheen);

        // AO parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_ao = rc.FindChild(ParameterNames.PhysicallyBased.AmbientOcclusion);
          if (rc_ao == null && ViewModel.ShowAmbientOcclusionUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.AmbientOcclusion);

        // Bump/Displacement parameters
        bAdd = true;
        foreach (RenderContent rc in rcc)
        {
          RenderContent rc_displacement = rc.FindChild(ParameterNames.PhysicallyBased.Displacement);
          RenderContent rc_bump = rc.FindChild(ParameterNames.PhysicallyBased.Bump);

          if (rc_displacement == null && rc_bump == null && ViewModel.ShowBumpDisplacementUI != true)
          {
                bAdd = false;
            break;
          }
        }
        if (bAdd)
          AddControlGroup(UIParamGroup.BumpDisplacement);

        // Refresh UI
        InitializeLayout();
        RegisterControlEvents();
      }
    }

    /// <summary>
    /// <para>Control Hook</para>
    /// </summary>
    private void ControlsUnHook()
    {
      if (m_control_hook)
      {
        foreach (var keyValuePair in m_controls)
        {
          keyValuePair.Value.UnHookListeners();
        }
        foreach(var keyValuePair in m_checkboxes)
        {
          keyValuePair.Value.CheckedChanged -= OnCheckedChanged;
        }
        foreach (var keyValuePair in m_buttons)
        {
          keyValuePair.Value.PropertyChanged -= OnButtonClick;
        }
        foreach (var keyValuePair in m_color_buttons)
        {
          keyValuePair.Value.UnHookListeners();
        }
        foreach (var keyValuePair in m_numeric_updowns)
        {
          keyValuePair.Value.PropertyChanged -= NumericUpDownValueChanged;
        }
        m_control_hook = false;
      }
    }

    /// <summary>
    /// <para>Control Hook</para>
    /// </summary>
    private void ControlsHook()
    {
      if (!m_control_hook)
      {
        foreach (var keyValuePair in m_controls)
        {
          keyValuePair.Value.HookListeners();
        }
        foreach (var keyValuePair in m_checkboxes)
        {
          keyValuePair.Value.CheckedChanged += OnCheckedChanged;
        }
        foreach (var keyValuePair in m_buttons)
        {
          keyValuePair.Value.PropertyChanged += OnButtonClick;
        }
        foreach (var keyValuePair in m_color_buttons)
        {
          keyValuePair.Value.HookListeners();
        }
        foreach (var keyValuePair in m_numeric_updowns)
        {
          keyValuePair.Value.PropertyChanged += NumericUpDownValueChanged;
        }
        m_control_hook = true;
      }
    }
    #endregion

    private void SetAllNumericUpDownValue()
    {
      if (ViewModel == null) return;

      UnRegisterControlEvents();
      foreach(var keyValuePair in m_numeric_updowns)
      {
        double? db = ViewModel.GetParam(keyValuePair.Key);
        if (db != null)
        {
          keyValuePair.Value.IsAlternateTextVisible = false;
          keyValuePair.Value.Value = db.Value;
        }
        else
        {
          keyValuePair.Value.IsAlternateTextVisible = true;
        }
      }
      RegisterControlEvents();
    }

    private void SetNumericUpDownValue(string param)
    {
      if (ViewModel == null) return;

      double? db = ViewModel.GetParam(param);
      foreach (var keyValuePair in m_numeric_updowns)
      {
        if (keyValuePair.Key.Equals(param))
        {
          UnRegisterControlEvents();
          if (db != null)
          {
            keyValuePair.Value.IsAlternateTextVisible = false;
            keyValuePair.Value.Value = db.Value;
          }
          else
          {
            keyValuePair.Value.IsAlternateTextVisible = true;
          }
          RegisterControlEvents();
          break;
        }
      }
      
    }

    /// <summary>
    /// Value changed event for the checkbox
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnCheckedChanged(object sender, EventArgs e)
    {
      if (ViewModel == null)
              return;

      foreach (var keyValuePair in m_checkboxes)
      {
        var checkbox = sender as CustomCheckBox;
        if (checkbox != null && checkbox.Param.Equals(keyValuePair.Key))
        {
          if (keyValuePair.Value.Checked != null)
          {
            var bChecked = keyValuePair.Value.Checked.Value;
            ViewModel.WriteParam(keyValuePair.Key, bChecked);
          }
        }
      }
    }

    private void NumericUpDownValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
              return;

      foreach (var keyValuePair in m_numeric_updowns)
      {
        var updwn_value = sender as CustomNumericUpDown;
        if (updwn_value != null && updwn_value.Param.Equals(keyValuePair.Key))
        {
          var value = keyValuePair.Value.Value;
          ViewModel.WriteParam(keyValuePair.Key, value, false);
        }
      }
    }

    private void ControlsInitializeViewModel()
    {
      foreach (var keyValuePair in m_controls)
      {
        keyValuePair.Value.InitializeViewModel();
      }
    }

    private void ControlsDisplayData()
    {
      foreach (var keyValuePair in m_controls)
      {
        keyValuePair.Value.DisplayData();
      }
      foreach (var keyValuePair in m_color_buttons)
      {
        keyValuePair.Value.DisplayData();
      }
    }

    private void OnButtonClick(object sender, PropertyChangedEventArgs e)
    {
      var button_group = sender as CustomGroupBox;
      if (button_group != null)
      {
        var param_group = button_group.Param;
        using (ViewModel.NewUndoHelper(Rhino.UI.Localization.LocalizeString("Remove PBR settings", 1555)))//Remove PBR settings
        {
          RemoveUIGroup(param_group);
        }
        InitializeLayout();
      }
    }

    /// <summary>
    /// Removes the UI group, specifically all its parameters
    /// </summary>
    /// <param name="group_param">group parameter</param>
    private void RemoveUIGroup(string group_param)
    {
      /// List of params for the group
      List<string> group_params = GetParamsForGroup(group_param);

      m_groupboxes.Remove(group_param);

      /// remove the components for each parameter
      foreach (string param in group_params)
      {
        foreach (var keyValuePair in m_controls)
        {
          if (keyValuePair.Key.Equals(param))
          {
            keyValuePair.Value.RemoveTexture();
            keyValuePair.Value.UnHookListeners();
          }
        }
      }
      foreach (string param in group_params)
      {
        m_controls.Remove(param);
      }

      foreach (var keyValuePair in m_buttons)
      {
        if (keyValuePair.Key.Equals(group_param))
        {
          keyValuePair.Value.PropertyChanged -= OnButtonClick;
        }
      }
      m_buttons.Remove(group_param);

      foreach (string param in group_params)
      {
        m_title_labels.Remove(param);
      }

      foreach (string param in group_params)
      {
        foreach (var keyValuePair in m_color_buttons)
        {
          if (keyValuePair.Key.Equals(param))
          {
            keyValuePair.Value.UnHookListeners();
          }
        }
      }
      foreach (string param in group_params)
      {
        m_color_buttons.Remove(param);
      }

      foreach (string param in group_params)
      {
        foreach (var keyValuePair in m_numeric_updowns)
        {
          if (keyValuePair.Key.Equals(param))
          {
            keyValuePair.Value.PropertyChanged -= NumericUpDownValueChanged;
          }
        }
      }
      foreach (string param in group_params)
      {
        m_checkboxes.Remove(param);
      }

      foreach (string param in group_params)
      {
        foreach (var keyValuePair in m_checkboxes)
        {
          if (keyValuePair.Key.Equals(param))
          {
            keyValuePair.Value.CheckedChanged -= OnCheckedChanged;
          }
        }
      }
      foreach (string param in group_params)
      {
        m_numeric_updowns.Remove(param);
      }

      foreach (string param in group_params)
      {
        if (ViewModel != null)
        {
          ViewModel.WriteParamDefault(param);
        }
      }
      EnableUIGroup(group_param, false);
    }
    /// <summary>
    /// Gets the group that contains the pbr parameter
    /// </summary>
    /// <param name="pbr_param">pbr parameter</param>
    /// <returns>the string that contains the parameter group</returns>
    private string GetParamGroupFromPBRParam(string pbr_param)
    {
      string param_group = "";
      if (pbr_param.Equals(ParameterNames.PhysicallyBased.BaseColor) ||
        pbr_param.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.Metallic) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.Roughness))
      {
        return UIParamGroup.BasicMetalRough;
      }

      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Subsurface) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor))
      {
        return UIParamGroup.Subsurface;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Specular) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.SpecularTint))
      {
        return UIParamGroup.Specularity;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Anisotropic) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.AnisotropicRotation))
      {
        return UIParamGroup.Anisotropy;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Sheen) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.SheenTint))
      {
        return UIParamGroup.Sheen;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Clearcoat) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.ClearcoatBump) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
      {
        return UIParamGroup.Clearcoat;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Opacity) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.OpacityIor) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.OpacityRoughness) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.Alpha))
      {
        return UIParamGroup.Opacity;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Bump) ||
        pbr_param.Equals(ParameterNames.PhysicallyBased.Displacement))
      {
        return UIParamGroup.BumpDisplacement;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion))
      {
        return UIParamGroup.AmbientOcclusion;
      }
      else if (pbr_param.Equals(ParameterNames.PhysicallyBased.Emission))
      {
        return UIParamGroup.Emission;
      }
      return param_group;
    }
    /// <summary>
    /// Return a list of the parameters that are contained in the group
    /// </summary>
    /// <param name="groupParam">group of parameters</param>
    /// <returns>list of parameters</returns>
    private List<string> GetParamsForGroup(string groupParam)
    {
      List<string> params_for_group = new List<string>();
      if (groupParam.Equals(UIParamGroup.BasicMetalRough))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.BaseColor);
        params_for_group.Add(RdkPBRMaterialViewModel.AlphTransparencyParamName);
        params_for_group.Add(ParameterNames.PhysicallyBased.Metallic);
        params_for_group.Add(ParameterNames.PhysicallyBased.Roughness);
      }
      if (groupParam.Equals(UIParamGroup.Subsurface))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Subsurface);
        params_for_group.Add(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius);
        params_for_group.Add(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor);
      }
      if (groupParam.Equals(UIParamGroup.Specularity))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Specular);
        params_for_group.Add(ParameterNames.PhysicallyBased.SpecularTint);
      }
      if (groupParam.Equals(UIParamGroup.Anisotropy))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Anisotropic);
        params_for_group.Add(ParameterNames.PhysicallyBased.AnisotropicRotation);
      }
      if (groupParam.Equals(UIParamGroup.Sheen))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Sheen);
        params_for_group.Add(ParameterNames.PhysicallyBased.SheenTint);
      }
      if (groupParam.Equals(UIParamGroup.Clearcoat))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Clearcoat);
        params_for_group.Add(ParameterNames.PhysicallyBased.ClearcoatBump);
        params_for_group.Add(ParameterNames.PhysicallyBased.ClearcoatRoughness);
      }
      if (groupParam.Equals(UIParamGroup.Opacity))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Opacity);
        params_for_group.Add(ParameterNames.PhysicallyBased.OpacityIor);
        params_for_group.Add(ParameterNames.PhysicallyBased.OpacityRoughness);
        params_for_group.Add(ParameterNames.PhysicallyBased.Alpha);
      }
      if (groupParam.Equals(UIParamGroup.BumpDisplacement))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Bump);
        params_for_group.Add(ParameterNames.PhysicallyBased.Displacement);
      }
      if (groupParam.Equals(UIParamGroup.AmbientOcclusion))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.AmbientOcclusion);
      }
      if (groupParam.Equals(UIParamGroup.Emission))
      {
        params_for_group.Add(ParameterNames.PhysicallyBased.Emission);
        params_for_group.Add(RdkPBRMaterialViewModel.EmissionMultiplierParamName);
      }
      return params_for_group;
    }
    #endregion

    #region Member variables
    // This section has controls that are defined during execution 
    // according to the Render Content
    Dictionary<string, SubNodeCtrl> m_controls;
    Dictionary<string, CustomCheckBox> m_checkboxes;
    Dictionary<string, CustomNumericUpDown> m_numeric_updowns;
    Dictionary<string, CustomGroupBox> m_buttons;
    Dictionary<string, Panel> m_groupboxes;
    Dictionary<string, ColorButton> m_color_buttons;
    Dictionary<string, DynamicLabel> m_title_labels;
    LayoutStyle m_layout = LayoutStyle.CustomGroupBox;
    TableLayout m_table;
    #endregion
  }
}
#endif
