/*
 * Builds the panel that edits a dimension style's angular settings: angle display format, angular
 * resolution, round-off and zero suppression, each as a label and control row in one table. Every
 * control binds to a StyleViewModel property through the data context, so values move between
 * controls and the model without handlers here. The only logic in the panel is the two AddValue
 * filters, which trim the enum choices before the dropdowns fill.
 */
using Rhino;
using Rhino.UI;

namespace Commands.UI.AnnotationStyles
{
  class AngularUnitsPanel : StyleBasePanel
  {
    Eto.Forms.Label m_ang_units_label;
    Eto.Forms.Label m_ang_res_label;
    Eto.Forms.DropDown m_ang_resolution_list;
    Eto.Forms.Label m_ang_round_label;
    Rhino.UI.Controls.NumericUpDownWithUnitParsing m_ang_round_edit;
    Eto.Forms.Label m_ang_zero_label;
    ZeroSuppressControl m_ang_zero_control;
    
    public AngularUnitsPanel() : base(true)
    {
      InitializeComponents();
    }

    protected void InitializeComponents()
    {
      var ang_units_dropdown = new Eto.Forms.EnumDropDown<Rhino.DocObjects.DimensionStyle.AngleDisplayFormat>
      {
        GetText = (v) => Rhino.UI.Annotations.Names.AngularUnitDescriptions[v],
        SortAlphabetically = false
      };
      // AddValue runs once for each enum value while the dropdown fills, and setting ShouldAdd to
      // false keeps that value out of the list, so Grads never appears as a choice.
      ang_units_dropdown.AddValue += (sender, e) =>
      {
        e.ShouldAdd = e.Value != Rhino.DocObjects.DimensionStyle.AngleDisplayFormat.Grads;
      };
      ang_units_dropdown.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.AngleFormat);

      m_ang_units_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Angular units:", this, 1002));
      var ang_units_row = new Eto.Forms.TableRow(m_ang_units_label, ang_units_dropdown, null);
      
      m_ang_res_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Angular resolution:", this, 1003));
      m_ang_resolution_list = new Eto.Forms.DropDown();
      // The item list comes from AngleResolutions on the model, and the selection binds by index,
      // so AngleResolution is a position in that list rather than a value.
      m_ang_resolution_list.BindDataContext((Eto.Forms.DropDown c) => c.DataStore, (StyleViewModel m) => m.AngleResolutions);
      m_ang_resolution_list.SelectedIndexBinding.BindDataContext((StyleViewModel m) => m.AngleResolution);
      var ang_res_row = new Eto.Forms.TableRow(m_ang_res_label, m_ang_resolution_list, null);

      m_ang_round_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Round off:", this, 1004));
      m_ang_round_edit = NewNumericStepper(3, 0.1, 0.0);
      m_ang_round_edit.ValueBinding.BindDataContext((StyleViewModel m) => m.AngleRoundOff);
      var ang_round_row = new Eto.Forms.TableRow(m_ang_round_label, m_ang_round_edit, null);

      m_ang_zero_label = NewEditControlLabel(Rhino.UI.Localization.LocalizeString("Zero suppression:", this, 1005));
      m_ang_zero_control = new ZeroSuppressControl();
      // This filter leaves out the three feet and inches suppression options, so only the
      // remaining zero suppression choices are offered for angles.
      m_ang_zero_control.AddValue += (sender, e) =>
      {
        e.ShouldAdd = e.Value != Rhino.DocObjects.DimensionStyle.ZeroSuppression.SuppressZeroFeet &&
                      e.Value != Rhino.DocObjects.DimensionStyle.ZeroSuppression.SuppressZeroFeetAndZeroInches &&
                      e.Value != Rhino.DocObjects.DimensionStyle.ZeroSuppression.SuppressZeroInches;
      };
      m_ang_zero_control.SelectedValueBinding.BindDataContext((StyleViewModel m) => m.AngleZeroSuppress);
      var ang_zero_row = new Eto.Forms.TableRow(m_ang_zero_label, m_ang_zero_control, null);
      
      // The trailing null row takes up the spare height, which keeps the four rows packed at the
      // top.
      Content = new Eto.Forms.TableLayout
      {
        Spacing = StandardLayout.Spacing,
        Padding = new Eto.Drawing.Padding(0),
        Rows =
        {
          ang_units_row,
          ang_res_row,
          ang_round_row,
          ang_zero_row,
          null // spacer
        }
      };
    }
  }
}
