/*
 * Builds the vertical column of style commands and scaling checkboxes, laid out by platform.
 * Windows gets separate New, Match, Import, Edit and Delete buttons. Other platforms get one
 * add/remove control plus a Match/Import row, and Edit is created but never shown. Each action
 * calls the view model found through DataContext, and enabled states and checkbox values are
 * data-bound to view-model properties.
 */
using Eto.Forms;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
  class StylesButtonColumn : StackLayout
  {
    /// <summary>
    /// Null until a StylesViewModel is the DataContext, so every click handler uses ?. and does
    /// nothing before one is bound.
    /// </summary>
    StylesViewModel StylesViewModel => DataContext as StylesViewModel;
    public AddRemoveButton AddRemoveBtn { get; }
    public Button ButtonNew { get; }
    public Button ButtonMatch { get; }
    public Button ButtonImport { get; }
    public Button ButtonEdit { get; }
    public Button ButtonDelete { get; }

    public CheckBox ModelScaleCheck { get; }
    public CheckBox LayoutScaleCheck { get; }

    public StylesButtonColumn()
    {
      Padding = Eto.Drawing.Padding.Empty;
      Spacing = StandardLayout.Spacing.Height;

      // Only one of these exists per platform: ButtonNew and ButtonDelete stay null outside
      // Windows, and AddRemoveBtn stays null on Windows.
      if (HostUtils.RunningOnWindows)
      {
        ButtonNew = new Button { Text = Localization.LocalizeString("New...", this, 1043) };
        ButtonNew.Click += (sender, args) => StylesViewModel?.CreateNewStyle();

        ButtonDelete = new Button { Text = Localization.LocalizeString("Delete...", this, 1144) };
        ButtonDelete.Click += (sender, args) => StylesViewModel?.DeleteSelectedItems();
        ButtonDelete.BindDataContext(c => c.Enabled, (StylesViewModel m) => m.EnableDelete);
      }
      else
      {
        AddRemoveBtn = new AddRemoveButton
        {
          AddEnabled = true,
          AddCommand = new Command((sender, e) => StylesViewModel?.CreateNewStyle()),
          RemoveEnabled = false,
          RemoveCommand = new Command((sender, e) => StylesViewModel?.DeleteSelectedItems())
        };
        // Remove starts disabled and is then driven by EnableDelete, the same property that
        // enables the Windows Delete button.
        AddRemoveBtn.BindDataContext(c => c.RemoveEnabled, (StylesViewModel m) => m.EnableDelete);
      }

      ButtonMatch = new Button { Text = Localization.LocalizeString("Match...", this, 1044) };
      ButtonMatch.BindDataContext(c => c.Enabled, (StylesViewModel m) => m.EnableMatch);
      ButtonMatch.Click += (sender, args) => StylesViewModel?.SelectedItemsMatch();

      ButtonImport = new Button { Text = Localization.LocalizeString("Import...", this, 1045) };
      ButtonImport.Click += (sender, args) => StylesViewModel?.Import();

      ButtonEdit = new Button { Text = Localization.LocalizeString("Edit...", this, 1143) };
      ButtonEdit.BindDataContext(c => c.Enabled, (StylesViewModel m) => m.EnableEdit);
      ButtonEdit.Click += (sender, args) => StylesViewModel?.EditSelectedStyle();

      ModelScaleCheck = new CheckBox
      {
        Text = Localization.LocalizeString("Enable model space scaling", 91),
        ThreeState = false
      };
      // Checked is bound to the view-model scaling flags; ThreeState is false, so neither box has
      // an indeterminate state.
      ModelScaleCheck.BindDataContext(c => c.Checked, (StylesViewModel m) => m.ModelSpaceAnnotationScalingEnabled);
      LayoutScaleCheck = new CheckBox
      {
        Text = Localization.LocalizeString("Enable layout space scaling", 1263),
        ThreeState = false
      };
      LayoutScaleCheck.BindDataContext(c => c.Checked, (StylesViewModel m) => m.LayoutSpaceAnnotationScalingEnabled);

      if (HostUtils.RunningOnWindows)
      {
        Items.Add(ButtonNew);
        Items.Add(ButtonMatch);
        Items.Add(ButtonImport);
      }
      else
      {
        Items.Add(AddRemoveBtn);
        // The trailing null cell in this row takes the leftover width, so Match and Import keep
        // their natural size at the left.
        Items.Add(new TableLayout
        {
          Rows =
          {
            new TableRow(ButtonMatch, ButtonImport, null),
          }
        });
      }
      // Edit and Delete are added only on Windows, after Import.
      if (HostUtils.RunningOnWindows)
      {
        Items.Add(ButtonEdit);
        Items.Add(ButtonDelete);
      }
      // A 20-pixel divider separates the command buttons from the scaling checkboxes.
      Items.Add(new Divider { Height = 20 });
      Items.Add(ModelScaleCheck);
      Items.Add(LayoutScaleCheck);
    }
  }
}
