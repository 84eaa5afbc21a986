/*
 * Lets the user pick an options file and a set of option sections, then hands both to native code
 * that applies those sections. Interactive runs use a file dialog and the OptionsImportDialog
 * checkbox list. Scripted runs use command-line prompts, with an ImportAll toggle or one Yes/No
 * toggle per section. Whichever path is taken, the choice ends up as a list of twenty booleans,
 * one per section position. The positions that are true are sent as an index array to
 * OptionsManager_Import. The file header is checked before any section is asked for.
 */
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Runtime;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;
using Rhino.UI.Forms;
using Rhino.Input.Custom;

namespace Commands.Commands
{
  public class OptionsImportCommand : Rhino.Commands.Command
  {

    /// <summary>
    /// The command is named OptionsImport on Windows and ImportPreferences on every other platform.
    /// </summary>
    public override string EnglishName
      => HostUtils.RunningOnWindows
        ? LOC.COMMANDNAME("OptionsImport")
        : LOC.COMMANDNAME("ImportPreferences");

    /// <summary>
    /// Used as the file-dialog filter label: macOS options files are .plist, all others are .ini.
    /// </summary>
    public static string FileDescription
      => HostUtils.RunningOnOSX
        ? Localization.LocalizeString("Options File (*.plist)", 1721)
        : Localization.LocalizeString("Options File (*.ini)", 1722);

    public static string FileExtension
      => HostUtils.RunningOnOSX
        ? Localization.LocalizeString(".plist", 1723)
        : Localization.LocalizeString(".ini", 1724);

    /// <summary>
    /// Gives the readable, localized label used as checkbox text in OptionsImportDialog; any value
    /// outside the twenty handled here yields null.
    /// </summary>
    public static string LongSectionName(ImportOptionsSections section)
    {
      switch (section)
      {
        case ImportOptionsSections.AdvDisplay:
          return Localization.LocalizeString("Advanced Display", 1725);
        case ImportOptionsSections.Aliases:
          return Localization.LocalizeString("Aliases", 1727);
        case ImportOptionsSections.Appearance:
          return Localization.LocalizeString("Appearance", 1728);
        case ImportOptionsSections.ChooseOneObject:
          return Localization.LocalizeString("Choose One Object", 1729);
        case ImportOptionsSections.CPMenu:
          return Localization.LocalizeString("Control Point Context Menu", 1730);
        case ImportOptionsSections.CursorTooltip:
          return Localization.LocalizeString("Cursor Tooltip", 1731);
        case ImportOptionsSections.Display:
          return Localization.LocalizeString("Display", 1732);
        case ImportOptionsSections.File:
          return Localization.LocalizeString("File", 1733);
        case ImportOptionsSections.General:
          return Localization.LocalizeString("General", 1734);
        case ImportOptionsSections.Grid:
          return Localization.LocalizeString("Grid", 1735);
        case ImportOptionsSections.ModelingAids:
          return Localization.LocalizeString("Modeling Aids", 1736);
        case ImportOptionsSections.Mouse:
          return Localization.LocalizeString("Mouse", 1737);
        case ImportOptionsSections.NeverRepeat:
          return Localization.LocalizeString("Never Repeat Commands", 1945);
        case ImportOptionsSections.ObjMenu:
          return Localization.LocalizeString("Object Context Menu", 1738);
        case ImportOptionsSections.SearchPaths:
          return Localization.LocalizeString("Search Paths", 1739);
        case ImportOptionsSections.Shortcuts:
          return Localization.LocalizeString("Shortcut Keys", 1740);
        case ImportOptionsSections.SmartTrack:
          return Localization.LocalizeString("SmartTrack", 1741);
        case ImportOptionsSections.View:
          return Localization.LocalizeString("View", 1742);
        case ImportOptionsSections.ViewMenu:
          return Localization.LocalizeString("Viewport Context Menu", 1743);
        case ImportOptionsSections.ToolPaletteSettings:
          return Localization.LocalizeString("Tool palettes", 958);
        default:
          return null;
      }
    }

    /// <summary>
    /// Gives the localized option name shown on the command line; it is paired with
    /// EnglishSectionName to build each section toggle in RunCommand.
    /// </summary>
    public static string ShortSectionName(ImportOptionsSections section)
    {
      switch (section)
      {
        case ImportOptionsSections.AdvDisplay:
          return Localization.LocalizeString("AdvDisplay", 1744);
        case ImportOptionsSections.Aliases:
          return Localization.LocalizeString("Aliases", 1745);
        case ImportOptionsSections.Appearance:
          return Localization.LocalizeString("Appearance", 1746);
        case ImportOptionsSections.ChooseOneObject:
          return Localization.LocalizeString("ChooseOneObject", 1747);
        case ImportOptionsSections.CPMenu:
          return Localization.LocalizeString("CPMenu", 1860);
        case ImportOptionsSections.CursorTooltip:
          return Localization.LocalizeString("CursorTooltip", 1861);
        case ImportOptionsSections.Display:
          return Localization.LocalizeString("Display", 1862);
        case ImportOptionsSections.File:
          return Localization.LocalizeString("File", 1863);
        case ImportOptionsSections.General:
          return Localization.LocalizeString("General", 1864);
        case ImportOptionsSections.Grid:
          return Localization.LocalizeString("Grid", 1865);
        case ImportOptionsSections.ModelingAids:
          return Localization.LocalizeString("ModelingAids", 1866);
        case ImportOptionsSections.Mouse:
          return Localization.LocalizeString("Mouse", 1867);
        case ImportOptionsSections.NeverRepeat:
          return Localization.LocalizeString("NeverRepeat", 1946);
        case ImportOptionsSections.ObjMenu:
          return Localization.LocalizeString("ObjMenu", 1868);
        case ImportOptionsSections.SearchPaths:
          return Localization.LocalizeString("SearchPaths", 1869);
        case ImportOptionsSections.Shortcuts:
          return Localization.LocalizeString("Shortcuts", 1870);
        case ImportOptionsSections.SmartTrack:
          return Localization.LocalizeString("SmartTrack", 1871);
        case ImportOptionsSections.View:
          return Localization.LocalizeString("View", 1872);
        case ImportOptionsSections.ViewMenu:
          return Localization.LocalizeString("ViewMenu", 1873);
        case ImportOptionsSections.ToolPaletteSettings:
          return Localization.LocalizeString("ToolPaletteSettings", 959);
        default:
          return null;
      }
    }

    /// <summary>
    /// Gives the fixed, unlocalized option name that forms the English half of each
    /// LocalizeStringPair; it returns null for values not listed.
    /// </summary>
    public static string EnglishSectionName(ImportOptionsSections section)
    {
      switch (section)
      {
        case ImportOptionsSections.AdvDisplay:
          return "AdvDisplay";
        case ImportOptionsSections.Aliases:
          return "Aliases";
        case ImportOptionsSections.Appearance:
          return "Appearance";
        case ImportOptionsSections.ChooseOneObject:
          return "ChooseOneObject";
        case ImportOptionsSections.CPMenu:
          return "CPMenu";
        case ImportOptionsSections.CursorTooltip:
          return "CursorTooltip";
        case ImportOptionsSections.Display:
          return "Display";
        case ImportOptionsSections.File:
          return "File";
        case ImportOptionsSections.General:
          return "General";
        case ImportOptionsSections.Grid:
          return "Grid";
        case ImportOptionsSections.ModelingAids:
          return "ModelingAids";
        case ImportOptionsSections.Mouse:
          return "Mouse";
        case ImportOptionsSections.NeverRepeat:
          return "NeverRepeat";
        case ImportOptionsSections.ObjMenu:
          return "ObjMenu";
        case ImportOptionsSections.SearchPaths:
          return "SearchPaths";
        case ImportOptionsSections.Shortcuts:
          return "Shortcuts";
        case ImportOptionsSections.SmartTrack:
          return "SmartTrack";
        case ImportOptionsSections.View:
          return "View";
        case ImportOptionsSections.ViewMenu:
          return "ViewMenu";
        case ImportOptionsSections.ToolPaletteSettings:
          return "ToolPaletteSettings";
        default:
          return null;
      }
    }

    /// <summary>
    /// Gets a file name, validates its header, gathers the section flags, then imports. Returns
    /// Cancel when a prompt or dialog is dismissed, Nothing for an empty name, Failure for a
    /// missing or invalid file, and Success otherwise, even if no section was chosen.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string fileName;
      bool importAll = false;
      // Controls how the file and sections are gathered, and is also passed to both native calls.
      bool interact = mode == RunMode.Interactive;
      if (interact)
      {
        var openFileDialog = new OpenFileDialog
        {
          Title = Localization.LocalizeString("Import", 1874)
        };
        openFileDialog.Filters.Add(new FileFilter(FileDescription, FileExtension));
        var result = openFileDialog.ShowDialog(RhinoEtoApp.MainWindow);
        if (result != DialogResult.Ok)
          return Result.Cancel;
        // Strips surrounding spaces and quotes; for example, a name typed as "C:\a b.ini" with the
        // quotes becomes C:\a b.ini.
        fileName = openFileDialog.FileName.Trim(' ', '"');
      }
      else
      {
        var toggle = new OptionToggle(false, Localization.LocalizeCommandOptionValue("No", 1886),
          Localization.LocalizeCommandOptionValue("Yes", 1887));
        var go = new Rhino.Input.Custom.GetString();
        go.SetCommandPrompt(Localization.LocalizeString("Options file name", 1875));
        go.AddOptionToggle(Localization.LocalizeCommandOptionName("ImportAll", 1885), ref toggle);
        GetResult res;
        // Clicking the ImportAll toggle makes Get return Option, so the prompt repeats until a
        // string is typed or the prompt is cancelled.
        while ((res = go.Get()) == GetResult.Option)
        {
          // do nothing, waiting for correct input
        }
        if (res != GetResult.String)
          return Result.Cancel;
        fileName = go.StringResult().Trim(' ', '"');
        importAll = toggle.CurrentValue;
      }

      // An empty name after trimming ends the command quietly with Nothing rather than Failure.
      if (string.IsNullOrEmpty(fileName))
        return Result.Nothing;
      if (!File.Exists(fileName))
      {
        RhinoApp.WriteLine(Localization.LocalizeString("Specified file not found.", 1876));
        return Result.Failure;
      }

      using (var sectionPlatform = new StringWrapper())
      using (var exportDocSerial = new StringWrapper())
      using (var rhinoVersion = new StringWrapper())
      using (var exportDate = new StringWrapper())
      using (var comments = new StringWrapper())
      {
        var exportMachineSerial = Guid.Empty;
        // Native header check; on false the command stops before asking for sections. The header
        // strings are only held for this call and are released when the using block ends.
        var valid = UnsafeNativeMethods.OptionsManager_ImportHeader(fileName, interact, sectionPlatform.NonConstPointer,
          exportDocSerial.NonConstPointer, rhinoVersion.NonConstPointer, exportDate.NonConstPointer,
          comments.NonConstPointer, ref exportMachineSerial);
        if (!valid)
        {
          RhinoApp.WriteLine(Localization.LocalizeString("Specified file is not a valid options file.", 1877));
          return Result.Failure;
        }
      }

      // Holds one flag per section position, all starting false; the 20 matches the twenty
      // sections handled by the name switches.
      var sections = Enumerable.Repeat(false, 20).ToList();

      if (interact)
      {
        var optionsDialog = new OptionsImportDialog();
        var result = optionsDialog.ShowModal(RhinoEtoApp.MainWindow);
        if (result != Result.Success)
          return result;
        // transfer data from dialog box
        sections.Clear();
        // On non-macOS the dialog omits ToolPaletteSettings, so this list can hold 19 entries.
        // That section is the highest value the dialog keeps, so the remaining positions still
        // line up with their section indices.
        sections.AddRange(optionsDialog.GetSectionStatus);
      }
      else if (importAll)
      {
        // ImportAll marks all 20 positions true without prompting for each one.
        sections = Enumerable.Repeat(true, 20).ToList();
      }
      else
      {
        // create dynamic options
        var sectionOptions = new List<OptionToggle>();
        // Each toggle starts from the section's current flag, which is always false at this point.
        for (int i = 0; i < sections.Count; i++)
        {
          sectionOptions.Add(new OptionToggle(sections[i],
            Localization.LocalizeCommandOptionValue("No", 1888),
            Localization.LocalizeCommandOptionValue("Yes", 1889)));
        }

        var go = new Rhino.Input.Custom.GetString();
        go.SetCommandPrompt(Localization.LocalizeString("Options to restore", 1879));
        // Lets Enter end the prompt with Nothing; the check below makes that the only way to
        // continue.
        go.AcceptNothing(true);

        // add the options
        var sectionValues = Enum.GetValues(typeof(ImportOptionsSections));
        bool runningOnOSX = HostUtils.RunningOnOSX;
        for (int i = 0; i < sections.Count; i++)
        {
          // Position i maps to the i-th value from Enum.GetValues, which is sorted by value, so
          // toggle i stands for section index i.
          var sv = (ImportOptionsSections) sectionValues.GetValue(i);
          // Outside macOS this toggle is never offered, so it keeps its starting false and that
          // section is not imported in this path.
          if (!runningOnOSX && sv == ImportOptionsSections.ToolPaletteSettings)
            continue;
          var stringPair = new LocalizeStringPair(EnglishSectionName(sv), ShortSectionName(sv));
          var optionToggle = sectionOptions[i];
          go.AddOptionToggle(stringPair, ref optionToggle);
        }

        // get result
        GetResult res;
        while ((res = go.Get()) == GetResult.Option)
        {
          // do nothing, waiting for correct input
        }

        // Only Enter (Nothing) accepts the toggles; Escape or a typed string cancels the whole
        // command.
        if (res != GetResult.Nothing)
          return Result.Cancel;
        // transfer data from dynamic options
        for (int i = 0; i < sections.Count; i++)
          sections[i] = sectionOptions[i].CurrentValue;
      }

      // Collects the chosen positions; for example, flags true at 0 and 2 give versionMatch [0, 2]
      // with a count of 2.
      var versionMatch = new List<int>();
      // build versionMatch vector
      for (int i = 0; i < sections.Count; i++)
      {
        if (sections[i])
          versionMatch.Add(i);
      }

      // call into C++ code
      if (versionMatch.Count > 0)
      {
        UnsafeNativeMethods.OptionsManager_Import(doc.RuntimeSerialNumber, fileName, interact, versionMatch.ToArray(),
          versionMatch.Count);
        // Redraws the document's views once the import call has run.
        doc.Views.Redraw();
      }

      return Result.Success;
    }
  }

  /// <summary>
  /// A modal checklist of sections whose OK button is enabled only while at least one box is
  /// checked; RunCommand reads the result through GetSectionStatus.
  /// </summary>
  class OptionsImportDialog : CommandDialog
  {
    /// <summary>
    /// Holds one checkbox per shown section, in enum order, so a list position equals the section
    /// index passed to the import.
    /// </summary>
    readonly List<TableCheckBox> m_checkboxes = new List<TableCheckBox>();

    public OptionsImportDialog()
    {
      Title = Localization.LocalizeString("Options Import", 1880);
      ShowHelpButton = false;
      var runningOnOSX = HostUtils.RunningOnOSX;
      var sections = Enum.GetValues(typeof(ImportOptionsSections));
      foreach (ImportOptionsSections section in sections)
      {
        // Values above ToolPaletteSettings get no checkbox.
        if (section > ImportOptionsSections.ToolPaletteSettings)
          continue;
        if (!runningOnOSX && section == ImportOptionsSections.ToolPaletteSettings)
          continue;
        var checkbox = new TableCheckBox { Tag = section, Text = OptionsImportCommand.LongSectionName(section) };
        checkbox.Checked = false;
        checkbox.ThreeState = false;
        checkbox.CheckedChanged += OnCheckedChanged;
        m_checkboxes.Add(checkbox);
      }

      var checkboxLayout = new TableLayout { Padding = new Padding(2), Spacing = new Size(2, 2) };
      foreach (var checkbox in m_checkboxes)
        checkboxLayout.Rows.Add(checkbox);

      var label = new LabelSeparator { Text = Localization.LocalizeString("Options to import", 1881) };
      var buttonLayout = new TableLayout { Spacing = new Size(5, 5) };
      var selectAll = new Button { Text = Localization.LocalizeString("Select All", 1882) };
      selectAll.Click += OnSelectAllClick;
      var clear = new Button { Text = Localization.LocalizeString("Clear", 1883) };
      clear.Click += OnClearClick;
      var invert = new Button { Text = Localization.LocalizeString("Invert", 1884) };
      invert.Click += OnInvertClick;
      buttonLayout.Rows.Add(new TableRow(null, selectAll, clear, invert));

      var overallLayout = new TableLayout { Padding = new Padding(10), Spacing = new Size(5, 5) };
      overallLayout.Rows.Add(label);
      overallLayout.Rows.Add(checkboxLayout);
      overallLayout.Rows.Add(buttonLayout);

      // don't allow OK until at least one is selected
      DefaultButton.Enabled = false;
      Content = overallLayout;
    }

    /// <summary>
    /// Returns one flag per checkbox in list order; a null Checked counts as false.
    /// </summary>
    public IEnumerable<bool> GetSectionStatus
    {
      get
      {
        var rc = new List<bool>();
        foreach (var cb in m_checkboxes)
          rc.Add(cb.Checked == true);
        return rc.ToArray();
      }
    }

    /// <summary>
    /// Re-enables OK as soon as any box is checked and disables it again when none are, stopping
    /// the scan at the first checked box.
    /// </summary>
    void OnCheckedChanged(object sender, EventArgs e)
    {
      var checkSome = false;
      foreach (var checkbox in m_checkboxes)
      {
        if (checkbox.Checked == true)
        {
          checkSome = true;
          break;
        }
      }

      DefaultButton.Enabled = checkSome;
    }

    /// <summary>
    /// Checks every box in the list.
    /// </summary>
    void OnSelectAllClick(object sender, EventArgs e)
    {
      foreach (var checkbox in m_checkboxes)
        checkbox.Checked = true;
    }

    /// <summary>
    /// Unchecks every box in the list.
    /// </summary>
    void OnClearClick(object sender, EventArgs e)
    {
      foreach (var checkbox in m_checkboxes)
        checkbox.Checked = false;
    }

    /// <summary>
    /// Flips each box; ThreeState is off, so each value is true or false before it is flipped.
    /// </summary>
    void OnInvertClick(object sender, EventArgs e)
    {
      foreach (var cb in m_checkboxes)
        cb.Checked = !cb.Checked;
    }
  }

  /// <summary>
  /// A checkbox that lets any non-primary mouse button select it alone, clearing every other
  /// checkbox in the same table.
  /// </summary>
  class TableCheckBox : CheckBox
  {
    protected override void OnMouseUp(MouseEventArgs e)
    {
      // primary clicks keep the normal checkbox behavior
      if (e.Buttons == MouseButtons.Primary)
        return;

      // This box is checked before its siblings are cleared, so it stays the only checked one.
      Checked = true;
      // for normal checkboxes, we have to uncheck siblings as the radio button
      if (Parent is TableLayout tableLayout)
      {
        // Only the first cell of each row is read, because the dialog adds one checkbox per row.
        foreach (var row in tableLayout.Rows)
        {
          var cell = row.Cells[0];
          if (cell.Control is CheckBox checkbox && checkbox != this)
            checkbox.Checked = false;
        }
      }

      base.OnMouseUp(e);
    }
  }
}
