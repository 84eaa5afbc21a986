/*
 * Builds the panel for the material's subsurface parameter group, in the same way as the basic
 * section. The constructor picks the group that Caption names. InitializeLayout gets one row each
 * for amount, scattering colour and scattering radius from AddParamControl, puts them in a table
 * and sets the table as content. Then it hooks the controls and sets the label widths.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Forms;

using Rhino.Render;
using Rhino.UI;

namespace RDK.RenderContent
{
  /// <summary>
  /// The PBR material's subsurface scattering: its amount, colour and radius.
  /// </summary>
  [Guid("6D2F4B81-9C3E-4A57-B0D6-8E1A7C5F2B94")]
  class RdkPBRMaterialSubsurfaceSection : PBRMaterialAdvancedBaseSection
  {
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Subsurface", RdkPBRMaterialSection.GetLocalizedGroupParamName(m_group_param)); }
    }

    public RdkPBRMaterialSubsurfaceSection()
    {
      m_group_param = UIParamGroup.Subsurface;
    }

    protected override void InitializeLayout()
    {
      TableRow r_subsurface = new TableRow();
      TableRow r_scattering_color = new TableRow();
      TableRow r_scattering_radius = new TableRow();

      CustomTableRow ctr_subsurface = AddParamControl(ParameterNames.PhysicallyBased.Subsurface, r_subsurface);
      CustomTableRow ctr_scattering_color = AddParamControl(ParameterNames.PhysicallyBased.SubsurfaceScatteringColor, r_scattering_color);
      CustomTableRow ctr_scattering_radius = AddParamControl(ParameterNames.PhysicallyBased.SubsurfaceScatteringRadius, r_scattering_radius);

      m_table = new TableLayout();
      m_table.Spacing = m_spacing;
      m_table.Padding = m_padding;

      m_table.Rows.Add(ctr_subsurface);
      m_table.Rows.Add(ctr_scattering_color);
      m_table.Rows.Add(ctr_scattering_radius);
      m_table.Rows.Add(null);

      Content = m_table;

      // These calls come after Content is assigned, once every row exists in the table.
      ControlsHook();
      SetLabelWidths();
    }
  }
}
