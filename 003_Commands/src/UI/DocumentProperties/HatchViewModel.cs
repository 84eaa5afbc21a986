/*
 * Backs the hatch page of the document properties dialog. The page mirrors the document's hatch
 * pattern table as a list of HatchItem rows, with the built-in defaults added to the table first.
 * Delete and rename change the document table at once. Import only adds rows, and OnApply writes
 * the rows back into the table, adds the defaults again and redraws. SelectedRow drives CanDelete
 * and CanRename, and every dialog opened here is parented to the window of the shared static Page.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.UI.DocumentProperties
{
  internal class HatchViewModel : ViewModel
  {
    #region fields
    bool m_enable_hatch_scaling = true;
    bool m_can_delete;
    int m_selected_row;
    double m_model_space_hatch_scale;
    bool m_can_rename;
    #endregion

    /// <summary>
    /// Loads the collection before creating the commands. Each command ignores its parameter and
    /// calls the matching button handler. The collection created here is replaced inside
    /// LoadHatchCollection.
    /// </summary>
    public HatchViewModel(RhinoDoc doc, OptionsDialogPage page)
    {
      Page = page;

      HatchCollection = new ObservableCollection<HatchItem>();
      LoadViewModel(doc);

      DeleteCommand = new RelayCommand<object>(delegate (object obj)
      {
        DeleteButtonCommand();
      });

      ImportCommand = new RelayCommand<object>(delegate (object obj)
      {
        ImportButtonCommand();
      });

      RenameCommand = new RelayCommand<object>(delegate (object obj)
      {
        RenameButtonCommand();
      });
    }

    /// <summary>
    /// Static, so every instance shares the page passed to the most recent constructor.
    /// ParentWindow resolves to that page's properties window.
    /// </summary>
    static OptionsDialogPage Page { get; set; }

    static Window ParentWindow => RhinoEtoApp.DocumentPropertiesWindowForPage(Page);

    private void LoadViewModel(RhinoDoc doc)
    {
      Document = doc;
      LoadHatchCollection();
    }

    #region properties
    /// <summary>
    /// Checks in order for a selection, a non-empty list, no hatch object using the selected
    /// pattern, and then the row's own rules. For example, if the selected row is a renamable
    /// custom pattern but one hatch in the model uses it, rename stays disabled.
    /// </summary>
    public bool CanRename
    {
      get
      {
        if (SelectedRow < 0)
        {
          m_can_rename = false;
          return m_can_rename;
        }
        if (HatchCollection.Count == 0)
        {
          m_can_rename = false;
          return m_can_rename;
        }
        if (IsHatchInUse())
        {
          m_can_rename = false;
          return m_can_rename;
        }
        m_can_rename = HatchCollection[SelectedRow].CanRename;
        return m_can_rename;
      }
      set
      {
        if (SetProperty(m_can_rename, ref value))
          HatchCollection[SelectedRow].CanRename = value;
      }
    }

    /// <summary>
    /// Uses the same gates as CanRename, but tests the row's own rules before the in-use scan, so a
    /// protected pattern skips the object scan.
    /// </summary>
    public bool CanDelete
    {
      get
      {
        if (SelectedRow < 0)
        {
          m_can_delete = false;
          return m_can_delete;
        }
        if (HatchCollection.Count == 0)
        {
          m_can_delete = false;
          return m_can_delete;
        }
        if (!HatchCollection[SelectedRow].CanDelete)
        {
          m_can_delete = false;
          return m_can_delete;
        }
        if (IsHatchInUse())
        {
          m_can_delete = false;
          return m_can_delete;
        }
        m_can_delete = true;
        return m_can_delete;
      }
      set
      {
        if (SetProperty(m_can_delete, ref value))
          HatchCollection[SelectedRow].CanDelete = value;
      }
    }

    /// <summary>
    /// Reads through to the document whenever one is loaded; the field only serves before a
    /// document is set. The setter writes the document and raises the change again, because the
    /// getter ignores the field once a document exists.
    /// </summary>
    public bool EnableHatchScaling
    {
      get => Document?.ModelSpaceHatchScalingEnabled ?? m_enable_hatch_scaling;
      set
      {
        SetProperty(value, ref m_enable_hatch_scaling);
        if (Document == null) return;
        Document.ModelSpaceHatchScalingEnabled = m_enable_hatch_scaling;
        RaisePropertyChanged(nameof(EnableHatchScaling));
      }
    }

    /// <summary>
    /// The document is written only when the value differs from the cached field, not from the
    /// document's own value. On first load the field is 0, so copying a document scale of 1.0 marks
    /// it as changed and writes 1.0 back to the document.
    /// </summary>
    public double ModelSpaceHatchScale
    {
      get => Document?.ModelSpaceHatchScale ?? m_model_space_hatch_scale;
      set
      {
        if (SetProperty(value, ref m_model_space_hatch_scale))
          if (Document != null)
            Document.ModelSpaceHatchScale = value;
      }
    }

    /// <summary>
    /// A change re-raises CanDelete and CanRename, since both depend on the selected row.
    /// </summary>
    public int SelectedRow
    {
      get { return m_selected_row; }
      set
      {
        if (SetProperty(value, ref m_selected_row))
        {
          RaisePropertyChanged(nameof(CanDelete));
          RaisePropertyChanged(nameof(CanRename));
        }
      }
    }

    private RhinoDoc Document { get; set; }

    public ObservableCollection<HatchItem> HatchCollection { get; set; }

    /// <summary>
    /// Scans every hatch object in the model and reports true when its PatternIndex equals the
    /// selected row's pattern index. It needs a loaded document and a SelectedRow inside the
    /// collection. The callers check beforehand that the row is non-negative and the list is not
    /// empty.
    /// </summary>
    private bool IsHatchInUse()
    {
      RhinoObject[] rhObjects = Document.Objects.FindByObjectType(ObjectType.Hatch);
      foreach (RhinoObject rhObject in rhObjects)
      {
        if (rhObject.Geometry is Hatch hatch)
        {
          var hatchItem = HatchCollection.FirstOrDefault(c => c.HatchPattern.Index == hatch.PatternIndex);
          if (hatchItem!=null && hatch.PatternIndex==HatchCollection[SelectedRow].HatchPattern.Index) 
            return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Adds each of the nine built-in patterns whose name is not found in the table. An existing
    /// entry with that name is left as it is, whatever its definition.
    /// </summary>
    private void AddDefaultHatchesToHatchTable()
    {
      var hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Solid.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Solid);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Hatch1.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Hatch1);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Hatch2.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Hatch2);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Hatch3.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Hatch3);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Dash.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Dash);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Grid.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Grid);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Grid60.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Grid60);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Plus.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Plus);
      hatch = Document.HatchPatterns.FindName(HatchPattern.Defaults.Squares.Name);
      if (hatch == null)
        Document.HatchPatterns.Add(HatchPattern.Defaults.Squares);
    }

    /// <summary>
    /// Defaults are put into the table before the scan so that they appear as rows. Deleted table
    /// entries are skipped, and the row flags set here are recomputed by HatchItem when read.
    /// </summary>
    private void LoadHatchCollection()
    {
      HatchCollection = new ObservableCollection<HatchItem>();
      AddDefaultHatchesToHatchTable();
      foreach (var hatchPattern in Document.HatchPatterns.Where(c => !c.IsDeleted))
      {
        HatchCollection.Add(new HatchItem
        {
          HatchPattern = hatchPattern, 
          Name = hatchPattern.Name, CanDelete = true, 
          CanRename = true
        });

      }
      // These go through the setters, which also write the values back to the document.
      ModelSpaceHatchScale = Document.ModelSpaceHatchScale;
      EnableHatchScaling = Document.ModelSpaceHatchScalingEnabled;

    }
    #endregion

    #region Dialogs
    /// <summary>
    /// Shows the existing and incoming definitions one above the other and blocks until the dialog
    /// closes. Returns 1 for Yes, 2 for Yes to All, 3 for No, and 0 for No to All or Cancel.
    /// Closing the window any other way also returns 0, because btnselection starts at 0.
    /// </summary>
    static int ImportHatchNameConflictDialog(HatchItem newHatch, HatchItem oldHatch)
    {
      Dialog dlg = new Dialog
      {
        Padding = new Padding(2, 2),
        Title = Localization.LocalizeString("Import Hatch Patterns", 1814)
      };

      string oldName = Localization.LocalizeString("Document Hatch Pattern", 1815);
      string newName = Localization.LocalizeString("Imported Hatch Pattern", 1816);
      string msg = Localization.LocalizeString("A hatch pattern named " + oldHatch.Name + " already exists.\nDo you want to replace it with a new definition?", 1858);

      var layout1 = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Items =
        {
          new StackLayoutItem(new Label{Text = msg}, false)
        }
      };

      StackLayout layout = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Items =
        {
          layout1
        },
        Padding = new Padding(6, 4, 0, 6),
        HorizontalContentAlignment = HorizontalAlignment.Left
      };

      StackLayout layout2 = new StackLayout
      {
        Orientation = Orientation.Vertical,
        Spacing = 4,
        HorizontalContentAlignment = HorizontalAlignment.Center,
        Padding = new Padding(4, 4, 4, 0),
      };

      Size size = new Size(406, 70);
      Panel oldpatternpanel = new Panel { Size = size, Content = new DrawHatchPattern(oldHatch.HatchPattern) };
      Panel newpatternpanel = new Panel { Size = size, Content = new DrawHatchPattern(newHatch.HatchPattern) {Size = size} };

      layout2.Items.Add(oldName + " " + oldHatch.Name);
      layout2.Items.Add(oldpatternpanel);
      layout2.Items.Add(newName + " " + newHatch.Name);
      layout2.Items.Add(newpatternpanel);

      // Buttons
      int btnselection = 0;

      Button btnYes = new Button { Text = Localization.LocalizeString("Yes", 1820) };
      btnYes.Click += (sender, args) =>
      {
        btnselection = 1; // for replace
        dlg.Close();
      };

      Button btnYestoAll = new Button { Text = Localization.LocalizeString("Yes to All", 1821) };
      btnYestoAll.Click += (sender, args) =>
      {
        btnselection = 2; // for yes to all
        dlg.Close();
      };

      Button btnNo = new Button { Text = Localization.LocalizeString("No", 1822) };
      btnNo.Click += (sender, args) =>
      {
        btnselection = 3; // for no
        dlg.Close();
      };

      Button btnNotoAll = new Button { Text = Localization.LocalizeString("No to All", 1823) };
      btnNotoAll.Click += (sender, args) =>
      {
        btnselection = 0; // for no to all just like cancel
        dlg.Close();
      };

      Button btnCancel = new Button { Text = Localization.LocalizeString("Cancel", 1824) };
      btnCancel.Click += (sender, args) =>
      {
        btnselection = 0; // because we want to cancel
        dlg.Close();
      };

      // Button layout
      var buttonlayout = new StackLayout()
      {
        Orientation = Orientation.Horizontal,
        Spacing = 4,
        Items =
        {
          btnYes,btnYestoAll, btnNo, btnNotoAll, btnCancel
        }
      };

      layout2.Items.Add(buttonlayout);


      StackLayout overalllayout = new StackLayout() { Orientation = Orientation.Vertical, };
      overalllayout.Items.Add(layout);
      overalllayout.Items.Add(layout2);
      overalllayout.Spacing = 4;
      overalllayout.Padding = new Padding(4, 4);

      dlg.Content = overalllayout;
      dlg.ShowModal(ParentWindow);
      return btnselection;
    }
    #endregion

    #region Hatch Menu
    /// <summary>
    /// Builds a list row for a pattern that is not yet in the document table; the import loop uses
    /// it for every selected pattern.
    /// </summary>
    private HatchItem CreateHatchItem(HatchPattern h)
    {
      HatchItem hatchitem = new HatchItem();

      hatchitem.Name = h.Name;

      hatchitem.HatchPattern = h;

      hatchitem.CanDelete = true;
      if (h.IsReference || h.IsSystemComponent)
        hatchitem.CanDelete = false;

      hatchitem.CanRename = !h.IsSystemComponent;

      return hatchitem;
    }

    #endregion

    #region commands

    public System.Windows.Input.ICommand RenameCommand { get; set; }

    public System.Windows.Input.ICommand DeleteCommand { get; set; }

    public System.Windows.Input.ICommand ImportCommand { get; set; }

    /// <summary>
    /// Unlike import, a delete takes effect on the document table at once instead of waiting for
    /// OnApply.
    /// </summary>
    private void DeleteButtonCommand()
    {
      try
      {
        if (SelectedRow < 0 || SelectedRow >= HatchCollection.Count)
          return;
        // Get selected hatch on list
        var hatchitem = HatchCollection[SelectedRow];

        // Look to delete list to find selected hatch
        HatchPattern toDelPattern = null;
        // Looks up the table entry matching the row's pattern. A row that was imported but not yet
        // applied has no entry, so only the list row is removed.
        foreach (var hatch in Document.HatchPatterns)
        {
          if (hatch == hatchitem.HatchPattern)
            toDelPattern = hatch;
        }

        // Check to see if hatch is in use
        var rhObjects = Document.Objects.FindByObjectType(ObjectType.Hatch);
        // Any hatch object that uses the pattern's index aborts the delete and leaves both the
        // list and the table unchanged.
        foreach (var rhObject in rhObjects)
        {
          if (rhObject.Geometry is Hatch hatch && hatch.PatternIndex == hatchitem.HatchPattern.Index)
          {
            return;
          }
        }

        int i = HatchCollection.IndexOf(hatchitem);
        // Remove hatch from wpf list
        if (i >= 0)
          HatchCollection.RemoveAt(i);
        // Remove hatch from delete list
        if (toDelPattern != null)
          Document.HatchPatterns.Delete(toDelPattern.Index);
        RaisePropertyChanged("HatchCollection");
      }
      catch (Exception ex)
      {
        // Reports the exception instead of letting it reach the host.
        HostUtils.DebugString("Exception caught during hatch button delete");
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Imported patterns only join HatchCollection here, and OnApply later adds them to the
    /// document table. OnActivate reloads the list from the table, which drops them if Apply was
    /// not run.
    /// </summary>
    private void ImportButtonCommand()
    {
      try
      {
        Eto.Forms.OpenFileDialog dialog = new Eto.Forms.OpenFileDialog
        {
          MultiSelect = false,
          Title = Localization.LocalizeString("Import Hatch Pattern", 1825)
        };

        dialog.Filters.Add(new FileFilter { Name = Localization.LocalizeString("Rhino 3D Models (*.3dm)", 1793), 
          Extensions = new[] { Localization.LocalizeString("*.3dm", 1794) } });
        dialog.Filters.Add(new FileFilter { Name = Localization.LocalizeString("Hatch Pattern Files (*.pat)", 1826), 
          Extensions = new[] { Localization.LocalizeString("*.pat", 1827) } });
        dialog.Filters.Add(new FileFilter { Name = Localization.LocalizeString("Supported Files (*.*)", 1798), 
          Extensions = new[] { Localization.LocalizeString("*.pat", 1828), Localization.LocalizeString("*.3dm", 1801) } });
        // Index 2 is the third filter, the combined .pat and .3dm entry, so both kinds of file are
        // listed by default.
        dialog.CurrentFilterIndex = 2;

        DialogResult result = dialog.ShowDialog(ParentWindow);
        if (result != DialogResult.Ok)
          return;

        if (!dialog.Filenames.Any())
          return;

        if (!File.Exists(dialog.FileName))
          return;

        // A null result means no patterns were read. The user gets a warning and nothing changes.
        HatchPattern[] newHatches = HatchPattern.ReadFromFile(dialog.FileName, true);
        if (newHatches == null)
        {
          string rhino = Localization.LocalizeString("Rhino", 1802); ;
          string hatchPatterns = Localization.LocalizeString("Hatch patterns", 1829);
          string title = $"{rhino} {RhinoApp.Version.Major} {hatchPatterns}";

          string strA = Localization.LocalizeString("No hatch patterns found in \"{0}\"", 1859);
          string msg = String.Format(strA, dialog.FileName);
          Dialogs.ShowMessage(msg, title, ShowMessageButton.OK, ShowMessageIcon.Warning);
          return;
        };

        var hatches = new HatchImportUi(newHatches);
        // HatchImportUi lets the user tick the patterns to take. Any result other than Success
        // ends the import.
        Result r = hatches.ShowModal(ParentWindow);
        if (r != Result.Success)
          return;

        var newHatchesList = new System.Collections.Generic.List<HatchItem>();
        var removeHatchesList = new System.Collections.Generic.List<HatchItem>();
        // Once Yes to All is chosen, later conflicts skip the dialog and are accepted.
        bool yesToAll = false;

        foreach (var newPattern in hatches.HatchCollection)
        {
          if (newPattern.Selected) // collect the items on the hatch import list that are checked
          {
            // Since we just pick up the HatchPattern from loading the .pat file, we need to 
            // create a new WPF HatchItem to, so we can show the new pattern inside the document properties.
            HatchItem selectedNewHatch = CreateHatchItem(newPattern.HatchPattern);  

            int replacementOption = 0;
            // Name matching ignores case and culture, so an incoming "Brick" collides with an
            // existing "BRICK".
            HatchItem existingHatch = HatchCollection.FirstOrDefault(c => string.Equals(c.HatchPattern.Name, newPattern.HatchPattern.Name, System.StringComparison.InvariantCultureIgnoreCase));

            // check for duplicate if we don't have yes to all 
            if (!yesToAll && HatchCollection.Any(c => string.Equals(c.HatchPattern.Name, newPattern.HatchPattern.Name, System.StringComparison.InvariantCultureIgnoreCase)))
            {
              replacementOption = ImportHatchNameConflictDialog(selectedNewHatch, existingHatch);
              // Cancel or No to All returns before the queued lists are applied. Nothing from this
              // import is added, including patterns accepted earlier in the loop.
              if (replacementOption == 0) // cancel
                return;
              if (replacementOption == 2) // yes to all
                yesToAll = true;
            }

            // Reached with Yes, with Yes to All or when there is no conflict; No (3) skips this
            // pattern.
            if (yesToAll || replacementOption == 1 || existingHatch == null) // we skip no(3), or something went wrong
            {
              // A conflicting row that is not a system component is queued for removal, and the
              // new row takes its place.
              if (existingHatch != null && !existingHatch.HatchPattern.IsSystemComponent)
              {
                newHatchesList.Add(selectedNewHatch); // keep track of them to add them after the loop
                removeHatchesList.Add(existingHatch); // keep track of them to remove from the wpf list
              }
              else
              {
                // A conflict with a system component keeps the original row and renames the import
                // instead. The new name uses the count of rows whose name contains the old name,
                // plus one, padded to two digits. For example, rows "Solid" and "Solid 02" give a
                // count of 3, so the import becomes "Solid 03"; Contains is case-sensitive.
                if (existingHatch != null)
                {
                  var stringname = existingHatch.Name;
                  int count = HatchCollection.Count(c => c.Name.Contains(stringname))+1;
                  var newnamestring = stringname+" "+count.ToString().PadLeft(2, '0');
                  selectedNewHatch.Name = newnamestring;
                  selectedNewHatch.HatchPattern.Name = newnamestring;

                }
                newHatchesList.Add(selectedNewHatch);
              }
            }
          }
        }

        // remove existing hatches that will be overwritten 
        foreach (var r2 in removeHatchesList)
          HatchCollection.Remove(r2);

        // add hatch pattern to wpf list
        foreach (var newHatch in newHatchesList)
        {
          HatchCollection.Add(newHatch);
          // Removals were done before any addition. Selecting the new last row after each add
          // leaves the final imported row selected.
          SelectedRow = HatchCollection.Count - 1;
          RaisePropertyChanged("SelectedRow");
        }
      
      }
      catch (Exception ex)
      {
        // Reports the exception instead of letting it reach the host.
        HostUtils.DebugString("Exception caught during hatch import");
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Changes the list row at once and also renames the table entry when the pattern exists in the
    /// document. The name is set on the row's pattern before the table search, so the search
    /// matches by Id, not by name.
    /// </summary>
    void RenameButtonCommand()
    {
      if (SelectedRow < 0 || SelectedRow >= HatchCollection.Count)
        return;

      string strA = Localization.LocalizeString("Rename", 1831);
      string oldname = HatchCollection[SelectedRow].Name;

      string newname;
      bool result;
      result = Dialogs.ShowEditBox(strA, string.Empty, oldname, false, out newname);
      if (result == false)
        return; // cancel
      if (newname == oldname)
        return; // nothing changed

      HatchPattern oldhatch = HatchCollection[SelectedRow].HatchPattern;
      HatchCollection[SelectedRow].Name = newname;
      HatchCollection[SelectedRow].HatchPattern.Name = newname;

      if (oldhatch != null)
      {
        // we have a hatch that has been in the document (not a new hatch loaded from .pat file)
        // find it to rename it
        for (int i = 0; i < Document.HatchPatterns.Count; i++)
        {
          if (Document.HatchPatterns[i].Id == oldhatch.Id)
          {
            Document.HatchPatterns.Rename(Document.HatchPatterns[i], newname);
            // The row is pointed at the table's entry so that index-based checks such as
            // IsHatchInUse and delete use the table's index.
            HatchCollection[SelectedRow].HatchPattern = Document.HatchPatterns[i];
            RaisePropertyChanged("HatchCollection");
            return;
          }
        }
      }
    }
    #endregion

    #region ViewModel Methods

    /// <summary>
    /// Rebuilds the list from the table, which discards unapplied imports. Falls back to the active
    /// document when none has been loaded.
    /// </summary>
    public void OnActivate()
    {
      LoadViewModel(Document ?? RhinoDoc.ActiveDoc);
    }

    /// <summary>
    /// Adds every listed pattern whose name is missing from the table. A listed pattern whose name
    /// is already there under a different Id replaces that table entry's definition.
    /// </summary>
    public bool OnApply()
    {
      foreach (HatchItem item in HatchCollection)
      {
        var curhatch = Document.HatchPatterns.FindName(item.HatchPattern.Name);
        if (curhatch == null)
        {
          Document.HatchPatterns.Add(item.HatchPattern);
        }
        else if (curhatch.Id != item.HatchPattern.Id)
        {
          Document.HatchPatterns.Modify(item.HatchPattern, curhatch.Index, true);
        }
      }
     

      // Runs after the list is written, so the table keeps every built-in pattern even when the
      // list lacks one.
      AddDefaultHatchesToHatchTable();

      // Redraws the views so that hatches using a replaced definition show the new one.
      Document.Views.Redraw();
      return true;
    }

    public void OnCancel()
    {

    }

    public Result RunScript(RhinoDoc doc, RunMode mode)
    {
      return Result.Success;
    }
    #endregion
  }
}
