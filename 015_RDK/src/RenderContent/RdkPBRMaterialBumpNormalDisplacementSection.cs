/*
 * A PBR material section for the bump and displacement group, with one row for each of the two
 * parameters. m_group_param is set in the constructor and feeds the localized caption.
 * InitializeLayout stacks the rows in a padded table, sets it as Content, and then runs
 * ControlsHook and SetLabelWidths in that order.
 */
using System;
using System.Runtime.InteropServices;

using Eto.Forms;

using Rhino.Render;
using Rhino.UI;
using Rhino.UI.Controls;

namespace RDK.RenderContent
{
    [Guid("9d775009-5fa8-4a8e-9163-a32c2c247109")]
    class RdkPBRMaterialBumpNormalDisplacementSection : PBRMaterialAdvancedBaseSection
    {
        public override LocalizeStringPair Caption
        {
            get { return new LocalizeStringPair("Bump / Normal and displacement", RdkPBRMaterialSection.GetLocalizedGroupParamName(m_group_param)); }
        }

        public RdkPBRMaterialBumpNormalDisplacementSection()
        {
            m_group_param = UIParamGroup.BumpDisplacement;
        }

        protected override void InitializeLayout()
        {
            TableRow r_bump = new TableRow();
            TableRow r_displacement = new TableRow();

            // Each parameter name gets its own CustomTableRow from AddParamControl, and the rows
            // appear top to bottom in the order they are added.
            CustomTableRow ctr_bump = AddParamControl(ParameterNames.PhysicallyBased.Bump, r_bump);
            CustomTableRow ctr_displacement = AddParamControl(ParameterNames.PhysicallyBased.Displacement, r_displacement);

            m_table = new TableLayout();
            m_table.Spacing = m_spacing;
            m_table.Padding = m_padding;

            m_table.Rows.Add(ctr_bump);
            m_table.Rows.Add(ctr_displacement);
            // The null row absorbs the extra height below the two parameter rows.
            m_table.Rows.Add(null);

            Content = m_table;

            ControlsHook();
            SetLabelWidths();
        }
    }
}
