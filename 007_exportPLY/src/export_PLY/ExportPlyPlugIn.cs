/*
 * Registers a Rhino export plug-in that writes the document as a PLY file through FilePly.Write,
 * using options kept in the plug-in's persistent Settings. An export runs WriteFile, which calls
 * Ui; Ui either shows the Eto dialog or runs a command-line option prompt, and both store the
 * user's choices back into Settings under the keys "ExportASCII", "VertexesAsDoubles",
 * "ExportNormals", "ExportColors" and "ExportMaterial". WriteFile then reads those keys into
 * FilePlyWriteOptions. The "DoNotShowDialog" key lets an export skip the dialog, while the Options
 * button path still shows it, and ResetMessageBoxes clears the key. Because Settings is the only
 * channel between these paths, a key renamed in one place must be renamed in all of them.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Runtime;

// ReSharper disable once CheckNamespace
namespace export_PLY
{
  /// <summary>
  /// Rhino identifies the plug-in by this fixed GUID, so it must stay unique to this plug-in.
  /// </summary>
  [System.Runtime.InteropServices.Guid("1E579E40-9943-4408-A8E9-040724DD38CA")]
  public class ExportPlyPlugIn : FileExportPlugIn
  {
    private MeshingParameters m_mp = MeshingParameters.Default;

    public ExportPlyPlugIn()
    {
      // Rhino constructs the plug-in object, and the static Instance is set here so other code can
      // reach that object.
      Instance = this;
    }

    ///<summary>Gets the only instance of the ExportPlyPlugIn plug-in.</summary>
    public static ExportPlyPlugIn Instance { get; private set; }

    #region plug-in overrides
    protected override FileTypeList AddFileTypes(FileWriteOptions options)
    {
      var rc = new FileTypeList();
      // The third argument turns on the Options button in the file dialog, which leads to
      // DisplayOptionsDialog.
      rc.AddFileType("PLY (*.ply)", "ply", true);
      
      return rc;
    }

    protected override WriteFileResult WriteFile(string filename, int index, RhinoDoc doc, FileWriteOptions options)
    {
      // Headless documents skip all prompting, so the export uses whatever Settings already hold.
      if (!doc.IsHeadless)
      {
        // Passing !SuppressDialogBoxes means scripted exports that suppress dialogs get the
        // command-line prompt instead. Cancel maps to a cancelled write, and any other non-success
        // result maps to a failure.
        var rc = Ui(IntPtr.Zero, !options.SuppressDialogBoxes, false);
        if (Result.Cancel == rc)
          return WriteFileResult.Cancel;
        if (Result.Success != rc)
          return WriteFileResult.Failure;
      }
      // Settings are read only after Ui has run, so choices the user just made are applied to this
      // write.
      var write_options = new FilePlyWriteOptions(options);

      write_options.ExportDoubles = Settings.GetBool("VertexesAsDoubles", false);
      write_options.ExportASCII = Settings.GetBool("ExportASCII", true);
      write_options.ExportNormals = Settings.GetBool("ExportNormals", true);
      write_options.ExportColors = Settings.GetBool("ExportColors", false);
      write_options.ExportMaterial = Settings.GetBool("ExportMaterial", true);

      return FilePly.Write(filename, doc, write_options);
    }

    protected override void DisplayOptionsDialog(IntPtr parent, string description, string extension)
    {
      // bInCommand is true here, so the dialog appears even when "DoNotShowDialog" is set, and its
      // result is not used.
      Ui(parent, true, true);
    }
    #endregion plug-in overrides

    /// <summary>
    /// A notice with a single OK button, shown after the user changes the "do not show" checkbox,
    /// that tells them how to reach the options again.
    /// </summary>
    private class ExportPlyDisableDialogDialog : Dialog<Result>
    {
      public ExportPlyDisableDialogDialog()
      {
        Title = Localization.LocalizeString("Export PLY", 13);
        Resizable = false;
        Result = Result.Success;
        var okButton = new Button {Text = "OK"};
        DefaultButton = okButton;
        DefaultButton.Click += (sender, e) =>
        {
          Close(Result.Success);
        };
        var buttons = new TableLayout
        {
          Padding = new Padding(0, 10, 0, 0),
          Width = 50,
          Rows =
          {
            new TableRow(null, null, DefaultButton)
          }
        };
        Content = new TableLayout
        {
          Padding = 10,
          Rows =
          {
            new TableRow(new Label
            {
              Text = Localization.LocalizeString("The Export PLY options dialog has been turned off.\nTo edit Export PLY options use the Options button on the Export dialog." ,14)
            }),
            null,
            null,
            buttons
          }
        };
      }
    }

    private class ExportPlyDialog : Dialog<Result>
    {
      /// <summary>
      /// The controls are public so that Ui can read their state after ShowModal returns.
      /// </summary>
      public readonly RadioButtonList RadioAscii;
      public readonly CheckBox CheckDoubles;
      public readonly CheckBox CheckNormals;
      public readonly CheckBox CheckColors;
      public readonly CheckBox CheckMaterial;
      public readonly CheckBox CheckDoNotShowDialog;

      private void ExportTypeChanged()
      {
        // Index 0 is ASCII because it is the first item added. Switching back to binary re-enables
        // the checkbox but leaves it unchecked.
        if (RadioAscii.SelectedIndex == 0)//Give no choice about doubles, always use floats
        {
          CheckDoubles.Checked = false;
          CheckDoubles.Enabled = false;
        }
        else
        {
          CheckDoubles.Enabled = true;
        }
      }
    
      public ExportPlyDialog(bool bAscii, bool bDoubles, bool bNormals, bool bColors, bool bMaterials, bool bDoNotShowDialog)
      {
        Title = Localization.LocalizeString("Export PLY", 15);
        Resizable = true;
        // Cancel is the starting result, so closing the window without OK counts as a cancel.
        Result = Result.Cancel;

        RadioAscii = new RadioButtonList();
        RadioAscii.Items.Add(Localization.LocalizeString("ASCII", 16));
        RadioAscii.Items.Add(Localization.LocalizeString("Binary", 17));
        RadioAscii.Orientation = Orientation.Vertical;
        RadioAscii.SelectedIndex = bAscii ? 0 : 1;
        RadioAscii.SelectedIndexChanged += (sender, e) => ExportTypeChanged();

        CheckDoubles = new CheckBox {Text = Localization.LocalizeString("Export vertices as doubles. (Binary only)", 7)};
        // SelectedIndex is set before the change handler is attached, so ExportTypeChanged does
        // not run for the initial value and the same rule is applied directly here.
        CheckDoubles.Checked = bAscii ? false : bDoubles;
        CheckDoubles.Enabled = !bAscii;

        CheckNormals = new CheckBox {Text = Localization.LocalizeString("Export vertex normals", 18)};
        CheckNormals.Checked = bNormals;

        CheckColors = new CheckBox {Text = Localization.LocalizeString("Export vertex colors", 19)};
        CheckColors.Checked = bColors;

        CheckMaterial = new CheckBox {Text = Localization.LocalizeString("Export object material", 20)};
        CheckMaterial.Checked = bMaterials;

        CheckDoNotShowDialog = new CheckBox {Text = Localization.LocalizeString("Always use these settings.  Do not show this dialog again.", 21)};
        CheckDoNotShowDialog.Checked = bDoNotShowDialog;
        
        var layout = new TableLayout
        {
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow
            {

              Cells = { 
                new TableLayout
                {
                  Spacing = new Size(5, 0),
                  Rows =
                  {
                    new TableRow
                    {
                      Cells = { new Label { Text = Localization.LocalizeString("Output type:", 27), VerticalAlignment = VerticalAlignment.Stretch }, RadioAscii }
                    }
                  }
                }
              }
            },
            null,
            new TableRow { Cells = { CheckDoubles } },
            new TableRow { Cells = { CheckNormals } },
            new TableRow { Cells = { CheckColors} },
            new TableRow { Cells = { CheckMaterial } },
            null,
            null,
            new TableRow { Cells = { CheckDoNotShowDialog } }
          }
        };

        DefaultButton = new Button { Text = Localization.LocalizeString("OK", 22)};
        DefaultButton.Click += (sender, e) =>
        {
          Close(Result.Success);
        };

        AbortButton = new Button { Text = Localization.LocalizeString("Cancel", 23)};
        AbortButton.Click += (sender, e) =>
        {
          Close(Result.Cancel);
        };

        var helpButton = new Button { Text = Localization.LocalizeString("Help", 24)};
        helpButton.Click += (sender, e) =>
        {
          CallForHelp();
        };

        TableRow buttonRow;
        if (Rhino.Runtime.HostUtils.RunningOnOSX)
        {
          helpButton.Style = "mac-help";
          // help button on the left, dialog buttons on the right for OSX
          buttonRow = new TableRow(helpButton, null, null, AbortButton, DefaultButton);
        }
        else
        {
          // center buttons for Windows
          buttonRow = new TableRow(null, DefaultButton, AbortButton, helpButton, null);
        }

        Content = new TableLayout
        {
          Padding = 10,
          Spacing = new Size(5, 5),
          Rows =
          {
            layout,
            null,
            null,
            new TableLayout
            {
              Spacing = new Size(5, 5),
              Rows = { buttonRow }
            }
          }
        };
      }

      /// <summary>
      /// A relative help topic path that RhinoHelp.Show opens.
      /// </summary>
      public string HelpUrl { get { return "fileio/polygon_file_format_ply_import_export.htm"; } }
      private void CallForHelp()
      {
        RhinoHelp.Show(HelpUrl);
      }
    }
    private Result CommandLineUi()
    {
      // Each option click makes Get return GetResult.Option and updates its toggle in place.
      // AcceptNothing lets Enter end the prompt.
      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Set Export Options", 1));
      go.AcceptNothing(true);

      var str_no = Localization.LocalizeString("No", 5);
      var str_yes = Localization.LocalizeString("Yes", 6);
      
      // An OptionToggle shows its first label when false and its second label when true, so
      // CurrentValue true means ASCII, which matches the meaning of the "ExportASCII" key.
      var asciiToggle = new OptionToggle(Settings.GetBool("ExportASCII", true), Localization.LocalizeString("Binary", 2), Localization.LocalizeString("ASCII", 3));
      go.AddOptionToggle(Localization.LocalizeString("ExportType", 4), ref asciiToggle);

      OptionToggle doublesOption = null;
      //Non-ascii option
      if(!asciiToggle.CurrentValue)
      {
        doublesOption = new OptionToggle(Settings.GetBool("VertexesAsDoubles", false), str_no, str_yes);
        go.AddOptionToggle(Localization.LocalizeCommandOptionName("VertexesAsDoubles", 8), ref doublesOption);
      }

      var normalOption = new OptionToggle(Settings.GetBool("ExportNormals", true), str_no, str_yes);
      go.AddOptionToggle("ExportNormals", ref normalOption);
      
      var colorOption = new OptionToggle (Settings.GetBool("ExportColors", true), str_no, str_yes);
      go.AddOptionToggle(Localization.LocalizeString("ExportColors", 9), ref colorOption);
      
      var materialOption = new OptionToggle(Settings.GetBool("ExportMaterial", true), str_no, str_yes);
      go.AddOptionToggle(Localization.LocalizeString("ExportMaterial", 12), ref materialOption);

      // Seeding rc with Option makes the loop prompt at least once.
      var rc = GetResult.Option;
      while ( rc == GetResult.Option )
      {
        rc = go.Get();
      }
      // Only an explicit cancel discards the choices; any other ending result saves them.
      if ( GetResult.Cancel == rc )
        return Result.Cancel;

      Settings.SetBool("ExportASCII", asciiToggle.CurrentValue);
      Settings.SetBool("ExportNormals", normalOption.CurrentValue);
      Settings.SetBool("ExportColors", colorOption.CurrentValue);
      Settings.SetBool("ExportMaterial", materialOption.CurrentValue);

      // When the doubles option was never offered, the stored doubles setting is left unchanged.
      if (null != doublesOption)
        Settings.SetBool("VertexesAsDoubles", doublesOption.CurrentValue);

      return Result.Success;
    }


    /// <summary>
    /// bShowDialog selects the Eto dialog or the command-line prompt. When the dialog is chosen but
    /// suppressed by "DoNotShowDialog" outside a command, Ui returns Success without changing
    /// anything.
    /// </summary>
    public Result Ui(IntPtr parentHwnd, bool bShowDialog, bool bInCommand)
    {
      var rc = Result.Success;
      if (bShowDialog)
      {
        if (Settings.GetBool("DoNotShowDialog", false) == false || bInCommand)
        {
          var dialog = new ExportPlyDialog(Settings.GetBool("ExportASCII", true), Settings.GetBool("VertexesAsDoubles", false), Settings.GetBool("ExportNormals", true), Settings.GetBool("ExportColors", true), Settings.GetBool("ExportMaterial", true), Settings.GetBool("DoNotShowDialog", false));
          // A zero handle is replaced by Rhino's main window handle. If no Eto window can be
          // obtained from that handle, the main Eto window becomes the parent.
          if (parentHwnd == IntPtr.Zero)
            parentHwnd = RhinoApp.MainWindowHandle();
          var parent = PlatformServiceProvider.Service?.GetEtoWindow(parentHwnd);
          rc = dialog.ShowModal(parent ?? RhinoEtoApp.MainWindow);
          if (rc == Result.Success)
          {
            if (!bInCommand)
            {
              // Outside the options-button path the dialog appears only when the stored flag is
              // false, so in practice this fires when the user has just ticked "do not show".
              if (Settings.GetBool("DoNotShowDialog", false) != (dialog.CheckDoNotShowDialog.Checked ?? false))
              {
                new ExportPlyDisableDialogDialog().ShowModal(RhinoEtoApp.MainWindow);
              }
            }
            // SelectedIndex 0 is ASCII. Checked is a nullable bool, and a null state is stored as
            // false.
            Settings.SetBool("ExportASCII", dialog.RadioAscii.SelectedIndex == 0);
            Settings.SetBool("VertexesAsDoubles", dialog.CheckDoubles.Checked ?? false);
            Settings.SetBool("ExportNormals", dialog.CheckNormals.Checked ?? false);
            Settings.SetBool("ExportColors", dialog.CheckColors.Checked ?? false);
            Settings.SetBool("ExportMaterial", dialog.CheckMaterial.Checked ?? false);
            Settings.SetBool("DoNotShowDialog", dialog.CheckDoNotShowDialog.Checked ?? false);
          }
        }
      }
      else
      {
        rc = CommandLineUi();
      }
      return rc;
    }

    protected override void ResetMessageBoxes()
    {
      // Clearing the flag makes the export dialog appear again on the next export.
      Settings.SetBool("DoNotShowDialog", false);
    }
  }
}
