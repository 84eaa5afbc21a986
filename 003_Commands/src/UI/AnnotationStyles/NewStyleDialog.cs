/*
 * Runs a modal dialog that makes a new dimension style by copying settings from a chosen document
 * or built-in style, or by matching one. GetNewStyle opens it and, on Success, duplicates the
 * selected style under the name held in NewStylesViewModel with a fresh Guid. When matchStyles is
 * null or its first item is null, a Closing handler rejects blank or already-used names and keeps
 * the dialog open. Disposing the dialog also disposes the listed entries, which releases the
 * built-in style objects they own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.UI.AnnotationStyles
{
  class NewStyleDialog : CommandDialog
  {
    public static DimensionStyle GetNewStyle(StylesViewModel styles, Control parent, IEnumerable<StyleViewModel> matchStyles)
    {
      try
      {
        using (var frm = new NewStyleDialog(styles, matchStyles))
        {
          var result = frm.ShowModal(parent);
          if (result != Rhino.Commands.Result.Success)
            return null;

          var vm = frm.NewStyle;
          if (vm is null)
            return null;

          // The duplicate takes the typed name, not the source name, and Guid.NewGuid gives it its
          // own id.
          return vm.Style.Duplicate(frm.StylesViewModel.Name, Guid.NewGuid(), Guid.Empty);
        }
      }
      catch (Exception ex)
      {
        for (Exception iex = ex; iex != null; iex = iex.InnerException)
        {
        }
        // Any exception while building or showing the dialog yields null, the same as a cancel.
        return null;
      }
    }

    NewStyleDialog(StylesViewModel styles, IEnumerable<StyleViewModel> matchStyles)
    {
      Resizable = true;

      DataContext = new NewStylesViewModel(styles, matchStyles);

      // Match mode is on whenever matchStyles is non-null; it retitles the dialog, relabels the
      // default button and hides the name field.
      InitializeComponents(matchStyles != null);
      HelpButtonClick += (sender, args) => RhinoHelp.Show("documentproperties/annotation.htm");

      if (matchStyles?.First() is null)
      {
        Closing += (sender, args) =>
        {
          if (Result != Rhino.Commands.Result.Success)
            return; // Clicking cancel.

          // Trimmed only for these checks; GetNewStyle later uses the untrimmed Name.
          var style_name = StylesViewModel.Name?.Trim();

          if (string.IsNullOrWhiteSpace(style_name))
          {
            ErrorMessage(Rhino.UI.Localization.LocalizeString("Annotation style name can not be blank.", 1088));
            // Setting Cancel keeps the dialog open so the user can correct the name.
            args.Cancel = true;
            return;
          }

          if (!StylesViewModel.StylesViewModel.ContainsStyleNamed(style_name))
            return;

          ErrorMessage(Rhino.UI.Localization.LocalizeString("Annotation style name is already in use.", 1089));
          args.Cancel = true;
        };
      }
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);

      foreach (var style in StylesViewModel.Styles)
        style.Dispose();

      StylesViewModel.Styles.Clear();
    }

    public NewStyleViewModel NewStyle => StylesViewModel?.CurrentStyle;

    void ErrorMessage(string message) => Dialogs.ShowMessage(
      this,
      message,
      Rhino.UI.Localization.LocalizeString("New Annotation Style Error", this, 1090));

    NewStylesViewModel StylesViewModel => this.DataContext as NewStylesViewModel;

    void InitializeComponents(bool inMatchMode)
    {
      MinimumSize = new Eto.Drawing.Size(300, 350);
      Title = inMatchMode ? 
        Rhino.UI.Localization.LocalizeString("Match Annotation Style", 1091)
        : Rhino.UI.Localization.LocalizeString("New Annotation Style", 1092);

      if (inMatchMode && DefaultButton != null)
        DefaultButton.Text = Rhino.UI.Localization.LocalizeString("Match", 1093);

      var panel = new NewStyleDialogPanel(this.StylesViewModel, inMatchMode);
      Content = panel;

      // Double-clicking a source style acts like the default button: Close still raises Closing,
      // so the name checks run.
      panel.ListBoxCopyFrom.MouseDoubleClick += (sender, args) =>
      {
        Result = Rhino.Commands.Result.Success;
        Close();
      };
    }
    void OnCopyFromDoubleClick(object sender, MouseEventArgs args) 
    {
      Result = Rhino.Commands.Result.Success;
      Close();
    }
  }
}
