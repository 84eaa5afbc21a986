/*
 * Builds the Eto dialog for FindText and binds its controls to a FindReplaceVM that is set as the
 * DataContext. ShowFindReplaceDialog creates the model for a document serial number and hands it
 * the annotation references. Before the dialog shows, it preselects the first remembered find and
 * replace strings, then shows the dialog semi-modally over the main window. The constructor feeds
 * each combo box's typed text into the model, sends each button click to a model handler, and
 * binds the four action buttons' Enabled state to CanFind, so they stay off until there is find
 * text. The layout is nested TableLayouts: search rows, option checkboxes, locate options and a
 * stretching empty row.
 */
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Rhino.UI.Forms;
using Result=Rhino.Commands.Result;

namespace Commands.Commands
{
  /// <summary>
  /// The find/replace dialog used in the FindText command
  /// FindReplaceDialog has a FindReplaceVM for its model.
  /// </summary>
  class FindReplaceDialog : CommandDialog
  {
    /// <summary>
    /// Kept as fields so the PreLoad handler can set their selected index.
    /// </summary>
    ComboBox m_cbo_find;
    ComboBox m_cbo_replace;

    /// <summary>
    /// Null if DataContext is not a FindReplaceVM; the combo box handlers use it without a null
    /// check, the button clicks with one.
    /// </summary>
    FindReplaceVM VM => DataContext as FindReplaceVM;

    /// <summary>
    /// doc_sn is a runtime serial number, turned back into a document both by the model and by the
    /// show call.
    /// </summary>
    public static void ShowFindReplaceDialog(uint doc_sn, List<ObjRef> annotationobjs)
    {
      var vm = new FindReplaceVM(doc_sn);
      vm.SetSelectedObjects(annotationobjs);
      var dlg = new FindReplaceDialog(vm);

      // Runs before the dialog appears; the model's string lists are static, so strings saved in
      // earlier runs show here and the newest one, inserted at index 0, is chosen.
      dlg.PreLoad += (sender, args) =>
      {
        if (vm != null)
        {
          // Select first entry in find combo box
          if (vm.FindStrings.Count > 0)
          {
            // Assigning FindString also resets the finder's search state.
            vm.FindString = vm.FindStrings[0];
            (sender as FindReplaceDialog).m_cbo_find.SelectedIndex = 0;
          }

          // Select first entry in replace combo box
          if (vm.ReplaceStrings.Count > 0)
          {
            vm.ReplString = vm.ReplaceStrings[0];
            (sender as FindReplaceDialog).m_cbo_replace.SelectedIndex = 0;
          }
        }
      };
      // The owning document is looked up again from the serial number for the semi-modal show.
      dlg.ShowSemiModal(RhinoDoc.FromRuntimeSerialNumber(doc_sn), RhinoEtoApp.MainWindow);
    }

    public FindReplaceDialog(FindReplaceVM vm) 
    {
      // Set first, because VM is read while the combo boxes are built and the bindings resolve
      // against it.
      DataContext = vm;
      
      // Set up this dialog
      Title = Localization.LocalizeString("Find Text", 1267);
      Resizable = true;
      MinimumSize = new Size(500, 240);
      Size = new Size(500, 240);
      // Only one button is shown, and it is relabelled Close below; find and replace work is done
      // through the action buttons.
      Buttons = ShowButtons.Cancel;

      // Control defaults
      DefaultButton.Text = Localization.LocalizeString("Close", 2173);

      // Create controls for form
      var label_find = new Label { Text = Localization.LocalizeString("Find: ", 1284) };
      var label_replace = new Label { Text = Localization.LocalizeString("Replace: ", 1288) };
      // DataStore is the model's shared history list, so saved strings appear in the drop-down.
      m_cbo_find = new ComboBox { DataStore = VM.FindStrings, ReadOnly = false };
      m_cbo_find.TextChanged += (sender, args) =>
      {
        var cbo = sender as ComboBox;
        var find_str = cbo?.Text;
        // Empty text is ignored, so the model keeps its previous find string when the box is
        // cleared.
        if (find_str?.Length > 0)
        {
          VM.FindString = find_str;
        }
      };
      m_cbo_replace = new ComboBox { DataStore = VM.ReplaceStrings, ReadOnly = false };
      m_cbo_replace.TextChanged += (sender, args) =>
      {
        var cbo = sender as ComboBox;
        var repl_str = cbo?.Text;
        // As with the find box, empty replace text does not overwrite the model's previous
        // replacement.
        if (repl_str?.Length > 0)
        {
          VM.ReplString = repl_str;
        }
      };

      // Has no content; its fixed 100 minimum width lines the locate row up with the label column
      // above.
      var panel_find_label = new Panel {MinimumSize = new Size(100,0)};
      var panel_replace_label = new Panel { MinimumSize = new Size(100, 0), Content = label_replace};
      var panel_blank_label = new Panel { MinimumSize = new Size(100, 0), Content = new Label() };
     
      var btn_findnext = new Button { Text = Localization.LocalizeString("Find Next", 1285) };
      btn_findnext.Click += (s, e) => VM?.FindNextClicked();
      // All four action buttons bind Enabled to CanFind, so Replace is enabled even before any
      // match exists.
      btn_findnext.BindDataContext(c => c.Enabled, (FindReplaceVM m) => m.CanFind);

      var btn_selectall = new Button { Text = Localization.LocalizeString("Select All", 1287) };
      btn_selectall.Click += (s, e) => VM?.SelectAllClicked();
      btn_selectall.BindDataContext(c => c.Enabled, (FindReplaceVM m) => m.CanFind);

      var btn_replace = new Button { Text = Localization.LocalizeString("Replace", 1289) };
      btn_replace.Click += (s, e) => VM?.ReplaceNextClicked();
      btn_replace.BindDataContext(c => c.Enabled, (FindReplaceVM m) => m.CanFind);

      var btn_replaceall = new Button { Text = Localization.LocalizeString("Replace All", 1290) };
      btn_replaceall.Click += (s, e) => VM?.ReplaceAllClicked();
      btn_replaceall.BindDataContext(c => c.Enabled, (FindReplaceVM m) => m.CanFind);

      var chk_matchcase = new CheckBox {Text = Localization.LocalizeString("Match case", 1291)};
      chk_matchcase.CheckedBinding.BindDataContext((FindReplaceVM m) => m.MatchCase);
      var chk_wholeword = new CheckBox { Text = Localization.LocalizeString("Whole word", 1304) };
      chk_wholeword.CheckedBinding.BindDataContext((FindReplaceVM m) => m.WholeWord);
      var chk_locate = new CheckBox { Text = Localization.LocalizeString("Locate", 1306) };
      chk_locate.CheckedBinding.BindDataContext((FindReplaceVM m) => m.Locate);
      // Pan and Zoom form one group, because rb_zoom is created with rb_pan as its controller, and
      // both are enabled only while Locate is checked.
      var rb_pan = new RadioButton {Text = Localization.LocalizeString("Pan",1307), Checked = true};
      rb_pan.BindDataContext( c => c.Enabled, (FindReplaceVM m) => m.Locate);
      var rb_zoom = new RadioButton(rb_pan) { Text = Localization.LocalizeString("Zoom",1308), Checked = false };
      rb_zoom.BindDataContext(c => c.Enabled, (FindReplaceVM m) => m.Locate);

      // Only Zoom's change reaches the model; since the pair is exclusive, Zoom false means pan,
      // which matches Pan being checked at start.
      rb_zoom.CheckedChanged += (sender, args) =>
      {
        VM.Zoom = rb_zoom.Checked;
      };

      var tbl_options = new TableLayout
      {
        Spacing = new Size(8,8),
        Padding = Padding.Empty, 
        Rows = 
        {
          new TableRow(new TableCell(panel_find_label), new TableCell(chk_locate), new TableCell(rb_pan), new TableCell(rb_zoom))
        }
      };

      var tbl_search = new TableLayout
      {
        Spacing = new Size(8,8),
        Rows =
        {
          new TableRow( 
            new TableCell(label_find), 
            new TableCell(m_cbo_find, true),
            new TableCell(btn_findnext),
            new TableCell(btn_selectall)),
          new TableRow( 
            new TableCell(panel_replace_label), 
            new TableCell(m_cbo_replace, true),
            new TableCell(btn_replace),
            new TableCell(btn_replaceall))
        }
      };

      // The blank first column keeps the checkboxes aligned under the combo boxes.
      var tbl_checks = new TableLayout
      {
        Spacing = new Size(8,8),
        Rows =
        {
          new TableRow(
            new TableCell(panel_blank_label),
            new TableCell(chk_matchcase, true)),
          new TableRow(
            new TableCell(new Label()), 
            new TableCell(chk_wholeword, true))
        }
      };

      // Rows stack search, checks and locate options; the last empty row has ScaleHeight so extra
      // height goes there when the dialog is resized.
      var tbl_overall = new TableLayout
      {
        Spacing = new Size(8,8),
        Rows =
        {
          new TableRow(new TableCell(tbl_search)),
          tbl_checks,
          new TableRow(new TableCell(tbl_options)),
          new TableRow(new TableCell(null)) {ScaleHeight = true}
        }
      };

      Content = tbl_overall;
    }
  }
}
