/*
 * Builds a window whose controls bind to a MatchCurveViewModel through DataContext, so the
 * bindings take effect only once a caller sets it. There are two radio lists for continuity and
 * preserve end conditions and four option checkboxes. The change handlers keep Join and Merge from
 * both being on, and enable Merge only for curvature continuity. OK and Cancel both just close the
 * form.
 */
using Commands.ViewModels;
using Eto.Forms;
using Eto.Serialization.Xaml;
using Rhino.Geometry;
using System.Collections.Generic;
using Rhino.UI;

namespace Commands.UI
{
  class MatchCurveDialog : Form
  {
    private CheckBox m_merge_check;
    private CheckBox m_join_check;
    private CheckBox m_perp_check;
    private CheckBox m_average_check;

    public MatchCurveDialog()
    {
      WindowStyle = WindowStyle.Default;
      Resizable = true;
      Topmost = true;

      // Both radio lists look up their text here through GetText. An enum value with no entry
      // would make the dictionary indexer throw KeyNotFoundException.
      var typeLabels = new Dictionary<NurbsCurve.NurbsCurveEndConditionType, string>
      {
        { NurbsCurve.NurbsCurveEndConditionType.None, Rhino.UI.Localization.LocalizeString("Nothing", 479) },
        { NurbsCurve.NurbsCurveEndConditionType.Position, Rhino.UI.Localization.LocalizeString("Position", 480) },
        { NurbsCurve.NurbsCurveEndConditionType.Tangency, Rhino.UI.Localization.LocalizeString("Tangency", 481) },
        { NurbsCurve.NurbsCurveEndConditionType.Curvature, Rhino.UI.Localization.LocalizeString("Curvature", 482) }
      };

      var continuity = new Label 
        { 
          Text = Rhino.UI.Localization.LocalizeString("Continuity", 483)
        };
      continuity.TextAlignment = TextAlignment.Left;

      var continuityCtrl = new EnumRadioButtonList<NurbsCurve.NurbsCurveEndConditionType>
      {
        Orientation = Eto.Forms.Orientation.Vertical,
        GetText = (v) => typeLabels[v]
      };
      continuityCtrl.AddValue += delegate (object sender, AddValueEventArgs<NurbsCurve.NurbsCurveEndConditionType> e)
        {
          // Only the continuity list filters out None, so continuity can be Position, Tangency or
          // Curvature. The preserve list still offers None.
          e.ShouldAdd = e.Value != NurbsCurve.NurbsCurveEndConditionType.None;
        };
      continuityCtrl.SelectedValueBinding.BindDataContext<MatchCurveViewModel>(m => m.Continuity);
      // Each new continuity choice re-checks whether Merge may be enabled.
      continuityCtrl.SelectedValueChanged += (sender, e)=>
      {
        this.ContinuityChanged();
      };

      var preserve = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Preserve", 484)
      };
      preserve.TextAlignment = TextAlignment.Left;

      var preserveCtrl = new EnumRadioButtonList<NurbsCurve.NurbsCurveEndConditionType>
      {
        Orientation = Eto.Forms.Orientation.Vertical,
        GetText = (v) => typeLabels[v]
      };
      preserveCtrl.SelectedValueBinding.BindDataContext<MatchCurveViewModel>(m => m.Preserve);

      var options = new Label
      {
        Text = Rhino.UI.Localization.LocalizeString("Options", 485)
      };
      options.TextAlignment = TextAlignment.Left;

      m_average_check = new CheckBox
      {
        Text = Rhino.UI.Localization.LocalizeString("Average", 486)
      };
      // The checkbox writes Average into the view model when toggled.
      m_average_check.CheckedBinding.BindDataContext<MatchCurveViewModel>(m => m.Average, DualBindingMode.TwoWay);
      
      m_join_check = new CheckBox
      {
        Text = Rhino.UI.Localization.LocalizeString("Join curves", 487)   
      };
      m_join_check.CheckedBinding.BindDataContext<MatchCurveViewModel>(m => m.Join, DualBindingMode.TwoWay);
      // After Join is toggled, JoinChanged clears Merge if both are now set.
      m_join_check.CheckedChanged += delegate
      {
        this.JoinChanged();
      };
      
      m_merge_check = new CheckBox
      {
        Text = Rhino.UI.Localization.LocalizeString("Merge curves", 488)
      };
      m_merge_check.CheckedBinding.BindDataContext<MatchCurveViewModel>(m => m.Merge, DualBindingMode.TwoWay);
      m_merge_check.CheckedChanged += delegate
      {
        this.MergeChanged();
      };

      m_perp_check = new CheckBox
      {
        Text = Rhino.UI.Localization.LocalizeString("Perpendicular to edge", 489)
      };
      m_perp_check.CheckedBinding.BindDataContext<MatchCurveViewModel>(m => m.PerpToEdge, DualBindingMode.TwoWay);
      

      var ok = new Button { Text = Rhino.UI.Localization.LocalizeString("OK", 490) };
      // OK and Cancel do the same thing here: nothing records which button closed the form.
      ok.Click += delegate {
        this.Close();
      };
      var cancel = new Button { Text = Rhino.UI.Localization.LocalizeString("Cancel", 491) };
      cancel.Click += delegate {
        this.Close();
      };

     // In the button row, the null cells on either side act as empty cells that take up the extra
     // width around the two buttons.
     var content = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(7),
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(continuity),
          new TableRow(continuityCtrl),
          new TableRow(preserve),
          new TableRow(preserveCtrl),
          new TableRow(options),
          new TableRow(m_average_check),
          new TableRow(m_join_check),
          new TableRow(m_merge_check),
          new TableRow(m_perp_check),
          new TableRow(
            new TableLayout
            {
              Spacing = new Eto.Drawing.Size(5, 5),
              Rows =
              {
                new TableRow(null, ok, cancel, null)
              }
            }
          )
        }
      };


      Content = content;
    }

    public void JoinChanged()
    {
      // Without a MatchCurveViewModel as DataContext the handler does nothing.
      var m = this.DataContext as MatchCurveViewModel;
      if (m is null)
        return;

      // For example, with Merge on, checking Join turns Merge off, so the most recent choice wins.
      if (m.Join && m.Merge)
        m.Merge = false;
    }

    public void MergeChanged()
    {
      var m = this.DataContext as MatchCurveViewModel;
      if (m is null)
        return;
      // This mirrors JoinChanged: with Join on, checking Merge turns Join off.
      if (m.Join && m.Merge)
        m.Join = false;
    }

    public void ContinuityChanged()
    {
      var m = this.DataContext as MatchCurveViewModel;
      if (m is null)
        return;

      // Choosing Tangency disables the Merge checkbox but leaves m.Merge unchanged.
      m_merge_check.Enabled = NurbsCurve.NurbsCurveEndConditionType.Curvature == m.Continuity;
    }
  }
}
