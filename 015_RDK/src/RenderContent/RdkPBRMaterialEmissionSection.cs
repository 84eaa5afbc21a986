/*
 * A PBR material section for the emission group: the emission parameter row followed by the
 * emission multiplier row. The constructor fixes the group used in the caption. InitializeLayout
 * places both rows in a padded table, assigns it to Content and then calls ControlsHook and
 * SetLabelWidths.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Forms;

using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    [Guid("be9eda5d-5677-446a-b0e8-26b5b2b02c76")]
    class RdkPBRMaterialEmissionSection : PBRMaterialAdvancedBaseSection
    {
        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Emission", RdkPBRMaterialSection.GetLocalizedGroupParamName(m_group_param)); }
        }

        public RdkPBRMaterialEmissionSection()
        {
            m_group_param = UIParamGroup.Emission;
        }

        protected override void InitializeLayout()
        {
            TableRow r_emission = new TableRow();
            TableRow r_emission_multiplier = new TableRow();

            CustomTableRow ctr_emission = AddParamControl(ParameterNames.PhysicallyBased.Emission, r_emission);
            // The multiplier parameter name comes from RdkPBRMaterialViewModel rather than from
            // ParameterNames.PhysicallyBased.
            CustomTableRow ctr_emission_multiplier = AddParamControl(RdkPBRMaterialViewModel.EmissionMultiplierParamName, r_emission_multiplier);

            m_table = new TableLayout();
            m_table.Spacing = m_spacing;
            m_table.Padding = m_padding;

            m_table.Rows.Add(ctr_emission);
            m_table.Rows.Add(ctr_emission_multiplier);
            // A trailing null row keeps both rows pinned to the top when the section is taller
            // than its content.
            m_table.Rows.Add(null);

            Content = m_table;

            ControlsHook();
            SetLabelWidths();
        }
    }
}
