/*
 * Builds the clearcoat panel of the physically based material editor. The constructor records the
 * clearcoat group for the caption. InitializeLayout puts the Clearcoat, ClearcoatBump and
 * ClearcoatRoughness controls into a three-row table, which becomes the section content before the
 * inherited hooks run.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  #region Class RdkPBRSectionClearcoat

  /// <summary>
  /// RDK Physically Based Material Ui Clearcoat section.
  /// </summary>
  [Guid("1CB2D16C-40F6-474A-BF16-435854595C4C")]
  internal class RdkPBRMaterialClearcoatSection : PBRMaterialAdvancedBaseSection
  {
    public override Rhino.UI.LocalizeStringPair Caption => new("Clearcoat", GetLocalizedGroupParamName(m_group_param));

    public RdkPBRMaterialClearcoatSection() : base()
    {
      m_group_param = UIParamGroup.Clearcoat;
    }
    protected override void InitializeLayout()
    {
      var r_clearcoat = new TableRow();
      var r_clearcoat_bump = new TableRow();
      var r_clearcoat_roughness = new TableRow();

      var r1 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.Clearcoat, r_clearcoat);
      var r2 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatBump, r_clearcoat_bump);
      var r3 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.ClearcoatRoughness, r_clearcoat_roughness);
      m_table = new TableLayout() { Spacing = m_spacing, Padding = m_padding };
      m_table.Rows.Add(r1);
      m_table.Rows.Add(r2);
      m_table.Rows.Add(r3);
      // A null row becomes an empty stretching row in Eto, so leftover height gathers below the
      // three parameter rows instead of spreading them apart.
      m_table.Rows.Add(null);

      // The table is set as Content before the hooks, so they act on the finished set of rows.
      Content = m_table;
      ControlsHook();
      SetLabelWidths();
    }
  }

  #endregion
}
