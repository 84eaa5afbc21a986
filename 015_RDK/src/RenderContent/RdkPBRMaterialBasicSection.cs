/*
 * Builds the panel for the material's basic metal/roughness parameter group. The constructor picks
 * the group, and Caption turns it into the group's localized name. InitializeLayout asks the base
 * class for one row per parameter through AddParamControl, stacks the rows in a padded table and
 * makes that table the section's content. Only after that does it hook the controls and align the
 * label widths.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Forms;

using Rhino.Render;
using Rhino.UI;

namespace RDK.RenderContent
{
  /// <summary>
  /// The PBR material's basic (metal/roughness) settings: base colour, alpha transparency, metallic and roughness.
  /// </summary>
  [Guid("0B9E6C2A-3F61-4D8E-A7C5-5E2D9F1B8A43")]
  class RdkPBRMaterialBasicSection : PBRMaterialAdvancedBaseSection
  {
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Base", RdkPBRMaterialSection.GetLocalizedGroupParamName(m_group_param)); }
    }

    public RdkPBRMaterialBasicSection()
    {
      m_group_param = UIParamGroup.BasicMetalRough;
    }

    protected override void InitializeLayout()
    {
      TableRow r_base_color = new TableRow();
      TableRow r_alpha_transparency = new TableRow();
      TableRow r_metallic = new TableRow();
      TableRow r_roughness = new TableRow();

      CustomTableRow ctr_base_color = AddParamControl(ParameterNames.PhysicallyBased.BaseColor, r_base_color);
      CustomTableRow ctr_alpha_transparency = AddParamControl(RdkPBRMaterialViewModel.AlphTransparencyParamName, r_alpha_transparency);
      CustomTableRow ctr_metallic = AddParamControl(ParameterNames.PhysicallyBased.Metallic, r_metallic);
      CustomTableRow ctr_roughness = AddParamControl(ParameterNames.PhysicallyBased.Roughness, r_roughness);

      m_table = new TableLayout();
      m_table.Spacing = m_spacing;
      m_table.Padding = m_padding;

      m_table.Rows.Add(ctr_base_color);
      m_table.Rows.Add(ctr_alpha_transparency);
      m_table.Rows.Add(ctr_metallic);
      m_table.Rows.Add(ctr_roughness);
      // The trailing null row takes up the spare height, so the four parameter rows stay packed at
      // the top.
      m_table.Rows.Add(null);

      Content = m_table;

      ControlsHook();
      SetLabelWidths();
    }
  }
}
