/*
 * Imports OBJ files into Rhino. The plug-in registers the obj extension, and each read first
 * gathers import options, then passes the file and a FileObjReadOptions built from those options
 * to FileObj.Read. Options come from a command-line option loop when the read is in batch mode, or
 * from a modal Eto dialog when a command asks for it or the ShowOptionsDialog setting is on. Every
 * option except MorphTargetOnly is kept in the plug-in's persistent Settings; MorphTargetOnly
 * lives only in memory. The dialog and the command-line loop reach those values through the static
 * Instance, so the plug-in must be constructed before either one runs.
 */
using System;

using Eto.Drawing;
using Eto.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;

namespace Import_OBJ
{
  public class ImportObjPlugIn : FileImportPlugIn
  {       
    /// <summary>
    /// Chooses how options are gathered. A scripted call always uses the command line. Otherwise
    /// the dialog appears when called from a command or when ShowOptionsDialog is on. With neither,
    /// it returns Success without asking, so the read uses the stored settings. ReadFile passes
    /// only BatchMode, so bInCommand is false on that path.
    /// </summary>
    public Result RunUi(bool bScripted=false, bool bInCommand=false)
    {
      if (bScripted)
      {
        return RunCommandLine();
      }
      if (bInCommand || Instance.ShowOptionsDialog)
      {
        return RunDialog(IntPtr.Zero, bInCommand);
      }
      return Result.Success;
    }
    /// <summary>
    /// A zero handle falls back to Rhino's main window. If no Eto window can be resolved for the
    /// handle, the main Eto window owns the modal dialog instead.
    /// </summary>
    Result RunDialog(IntPtr parentHwnd, bool bInCommand=false)
    {
      var dlg = new ImportObjDialog();
      if (parentHwnd == IntPtr.Zero)
        parentHwnd = RhinoApp.MainWindowHandle();
      Eto.Forms.Window parent = Rhino.UI.Runtime.PlatformServiceProvider.Service?.GetEtoWindow(parentHwnd);
      dlg.RestorePosition();
      var rc = dlg.ShowDlg(parent??RhinoEtoApp.MainWindow);
      // rc is Success only after OK, because the dialog starts with Cancel. So this warning
      // appears only when OK was pressed with the do-not-show box checked, outside a command.
      if (rc == Result.Success && !bInCommand && !Instance.ShowOptionsDialog)
      {
        Dialogs.ShowMessage(
          Localization.LocalizeString("The Import OBJ options dialog has been turned off.\nTo edit Import OBJ options use the Options button on the Import dialog.", 1),
          Localization.LocalizeString("Import OBJ", 2), ShowMessageButton.OK, ShowMessageIcon.Warning);
      }
      return rc;
    }
  
    /// <summary>
    /// Runs a GetOption loop that rebuilds the option list on each pass. Each pick is written
    /// straight to the settings. The loop ends on any result other than an option pick, such as
    /// Enter or Escape, and the method then returns Success.
    /// </summary>
    static Result RunCommandLine()
    {
      // Setup LocalizeStringPairs
      var obj_as_nothing = Localization.LocalizeCommandOptionValue("Nothing", 29);
      var obj_as_layers = Localization.LocalizeCommandOptionValue("Layers", 30);
      var obj_as_groups = Localization.LocalizeCommandOptionValue("Groups", 31);
      var obj_as_object_names = Localization.LocalizeCommandOptionValue("ObjectNames", 32);

      // Each toggle starts from its stored value. AddOptionToggle takes it by ref, so after a pick
      // its CurrentValue holds the user's choice, which the branches below copy back to the
      // settings.
      var p_objects = new OptionToggle(Instance.UseObjObjects, Localization.LocalizeCommandOptionValue("No", 33), Localization.LocalizeCommandOptionValue("Yes", 34));
      var p_ignore_textures = new OptionToggle(Instance.IgnoreTextures, Localization.LocalizeCommandOptionValue("No", 35), Localization.LocalizeCommandOptionValue("Yes", 36));
      var p_map_yto_z = new OptionToggle(Instance.MapYtoZ, Localization.LocalizeCommandOptionValue("No", 37), Localization.LocalizeCommandOptionValue("Yes", 38));
      var p_morph_target = new OptionToggle(Instance.MorphTargetOnly, Localization.LocalizeCommandOptionValue("No", 39), Localization.LocalizeCommandOptionValue("Yes", 40));
      var p_reverse_groups = new OptionToggle(Instance.ReverseGroupOrder, Localization.LocalizeCommandOptionValue("No", 41), Localization.LocalizeCommandOptionValue("Yes", 42));
      var p_split32 = new OptionToggle(Instance.Split32BitTextures, Localization.LocalizeCommandOptionValue("No", 43), Localization.LocalizeCommandOptionValue("Yes", 44));

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose OBJ option", 21));
      // Lets Enter return GetResult.Nothing and end the loop instead of demanding a choice.
      go.AcceptNothing(true);

      // Seeded with Option so the loop body runs at least once.
      GetResult getRc = GetResult.Option;
      while (GetResult.Option == getRc)
      {
        // Reset on every pass, so that when the objects toggle is not added, its branch cannot
        // match an index left over from an earlier pass.
        int imp_objects = -1;
        // Clearing and re-adding the options each pass refreshes the list's current index. It also
        // shows or hides the objects toggle after UseObjGroupsAs changes.
        go.ClearCommandOptions();
        int imp_groups_as = go.AddOptionList(Localization.LocalizeCommandOptionName("ImportObjGroupsAs", 22), new []{obj_as_nothing, obj_as_layers, obj_as_groups, obj_as_object_names}, (int)Instance.UseObjGroupsAs);
        // The ImportObjObjects toggle is offered only while groups are not being imported as
        // ObjGroupsAsObjects.
        if (FileObjReadOptions.UseObjGsAs.ObjGroupsAsObjects != Instance.UseObjGroupsAs)
          imp_objects = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ImportObjObjects", 23), ref p_objects);
        int ignore_tex = go.AddOptionToggle(Localization.LocalizeCommandOptionName("IgnoreTextures", 24), ref p_ignore_textures);
        int map_yz = go.AddOptionToggle(Localization.LocalizeCommandOptionName("MapYtoZ", 25), ref p_map_yto_z);
        int morph = go.AddOptionToggle(Localization.LocalizeCommandOptionName("MorphTargetOnly", 26), ref p_morph_target);
        int reverse_groups = go.AddOptionToggle(Localization.LocalizeCommandOptionName("ReverseGroupOrder", 27), ref p_reverse_groups );
        int split32 = go.AddOptionToggle(Localization.LocalizeCommandOptionName("Split32BitTextures", 28), ref p_split32);

        getRc = go.Get();
        if (GetResult.Option == getRc)
        {
          var result = go.Option();
          if (imp_groups_as == result.Index)
          {
            Instance.UseObjGroupsAs = (FileObjReadOptions.UseObjGsAs)result.CurrentListOptionIndex;
          }
          else if (imp_objects == result.Index)
          {
            Instance.UseObjObjects = p_objects.CurrentValue;
          }
          else if (ignore_tex == result.Index)
          {
            Instance.IgnoreTextures = p_ignore_textures.CurrentValue;
          }
          else if (map_yz == result.Index)
          {
            Instance.MapYtoZ = p_map_yto_z.CurrentValue;
          }
          else if (morph == result.Index)
          {
            Instance.MorphTargetOnly = p_morph_target.CurrentValue;
          }
          else if (reverse_groups == result.Index)
          {
            Instance.ReverseGroupOrder = p_reverse_groups.CurrentValue;
          }
          else if (split32 == result.Index)
          {
            Instance.Split32BitTextures = p_split32.CurrentValue;
          }
        }
      }
      return Result.Success;
    }

    /// <summary>
    /// Publishes this object as Instance for the nested dialog and the static RunCommandLine.
    /// Instance stays null until this runs.
    /// </summary>
    public ImportObjPlugIn()
    {
      Instance = this;
    }

    public static ImportObjPlugIn Instance
    {
      get; private set;
    }

    protected override FileTypeList AddFileTypes(FileReadOptions options)
    {
      var rc = new FileTypeList();
      rc.AddFileType("OBJ (*.obj)", "obj", true);
      return rc;
    }

    /// <summary>
    /// Opens the dialog for the given parent handle with bInCommand false, so the turned-off
    /// warning can still appear after OK.
    /// </summary>
    protected override void DisplayOptionsDialog(IntPtr parent, string description, string extension)
    {
      RunDialog(parent, false);
    }

    public bool ShowOptionsDialog
    {
      // Defaults to true when nothing is stored, so the dialog shows until a user turns it off.
      get { return Settings.GetBool("ShowOptionsDialog", true); }
      set { Settings.SetBool("ShowOptionsDialog", value); }
    }

    protected override void ResetMessageBoxes()
    {
      // Writes true back, so a user who chose not to see the dialog gets it again.
      Settings.SetBool("ShowOptionsDialog", true);
    }

    public FileObjReadOptions.UseObjGsAs UseObjGroupsAs
    {
      // Defaults to ObjGroupsAsObjects. The stored integer is cast back to the enum without a
      // range check.
      get { return (FileObjReadOptions.UseObjGsAs)Settings.GetInteger("UseObjGroupsAs", (int)FileObjReadOptions.UseObjGsAs.ObjGroupsAsObjects); }
      set { Settings.SetInteger("UseObjGroupsAs", (int)value); }
    }

    public bool UseObjObjects
    {
      get { return Settings.GetBool("UseObjObjects", false); }
      set { Settings.SetBool("UseObjObjects", value); }
    }

    public bool MapYtoZ
    {
      get { return Settings.GetBool("MapYtoZ", false); }
      set { Settings.SetBool("MapYtoZ", value); }
    }

    /// <summary>
    /// Unlike its neighbours, this is not stored in Settings, so it starts false each time the
    /// plug-in is constructed and does not persist.
    /// </summary>
    public bool MorphTargetOnly { get; set; }

    public bool ReverseGroupOrder
    {
      get { return Settings.GetBool("ReverseGroupOrder", false); }
      set { Settings.SetBool("ReverseGroupOrder", value); }
    }

    public bool IgnoreTextures
    {
      get { return Settings.GetBool("IgnoreTextures", false); }
      set { Settings.SetBool("IgnoreTextures", value); }
    }

    /// <summary>
    /// There is no dialog or command-line control for this. It is only read into GetOptions, with a
    /// default of true.
    /// </summary>
    public bool DisplayColorFromObjMaterial
    {
      get { return Settings.GetBool("DisplayColorFromObjMaterial", true); }
      set { Settings.SetBool("DisplayColorFromObjMaterial", value); }
    }

    public bool Split32BitTextures
    {
      // The key uses a lowercase b, here and in the setter. Both must stay identical or a saved
      // value is never read back.
      get { return Settings.GetBool("Split32bitTextures",false); }
      set { Settings.SetBool("Split32bitTextures", value); }
    }
    
    /// <summary>
    /// Copies the current settings into a snapshot built on the host's options. ReadFile calls it
    /// only after RunUi, so edits made in the dialog or on the command line take effect for this
    /// read.
    /// </summary>
    FileObjReadOptions GetOptions(FileReadOptions options)
    {
      return new FileObjReadOptions(options)
      {
        UseObjGroupsAs = UseObjGroupsAs,
        UseObjObjects = UseObjObjects,
        MapYtoZ = MapYtoZ,
        MorphTargetOnly = MorphTargetOnly,
        ReverseGroupOrder = ReverseGroupOrder,
        IgnoreTextures = IgnoreTextures,
        DisplayColorFromObjMaterial = DisplayColorFromObjMaterial,
        Split32BitTextures = Split32BitTextures
      };
    }

    /// <summary>
    /// Options are gathered before the file is opened. Any non-Success result, such as a cancelled
    /// dialog, makes the read return false without calling FileObj.Read.
    /// </summary>
    protected override bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options)
    {
      if (Result.Success != RunUi(options.BatchMode))
        return false;
      return FileObj.Read(filename, doc, GetOptions(options));
    }

    /// <summary>
    /// Fills its controls from the plug-in's current values. Settings are written back only through
    /// OK; Cancel or closing the window leaves them untouched and yields Result.Cancel.
    /// </summary>
    class ImportObjDialog : Dialog<Result>, IHelp
    {
      public string HelpUrl { get { return "fileio/wavefront_obj_import_export.htm"; } }

      public Result ShowDlg(Control owner)
      {
        return ShowModal(owner);
      }
  
      public ImportObjDialog()
      {
        Title = string.Format(Localization.LocalizeString("OBJ Import Options", 3));
        Resizable = false;
        Result = Result.Cancel;
  
        m_use_obj_groups_as = new RadioButtonList { Orientation = Orientation.Vertical };
        m_use_obj_groups_as.Items.Add(Localization.LocalizeString("Nothing", 4));
        m_use_obj_groups_as.Items.Add(Localization.LocalizeString("Layers", 5));
        m_use_obj_groups_as.Items.Add(Localization.LocalizeString("Groups", 6));
        m_use_obj_groups_as.Items.Add(Localization.LocalizeString("Object names", 7));
        // Same enum-to-position mapping as the command line: the item order must follow the enum's
        // numbering.
        m_use_obj_groups_as.SelectedIndex = (int) ImportObjPlugIn.Instance.UseObjGroupsAs;
  
        m_use_obj_objects = new CheckBox {Text = Localization.LocalizeString("Import OBJ objects", 8), Checked = ImportObjPlugIn.Instance.UseObjObjects};
  
        var GroupsLayout = new TableLayout
        {
          Rows =
            {
              new TableLayout
              {
                Spacing = new Size(5,0),
                Rows =
                {
                  new TableRow(
                    new TableCell(new Label {Text = Localization.LocalizeString("Import OBJ groups as:", 9), VerticalAlignment = VerticalAlignment.Stretch}),
                    m_use_obj_groups_as )
                }
              },
              m_use_obj_objects
            }
        };
  
        m_morph_target_only = new CheckBox {Text = Localization.LocalizeString("Import as morph target only", 10), Checked = ImportObjPlugIn.Instance.MorphTargetOnly};
        // Fires on every change, including the programmatic uncheck in MorphTargetChanged. That
        // re-entry sees Checked false and does nothing, so it does not loop.
        m_morph_target_only.CheckedChanged += (sender, e) => { MorphTargetChanged(); };
        m_reverse_group_order = new CheckBox {Text = Localization.LocalizeString("Reverse group order", 11), Checked = ImportObjPlugIn.Instance.ReverseGroupOrder};
        m_ignore_textures = new CheckBox {Text = Localization.LocalizeString("Ignore textures", 12), Checked = ImportObjPlugIn.Instance.IgnoreTextures};
        m_map_yto_z = new CheckBox {Text = Localization.LocalizeString("Map OBJ Y to Rhino Z", 13), Checked = ImportObjPlugIn.Instance.MapYtoZ};
        m_split32_bit_textures = new CheckBox {Text = Localization.LocalizeString("Split 32-bit textures into separate files", 14), Checked = ImportObjPlugIn.Instance.Split32BitTextures};
  
        TableLayout MeshLayout = new TableLayout(){
          Padding = new Padding(0,5,0,0),
          Rows =
          {
            m_morph_target_only,
            m_reverse_group_order,
            m_ignore_textures,
            m_map_yto_z,
            m_split32_bit_textures
          }
        };
  
        var ok_text = Localization.LocalizeString("OK", 15);
        DefaultButton = new Button{Text = ok_text};
        DefaultButton.Click += (sender, e) => { OnOk(Result.Success); };
        AbortButton = new Button{Text = Localization.LocalizeString("Cancel", 16)};
        AbortButton.Click += (sender, e) => { Close(Result.Cancel); };
        var help_button = new Button {Text = Localization.LocalizeString("Help", 17)};
        help_button.Click += (sender, e) => { CallForHelp(); };
        // On macOS, Help gets the mac-help style and the row reads Help, spacer, Cancel, OK.
        // Elsewhere, OK, Cancel and Help sit between two null spacers.
        if (HostUtils.RunningOnOSX)
          help_button.Style = "mac-help";
  
        m_do_not_display_this_dialog_check = new CheckBox{Text = Localization.LocalizeString("Always use these settings. Do not show this dialog again.", 18), Checked = !ImportObjPlugIn.Instance.ShowOptionsDialog};
        var buttonRow = HostUtils.RunningOnOSX ?
          new TableRow(help_button, null, AbortButton, DefaultButton)
          : new TableRow(null, DefaultButton, AbortButton, help_button, null);
        var ButtonsLayout = new TableLayout(){
          Spacing = new Size(5,5),
          Rows = { buttonRow }
        };
  
        Content = new TableLayout(){
          Padding = new Padding(10),
          Spacing = new Size(5,10),
          Rows =
          {
            GroupsLayout,
            MeshLayout,
            null, // Space
            m_do_not_display_this_dialog_check,
            ButtonsLayout
          }
        };
      }
  
      void CallForHelp()
      {
        RhinoHelp.Show(HelpUrl);
      }

      /// <summary>
      /// Warns only when the box has just been checked. Choosing Cancel in the warning unchecks it
      /// again, so the option cannot be enabled without the user confirming.
      /// </summary>
      void MorphTargetChanged()
      {
        if (true == m_morph_target_only.Checked)
        {
          string msg = Localization.LocalizeString("Checking the \"Import As Morph Target\" checkbox will import an entire OBJ file as a single mesh. It ignores grouping, texture coordinates and normals included in the file.\n\n", 19);
          msg += Localization.LocalizeString("It's sole purpose is to maintain the vertex and face counts and orders. If your ultimate goal is not to re-export the mesh as a morph target you'll be a lot happier unchecking that checkbox.", 45);
          if (ShowMessageResult.Cancel == Dialogs.ShowMessage(msg, Localization.LocalizeString("Import as Morph Target Warning", 20), ShowMessageButton.OKCancel, ShowMessageIcon.Warning))
          {
            m_morph_target_only.Checked = false;
          }
        }
      }
  
  
      /// <summary>
      /// Saves the window position and all settings before closing with the given result. The
      /// Cancel button calls Close directly, so it skips both.
      /// </summary>
      void OnOk(Result result)
      {
        this.SavePosition();
        SaveSettings();
        Close(result);
      }
  
      void SaveSettings()
      {
        ImportObjPlugIn.Instance.ShowOptionsDialog = (false == m_do_not_display_this_dialog_check.Checked);
        ImportObjPlugIn.Instance.UseObjGroupsAs = (FileObjReadOptions.UseObjGsAs)m_use_obj_groups_as.SelectedIndex;
        ImportObjPlugIn.Instance.UseObjObjects = (true == m_use_obj_objects.Checked);
        ImportObjPlugIn.Instance.MorphTargetOnly = (true == m_morph_target_only.Checked);
        ImportObjPlugIn.Instance.ReverseGroupOrder = (true == m_reverse_group_order.Checked);
        ImportObjPlugIn.Instance.IgnoreTextures = (true == m_ignore_textures.Checked);
        ImportObjPlugIn.Instance.MapYtoZ = (true == m_map_yto_z.Checked);
        ImportObjPlugIn.Instance.Split32BitTextures = (true == m_split32_bit_textures.Checked);
      }

      readonly RadioButtonList m_use_obj_groups_as;
      readonly CheckBox m_use_obj_objects;
      readonly CheckBox m_morph_target_only;
      readonly CheckBox m_reverse_group_order;
      readonly CheckBox m_ignore_textures;
      readonly CheckBox m_map_yto_z;
      readonly CheckBox m_split32_bit_textures;
      readonly CheckBox m_do_not_display_this_dialog_check;
    }
  }
}
