/*
 * Shows and edits one group of PBR parameters for the selected materials, with one table row per
 * parameter. The derived section calls AddParamControl from InitializeLayout, which runs once, on
 * the first view model activation. Each call adds its label to the shared TitleLabels list and its
 * controls to dictionaries keyed by parameter name. Those dictionaries drive the rest: listeners
 * are hooked while the holder is visible, values are refreshed in ControlsDisplayData, and
 * textures are cleared when the group is removed. Control edits go to the view model through
 * WriteParam, and view model notifications come back through ViewModelChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Eto.Drawing;
using Eto.Forms;

using Rhino.Render;
using Rhino.Runtime;
using Rhino.UI;
using RDK.Controls;
using RDK.Utilities;

namespace RDK.RenderContent
{
  /// <summary>
  /// Base of the PBR material's detailed sections, one parameter group each (m_group_param): a row per parameter of the
  /// group (its label, its colour, number or check box, its texture slot), each bound to the parameter of the selected
  /// PBR materials through the shared RdkPBRMaterialViewModel. The section shows while its group is on (the materials'
  /// "pbr-show-ui-..." flag, or a texture in each material's slot of the group), and follows the view model's requests
  /// to add or remove its group.
  /// </summary>
  internal abstract class PBRMaterialAdvancedBaseSection : PBRMaterialBaseSection
  {
    /// <summary>The title labels of the PBR sections built so far, lined up to one width (the agent clears them).</summary>
    public static List<DynamicLabel> TitleLabels { get; } = new List<DynamicLabel>();

    /// <summary>The width of a colour button or number box, so that the value columns line up.</summary>
    public static int ColorNumericSpaceWidth = 57;

    /// <summary>
    /// The group this section shows. When it is null or empty, GroupShown always shows the section
    /// and ViewModelChanged ignores every notification.
    /// </summary>
    protected string m_group_param;
    /// <summary>
    /// The table whose height SectionHeight reports; a null table counts as height 0.
    /// </summary>
    protected TableLayout m_table;
    protected Padding m_padding = new Padding(0);
    /// <summary>
    /// The spacing of each row's inner one-row table, which AddParamControl builds.
    /// </summary>
    protected Size m_spacing = new Size(5, 2);

    /// <summary>
    /// Every row and control that AddParamControl builds is kept here so hooking, unhooking and
    /// refreshing can reach them all. The dictionaries are keyed by parameter name, so a second row
    /// for the same parameter replaces the earlier entry, while m_rows keeps both.
    /// </summary>
    readonly List<CustomTableRow> m_rows = new List<CustomTableRow>();
    readonly Dictionary<string, SubNodeCtrl> m_subnodes = new Dictionary<string, SubNodeCtrl>();
    readonly Dictionary<string, ColorButton> m_color_buttons = new Dictionary<string, ColorButton>();
    readonly Dictionary<string, CustomNumericUpDown> m_numerics = new Dictionary<string, CustomNumericUpDown>();
    readonly Dictionary<string, CustomCheckBox> m_checkboxes = new Dictionary<string, CustomCheckBox>();
    /// <summary>
    /// Set before InitializeLayout runs, so the rows are built only once even when the view model
    /// is activated again.
    /// </summary>
    bool m_layout_done;

    protected PBRMaterialAdvancedBaseSection()
    {
      // The width is static, so each instance created on macOS sets it for every section, not only
      // this one.
      if (HostUtils.RunningOnOSX)
        ColorNumericSpaceWidth = 62;
    }

    public override Guid ViewModelId => typeof(RdkPBRMaterialViewModel).GUID;

    public override int SectionHeight
    {
      get
      {
        // The padding is counted above and below the table. For example, a table 100 high with
        // padding 4 gives 108.
        int height = (m_table == null ? 0 : m_table.Height) + 2 * m_table_padding_int_value;
        // On Windows the height is scaled by the window's logical pixel size: 108 at 1.5 gives
        // 162.
        if (HostUtils.RunningOnWindows && ParentWindow != null)
          return (int)(height * ParentWindow.LogicalPixelSize);
        return height;
      }
    }

    /// <summary>Hidden as the view model says, and while its group is off.</summary>
    public override bool Hidden => base.Hidden || !GroupShown();

    /// <summary>
    /// The group shows when the view model turns it on, or when every selected material has a texture in one of its
    /// slots (as the detailed settings section decides it).
    /// </summary>
    bool GroupShown()
    {
      // With no group or no view model there is nothing to decide by, so the section shows.
      if (string.IsNullOrEmpty(m_group_param) || ViewModel == null)
        return true;
      // Only an explicit true shows the group here. False, or null for a group name GroupFlag does
      // not know, falls through to the texture check.
      if (GroupFlag(m_group_param) == true)
        return true;
      RenderContentCollection rcc = ViewModel.RenderContentCollection;
      if (rcc == null)
        return false;
      List<string> group_params = GetParamsForGroup(m_group_param);
      bool any = false;
      foreach (Rhino.Render.RenderContent rc in rcc)
      {
        any = true;
        // A single material with no texture in any of the group's slots hides the group, so every
        // material must have at least one.
        if (!group_params.Exists(p => rc.FindChild(p) != null))
          return false;
      }
      // An empty collection leaves any false, so the group hides when no material is selected.
      return any;
    }

    bool? GroupFlag(string group_param)
    {
      // Each group name maps to its own view model flag; a name matching none of them returns
      // null.
      if (group_param.Equals(UIParamGroup.BasicMetalRough)) return ViewModel.ShowBasicMetalRoughUI;
      if (group_param.Equals(UIParamGroup.Subsurface)) return ViewModel.ShowSubsurfaceUI;
      if (group_param.Equals(UIParamGroup.Specularity)) return ViewModel.ShowSpecularityUI;
      if (group_param.Equals(UIParamGroup.Anisotropy)) return ViewModel.ShowAnisotropyUI;
      if (group_param.Equals(UIParamGroup.Sheen)) return ViewModel.ShowSheenUI;
      if (group_param.Equals(UIParamGroup.Clearcoat)) return ViewModel.ShowClearcoatUI;
      if (group_param.Equals(UIParamGroup.Opacity)) return ViewModel.ShowOpacityUI;
      if (group_param.Equals(UIParamGroup.Emission)) return ViewModel.ShowEmissionUI;
      if (group_param.Equals(UIParamGroup.BumpDisplacement)) return ViewModel.ShowBumpDisplacementUI;
      if (group_param.Equals(UIParamGroup.AmbientOcclusion)) return ViewModel.ShowAmbientOcclusionUI;
      return null;
    }

    /// <summary>Builds the section's rows; the derived section adds its parameters with AddParamControl.</summary>
    protected virtual void InitializeLayout() { }

    public override void HolderVisible(bool visible)
    {
      // Listeners are attached only while the holder is visible, so a hidden section writes
      // nothing to the materials.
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

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
      // The label widths are recomputed because the thresholds in SetLabelWidths depend on the new
      // Width.
      SetLabelWidths();
    }

    /// <summary>The rows are built once a view model is there (they read its values), then shown.</summary>
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // Building before DisplayData below gives it controls to fill. The flag is set first, so
      // activating again does not add duplicate rows and labels.
      if (!m_layout_done && ViewModel != null)
      {
        m_layout_done = true;
        InitializeLayout();
      }
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      if (ViewModel == null || string.IsNullOrEmpty(m_group_param))
        return;

      // Add and remove requests name a single group, and only the section whose group matches acts
      // on them.
      if (e.PropertyName.Equals("AddParamGroup") && m_group_param.Equals(ViewModel.AddParamGroup))
        ShowUIGroup();
      else if (e.PropertyName.Equals("RemoveParamGroup") && m_group_param.Equals(ViewModel.RemoveParamGroup))
      {
        // Texture removal, the flag change and the default resets all run while this one undo
        // helper is alive.
        using (ViewModel.NewUndoHelper(Localization.LocalizeString("Remove PBR settings", 1555)))
          HideUIGroup();
      }
      else if (e.PropertyName.Equals("AddParamList"))
        ShowParamList(ViewModel.AddParamList, ViewModel.FileList);
      else if (e.PropertyName.Equals("RenderContentCollection") || e.PropertyName.Equals("Undo"))
        ControlsDisplayData();
      else if (e.PropertyName.Equals("MetallicNumeric"))
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Metallic);
      else if (e.PropertyName.Equals("Roughness"))
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Roughness);
      else if (e.PropertyName.Equals("Opacity"))
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.Opacity);
      else if (e.PropertyName.Equals("OpacityIOR"))
        SetNumericUpDownValue(ParameterNames.PhysicallyBased.OpacityIor);
    }

    /// <summary>Turns the group on: its flag on the materials, then the starting values of a newly added group.</summary>
    void ShowUIGroup()
    {
      // Controls are unhooked while the flag and the starting values change, so values set on them
      // in the meantime are not written back as edits. DisplayData then shows the new values.
      UnRegisterControlEvents();
      EnableUIGroup(m_group_param, true);
      // The starting values are written only after the group's flag is on.
      RdkPBRMaterialAdvancedSectionEx.SetNewDefaultValues(ViewModel, m_group_param);
      RegisterControlEvents();
      DisplayData();
    }

    /// <summary>Turns the group off: its textures removed, its flag off and its parameters back to their defaults.</summary>
    void HideUIGroup()
    {
      UnRegisterControlEvents();
      foreach (string param in GetParamsForGroup(m_group_param))
      {
        SubNodeCtrl sub;
        // Only parameters with a texture slot have an entry here, so the emission multiplier and
        // alpha transparency are skipped.
        if (m_subnodes.TryGetValue(param, out sub))
          sub.RemoveTexture();
      }
      EnableUIGroup(m_group_param, false);
      // Every parameter of the group is reset through the view model, including those this section
      // built no slot for.
      foreach (string param in GetParamsForGroup(m_group_param))
        ViewModel.WriteParamDefault(param);
      RegisterControlEvents();
    }

    /// <summary>Turns the group on when one of the listed parameters is in it, and loads the files of its slots.</summary>
    void ShowParamList(List<string> param_list, Dictionary<string, string> file_list)
    {
      // Nothing happens unless at least one listed parameter belongs to this group. A parameter of
      // no group maps to an empty name, which never matches, because ViewModelChanged has already
      // returned when m_group_param is empty.
      if (param_list == null || !param_list.Exists(p => m_group_param.Equals(GetParamGroupFromPBRParam(p))))
        return;
      ShowUIGroup();
      if (file_list == null)
        return;
      // File entries for a parameter without a slot in this section are skipped. Each matching
      // slot is refreshed before its file is added.
      foreach (KeyValuePair<string, string> kvp in file_list)
      {
        SubNodeCtrl sub;
        if (m_subnodes.TryGetValue(kvp.Key, out sub))
        {
          sub.DisplayData();
          sub.AddTextureFromFile(kvp.Value);
        }
      }
    }

    /// <summary>Sets the group's flag on the selected materials through the view model.</summary>
    public void EnableUIGroup(string param_group, bool bEnable)
    {
      if (ViewModel == null)
        return;

      // A group name matching none of the branches changes no flag.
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

    /// <summary>The name a group is shown by.</summary>
    public static string GetLocalizedGroupParamName(string group_param) => RdkPBRMaterialSection.GetLocalizedGroupParamName(group_param);

    /// <summary>The group a PBR parameter belongs to; empty for none.</summary>
    public string GetParamGroupFromPBRParam(string pbr_param)
    {
      // Groups are tried in this order and the first one containing the parameter wins. Each try
      // builds a new list, so one lookup may build up to ten lists.
      foreach (string group in new[] { UIParamGroup.BasicMetalRough, UIParamGroup.Subsurface, UIParamGroup.Specularity, UIParamGroup.Anisotropy,
        UIParamGroup.Sheen, UIParamGroup.Clearcoat, UIParamGroup.Opacity, UIParamGroup.Emission, UIParamGroup.BumpDisplacement, UIParamGroup.AmbientOcclusion })
        if (GetParamsForGroup(group).Contains(pbr_param))
          return group;
      return "";
    }

    /// <summary>The parameters of a group, in the order its section shows them.</summary>
    public List<string> GetParamsForGroup(string groupParam)
    {
      List<string> p = new List<string>();
      if (groupParam.Equals(UIParamGroup.BasicMetalRough))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.BaseColor, RdkPBRMaterialViewModel.AlphTransparencyParamName, ParameterNames.PhysicallyBased.Metallic, ParameterNames.PhysicallyBased.Roughness });
      else if (groupParam.Equals(UIParamGroup.Subsurface))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Subsurface, ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius });
      else if (groupParam.Equals(UIParamGroup.Specularity))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Specular, ParameterNames.PhysicallyBased.SpecularTint });
      else if (groupParam.Equals(UIParamGroup.Anisotropy))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Anisotropic, ParameterNames.PhysicallyBased.AnisotropicRotation });
      else if (groupParam.Equals(UIParamGroup.Sheen))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Sheen, ParameterNames.PhysicallyBased.SheenTint });
      else if (groupParam.Equals(UIParamGroup.Clearcoat))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Clearcoat, ParameterNames.PhysicallyBased.ClearcoatBump, ParameterNames.PhysicallyBased.ClearcoatRoughness });
      else if (groupParam.Equals(UIParamGroup.Opacity))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Opacity, ParameterNames.PhysicallyBased.OpacityIor, ParameterNames.PhysicallyBased.OpacityRoughness, ParameterNames.PhysicallyBased.Alpha });
      else if (groupParam.Equals(UIParamGroup.Emission))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Emission, RdkPBRMaterialViewModel.EmissionMultiplierParamName });
      else if (groupParam.Equals(UIParamGroup.BumpDisplacement))
        p.AddRange(new[] { ParameterNames.PhysicallyBased.Bump, ParameterNames.PhysicallyBased.Displacement });
      else if (groupParam.Equals(UIParamGroup.AmbientOcclusion))
        p.Add(ParameterNames.PhysicallyBased.AmbientOcclusion);
      // A group name that matches no branch returns an empty list, so callers loop over nothing.
      return p;
    }

    /// <summary>
    /// Builds one parameter's row into the given table row: its label, its colour button, number box or check box, and
    /// its texture slot (none for the emission multiplier and alpha transparency); returns the row's panel.
    /// </summary>
    protected CustomTableRow AddParamControl(string param_pbr, TableRow row)
    {
      DynamicLabel lbl = new DynamicLabel();
      lbl.NormalText = RdkPBRMaterialSection.GetLocalizedParamNameNormal(param_pbr);
      lbl.SmallText = RdkPBRMaterialSection.GetLocalizedParamNameSmall(param_pbr);
      lbl.TinyText = RdkPBRMaterialSection.GetLocalizedParamNameTiny(param_pbr);
      // The ID tells SetLabelWidths how to size the label. "normal" labels get the shared width.
      // "extra-scaled-title" marks the four parameters with a slot but no value control, which get
      // the shared width plus the value column, so their slots line up with the other rows.
      // "non-scaled-title" keeps its own width.
      lbl.ID = "normal";
      if (param_pbr.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion) || param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) || param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        lbl.ID = "extra-scaled-title";
      if (param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
        lbl.ID = "non-scaled-title";
      // The list is static, so labels from every section built so far are lined up together.
      TitleLabels.Add(lbl);

      SubNodeCtrl subnode_ctrl = null;
      // The emission multiplier and alpha transparency get no texture slot.
      if (!param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName) && !param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
      {
        // The displacement and scattering radius slots carry a number of their own; every other
        // slot gets the opposite flag.
        bool numeric_slot = param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement) || param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius);
        subnode_ctrl = new SubNodeCtrl(string.Empty, ContentUuids.PhysicallyBasedMaterialType, this, param_pbr, true, numeric_slot, !numeric_slot, true, false);
        subnode_ctrl.Padding = new Padding(2, 0, 0, 0);
        subnode_ctrl.InitializeViewModel();
        if (param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) || param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump))
        {
          // Bump strengths range from -100 to 100.
          subnode_ctrl.MinValue = -100;
          subnode_ctrl.MaxValue = 100;
        }
        if (numeric_slot)
        {
          // Numeric slots use scale 100, four decimals and a step of 0.01. Displacement may go far
          // negative, while the radius starts at 0.
          subnode_ctrl.Scale = 100;
          subnode_ctrl.DecimalPlaces = 4;
          subnode_ctrl.Increment = 0.01;
          subnode_ctrl.MinValue = param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement) ? -1000000000 : 0;
          subnode_ctrl.MaxValue = 1000000000;
          subnode_ctrl.NumericStepperSuffix = "";
        }
        // Recorded so that hooking, refreshing and texture removal can find the slot by its
        // parameter.
        m_subnodes[param_pbr] = subnode_ctrl;
      }

      Control value_ctrl = null;
      // Base colour, scattering colour and emission take a colour button sized to the shared value
      // column.
      if (param_pbr.Equals(ParameterNames.PhysicallyBased.BaseColor) || param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.Emission))
      {
        ColorButton color_button = new ColorButton();
        color_button.SetController(this, param_pbr, param_pbr, false);
        color_button.Width = ColorNumericSpaceWidth;
        m_color_buttons[param_pbr] = color_button;
        value_ctrl = color_button;
      }
      else if (param_pbr.Equals(RdkPBRMaterialViewModel.AlphTransparencyParamName))
      {
        CustomCheckBox checkbox = new CustomCheckBox { Param = param_pbr, ThreeState = false };
        m_checkboxes[param_pbr] = checkbox;
        value_ctrl = checkbox;
      }
      else if (subnode_ctrl == null || !(param_pbr.Equals(ParameterNames.PhysicallyBased.AmbientOcclusion) || param_pbr.Equals(ParameterNames.PhysicallyBased.Bump) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatBump) || param_pbr.Equals(ParameterNames.PhysicallyBased.Displacement)))
      {
        CustomNumericUpDown numeric = NewNumericUpDown(param_pbr);
        m_numerics[param_pbr] = numeric;
        // A box with an IOR button, which NewNumericUpDown creates only for opacity IOR, is placed
        // beside the button in a nested one-row table that stretches the box.
        value_ctrl = numeric.IORButton == null ? (Control)numeric
          : new TableLayout { Rows = { new TableRow(new TableCell(numeric, true), new TableCell(numeric.IORButton, false)) } };
      }

      CustomTableRow ctr = new CustomTableRow { Control1 = lbl, Control2 = value_ctrl, Control3 = subnode_ctrl };
      // The value cell stretches only when there is no slot to take the spare width; the slot cell
      // always stretches.
      row.Cells.Add(new TableCell(lbl, false));
      if (value_ctrl != null)
        row.Cells.Add(new TableCell(value_ctrl, subnode_ctrl == null));
      if (subnode_ctrl != null)
        row.Cells.Add(new TableCell(subnode_ctrl, true));
      ctr.Content = new TableLayout { Spacing = m_spacing, Rows = { row } };
      m_rows.Add(ctr);
      return ctr;
    }

    /// <summary>A number box for the parameter, within the range the parameter takes ("Varies" where the materials differ).</summary>
    CustomNumericUpDown NewNumericUpDown(string param_pbr)
    {
      // Defaults for every number box are a range of 0 to 1, two decimals and a step of 0.1, which
      // the branches below widen for some parameters.
      CustomNumericUpDown numeric = new CustomNumericUpDown(false)
      {
        Param = param_pbr,
        MinValue = 0,
        MaxValue = 1,
        DecimalPlaces = 2,
        Increment = 0.1,
        AlternateText = Localization.LocalizeString("Varies", 1554),
        HideAlternateTextWhenValueChanges = true,
        ValueUpdateMode = Rhino.UI.Controls.NumericUpDownWithUnitParsingUpdateMode.EachChange,
        TextAlignment = TextAlignment.Left,
      };
      if (HostUtils.RunningOnOSX)
        numeric.Width = ColorNumericSpaceWidth;

      // Wider ranges by parameter: for example, roughness goes up to 2, specular to 3, sheen to 5
      // and clearcoat to 10.
      if (param_pbr.Equals(ParameterNames.PhysicallyBased.Roughness) || param_pbr.Equals(ParameterNames.PhysicallyBased.Subsurface) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.SpecularTint) || param_pbr.Equals(ParameterNames.PhysicallyBased.Anisotropic) ||
        param_pbr.Equals(ParameterNames.PhysicallyBased.SheenTint) || param_pbr.Equals(ParameterNames.PhysicallyBased.ClearcoatRoughness))
        numeric.MaxValue = 2;
      else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Specular))
        numeric.MaxValue = 3;
      else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Sheen))
        numeric.MaxValue = 5;
      else if (param_pbr.Equals(ParameterNames.PhysicallyBased.Clearcoat))
        numeric.MaxValue = 10;
      else if (param_pbr.Equals(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius))
      {
        // The scattering radius is effectively unbounded above, with four decimals and a finer
        // step of 0.001.
        numeric.MaxValue = 1000000000;
        numeric.DecimalPlaces = 4;
        numeric.Increment = 0.001;
      }
      else if (param_pbr.Equals(RdkPBRMaterialViewModel.EmissionMultiplierParamName))
        numeric.MaxValue = 1000000000;
      else if (param_pbr.Equals(ParameterNames.PhysicallyBased.OpacityIor))
      {
        // Opacity IOR gets an IOR button built from the view model and a range of 1 to 5.
        numeric.CreateIORButton(ViewModel);
        numeric.MinValue = 1;
        numeric.MaxValue = 5;
      }
      return numeric;
    }

    /// <summary>Lines up the PBR sections' labels: the widest label's width (fixed widths where the section is narrow).</summary>
    public void SetLabelWidths()
    {
      // Each width adds a 5-pixel margin, so the widest text at 80 gives 85.
      float maxw = 0;
      foreach (DynamicLabel lbl in TitleLabels)
        maxw = Math.Max(maxw, RdkUtilities.MeasureString(lbl.NormalText, lbl.Font).Width + 5);

      float set_w = maxw;
      // Narrow sections use fixed widths. On Windows, a width under 280 gives 27, under 370 gives
      // 60, and otherwise the measured maximum; a width of 300 gives 60. macOS uses 310 and 400
      // with 40 and 60.
      if (HostUtils.RunningOnWindows)
        set_w = Width < 280 ? 27 : Width < 370 ? 60 : maxw;
      else if (HostUtils.RunningOnOSX)
        set_w = Width < 310 ? 40 : Width < 400 ? 60 : maxw;

      // The width is computed once over all sections' labels and then applied to each label by its
      // ID; other IDs keep their width.
      foreach (DynamicLabel lbl in TitleLabels)
      {
        if (lbl.ID.Equals("normal"))
          lbl.Width = (int)set_w;
        else if (lbl.ID.Equals("extra-scaled-title"))
          lbl.Width = (int)set_w + ColorNumericSpaceWidth;
      }
    }

    /// <summary>Listens to the section's controls: a changed value is written to the materials.</summary>
    public void ControlsHook()
    {
      // The flag stops a second subscription, which would run each handler, and so each write,
      // twice.
      if (m_control_hook)
        return;
      foreach (CustomTableRow row in m_rows)
        row.HookListener();
      foreach (SubNodeCtrl sub in m_subnodes.Values)
        sub.HookListeners();
      foreach (ColorButton col in m_color_buttons.Values)
        col.HookListeners();
      foreach (CustomNumericUpDown num in m_numerics.Values)
        num.PropertyChanged += NumericUpDownValueChanged;
      foreach (CustomCheckBox check in m_checkboxes.Values)
        check.CheckedChanged += OnCheckedChanged;
      m_control_hook = true;
    }

    void ControlsUnHook()
    {
      if (!m_control_hook)
        return;
      foreach (CustomTableRow row in m_rows)
        row.UnHookListener();
      foreach (SubNodeCtrl sub in m_subnodes.Values)
        sub.UnHookListeners();
      foreach (ColorButton col in m_color_buttons.Values)
        col.UnHookListeners();
      foreach (CustomNumericUpDown num in m_numerics.Values)
        num.PropertyChanged -= NumericUpDownValueChanged;
      foreach (CustomCheckBox check in m_checkboxes.Values)
        check.CheckedChanged -= OnCheckedChanged;
      m_control_hook = false;
    }

    public override void RegisterControlEvents() => ControlsHook();

    public override void UnRegisterControlEvents() => ControlsUnHook();

    void NumericUpDownValueChanged(object sender, PropertyChangedEventArgs e)
    {
      CustomNumericUpDown numeric = sender as CustomNumericUpDown;
      // Only a change of Value is written; the box's other property notifications are ignored.
      if (ViewModel != null && numeric != null && e.PropertyName == "Value")
        ViewModel.WriteParam(numeric.Param, numeric.Value, false, true);
    }

    void OnCheckedChanged(object sender, EventArgs e)
    {
      CustomCheckBox check = sender as CustomCheckBox;
      // A null Checked writes nothing, so only a definite true or false reaches the materials.
      if (ViewModel != null && check != null && check.Checked != null)
        ViewModel.WriteParam(check.Param, (bool)check.Checked);
    }

    void SetNumericUpDownValue(string param)
    {
      CustomNumericUpDown numeric;
      if (!m_numerics.TryGetValue(param, out numeric))
        return;
      // Unhooked while the value is set, so the refreshed value is not written back to the
      // materials.
      UnRegisterControlEvents();
      double? value = ViewModel.GetParam(param);
      // A null value means the selected materials differ: "Varies" shows and the previous number
      // stays in the box.
      numeric.IsAlternateTextVisible = value == null;
      if (value != null)
        numeric.Value = (double)value;
      RegisterControlEvents();
    }

    public override void CanVaries(bool can) { }

    /// <summary>Shows the materials' values: "Varies" in a number box where they differ.</summary>
    public override void DisplayData()
    {
      if (ViewModel == null)
        return;
      // The view model refreshes first, so the controls read current values.
      ViewModel.DisplayData();
      ControlsDisplayData();
    }

    /// <summary>Shows the view model's values in the controls.</summary>
    void ControlsDisplayData()
    {
      foreach (SubNodeCtrl sub in m_subnodes.Values)
        sub.DisplayData();
      foreach (ColorButton col in m_color_buttons.Values)
        col.DisplayData();
      // Each call unhooks and re-hooks the listeners on its own, around each box.
      foreach (string param in m_numerics.Keys)
        SetNumericUpDownValue(param);
      // The check boxes are set with listeners off, so their CheckedChanged events do not write
      // the values back.
      UnRegisterControlEvents();
      foreach (CustomCheckBox check in m_checkboxes.Values)
        check.Checked = ViewModel.GetParamBool(check.Param);
      RegisterControlEvents();
    }
  }
}
