/*
 * A PBR material section for the ambient occlusion group, made of a single parameter row. The
 * constructor sets the group, which the caption uses for its localized name. InitializeLayout
 * builds the table, sets it as Content and then calls ControlsHook and SetLabelWidths.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Forms;

using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    [Guid("49cd9be1-15ee-4cfd-8734-acf08b17068b")]
    class RdkPBRMaterialAmbientOcclusionSection : PBRMaterialAdvancedBaseSection
    {
        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Ambient Occlusion", RdkPBRMaterialSection.GetLocalizedGroupParamName(m_group_param)); }
        }

        public RdkPBRMaterialAmbientOcclusionSection()
        {
            m_group_param = UIParamGroup.AmbientOcclusion;
        }

        protected override void InitializeLayout()
        {
            TableRow r_ambient_occlusion = new TableRow();

            // AddParamControl returns the CustomTableRow for the named parameter, and that row is
            // what gets added to the table.
            CustomTableRow ctr_ao = AddParamControl(ParameterNames.PhysicallyBased.AmbientOcclusion, r_ambient_occlusion);

            m_table = new TableLayout();
            m_table.Spacing = m_spacing;
            m_table.Padding = m_padding;

            m_table.Rows.Add(ctr_ao);
            // The trailing null row takes the spare height, so the parameter row stays at the top.
            m_table.Rows.Add(null);

            Content = m_table;

            ControlsHook();
            SetLabelWidths();
        }
    }
}
