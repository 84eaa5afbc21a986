/*
 * Builds the sheen panel of the physically based material editor. The section is tagged with the
 * sheen group, and its two-row table for Sheen and SheenTint becomes the content. The inherited
 * hooks then finish the setup.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  #region Class RdkPBRSectionSheen

  /// <summary>
  /// RDK Physically Based Material Ui Sheen section.
  /// </summary>
  [Guid("19EB0026-C2F4-45CD-8E42-DFD76053ABB4")]
  internal class RdkPBRMaterialSheenSection : PBRMaterialAdvancedBaseSection
  {
    public override Rhino.UI.LocalizeStringPair Caption => new("Sheen", GetLocalizedGroupParamName(m_group_param));

    /// <summary>
    /// The group assigned here is the value that Caption later turns into its localized name.
    /// </summary>
    public RdkPBRMaterialSheenSection() : base()
    {
      m_group_param = UIParamGroup.Sheen;
    }
    protected override void InitializeLayout()
    {
      var r_sheen = new TableRow();
      var r_sheen_tint = new TableRow();

      var r1 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.Sheen, r_sheen);
      var r2 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.SheenTint, r_sheen_tint);

      m_table = new TableLayout() { Spacing = m_spacing, Padding = m_padding };
      m_table.Rows.Add(r1);
      m_table.Rows.Add(r2);
      // An empty stretching row after the parameters keeps them at the top of the panel.
      m_table.Rows.Add(null);

      Content = m_table;
      ControlsHook();
      SetLabelWidths();
    }
  }

  #endregion
}
