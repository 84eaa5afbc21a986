/*
 * Builds the specularity panel of the physically based material editor. The section is tagged with
 * the specularity group for its caption. InitializeLayout places Specular and SpecularTint
 * controls in a table, which becomes the content before the inherited hooks run.
 */
#pragma warning disable 1591

using Eto.Drawing;
using Eto.Forms;
using System;
using System.Runtime.InteropServices;

namespace RDK.RenderContent
{
  #region Class RdkPBRSectionSpecularity

  /// <summary>
  /// RDK Physically Based Material Ui Specularity section.
  /// </summary>
  [Guid("A4E6855E-6C9C-4E27-9CA7-3AC90E4ED334")]
  internal class RdkPBRMaterialSpecularitySection : PBRMaterialAdvancedBaseSection
  {
    public override Rhino.UI.LocalizeStringPair Caption => new("Specularity", GetLocalizedGroupParamName(m_group_param));

    public RdkPBRMaterialSpecularitySection() : base()
    {
      m_group_param = UIParamGroup.Specularity;
    }
    protected override void InitializeLayout()
    {
      var r_specular = new TableRow();
      var r_specular_tint = new TableRow();

      var r1 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.Specular, r_specular);
      var r2 = AddParamControl(Rhino.Render.ParameterNames.PhysicallyBased.SpecularTint, r_specular_tint);

      // Spacing and padding come from inherited fields, the same ones every section here uses.
      m_table = new TableLayout() { Spacing = m_spacing, Padding = m_padding };
      m_table.Rows.Add(r1);
      m_table.Rows.Add(r2);
      m_table.Rows.Add(null);

      // The table must be the content before the hooks are called, since they run on the rows
      // already added.
      Content = m_table;
      ControlsHook();
      SetLabelWidths();
    }
  }

  #endregion
}
