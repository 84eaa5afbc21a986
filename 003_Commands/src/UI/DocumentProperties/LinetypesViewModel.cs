/*
 * Backs an options-dialog page that lists a Rhino document's linetypes and lets the user add,
 * copy, delete, import and edit dash patterns and the global linetype scale. Document linetypes
 * are mirrored into an observable collection of LineTypeItem wrappers, each pattern shown as a
 * comma-separated string in millimetres or inches. SelectedIndex drives CurrentLineTypeItem,
 * Pattern and CanDelete. On Windows, edits build up in the collection, DeletedItems and the object
 * and layer reset lists until OnApply resets references, deletes linetypes, then adds or edits the
 * rest. On macOS the buttons and the scale setter write to the document at once inside undo
 * records, and OnApply returns without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Eto.Drawing;
using Eto.Forms;
 using Rhino;
 using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Forms;

namespace Commands.UI.DocumentProperties
{
  /// <summary>
  /// Pending work lives in three places: LineTypeCollection for adds and edits, DeletedItems for
  /// removals, and the two reset lists for objects and layers that still point at a removed
  /// linetype.
  /// </summary>
  class LinetypesViewModel : ViewModel
  {
     #region members

     /// <summary>
    /// Current linetype selected in collection
    ///</summary>
    LineTypeItem m_current_line_type_item;

    ///<summary>Index of the current selected linetype</summary>
    int m_selected_index;

    ///<summary>Linetype pattern</summary>
    string m_pattern;

    ///<summary>Can the current linetype be deleted</summary>
    bool m_can_delete;

    /// <summary>
    /// backing variable for LinetypeScaleValue
    /// </summary>
    double m_linetype_linetypescale;

    /// <summary>
    /// Current selected row of the DataGridView
    /// default = 0
    /// </summary>
    int m_selected_row;

    /// <summary>
    /// Determines if the visible linetype collection needs to reload the document linetype collection.
    /// Set to true when OnApply is hit
    /// </summary>
    bool m_reload_linetypes;

    /// <summary>
    /// Collection of items to apply changes to
    /// when OnApply or OnSave is pressed
    /// </summary>
    ObservableCollection<LineTypeItem> m_line_type_collection;

    /// <summary>
    /// Starts true because CreateLineTypeItem formats every pattern in millimetres, so the display
    /// unit matches the initial strings.
    /// </summary>
    private bool m_pattern_use_mm = true;
    /// <summary>
    /// Shared by both reference prompts in DeleteButtonCommand: the first becomes part of the
    /// message box title, the second is appended to the reference message.
    /// </summary>
    readonly string m_title_str = Localization.LocalizeString("Model References Linetype", 1832);
    readonly string m_str_delete_linetype = Localization.LocalizeString("Do you want to delete the linetype?", 1833);

    #endregion

    /// <summary>
    /// Page is assigned first because ParentWindow resolves the owner window through it. Each
    /// command ignores its parameter and calls the matching button method. LoadLinetypes then fills
    /// the collection.
    /// </summary>
    public LinetypesViewModel(RhinoDoc doc, OptionsDialogPage page)
    {
      Page = page;
      AddCommand = new RelayCommand<object>((obj) => AddButtonCommand());
      CopyCommand = new RelayCommand<object>((obj) => CopyButtonCommand());
      DeleteCommand = new RelayCommand<object>((obj) => DeleteButtonCommand());
      ImportCommand = new RelayCommand<object>((obj) => ImportButtonCommand());
      LoadLinetypes(doc);
    }

    public void LoadLinetypes(RhinoDoc doc)
    {
      // UiUpdate stays false while loading so the LinetypeScaleValue setter does not write the
      // value it just read straight back into the document under an undo record on macOS.
      UiUpdate = false;
      Document = doc;
      LinetypeScaleValue = doc.Linetypes.LinetypeScale;
      // Deletions queued against a previously loaded document are dropped here.
      DeletedItems = new List<LineTypeItem>();
      // false builds a new collection instance through the property setter instead of clearing an
      // existing one.
      LoadLineTypeCollection(false);
      UiUpdate = true;
    }

    /// <summary>
    /// Shows a modal comparison of the existing and the incoming linetype. It returns 1 for Yes, 2
    /// for Yes to All and 3 for No. No to All, Cancel and closing the window all leave 0, and on 0
    /// ImportButtonCommand stops the whole import before any queued add or remove is applied.
    /// </summary>
    private int ImportLinetypeNameConflictDialog(LineTypeItem newLti, LineTypeItem oldLti)
    {
      var dlg = new Dialog { Padding = new Padding(2, 2), Title = Localization.LocalizeString("Import Linetypes", 1840) };
      var lblMessage1 = Localization.LocalizeString("Document linetype", 1841);
      var lblMessage2 = Localization.LocalizeString("Imported linetype", 1842);
      var lblLinetypeExists1 = Localization.LocalizeString("A linetype named", 1843);
      var lblLinetypeExists2 = Localization.LocalizeString("already exists.",1844);
      var lblLinetypeExistsMessage = $"{lblLinetypeExists1} {oldLti.Name} {lblLinetypeExists2}";
      var lblReplaceMessage = Localization.LocalizeString("Do you want to replace it with a new definition?", 1845);

      var layoutReplaceMessage = new StackLayout { Orientation = Orientation.Vertical };
      layoutReplaceMessage.Items.Add(new StackLayoutItem(new Label {Text = lblLinetypeExistsMessage}, false));
      layoutReplaceMessage.Items.Add(new StackLayoutItem(new Label { Text = lblReplaceMessage }, false));

      var layoutReplaceMessagePanel = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Left, Padding = new Padding(6,4,0,6)};
      layoutReplaceMessagePanel.Items.Add(layoutReplaceMessage);
      
      var spacing = new StackLayout{Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Center, Spacing = 4, Padding = new Padding(4, 4, 4, 0) };
      // Both previews use the same fixed panel size so the two patterns line up for comparison.
      var dims = new Size(406, 32);
      var panel1 = new Panel { Size = dims, Content = new DrawLineType(oldLti) };
      var panel2 = new Panel { Size = dims, Content = new DrawLineType(newLti) { Size = dims } };
      spacing.Items.Add(lblMessage1 + " " + oldLti.Name);
      spacing.Items.Add(panel1);
      spacing.Items.Add(lblMessage2 + " " + newLti.Name);
      spacing.Items.Add(panel2);

      // Starts at 0 so closing the window without pressing a button reads as 0.
      int btnselection = 0;
      var yesButton = new Button { Text = Localization.LocalizeString("Yes", 1846) };
      yesButton.Click += (sender, args) =>
      {
        btnselection = 1;
        dlg.Close();
      };

      var yesAllButton = new Button { Text = Localization.LocalizeString("Yes to All", 1847) };
      yesAllButton.Click += (sender, args) =>
      {
        btnselection = 2;
        dlg.Close();
      };

      var noButton = new Button {Text = Localization.LocalizeString("No", 1848)};
      noButton.Click += (sender, args) =>
      {
        btnselection = 3;
        dlg.Close();
      };

      var noAllButton = new Button {Text = Localization.LocalizeString("No to All", 1849)};
      noAllButton.Click += (sender, args) =>
      {
        btnselection = 0;
        dlg.Close();
      };

      var cancelButton = new Button { Text = Localization.LocalizeString("Cancel", 1850)};
      cancelButton.Click += (sender, args) =>
      {
        btnselection = 0;
        dlg.Close();
      };

      var buttonLayout = new StackLayout { Orientation = Orientation.Horizontal, Spacing = 4 };
      buttonLayout.Items.Add(yesButton);
      buttonLayout.Items.Add(yesAllButton);
      buttonLayout.Items.Add(noButton);
      buttonLayout.Items.Add(noAllButton);
      buttonLayout.Items.Add(cancelButton);

      spacing.Items.Add(buttonLayout);

      var layout = new StackLayout { Orientation = Orientation.Vertical };
      layout.Items.Add(layoutReplaceMessagePanel);
      layout.Items.Add(spacing);
      layout.Spacing = 4;
      layout.Padding = new Padding(4, 4);
      dlg.Content = layout;
      // ShowModal blocks until a button handler calls Close, so btnselection already holds the
      // choice when it is returned.
      dlg.ShowModal(ParentWindow);
      return btnselection;
    }

    #region props

    /// <summary>
    /// A list of LineTypeItems to be deleted on OnApply
    /// </summary>
    public List<LineTypeItem> DeletedItems { get; set; }

    /// <summary>
    /// List of objects that are referencing a deleted linetype
    /// </summary>
    public List<RhinoObject> ObjectsToResetLinetype { get; set; }

    /// <summary>
    /// List of layers that are referencing a deleted linetype
    /// </summary>
    public List<Layer> LayersToResetLinetype { get; set; }

    /// <summary>
    /// Determines if the Delete button should be enabled or disabled
    /// for the selected linetype
    /// </summary>
    public bool CanDelete
    {
      // Checks run in order: no selection, system component, reference, then the low-index rule.
      // Each branch also stores its answer in m_can_delete.
      get
      {
        if(SelectedIndex < 0)
        {
          m_can_delete = false;
          return m_can_delete;
        }

        // Cannot delete a system component
        if(LineTypeCollection[SelectedIndex].LineType.IsSystemComponent)
        {
          m_can_delete = false;
          return m_can_delete;
        }

        // Cannot delete a reference
        if(LineTypeCollection[SelectedIndex].LineType.IsReference)
        {
          m_can_delete = false;
          return false;
        }

        // Cannot delete a default linetype
        if(LineTypeCollection[SelectedIndex].LineTypeIndex < 6)
        {
          // For an index under 6, deletion is allowed only while IndexIsLocked is false. For
          // example, index 3 with IndexIsLocked true returns false.
          if(LineTypeCollection[SelectedIndex].LineType.IndexIsLocked == false)
          {
            m_can_delete = true;
            return true;
          }
          else
          {
            m_can_delete = false;
            return false;
          }
        }
        // Any other linetype that is neither a system component nor a reference can be deleted.
        m_can_delete = true;
        return m_can_delete;
      }
      set
      {
        if (SetProperty(m_can_delete, ref value))
          LineTypeCollection[SelectedIndex].CanDelete = value;
      }
    }

    /// <summary>
    /// Current LineType selected in the Listview
    /// </summary>
    public LineTypeItem CurrentLineTypeItem
    {
      get { return m_current_line_type_item; }
      set
      {
        // With nothing selected, a placeholder item with a disabled pattern box stands in, so
        // bound controls have an object to read.
        if(SelectedIndex < 0)
        {
          var lti = new LineTypeItem
          {
            PatternBoxEnabled = false,
            CanDelete = false
          };
          m_current_line_type_item = lti;
          RaisePropertyChanged(nameof(CanDelete));
        }
        else
        {
          // The incoming value is stored only briefly. SetProperty then replaces it with the
          // collection item at SelectedIndex and returns true when they differ, and only then is
          // CanDelete refreshed.
          m_current_line_type_item = value;
          if (SetProperty(LineTypeCollection[SelectedIndex], ref m_current_line_type_item))
          {
                RaisePropertyChanged(nameof(CanDelete));
          }
        }
      }
    }

    RhinoDoc Document { get; set; }

    /// <summary>
    /// Gets the pattern string in mm from a linetype item's pattern
    /// Because mm units may have been rounded for the gui, we need to get back
    /// to the original mm doubles, so use the OriginalPattern
    /// </summary>
    /// <param name="lineTypeItem">The linetype item to parse</param>
    /// <returns>If Pattern is by object or by layer return empty string
    /// Otherwise return pattern string</returns>
    private static string GetPatternInMm(LineTypeItem lineTypeItem)
    {
      // Reference and system linetypes yield an empty string. A caller's Split(',') then gives one
      // empty entry that does not parse, so no segment values come out of it.
      if (lineTypeItem.LineType.IsReference || lineTypeItem.LineType.IsSystemComponent)
      {
        return string.Empty;
      }
      // Parses the item's current Pattern using its own IsMillimeter flag. OriginalPattern is used
      // only as a fallback inside the parser.
      return ParsePatternStringInMm(lineTypeItem,lineTypeItem.IsMillimeter);
    }

    /// <summary>
    /// Re-emits each parsable number in the pattern with two decimals, joined by ", ". With useMm
    /// true, "1, 0.5" becomes "1.00, 0.50". If no entry parses, the item's OriginalPattern is
    /// returned instead.
    /// </summary>
    private static string ParsePatternStringInMm(LineTypeItem lineTypeItem,bool useMm)
    {
      var pattern = lineTypeItem.Pattern;
      // An empty pattern is treated as a single segment of 1.
      if (string.IsNullOrEmpty(pattern))
      {
        pattern = "1.00";
      }

      var patterns = pattern.Split(',');
      var patternSize = string.Empty;

      foreach (var s in patterns)
      {
        double number;
        // Parsed with en-US rules so '.' is the decimal separator whatever the user's locale.
        // NumberStyles.Number accepts the space left after splitting ", ", and entries that fail
        // to parse are skipped.
        if (double.TryParse(s, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out number))
        {
          var inchToIn = Localization.FormatNumber(number * 25.4, UnitSystem.Inches, DistanceDisplayMode.Decimal, 2, false);
          var inchToMm = Localization.FormatNumber(number, UnitSystem.Millimeters, DistanceDisplayMode.Decimal, 2, false);
          // When useMm is false, each number is scaled by 25.4 before formatting. Otherwise it is
          // reformatted unchanged.
          patternSize = !useMm ? patternSize + inchToIn + ", " : patternSize + inchToMm + ", ";
        }
      }

      // Remove last comma, cannot use TrimEnd in case there more than 1 comma at the ending
      patternSize = patternSize.Length > 2 ? patternSize.Substring(0, patternSize.Length - 2) : lineTypeItem.OriginalPattern;

      // An empty string is possible here only when nothing parsed and OriginalPattern is also
      // empty, as for the continuous item, so the method never returns an empty string.
      if (string.IsNullOrEmpty(patternSize))
      {
        patternSize = "1.0";
      }
      return patternSize;
    }

    /// <summary>
    /// Collection of all linetypes
    /// </summary>
    public ObservableCollection<LineTypeItem> LineTypeCollection
    {
      get { return m_line_type_collection; }
      set { SetProperty(value, ref m_line_type_collection); }
    }

    /// <summary>
    /// Linetype scale
    /// </summary>
    public double LinetypeScaleValue
    {
      get { return m_linetype_linetypescale; }
      set
      {
        // SetProperty returns false when the value is unchanged, and then there is nothing to
        // write.
        if (!SetProperty(value, ref m_linetype_linetypescale))
          return;

        // Text and Number boxes don't register to the MouseUp event
        // Use this to immediately update the document
        if (HostUtils.RunningOnOSX)
        {
          // Skips document writes while LoadLinetypes is seeding the value from the document.
          if (!UiUpdate)
            return;

          // EndUndoRecord runs only when BeginUndoRecord returned a nonzero serial. On Windows the
          // scale is written in OnApply instead.
          Document.UndoRecordingEnabled = true;
          var undo = Document.BeginUndoRecord("EditLinetypeScale");
          Document.Linetypes.LinetypeScale = m_linetype_linetypescale;
          Document.Views.Redraw();
          if (undo > 0)
            Document.EndUndoRecord(undo);
        }
      }
    }

    /// <summary>
    /// False only while LoadLinetypes runs. It gates immediate document writes from
    /// LinetypeScaleValue.
    /// </summary>
    public bool UiUpdate { get; set; }

    #endregion

    /// <summary>
    ///   This will force a linetype update in the viewport immediately
    ///   This shouldn't be needed as the changes should take place immediately
    ///   but it doesn't seem possible to call these functions while the options dlg is modal
    /// </summary>
    public void UpdateDocLinetypesOnMac()
    {
      // Falls back to the active document when none was set.
      if (Document == null)
      {
        Document = RhinoDoc.ActiveDoc;
      }
      foreach (var dlt in Document.Linetypes)
      {
        // Document linetypes are matched to items by exact name, taking the first match. A
        // document linetype with no item is left alone.
        var lti = LineTypeCollection.FirstOrDefault(c => c.Name == dlt.Name);
        if(lti == null)
          continue;
        UpdateDocumentLinetypePattern(dlt, lti);
      }
    }

    /// <summary>
    /// Turns the item's pattern into alternating-sign segment lengths and sets them on the given
    /// linetype. "1.00, 0.50, 0.25" becomes [1, -0.5, 0.25]. The sign flips for every entry, parsed
    /// or not, so a value's sign follows its position in the string.
    /// </summary>
    private void UpdateDocumentLinetypePattern(Linetype documentLinetype,LineTypeItem lti)
    {
      if (documentLinetype == null)
        return;

      if (lti == null)
        return;

      var pattern = GetPatternInMm(lti);
      var splitpattern = pattern.Split(',');
      var list = new List<double>();
      var i = 1;

      foreach (var s in splitpattern)
      {
        double number;
        var success = double.TryParse(s, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"),out number);
        if (success)
          list.Add(number * i);
        i = -i;
      }
      // An undo record is opened only on macOS, where the change reaches the document at once.
      uint undo = 0;
      if (HostUtils.RunningOnOSX && Document != null)
      {
        Document.UndoRecordingEnabled = true;
        undo = Document.BeginUndoRecord("EditLinetype");
      }
      var setSegmentsOk = documentLinetype.SetSegments(list);
      // CommitChanges and the redraw run only when SetSegments accepted the list.
      if (setSegmentsOk)
      {
        documentLinetype.CommitChanges();
        Document?.Views.Redraw();
      }

      if (HostUtils.RunningOnOSX && Document != null)
      {
        if (undo > 0)
          Document?.EndUndoRecord(undo);
      }
    }

    /// <summary>
    /// Rewrites every item's Pattern string in place for the chosen unit.
    /// </summary>
    private void ParsePatternStringsInCollection(bool useMm)
    {
      for (var i = 0; i < LineTypeCollection.Count; i++)
        ConvertPatternToCurrentUiInchOrMmFormat(i,useMm);
    }

    /// <summary>
    /// Rewrites one item's pattern string between units. Converting to inches divides by 25.4 and
    /// sets ConvertRequired, so "25.40" becomes "1.0000". A later millimetre pass sees
    /// ConvertRequired, multiplies by 25.4 and gives "25.40" again, then clears the flag.
    /// </summary>
    private void ConvertPatternToCurrentUiInchOrMmFormat(int lineTypeCollectionIndex, bool useMm)
    {
      try
      {
        // Silently ignores an empty collection, an index past the end and a null item.
        if (LineTypeCollection == null || !LineTypeCollection.Any())
          return;
        if (lineTypeCollectionIndex >= LineTypeCollection.Count)
          return;
        var lti = LineTypeCollection[lineTypeCollectionIndex];
        if (lti == null)
          return;
        // Reference and system items keep their pattern text unchanged.
        if (lti.LineType.IsReference || lti.LineType.IsSystemComponent)
          return;
        var patterns = lti.Pattern.Split(',');
        var patternSize = string.Empty;
        var convertFlag = false;
        foreach (var s in patterns)
        {
          double number;
          if (!double.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out number))
            continue;
          if (useMm)
          {
            // ConvertRequired means the string currently holds inch values, so it is scaled by
            // 25.4 back to millimetres. Without it the numbers are already millimetres and are
            // only reformatted.
            if (lti.ConvertRequired)
            {
              var convert = RhinoMath.UnitScale(UnitSystem.Inches, UnitSystem.Millimeters);
              var convertValue = (number * convert);
              var value = Localization.FormatNumber(convertValue, UnitSystem.Inches, DistanceDisplayMode.Decimal, 2, false);
              patternSize = patternSize + value + ", ";
              lti.IsMillimeter = true;
              continue;
            }
            patternSize = patternSize + Localization.FormatNumber(number, UnitSystem.Millimeters, DistanceDisplayMode.Decimal, 2, false) + ", ";
            lti.IsMillimeter = true;
          }
          else
          {
            // Millimetres to inches, kept to four decimals to hold precision. For example, 10
            // becomes 0.3937.
            var inchConvert = RhinoMath.UnitScale(UnitSystem.Millimeters,UnitSystem.Inches);
            var inchValue =  (number * inchConvert);
            var inchString = Localization.FormatNumber(inchValue, UnitSystem.Inches, DistanceDisplayMode.Decimal, 4, false);
            patternSize = patternSize + inchString + ", ";
            lti.IsMillimeter = false;
            convertFlag = true;
          }
        }
        // Only an inch pass leaves the flag true. A millimetre pass clears it.
        lti.ConvertRequired = convertFlag;
        // Drops the trailing ", " added after the last value.
        patternSize = patternSize.Substring(0, patternSize.Length - 2);
        lti.Pattern = patternSize;
      }
      catch (Exception ex)
      {
        // Errors are reported rather than rethrown, so a loop over the collection moves on to the
        // next item.
        HostUtils.DebugString($@"Exception caught during linetype ConvertPatternToCurrentUiInchOrMmFormat");
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Switching units reformats every pattern, then raises Pattern and SelectedIndex so the view
    /// re-reads the selected row's text.
    /// </summary>
    public bool PatternUseMm
    {
      get
      {
        return m_pattern_use_mm;
      }
      set
      {
        if (!SetProperty(value, ref m_pattern_use_mm))
          return;

        ParsePatternStringsInCollection(value);
        RaisePropertyChanged(nameof(Pattern));
        RaisePropertyChanged(nameof(SelectedIndex));
      }
    }

    #region ui item changed

    /// <summary>
    /// Active selected linetype pattern string
    /// </summary>
    public string Pattern
    {
      get
      {
        // Returns an empty string when nothing is selected or the index is past the end, for
        // example right after a removal.
        if (SelectedIndex < 0 || SelectedIndex >= LineTypeCollection.Count)
          return "";
        m_pattern = LineTypeCollection[SelectedIndex].Pattern;
        return m_pattern;
      }
      set
      {
        if (SelectedIndex < 0 || SelectedIndex >= LineTypeCollection.Count)
          return;
        // Stores the text as typed into the selected item. It is interpreted later by that item's
        // IsMillimeter flag.
        SetProperty(value, ref m_pattern);
        LineTypeCollection[SelectedIndex].Pattern = value;
      }
    }

    /// <summary>
    /// SelectedRow updates if there are duplicate linetype names
    /// </summary>
    public int SelectedRow
    {
      get { return m_selected_row; }
      set
      {
        // Row changes are ignored while there is no selection.
        if (SelectedIndex < 0)
          return;
        // Raising SelectedIndex makes bound views re-read the selection after a row move.
        if(SetProperty(value, ref m_selected_row))
          RaisePropertyChanged(nameof(SelectedIndex));
      }
    }

    /// <summary>
    /// Updated when IsBound in the Listview is changed
    /// </summary>
    public int SelectedIndex
    {
      get { return m_selected_index; }
      set
      {
        // No notifications are sent when the index did not change.
        if(!SetProperty(value, ref m_selected_index))
          return;

        // The backing fields are set directly to bypass the CurrentLineTypeItem and Pattern
        // setters. With -1 they keep their old values, but the Pattern getter returns "" and
        // CanDelete returns false.
        if (SelectedIndex >= 0)
        {
          SetProperty(LineTypeCollection[value], ref m_current_line_type_item);
          SetProperty(LineTypeCollection[value].Pattern, ref m_pattern);
        }
        // Could either current linetype, pattern, or linetype index
        // was changed, update them all.
        RaisePropertyChanged(nameof(CurrentLineTypeItem));
        RaisePropertyChanged(nameof(Pattern));
        RaisePropertyChanged(nameof(CanDelete));
      }
    }
    #endregion

    /// <summary>
    /// Copies the UI name and pattern onto an item's linetype before it is added to the document.
    /// TryParse leaves 0 for an entry it cannot read, and odd positions are negated, so "2.00,
    /// 1.00" becomes [2, -1].
    /// </summary>
    private static void UpdateNewLinetypeSegmentsFromUiValues(LineTypeItem lti)
    {
      // The linetype is renamed and committed only when the item's name was edited.
      if (lti.Name != lti.LineType.Name)
      {
        lti.LineType.Name = lti.Name;
        lti.LineType.CommitChanges();
      }

      // At this point, all pattern box entries should be mm
      var pattern = GetPatternInMm(lti);
      var splitpattern = pattern.Split(',');
      var list = new List<double>();

      foreach (var s in splitpattern)
      {
        double number;
        double.TryParse(s, NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out number);
        list.Add(number);
      }

      for (var i = 0; i < list.Count; i++)
      {
        if (i % 2 != 0)
        {
          list[i] = (list[i] * -1);
        }
      }
      lti.LineType.SetSegments(list);
      lti.LineType.CommitChanges();
    }

    /// <summary>
    /// The window hosting this page. It owns the modal conflict dialog, the file dialog and the
    /// import window.
    /// </summary>
    Window ParentWindow
    {
      get { return RhinoEtoApp.DocumentPropertiesWindowForPage(Page); }
    }

    OptionsDialogPage Page { get; }

    /// <summary>
    /// Clearing in place keeps the same collection instance bound to the view. Otherwise a new
    /// instance is assigned through the setter, which raises the change.
    /// </summary>
    void LoadLineTypeCollection(bool reset)
    {
      if (reset)
        LineTypeCollection.Clear();
      else
        LineTypeCollection = new ObservableCollection<LineTypeItem>();

      // Defaults are loaded before listing so they appear among the document linetypes.
      Document.Linetypes.LoadDefaultLinetypes();
      // The FindIndex(-1) entry is listed first with an empty, uneditable pattern, ahead of the
      // sorted document linetypes.
      var continuous = Document.Linetypes.FindIndex(-1);
      if (continuous != null)
        LineTypeCollection.Add(new LineTypeItem
        {
          Name = continuous.Name,
          OriginalPattern = string.Empty,
          Pattern = string.Empty,
          PatternBoxEnabled = false,
          LineType = continuous
        });

      // Deleted linetypes are excluded, and the rest are ordered by Name with the default string
      // comparer.
      var sortList = Document.Linetypes.Where(c => c.IsDeleted == false)
        .Select(CreateLineTypeItem)
        .ToList();
      sortList = sortList.OrderBy(c => c.Name).ToList();
      foreach (var lt in sortList)
      {
        LineTypeCollection.Add(lt);
      }
    }

    /// <summary>
    /// Overload used as a method group in LINQ Select, with import set to false.
    /// </summary>
    LineTypeItem CreateLineTypeItem(Linetype lt)
    {
      return CreateLineTypeItem(lt, false);
    }

    /// <summary>
    /// Builds an item whose pattern lists each segment length in millimetres with two decimals.
    /// Segments 2 and 1 give "2.00, 1.00". The visibility flag from GetSegment is not used.
    /// </summary>
    LineTypeItem CreateLineTypeItem(Linetype lt, bool import)
    {
      var patternSize = lt.SegmentCount;
      var pattern = string.Empty;

      for(var i = 0; i < patternSize; i++)
      {
        double segment;
        bool visable;
        lt.GetSegment(i, out segment, out visable);
        double value;
        double.TryParse(segment.ToString(CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out value);
        var correctFormat = Localization.FormatNumber(value, UnitSystem.Millimeters, DistanceDisplayMode.Decimal, 2, false);
        pattern = pattern + correctFormat + ", ";
      }

      // A linetype with no segments gets "1.0".
      pattern = pattern.Length >= 2 ? pattern.Substring(0, pattern.Length - 2) : "1.0";
      // Create a paintable linetype
      var patternBoxEnabled = lt.IsReference == false && lt.IsSystemComponent == false;
      // Matches CanDelete: a locked linetype with index under 6 cannot be edited either.
      if(patternBoxEnabled && lt.Index < 6 && lt.IndexIsLocked)
      {
        // Cannot edit a locked default linetype
        patternBoxEnabled = false;
      }

      // Pattern, OriginalPattern and PatternMM start equal, so EditDocLinetype can spot edits by
      // comparing against OriginalPattern.
      var linetypeItem = new LineTypeItem
      {
        Name = lt.Name,
        Pattern = pattern,
        OriginalPattern = pattern,
        PatternMM = pattern,
        LineType = lt,
        PatternBoxEnabled = patternBoxEnabled,
        IsMillimeter = true,
        ConvertRequired = false,
        LineTypeIndex = lt.Index,
        Import = import
      };
      return linetypeItem;
    }

    #region Buttons
    public ICommand AddCommand { get; set; }

    public ICommand CopyCommand { get; set; }

    public ICommand DeleteCommand { get; set; }

    public ICommand ImportCommand { get; set; }

    /// <summary>
    /// Add button pressed, add new linetype
    /// with default parameters
    /// </summary>
    private void AddButtonCommand()
    {
      if (Document == null)
      {
        Document = RhinoDoc.ActiveDoc;
      }
      string next_lt_name;
      var baseName = Localization.LocalizeString("Line Pattern", 1852);
      // Finds the first free numbered name, checked case-insensitively against both the collection
      // and the document. If "Line Pattern 01" and "02" exist, i stops at 3 and the name is "Line
      // Pattern 03".
      var i = 1;
      do
      {
        next_lt_name = $"{baseName} {i:D2}";
        i++;
      }
      while(LineTypeCollection.Count(c => string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase)) > 0 ||
          Document.Linetypes.Count(c => string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase)) > 0);

      // The new linetype is not yet in the document. Import and NewLinetype mark it so
      // AddDocLinetype adds it on apply.
      var linetype = new Linetype();
      linetype.Default();
      linetype.Name = next_lt_name;
      linetype.CommitChanges();
      var lti = CreateLineTypeItem(linetype, true);
      lti.NewLinetype = true;
      LineTypeCollection.Add(lti);
      // macOS adds it now and rebinds the item to the document's copy at the new index. Clearing
      // the flags makes later passes edit that copy instead of adding it again.
      if(HostUtils.RunningOnOSX) // Update immediately on Mac
      {
        Document.UndoRecordingEnabled = true;
        var undo = Document.BeginUndoRecord("AddLinetype");
        var ltindex = Document.Linetypes.Add(linetype);
        lti.LineType = Document.Linetypes[ltindex];
        lti.LineTypeIndex = ltindex;
        lti.Import = false;
        lti.NewLinetype = false;
        Document.Views.Redraw();
        if(undo > 0)
          Document.EndUndoRecord(undo);
      }
      // Raised again so the view is notified even if SelectedRow already held this value or the
      // setter returned early.
      SelectedRow = LineTypeCollection.Count - 1;
      RaisePropertyChanged(nameof(SelectedRow));
    }

    /// <summary>
    /// Copy button pressed, copy the selected
    /// linetype into a new linetype
    /// </summary>
    private void CopyButtonCommand()
    {
      // Nothing is copied without a valid selection.
      if (SelectedIndex == -1 || SelectedIndex >= LineTypeCollection.Count)
      {
        return;
      }
      if (Document == null)
      {
        Document = RhinoDoc.ActiveDoc;
      }
      var ltcopy = LineTypeCollection[SelectedIndex].LineType;

      // Strips a trailing space-and-number suffix before numbering. Copying "Dash 02" tries "Dash
      // 01" first, then "Dash 02", "Dash 03" and so on until a name is free.
      var removeIndex = new Regex(@" \d+$");
      var lt_name = removeIndex.Replace(ltcopy.Name, string.Empty);
      string next_lt_name;

      var i = 1;
      do
      {
        next_lt_name = $"{lt_name} {i:D2}";
        i ++;
      }
      while(LineTypeCollection.Count(c => string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase)) > 0 ||
          Document.Linetypes.Count(c => string.Equals(c.Name, next_lt_name, StringComparison.InvariantCultureIgnoreCase)) > 0);


          var newLtCopy = new Linetype();
      newLtCopy.Default();
      newLtCopy.Name = next_lt_name;

      // Copies each segment's length and flag onto the new linetype by index.
      i = 0;
      while (i < ltcopy.SegmentCount)
      {
        double length;
        bool isPenUp;
        ltcopy.GetSegment(i, out length, out isPenUp);
        double setLength;
        double.TryParse(length.ToString(CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.CreateSpecificCulture("en-US"), out setLength);
        newLtCopy.SetSegment(i, setLength, isPenUp);
        i++;
      }
      newLtCopy.CommitChanges();
      // The pattern text comes from the source item in the current display unit. ConvertRequired
      // is set when inches are shown so a later millimetre pass scales back, and the convert call
      // then reformats the new last row.
      var lti = CreateLineTypeItem(newLtCopy, true);
      lti.NewLinetype = true;
      lti.IsMillimeter = PatternUseMm;
      lti.Pattern = ParsePatternStringInMm(LineTypeCollection[SelectedIndex], PatternUseMm);
      lti.OriginalPattern = lti.Pattern;
      lti.ConvertRequired = !PatternUseMm;
      lti.Import = true;
      LineTypeCollection.Add(lti);
      ConvertPatternToCurrentUiInchOrMmFormat(LineTypeCollection.Count - 1,PatternUseMm);
      if (HostUtils.RunningOnOSX) // Update immediately on Mac
      {
        Document.UndoRecordingEnabled = true;
        var undo = Document.BeginUndoRecord("CopyLinetype");
        var ltindex = Document.Linetypes.Add(newLtCopy);
        lti.LineTypeIndex = ltindex;
        lti.LineType = Document.Linetypes[ltindex];
        lti.Import = false;
        lti.NewLinetype = false;
        // Pushes the copied pattern text onto the document's copy as signed segments.
        UpdateDocumentLinetypePattern(Document.Linetypes[ltindex], lti);
        if (undo > 0)
          Document.EndUndoRecord(undo);
      }
      SelectedRow = LineTypeCollection.Count - 1;
      RaisePropertyChanged(nameof(SelectedRow));
    }

    /// <summary>
    /// Remove selected linetype from collection
    /// </summary>
    private void DeleteButtonCommand()
    {
      if (SelectedIndex < 0)
        return;
      if (Document == null)
      {
        Document = RhinoDoc.ActiveDoc;
      }
      var lti = LineTypeCollection[SelectedIndex];
      // See if object or layer references this linetype
      if (!lti.Import && !lti.NewLinetype)
      {
        var linetype = Document.Linetypes.First(c => c.LinetypeIndex == lti.LineTypeIndex);
        if(linetype == null)
          return;
        // Check if it's a default linetype
        if(linetype.IsSystemComponent)
          return;
        // Check if reference
        if(linetype.IsReference)
          return;
        // Objects that use this linetype are queued for reset only after the user answers Yes. A
        // No returns with the collection unchanged.
        var objects = Document.Objects.Where(c => c.Attributes.LinetypeIndex == lti.LineType.Index).ToList();
        if (objects.Any())
        {
          var objectSIngular = Localization.LocalizeString("object.", 1834);
          var objectPlural = Localization.LocalizeString("objects.", 1835);
          
          var objectLabel = objectSIngular;
          // The plural label is used for more than one reference.
          if (objects.Count > 1)
          {
            objectLabel = objectPlural;
          }
          var lblLinetypeReference = Localization.LocalizeString($"Linetype \"{linetype.Name}\" is referenced by {objects.Count} {objectLabel}", 1836);
          var title = Localization.LocalizeString("Rhino",1802);
          var messageBoxTitle = $"{title} {RhinoApp.Version.Major} {m_title_str}";
          var deleteMessage = lblLinetypeReference + "\r\n" + m_str_delete_linetype;

          var result = Dialogs.ShowMessage(deleteMessage, messageBoxTitle, ShowMessageButton.YesNo, ShowMessageIcon.Information);
          if (result != ShowMessageResult.Yes)
            return;
          if (ObjectsToResetLinetype == null)
            ObjectsToResetLinetype = new List<RhinoObject>();
          ObjectsToResetLinetype.AddRange(objects);
        }

        var layers = Document.Layers.Where(c => c.LinetypeIndex == lti.LineTypeIndex).ToList();
        if (layers.Any())
        {
          var layerSingular = Localization.LocalizeString("layer.", 1837);
          var layerPlural = Localization.LocalizeString("layers.", 1838);
          var layerLabel = layerSingular;
          if (layers.Count > 1)
          {
            layerLabel = layerPlural;
          }
          var lblLinetypeReference = Localization.LocalizeString($"Linetype \"{linetype.Name}\" is referenced by {layers.Count} {layerLabel}", 1839);

          var deleteMessage = lblLinetypeReference + "\r\n" + m_str_delete_linetype;
          var title = Localization.LocalizeString("Rhino", 1802);

          var messageBoxTitle = $"{title} {RhinoApp.Version.Major} {m_title_str}";
          var result = Dialogs.ShowMessage(deleteMessage, messageBoxTitle, ShowMessageButton.YesNo, ShowMessageIcon.Information);
          if (result != ShowMessageResult.Yes)
          {
            // Declining the layer prompt also drops the objects queued by this same deletion, so
            // no reset stays pending for a linetype that is kept.
            ObjectsToResetLinetype?.RemoveAll(o => objects.Contains(o));
            return;
          }
          if (LayersToResetLinetype == null)
            LayersToResetLinetype = new List<Layer>();
          LayersToResetLinetype.AddRange(layers);
        }

        // Queued here and deleted from the document by DeleteLinetype during apply.
        DeletedItems.Add(lti);
      }
      LineTypeCollection.Remove(lti);
      // macOS applies at once: references are reset, queued deletions run, and the queue is
      // cleared inside one undo record.
      if (HostUtils.RunningOnOSX) // Update immediately on Mac
      {
        Document.UndoRecordingEnabled = true;
        var undo = Document.BeginUndoRecord("DeleteLinetype");
        ResetObjectLinetype();
        ResetLayerLinetype();
        foreach (var item in DeletedItems)
        {
          Document.Linetypes.Delete(item.LineType.Index, true);
        }
        DeletedItems.Clear();
        Document.Linetypes.Delete(lti.LineType.Index, true);
        Document.Views.Redraw();
        if (undo > 0)
          Document.EndUndoRecord(undo);
      }
      // Lets the view refresh its selection after the row is removed.
      RaisePropertyChanged(nameof(SelectedIndex));
    }

    /// <summary>
    /// Reads linetypes from a chosen file, lets the user pick some, and resolves name clashes
    /// before changing the collection. Items replacing a non-system linetype of the same name queue
    /// the old one for removal, while clashes with system linetypes are renamed. Any error is
    /// reported, not thrown.
    /// </summary>
    private void ImportButtonCommand()
    {
      try
      {
        if (Document == null)
        {
          Document = RhinoDoc.ActiveDoc;
        }
        var dlg = new OpenFileDialog
        {
          MultiSelect = false,
          Title = Localization.LocalizeString("Select Linetype file", 1792),
          Filters =
          {
            new FileFilter(Localization.LocalizeString("Rhino 3D Models (*.3dm)", 1793), Localization.LocalizeString("*.3dm", 1794)),
            new FileFilter(Localization.LocalizeString("Linetype files (*.lin,*.txt)", 1795), Localization.LocalizeString("*.lin", 1796), Localization.LocalizeString("*.txt", 1797)),
            new FileFilter(Localization.LocalizeString("Supported Files (*.*)", 1798), Localization.LocalizeString("*.lin", 1799), Localization.LocalizeString("*.txt", 1800), Localization.LocalizeString("*.3dm",1801))
          },
          CurrentFilterIndex = 2
        };

        // Stops on a cancelled dialog, no chosen name, or a file that does not exist.
        var result = dlg.ShowDialog(ParentWindow);
        if (result != DialogResult.Ok)
          return;
        if (!dlg.Filenames.Any())
          return;
        if (!File.Exists(dlg.FileName))
          return;

        var file = dlg.FileName;
        // A file with no linetypes shows a warning and changes nothing.
        var somelinetypes = Linetype.ReadFromFile(file);
        if (!somelinetypes.Any())
        {
          var title = Localization.LocalizeString("Rhino",1802);
          var messageBoxTitle = $"{title} {RhinoApp.Version.Major} {Localization.LocalizeString("Linetypes",1803)}";
          var msg = Localization.LocalizeString("No linetypes found in",1804);
          Dialogs.ShowMessage(msg+"\n\r"+dlg.FileName, messageBoxTitle ?? "", ShowMessageButton.OK, ShowMessageIcon.Warning);
          return;
        }

        var ui = new LineTypeImportUi(somelinetypes);
        m_reload_linetypes = false;
        ui.Owner = ParentWindow;
        
        // Only a Success result from the import window continues.
        var uiresult = ui.ShowModal();
        if (uiresult != Result.Success)
          return;

        var add = new List<LineTypeItem>();
        var remove = new List<LineTypeItem>();
        var replaceAll = false;
        // Only linetypes ticked in the import window are processed, each turned into an import
        // item.
        foreach (var lt in ui.LineTypeCollection)
        {
          if (!lt.Selected)
            continue;

          var lti = CreateLineTypeItem(lt.Linetype, true);
          var selection = 0;

          // Matching uses the linetype names, compared case-insensitively.
          var findLti = LineTypeCollection.FirstOrDefault(c =>
            string.Equals(c.LineType.Name, lt.Linetype.Name, StringComparison.InvariantCultureIgnoreCase));

          // After Yes to All, later clashes are not prompted for.
          if (!replaceAll)
          {
            if (LineTypeCollection.Any(c => string.Equals(c.LineType.Name,lt.Linetype.Name,StringComparison.InvariantCultureIgnoreCase)))
            {
              selection = ImportLinetypeNameConflictDialog(lti, findLti);
              if(selection == 0)
                return;
              if (selection == 2)
                replaceAll = true;
            }
          }
          // Taken for Yes, Yes to All, or no clash. A No (3) leaves this linetype out.
          if (replaceAll || selection == 1 || findLti == null)
          {
            // A clash with a non-system linetype replaces it: the new item is queued to add and
            // the old one to remove.
            if (findLti != null && !findLti.LineType.IsSystemComponent)
            {
              add.Add(lti);
              remove.Add(findLti);
            }
            else
            {
              // A clash with a system linetype keeps both by renaming the import. With one name
              // containing "Continuous", the count is 1 and the import becomes "Continuous 02".
              if (findLti != null)
              {
                var findName = findLti.Name;
                var nextNameId = (LineTypeCollection.Count(c => c.Name.Contains(findName)) + 1).ToString().PadLeft(2, '0');
                var newName = findName + " " + nextNameId;
                lti.Name = newName;
                lti.LineType.Name = newName;
              }
              add.Add(lti);
            }
          }
        }
        // can't remove and add items while iterating, so do physical add/remove here
        foreach (var r in remove)
        {
          // Removed items that came from the document are queued for deletion. Import-only items
          // are just dropped.
          if (!r.Import && !r.NewLinetype)
            DeletedItems.Add(r);
          LineTypeCollection.Remove(r);
        }
        foreach (var a in add)
        {
          // Added items go to the end of the list, not into name order.
          LineTypeCollection.Add(a);
        }
        if (HostUtils.RunningOnOSX) // Update immediately on Mac
        {
          DeleteLinetype();
          UpdateDocumentLinetypes();
        }
      }
      catch (Exception ex)
      {
        HostUtils.DebugString(@"Exception caught during linetype import");
        HostUtils.ExceptionReport(ex);
      }
    }

    // Update the collection on mac
    public void OnActivate()
    {
      // Only non-Windows hosts reload, and only after OnApply has set the reload flag. Passing
      // true reloads into the existing collection.
      if (HostUtils.RunningOnWindows)
        return;
      if (!m_reload_linetypes)
        return;
      LoadLineTypeCollection(true);
    }
    #endregion

    /// <summary>
    /// Any object or layer that references a deleted linetype will have
    /// its linetype index reset to -1
    /// </summary>
    private void ResetObjectLinetype()
    {
      if (ObjectsToResetLinetype == null)
        return;

      foreach (var obj in ObjectsToResetLinetype)
      {
        obj.Attributes.LinetypeIndex = -1;
        // Each object's attribute change is committed one by one.
        obj.CommitChanges();
      }
      // Cleared so a later apply or delete does not reset the same objects again.
      ObjectsToResetLinetype.Clear();
      Document.Views.Redraw();
    }

    private void ResetLayerLinetype()
    {
      if (LayersToResetLinetype == null)
        return;

      foreach (var layer in LayersToResetLinetype)
      {
        layer.LinetypeIndex = -1;
      }
      // Cleared so the same layers are not reset again.
      LayersToResetLinetype.Clear();
      Document.Views.Redraw();
    }

    void DeleteLinetype()
    {
      // Runs after ResetObjectLinetype and ResetLayerLinetype in OnApply, so references are
      // cleared before the linetypes go.
      if (!DeletedItems.Any())
        return;
      foreach (var lti in DeletedItems)
      {
        // Linetype is not being used, or it was reset when an object is using the linetype
        // now that all references have been resolved, this linetype can be safely deleted.
        Document.Linetypes.Delete(lti.LineType.Index, true);
      }
      // Cleared so a second apply does not delete the same indices again.
      DeletedItems.Clear();
    }

    /// <summary>
    /// Returns true at once for items already in the document. Otherwise it writes the UI values
    /// onto the linetype, adds it, rebinds the item to the document's copy, and clears the flags so
    /// later passes treat it as an edit.
    /// </summary>
    public bool AddDocLinetype(LineTypeItem lti)
    {
      if (!lti.Import && !lti.NewLinetype)
        return true;
      UpdateNewLinetypeSegmentsFromUiValues(lti);
      var ltindex = Document.Linetypes.Add(lti.LineType);
      lti.LineTypeIndex = ltindex;
      lti.LineType = Document.Linetypes[ltindex];
      lti.Import = false;
      lti.NewLinetype = false;
      // Re-applies the pattern to the document copy, using the alternating-sign rule.
      UpdateDocumentLinetypePattern(lti.LineType, lti);

      return true;
    }

    /// <summary>
    /// Returns false when nothing changed: the reparsed pattern equals OriginalPattern, the name is
    /// unchanged, and the item is not an import. Otherwise it renames and re-patterns the document
    /// linetype at LineTypeIndex.
    /// </summary>
    public bool EditDocLinetype(LineTypeItem lt)
    {
      var pattern = GetPatternInMm(lt);
      if (pattern == lt.OriginalPattern && lt.Name == lt.LineType.Name && !lt.Import)
        return false;

      var eLt = Document.Linetypes[lt.LineTypeIndex];
      if (lt.Name != lt.LineType.Name)
      {
        eLt.Name = lt.Name;
        eLt.CommitChanges();
      }
      // Update pattern
      UpdateDocumentLinetypePattern(eLt, lt);
      // Resets the display to millimetres, which reformats every item's pattern.
      PatternUseMm = true;
      return true;
    }

    /// <summary>
    /// New and imported items are added, and the rest go through the unchanged-check in
    /// EditDocLinetype.
    /// </summary>
    private void UpdateDocumentLinetypes()
    {
      foreach(var lt in LineTypeCollection)
      {
        if(lt.Import || lt.NewLinetype)
          AddDocLinetype(lt);
        else
          EditDocLinetype(lt);
      }
    }

    /// <summary>
    /// Applies the pending linetype changes to the document
    /// </summary>
    public bool OnApply()
    {
      // The Mac immediately updates the document, so nothing to do here.
      if (HostUtils.RunningOnOSX)
        return true;

      // References are reset before deletion so no object or layer keeps a removed index, and
      // deletions run before adds and edits.
      ResetObjectLinetype();
      ResetLayerLinetype();
      DeleteLinetype();
      UpdateDocumentLinetypes();
      // The scale reaches the document here on Windows, because its setter writes immediately only
      // on macOS.
      Document.Linetypes.LinetypeScale = LinetypeScaleValue;
      // Tells OnActivate to rebuild the list from the document.
      m_reload_linetypes = true;
      Document.Views.Redraw();
      return true;
    }

    /// <summary>
    /// Returns without undoing anything. On Windows pending edits were held only in this view
    /// model, and on macOS they were already written to the document.
    /// </summary>
    public void OnCancel()
    {
      return;
    }
  }
}
