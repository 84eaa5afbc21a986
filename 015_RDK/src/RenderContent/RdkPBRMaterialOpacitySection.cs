/*
 * Builds the opacity panel of the physically based material editor. The section is tagged with the
 * opacity group for its caption. Its layout holds four rows: Opacity, OpacityIor, OpacityRoughness
 * and Alpha. The table becomes the content, and then the inherited hooks run on it.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  #region Class RdkPBRSectionOpacity

  /// <summary>
  /// RDK Physically Based Material Ui Opacity section.
  /// </summary>
  [Guid("AA62D489-A7EB-48EC-9F8B-48E53E615649")]
  internal class RdkPBRMaterialOpacitySection : PBRMaterialAdvancedBaseSection
  {
    public override Rhino.UI.LocalizeStringPair Caption => new("Opacity", GetLocalizedGroupParamName(m_group_param));

    public RdkPBRMaterialOpacitySection() : base()
    {
      m_group_param = UIParamGroup.Opacity;
    }

    protected override void InitializeLayout()
    {
      var r_opacity = new TableRow();
      var r_opacity_ior = new TableRow();
      var r_opacity_roughness = new TableRow();
      var r_alpha = new TableRow();

      var r1 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.Opacity, r_opacity); 
      var r2 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.OpacityIor, r_opacity_ior);
      var r3 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.OpacityRoughness, r_opacity_roughness);
      // Alpha goes into the same table as the three opacity rows, so it appears under this
      // section's caption rather than in a section of its own.
      var r4 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.Alpha, r_alpha);

      m_table = new TableLayout() { Spacing = m_spacing, Padding = m_padding };
      m_table.Rows.Add(r1);
      m_table.Rows.Add(r2);
      m_table.Rows.Add(r3);
      m_table.Rows.Add(r4);
      // The trailing empty row takes the spare height and keeps the four rows packed at the top.
      m_table.Rows.Add(null);

      Content = m_table;
      // Both hooks run only after Content holds the complete table.
      ControlsHook();
      SetLabelWidths();
    }
  }

  #endregion
}
