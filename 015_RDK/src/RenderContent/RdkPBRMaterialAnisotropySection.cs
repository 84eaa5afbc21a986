/*
 * Builds the anisotropy panel of the physically based material editor. The constructor tags the
 * section with the anisotropy parameter group, and the caption reads that group for its localized
 * half. InitializeLayout stacks one control row per parameter in a table, then calls the inherited
 * hooks.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  #region Class RdkPBRSectionAnisotropy

  /// <summary>
  /// RDK Physically Based Material Ui Anisotropy section.
  /// </summary>
  [Guid("E6F76129-DD67-44DD-919D-92CBDC3C35F5")]
  internal class RdkPBRMaterialAnisotropySection : PBRMaterialAdvancedBaseSection
  {
    /// <summary>
    /// Pairs the fixed English text with a localized name looked up from the group stored in the
    /// constructor.
    /// </summary>
    public override Rhino.UI.LocalizeStringPair Caption => new("Anisotropy", GetLocalizedGroupParamName(m_group_param));

    public RdkPBRMaterialAnisotropySection() : base()
    {
      m_group_param = UIParamGroup.Anisotropy;
    }
    protected override void InitializeLayout()
    {
      var r_anisotropic = new TableRow();
      var r_anisotropic_rotation = new TableRow();

      // Each call takes a parameter name and an empty row, and returns the row that then goes into
      // the table.
      var r1 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.Anisotropic, r_anisotropic);
      var r2 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.AnisotropicRotation, r_anisotropic_rotation);

      m_table = new TableLayout() { Spacing = m_spacing, Padding = m_padding };
      m_table.Rows.Add(r1);
      m_table.Rows.Add(r2);
      m_table.Rows.Add(null);

      Content = m_table;
      ControlsHook();
      SetLabelWidths();
    }
  }

  #endregion
}
