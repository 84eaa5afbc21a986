/*
 * Runs the Toolbar command. Interactive runs open the Toolbars options page. Other runs lead the
 * user through nested command-line menus that manage RUI collections, toolbar groups and toolbars.
 * RunScript is the top menu and dispatches to RunCollectionScript, RunGroupScript or
 * RunToolBarScript. The group and toolbar menus first resolve an open collection with
 * GetRuiFileName, then a group or toolbar with GetToolBarGroup or GetToolBar. Each menu loops
 * while the last Result is Success, so a cancel in any nested prompt ends every enclosing loop,
 * while Enter leaves only the current menu. Changes go through RuiEnvironment.FileCollection and
 * the chosen file's tables.
 */
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;


using RhinoWindows.Controls;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;

namespace Toolbars.Commands
{
  /// <summary>
  /// The fixed Guid gives the command a stable identity. The ScriptRunner style is what allows
  /// RunCommand to call RhinoApp.RunScript from inside the command.
  /// </summary>
  [System.Runtime.InteropServices.Guid("B801654d-5fc0-4e33-a7f2-f14612bda9ff")]
  [CommandStyle(Style.ScriptRunner)]
  public class CommandToolbar : Command
  {
    /// <summary>
    /// The identifier GetToolBarGroup looks up as its default group. When the lookup finds a group,
    /// that group's name becomes the prompt default, and Enter is accepted to choose it.
    /// </summary>
    static readonly Guid m_ToolBarGroupID = Guid.Empty;
    /// <summary>
    /// The identifier GetToolBar looks up as its default toolbar. It is used the same way as
    /// m_ToolBarGroupID, but for the toolbar prompt.
    /// </summary>
    static readonly Guid m_ToolBarID = Guid.Empty;

    public override string EnglishName {
      get { return LOC.COMMANDNAME("Toolbar"); }
    }

    /// <summary>
    /// Interactive runs only open the Toolbars options page and report Success whatever happens
    /// there. Any other run mode, such as a script or macro, gets the command-line menus from
    /// RunScript.
    /// </summary>
    protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, Rhino.Commands.RunMode mode) {
      if (mode == Rhino.Commands.RunMode.Interactive) {
        RhinoApp.RunScript("_NoEcho ! _OptionsPage _Toolbars", true);
        return Rhino.Commands.Result.Success;
      }
      return RunScript();
    }

    /// <summary>
    /// The top-level menu; being public and static, it can be invoked without a command instance.
    /// It returns Success when the user presses Enter here. Otherwise it returns the first
    /// non-Success Result from this prompt or from a nested menu.
    /// </summary>
    public static Rhino.Commands.Result RunScript()
    {
      // GetOption for Collection, Group, Toolbar
      Rhino.Input.Custom.GetOption go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose option", 3));
      // AcceptNothing makes Enter a normal way out of the menu rather than a failed prompt.
      go.AcceptNothing(true);
      int collection_option = go.AddOption(Localization.LocalizeCommandOptionName("Collection", 31));
      int group_option = go.AddOption(Localization.LocalizeCommandOptionName("Group", 32));
      int toolbar_option = go.AddOption(Localization.LocalizeCommandOptionName("Toolbar", 33));
      Rhino.Commands.Result rc = Rhino.Commands.Result.Success;
      // A nested menu that the user leaves with Enter returns Success, so control comes back to
      // this prompt. A cancel anywhere below ends this loop as well.
      while (rc == Rhino.Commands.Result.Success) {
        go.Get();
        rc = go.CommandResult();

        // Enter is tested before the option dispatch, so it leaves the loop with rc holding the
        // CommandResult just read.
        if (go.Result() == Rhino.Input.GetResult.Nothing) // User pressed Enter
          break;

        // Options are matched by the index AddOption returned, not by their localized text. The
        // same holds in every menu here.
        if (rc == Rhino.Commands.Result.Success && go.Result() == Rhino.Input.GetResult.Option) {
          CommandLineOption opt = go.Option();
          if (opt != null) {
            if (opt.Index == collection_option)
              rc = RunCollectionScript();
            else if (opt.Index == group_option)
              rc = RunGroupScript();
            else if (opt.Index == toolbar_option)
              rc = RunToolBarScript();
          }
        }
      }
      // The caller receives either the Enter exit's Result or the Result that broke the loop.
      return rc;
    }

    /// <summary>
    /// The collection menu. New and Open ask for a file path through RuiFile.GetRuiFileName. Close,
    /// Save and SaveAs ask for an already open collection through GetRuiFileName. CloseAll, SaveAll
    /// and List act on every open collection.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScript() {
      // GetOption for New, Open, Close, CloseAll, Save, SaveAs, SaveAll, List
      Rhino.Input.Custom.GetOption go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose collection option", 4));
      go.AcceptNothing(true);
      int new_option = go.AddOption(Localization.LocalizeCommandOptionName("New", 34));
      int open_option = go.AddOption(Localization.LocalizeCommandOptionName("Open", 35));
      int close_option = go.AddOption(Localization.LocalizeCommandOptionName("Close", 36));
      int closeall_option = go.AddOption(Localization.LocalizeCommandOptionName("CloseAll", 37));
      int save_option = go.AddOption(Localization.LocalizeCommandOptionName("Save", 38));
      int saveas_option = go.AddOption(Localization.LocalizeCommandOptionName("SaveAs", 39));
      int saveall_option = go.AddOption(Localization.LocalizeCommandOptionName("SaveAll", 40));
      int list_option = go.AddOption(Localization.LocalizeCommandOptionName("List", 41));
      Rhino.Commands.Result rc = Rhino.Commands.Result.Success;
      while (rc == Rhino.Commands.Result.Success)
      {
        go.Get();
        rc = go.CommandResult();

        if (go.Result() == Rhino.Input.GetResult.Nothing) // User pressed Enter
          break;

        if (rc == Rhino.Commands.Result.Success && go.Result() == Rhino.Input.GetResult.Option) {
          CommandLineOption opt = go.Option();
          if (opt != null) {
            if (opt.Index == new_option)
              rc = RunCollectionScriptNew();
            else if (opt.Index == open_option)
              rc = RunCollectionScriptOpen();
            else if (opt.Index == close_option)
              rc = RunCollectionScriptClose();
            else if (opt.Index == closeall_option)
              rc = RunCollectionScriptCloseAll();
            else if (opt.Index == save_option)
              rc = RunCollectionScriptSave();
            else if (opt.Index == saveas_option)
              rc = RunCollectionScriptSaveAs();
            else if (opt.Index == saveall_option)
              rc = RunCollectionScriptSaveAll();
            if (opt.Index == list_option)
              rc = RunCollectionScriptListOpt();
          }
        }
      }
      // Same contract as RunScript: Enter returns Success to the top menu, and anything else
      // propagates upward.
      return rc;
    }

    /// <summary>
    /// Creates an empty collection only when the chosen path is neither already open nor already on
    /// disk. Both refusals print a message but still return Success, so the collection menu stays
    /// open.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptNew() {
      string rui_filename;
      Rhino.Commands.Result rc = RuiFile.GetRuiFileName(false, null, false, string.Empty, out rui_filename);
      // A successful prompt that yields an empty name does nothing and still returns Success.
      if (rc == Rhino.Commands.Result.Success && !string.IsNullOrEmpty(rui_filename)) {
        RuiFile rui_file = RuiEnvironment.FileCollection.File(rui_filename);
        if (rui_file != null) {
          RhinoApp.WriteLine(Localization.LocalizeString("File is already open", 5));
          return rc;
        }
        // The open-collection check alone cannot catch a path that exists on disk but is not
        // loaded. This check refuses that case too, so NewFile is never pointed at an existing
        // file.
        if (File.Exists(rui_filename)) {
          RhinoApp.WriteLine(Localization.LocalizeString("File name already in use", 6));
          return rc;
        }
        // A negative index means NewFile failed. That is reported as a message but not turned into
        // a failure Result.
        int file_index = RuiEnvironment.FileCollection.NewFile(rui_filename, null);
        if (file_index < 0)
          RhinoApp.WriteLine(Localization.LocalizeString("Error creating new file", 7));
      }
      return rc;
    }

    /// <summary>
    /// The counterpart of New. It refuses a path that is already open and requires the file to
    /// exist before LoadFile is called.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptOpen() {
      string rui_filename;
      Rhino.Commands.Result rc = RuiFile.GetRuiFileName(true, null, false, string.Empty, out rui_filename);
      if (rc == Rhino.Commands.Result.Success && !string.IsNullOrEmpty(rui_filename)) {
        RuiFile rui_file = RuiEnvironment.FileCollection.File(rui_filename);
        if (rui_file != null) {
          RhinoApp.WriteLine(Localization.LocalizeString("File is already open", 8));
          return rc;
        }
        if (!File.Exists(rui_filename)) {
          RhinoApp.WriteLine(Localization.LocalizeString("File not found", 9));
          return rc;
        }
        // As with NewFile, a negative index from LoadFile is only reported, and rc stays Success.
        int file_index = RuiEnvironment.FileCollection.LoadFile(rui_filename, true, true, false);
        if (file_index < 0)
          RhinoApp.WriteLine(Localization.LocalizeString("Error reading file", 10));
      }
      return rc;
    }

    /// <summary>
    /// Closes one collection chosen by name.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptClose() {
      RuiFile rui_file;
      Rhino.Commands.Result rc = GetRuiFileName(out rui_file);
      if (rc != Rhino.Commands.Result.Success)
        return rc;
      // A null file with a Success Result means the user pressed Enter at the collection prompt,
      // so nothing is closed. Below, CloseFile takes a position, so the file's ID is mapped back
      // to its index first.
      if (rui_file == null)
        return rc;
      // close rui file
      RuiEnvironment.FileCollection.CloseFile(RuiEnvironment.FileCollection.FileIndex(rui_file.ID), false, true, false);
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Closes every open collection, walking from Count - 1 down to 0. If closing removes a file
    /// from the collection, the lower indices still to visit stay valid. With three files it closes
    /// index 2, then 1, then 0. An empty collection skips the loop.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptCloseAll() {
      // closeall rui files
      for (int i = RuiEnvironment.FileCollection.Count - 1; i >= 0; i--)
        RuiEnvironment.FileCollection.CloseFile(i, false, true, false);
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Saves the chosen collection under its current name. Enter at the collection prompt saves
    /// nothing and returns Success.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptSave() {
      RuiFile rui_file;
      Rhino.Commands.Result rc = GetRuiFileName(out rui_file);
      if (rc != Rhino.Commands.Result.Success)
        return rc;
      if (rui_file == null)
        return rc;
      // save rui file
      rui_file.SaveFile(true);
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Writes the chosen collection to a new path.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptSaveAs() {
      RuiFile rui_file;
      Rhino.Commands.Result rc = GetRuiFileName(out rui_file);
      if (rc != Rhino.Commands.Result.Success)
        return rc;
      if (rui_file == null)
        return rc;
      string new_filename;
      // The path prompt is seeded with the collection's current file name. The collection is
      // written only when a non-empty name comes back, and this prompt's Result is returned either
      // way.
      rc = RuiFile.GetRuiFileName(false, null, false, rui_file.FileName, out new_filename);
      if (rc == Rhino.Commands.Result.Success && !string.IsNullOrEmpty(new_filename))
        rui_file.SaveFile(new_filename, true);
      return rc;
    }

    /// <summary>
    /// Saves every open collection in place. The Count check only skips the loop when nothing is
    /// open.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptSaveAll() {
      if (RuiEnvironment.FileCollection.Count > 0) {
        foreach (RuiFile rui_file in RuiEnvironment.FileCollection)
          rui_file.SaveFile(true);
      }
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// Prints each open collection's alias and file path, tab-separated, to the command history. It
    /// prints a single message when none are open.
    /// </summary>
    static Rhino.Commands.Result RunCollectionScriptListOpt() {
      if (RuiEnvironment.FileCollection.Count > 0) {
        foreach (RuiFile rui_file in RuiEnvironment.FileCollection) {
          RhinoApp.WriteLine("----------------------------------------------");
          RhinoApp.WriteLine(Localization.LocalizeString("Currently open RUI files", 11));
          RhinoApp.WriteLine("\t" + rui_file.FileAlias + "\t" + rui_file.FileName);
          RhinoApp.WriteLine("----------------------------------------------");
        }
      } else {
        RhinoApp.WriteLine(Localization.LocalizeString("No open RUI files", 12));
      }
      return Rhino.Commands.Result.Success;
    }

    /// <summary>
    /// The toolbar menu, bound to one collection chosen first. Enter at the collection prompt
    /// returns Success without showing the menu. Show, Delete, Toggle and PopUp each ask for a
    /// toolbar with GetToolBar before acting, while New only needs the collection.
    /// </summary>
    static Rhino.Commands.Result RunToolBarScript() {
      RuiFile rui_file;
      Rhino.Commands.Result rc = GetRuiFileName(out rui_file);
      if (rc != Rhino.Commands.Result.Success)
        return rc;
      if (rui_file == null)
        return rc;

      // GetOption for New, Delete, Show, Toggle, PopUp
      Rhino.Input.Custom.GetOption go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose toolbar option", 13));
      go.AcceptNothing(true);
      int new_option = go.AddOption(Localization.LocalizeCommandOptionName("New", 42));
      int delete_option = go.AddOption(Localization.LocalizeCommandOptionName("Delete", 43));
      int show_option = go.AddOption(Localization.LocalizeCommandOptionName("Show", 44));
      int toggle_option = go.AddOption(Localization.LocalizeCommandOptionName("Toggle", 45));
      int popup_option = go.AddOption(Localization.LocalizeCommandOptionName("PopUp", 46));
      // rc is still Success from GetRuiFileName here, so the menu loop always starts once a
      // collection was found.
      while (rc == Rhino.Commands.Result.Success) {
        go.Get();
        rc = go.CommandResult();

        if (go.Result() == Rhino.Input.GetResult.Nothing) // User pressed Enter
          break;

        if (rc == Rhino.Commands.Result.Success && go.Result() == Rhino.Input.GetResult.Option) {
          CommandLineOption opt = go.Option();
          if (opt != null) {
            if (opt.Index == show_option || opt.Index == delete_option
              || opt.Index == toggle_option || opt.Index == popup_option) {
                ToolBar toolbar;
                // If the toolbar prompt is cancelled, rc carries that Result, no action runs, and
                // the menu loop ends.
                rc = GetToolBar(rui_file, out toolbar);
                if (rc == Rhino.Commands.Result.Success) {
                  if (opt.Index == show_option)
                    rc = RunToolBarScriptShow(toolbar);
                  else if (opt.Index == toggle_option) {
                    // Toggle calls TearOffToolBar directly to get the group hosting this toolbar,
                    // unlike Show, which first asks TearOffToolBarExists. It flips that group's
                    // Visible flag only when a group comes back.
                    var tool_bar_group = rui_file.ToolBarGroups.TearOffToolBar(toolbar.ID);
                    if (tool_bar_group != null) {
                      tool_bar_group.Visible = !tool_bar_group.Visible;
                      // The layout is recalculated after every visibility change in this class so
                      // the docked and floating bars reflect the new state.
                      DockBar.RecalcRhinoLayout();
                    }
                  }
                  else if (opt.Index == popup_option)
                    toolbar.PopUpToolBar(ToolBar.PopUpToolBarJustification.Center, Cursor.Position, null, null);
                  else if (opt.Index == delete_option)
                    RhinoApp.WriteLine(rui_file.ToolBars.DeleteItem(toolbar.ID) ? Localization.LocalizeString("Toolbar deleted", 14) : Localization.LocalizeString("Unable to delete toolbar", 15));
                }
            } else if (opt.Index == new_option)
              rc = RunToolBarScriptNew(rui_file);
          }
        }
      }
      // Returns Success after Enter, or the first failing Result from the toolbar or option
      // prompts.
      return rc;
    }

    /// <summary>
    /// Creates a toolbar in the given collection.
    /// </summary>
    static Rhino.Commands.Result RunToolBarScriptNew(RuiFile file) {
      Rhino.Input.Custom.GetString gs = new GetString();
      gs.SetCommandPrompt("New toolbar name");
      gs.Get();
      if (gs.CommandResult() == Rhino.Commands.Result.Success) {
        string toolbar_name = gs.StringResult();
        // A name already used by a toolbar in this file is refused with a message. Otherwise the
        // toolbar gets a fresh ID and a name from NewItemName on the group table, and is added to
        // the file.
        if (file.ToolBars.IndexOf(toolbar_name) >= 0)
          RhinoApp.WriteLine(Localization.LocalizeString("Name is currently in use, choose a different name", 16));
        else {
          ToolBar toolbar = new ToolBar();
          // The ID is what Toggle, Show and Delete later use to address this toolbar, so it is
          // created before the toolbar is added.
          toolbar.CreateID();
          toolbar.TextString = file.ToolBarGroups.NewItemName(toolbar_name);
          file.ToolBars.AddItem(toolbar);
        }
      }
      // Returns the name prompt's Result, so cancelling the name also ends the toolbar menu, while
      // a refused duplicate returns Success.
      return gs.CommandResult();
    }

    /// <summary>
    /// Asks Yes or No before setting a toolbar's visibility.
    /// </summary>
    static Rhino.Commands.Result RunToolBarScriptShow(ToolBar toolbar) {
      Rhino.Input.Custom.GetOption go = new GetOption();
      go.SetCommandPrompt(string.Format(Localization.LocalizeString("Show toolbar \"{0}\"?", 17), toolbar.TextString));
      go.AcceptNothing(true);
      // If this toolbar is already torn off, the current visible state of the toolbar is the default
      var tool_bar_group = toolbar.File.ToolBarGroups.TearOffToolBarExists(toolbar.ID);
      // The default is Yes only when a tear-off group already exists and is visible. A toolbar
      // without a tear-off group defaults to No.
      if (tool_bar_group != null && tool_bar_group.Visible)
        go.SetDefaultString(Localization.LocalizeString("Yes", 18));
      else
        go.SetDefaultString(Localization.LocalizeString("No", 19));
        
      int show_option = go.AddOption(Localization.LocalizeCommandOptionName("Yes", 47));
      go.AddOption(Localization.LocalizeCommandOptionName("No", 48));
      go.Get();
      
      // Only an explicit Yes or No option changes anything. Enter accepts the default text and
      // leaves visibility as it is.
      if (go.CommandResult() == Rhino.Commands.Result.Success && go.Result() == Rhino.Input.GetResult.Option && go.Option() != null) {
        // TearOffToolBar is called only after an answer is given, and only when
        // TearOffToolBarExists found no group, so merely asking never calls it.
        if(tool_bar_group==null)
          tool_bar_group = toolbar.File.ToolBarGroups.TearOffToolBar(toolbar.ID);
        if (tool_bar_group != null) {
          // Yes sets Visible to true. No, the only other option, sets it to false.
          tool_bar_group.Visible = (go.Option().Index == show_option);
          DockBar.RecalcRhinoLayout();
        }
      }
      return go.CommandResult();
    }

    /// <summary>
    /// The toolbar-group menu, following the same flow as the toolbar menu. Show, Delete, Toggle
    /// and PopUp first resolve a group with GetToolBarGroup. Toggle flips the group's own Visible
    /// flag rather than going through a tear-off group.
    /// </summary>
    static Rhino.Commands.Result RunGroupScript() {
      RuiFile rui_file;
      Rhino.Commands.Result rc = GetRuiFileName(out rui_file);
      if (rc != Rhino.Commands.Result.Success)
        return rc;
      if (rui_file == null)
        return rc;

      // GetOption for New, Delete, Show, Toggle, PopUp
      Rhino.Input.Custom.GetOption go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose group option", 20));
      go.AcceptNothing(true);
      int new_option = go.AddOption(Localization.LocalizeCommandOptionName("New", 49));
      int delete_option = go.AddOption(Localization.LocalizeCommandOptionName("Delete", 50));
      int show_option = go.AddOption(Localization.LocalizeCommandOptionName("Show", 51));
      int show2_option = go.AddOption(Localization.LocalizeCommandOptionName("Show", 479));
      int toggle_option = go.AddOption(Localization.LocalizeCommandOptionName("Toggle", 52));
      int popup_option = go.AddOption(Localization.LocalizeCommandOptionName("PopUp", 53));
      while (rc == Rhino.Commands.Result.Success)
      {
        go.Get();
        rc = go.CommandResult();

        if (go.Result() == Rhino.Input.GetResult.Nothing) // User pressed Enter
          break;

        if (rc == Rhino.Commands.Result.Success && go.Result() == Rhino.Input.GetResult.Option) {
          CommandLineOption opt = go.Option();
          if (opt != null) {
            if (opt.Index == show_option || opt.Index == show2_option || opt.Index == delete_option
              || opt.Index == toggle_option || opt.Index == popup_option) {
                ToolBarGroup group;
                rc = GetToolBarGroup(rui_file, out group);
                if (rc == Rhino.Commands.Result.Success) {
                  if (opt.Index == show_option)
                    rc = RunGroupScriptShow(group);
                  else if (opt.Index == toggle_option) {
                    group.Visible = !group.Visible;
                    DockBar.RecalcRhinoLayout();
                  }
                  else if (opt.Index == popup_option) {
                    // A group with exactly one non-null toolbar pops up that toolbar alone. A
                    // group with two or more pops up as a whole. Either way it appears centred on
                    // the current mouse position, and an empty group does nothing.
                    if (group.Count == 1 && group.ItemFrom(0) != null && group.ItemFrom(0).ToolBar() != null)
                      group.ItemFrom(0).ToolBar().PopUpToolBar(ToolBar.PopUpToolBarJustification.Center, Cursor.Position, null, null);
                    else if (group.Count > 1)
                      group.PopUpToolBarGroup(ToolBar.PopUpToolBarJustification.Center, Cursor.Position, null);
                  } else if (opt.Index == delete_option) {
                    // As with toolbars, the delete outcome only picks the message, and the menu
                    // continues.
                    RhinoApp.WriteLine(rui_file.ToolBarGroups.DeleteItem(group.ID) ? Localization.LocalizeString("Group deleted", 21) : Localization.LocalizeString("Unable to delete group", 22));
                  }
                }
            } else if (opt.Index == new_option)
              rc = RunGroupScriptNew(rui_file);
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Creates a group in the given collection.
    /// </summary>
    static Rhino.Commands.Result RunGroupScriptNew(RuiFile file) {
      Rhino.Input.Custom.GetString gs = new GetString();
      gs.SetCommandPrompt("New toolbar group name");
      gs.Get();
      if (gs.CommandResult() == Rhino.Commands.Result.Success) {
        string group_name = gs.StringResult();
        // Duplicate names are refused with a message. A new group is created visible and floating,
        // added to the table, read back by the index AddItem returned, and given a dock bar. A
        // negative index skips the dock bar.
        if (file.ToolBarGroups.IndexOf(group_name) >= 0)
          RhinoApp.WriteLine(Localization.LocalizeString("Name is currently in use, choose a different name", 23));
        else {
          ToolBarGroup group = new ToolBarGroup();
          group.CreateID();
          group.TextString = file.ToolBarGroups.NewItemName(group_name);
          group.Visible = true;
          group.IsFloating = true;
          int group_index = file.ToolBarGroups.AddItem(group);
          if (group_index >= 0) {
            group = file.ToolBarGroups.ItemFrom(group_index);
            if (group != null)
              group.CreateDockBar();
          }
        }
      }
      // Returns the name prompt's Result, so a cancel ends the group menu and a refused duplicate
      // does not.
      return gs.CommandResult();
    }

    /// <summary>
    /// Asks Yes or No for a group. The default reflects the group's current Visible flag, and only
    /// an explicit option changes it, followed by a layout recalculation.
    /// </summary>
    static Rhino.Commands.Result RunGroupScriptShow(ToolBarGroup group) {
      Rhino.Input.Custom.GetOption go = new GetOption();
      go.SetCommandPrompt(string.Format(Localization.LocalizeString("Show toolbar group \"{0}\"?", 24), group.TextString));
      go.AcceptNothing(true);
      go.SetDefaultString(group.Visible ? Localization.LocalizeString("Yes", 25) : Localization.LocalizeString("No", 26));
      int show_option = go.AddOption(Localization.LocalizeCommandOptionName("Yes", 54));
      go.AddOption(Localization.LocalizeCommandOptionName("No", 55));
      go.Get();
      if (go.CommandResult() == Rhino.Commands.Result.Success && go.Result() == Rhino.Input.GetResult.Option && go.Option() != null) {
        group.Visible = (go.Option().Index == show_option);
        DockBar.RecalcRhinoLayout();
      }
      return go.CommandResult();
    }

    /// <summary>
    /// Keeps prompting until the typed text matches an open collection, the user presses Enter
    /// (fileOut stays null and the Result is Success), or the prompt is cancelled. Text matches a
    /// collection when, ignoring case, it equals the collection's full path, its alias, its file
    /// name, or its file name without extension. When none match, a _tb variant of the text is
    /// tried the same four ways.
    /// </summary>
    static Rhino.Commands.Result GetRuiFileName(out RuiFile fileOut) {
      fileOut = null;
      Rhino.Input.Custom.GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Collection name", 74));
      gs.AcceptNothing(true);
      Rhino.Commands.Result rc = Rhino.Commands.Result.Success;
      while (fileOut == null && rc == Rhino.Commands.Result.Success) {
        gs.Get();
        rc = gs.CommandResult();

        if (gs.Result() == Rhino.Input.GetResult.Nothing) // User pressed Enter
          break;

        if (rc == Rhino.Commands.Result.Success) {
          string file_string = gs.StringResult();
          string file_variant = null;
          // Examples: "Default.rui" gives the variant "Default_tb.rui", and "Default" gives
          // "Default_tb". Text already ending in _tb.rui gets no variant. Because
          // GetFileNameWithoutExtension drops any folder, a typed path such as "C:\x\Default.rui"
          // gives the bare "Default_tb.rui".
          if (!file_string.ToUpper().EndsWith("_TB.RUI") && file_string.ToUpper().EndsWith(".RUI"))
            file_variant = Path.GetFileNameWithoutExtension(file_string) + "_tb.rui";
          else if (!file_string.ToUpper().EndsWith(".RUI"))
            file_variant = file_string + "_tb";
          // The loop stops as soon as fileOut is set, so the first collection in order that
          // matches wins. For each single file, the typed text is checked before its variant.
          for (int i = 0; fileOut == null && i < RuiEnvironment.FileCollection.Count; i++)
          {
            RuiFile file = RuiEnvironment.FileCollection.FileFrom(i);
            if (file != null) {
              string filename = file.FileName;
              if (string.Compare(file_string, filename, StringComparison.InvariantCultureIgnoreCase) == 0)
                fileOut = file;
              else if (string.Compare(file_string, file.FileAlias, StringComparison.InvariantCultureIgnoreCase) == 0)
                fileOut = file;
              else if (string.Compare(file_string, Path.GetFileName(filename), StringComparison.InvariantCultureIgnoreCase) == 0)
                fileOut = file;
              else if (string.Compare(file_string, Path.GetFileNameWithoutExtension(filename), StringComparison.InvariantCultureIgnoreCase) == 0)
                fileOut = file;
              else if (!string.IsNullOrEmpty(file_variant)) {
                if (string.Compare(file_variant, filename, StringComparison.InvariantCultureIgnoreCase) == 0)
                  fileOut = file;
                else if (string.Compare(file_variant, file.FileAlias, StringComparison.InvariantCultureIgnoreCase) == 0)
                  fileOut = file;
                else if (string.Compare(file_variant, Path.GetFileName(filename), StringComparison.InvariantCultureIgnoreCase) == 0)
                  fileOut = file;
                else if (string.Compare(file_variant, Path.GetFileNameWithoutExtension(filename), StringComparison.InvariantCultureIgnoreCase) == 0)
                  fileOut = file;
              }
            }
          }
          // A miss prints a message, and the outer loop prompts again.
          if (fileOut == null)
            RhinoApp.WriteLine(Localization.LocalizeString("Invalid collection name, please try again", 27));
        }
      }
      return rc;
    }

    /// <summary>
    /// Prompts for a group by its label. The List option prints every group label in the file and
    /// prompts again. Enter is accepted only when the m_ToolBarGroupID lookup found a group, and
    /// then returns that group. An unknown label prints a message and re-prompts. A cancel returns
    /// its Result with group null.
    /// </summary>
    static Rhino.Commands.Result GetToolBarGroup(RuiFile file, out ToolBarGroup group) {
      group = null;
      Rhino.Input.Custom.GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Toolbar group name", 372));
      // Add list option
      gs.AddOption(Localization.LocalizeCommandOptionName("List", 375));
      var active_group = file.ToolBarGroups.ItemFrom(m_ToolBarGroupID);
      if (active_group != null) {
        gs.SetDefaultString(active_group.TextString);
        gs.AcceptNothing(true);
      }

      Rhino.Commands.Result rc = Rhino.Commands.Result.Success;

      bool look_for_validlabel = true;
      while (rc == Rhino.Commands.Result.Success & look_for_validlabel) {
        gs.Get();
        rc = gs.CommandResult();

        if (rc == Rhino.Commands.Result.Success)
        {
          if (gs.Result() == Rhino.Input.GetResult.Nothing) // User pressed Enter
          {
            group = active_group;
            look_for_validlabel = false;
          }
          else if (gs.Result() == Rhino.Input.GetResult.Option)
          {
            // Write list label to command history
            for (int i = 0; i < file.ToolBarGroups.Count; i++) {
              RhinoApp.WriteLine(file.ToolBarGroups.Item(i).TextString);
            }
          }
          else
          {
            string group_label = gs.StringResult();
            // A null lookup here also clears any earlier value, which is why group is null
            // whenever the loop exits on a non-Success Result.
            group = file.ToolBarGroups.ItemFrom(group_label);

            if (group == null) {
              RhinoApp.WriteLine(Localization.LocalizeString("Invalid toolbar group name", 29));
            }
            else {
              look_for_validlabel = false;
            }
          }
        }
      }
      return rc;
    }

    /// <summary>
    /// Resolves a toolbar the same way GetToolBarGroup resolves a group.
    /// </summary>
    static Rhino.Commands.Result GetToolBar(RuiFile file, out ToolBar toolbar) {
      toolbar = null;
      Rhino.Input.Custom.GetString gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString("Toolbar name", 373));
      // Add list option
      gs.AddOption(Localization.LocalizeCommandOptionName("List", 376));
      var active_toolbar = file.ToolBars.ItemFrom(m_ToolBarID);
      if (active_toolbar != null)
      {
        gs.SetDefaultString(active_toolbar.TextString);
        gs.AcceptNothing(true);
      }
      Rhino.Commands.Result rc = Rhino.Commands.Result.Success;
      // Unlike GetToolBarGroup, Enter returns from inside the loop. Otherwise the loop ends as
      // soon as a label names an existing toolbar, or when a prompt is cancelled, leaving toolbar
      // null.
      while (toolbar == null && rc == Rhino.Commands.Result.Success) {
        gs.Get();
        rc = gs.CommandResult();

        // User pressed "Enter", meaning accept
        if (rc == Rhino.Commands.Result.Success && gs.Result() == Rhino.Input.GetResult.Nothing)
        {
          toolbar = active_toolbar;
          return rc;  // we are done here
        }


        if (rc == Rhino.Commands.Result.Success) {
          if (gs.Result() == Rhino.Input.GetResult.Option) {
            // Write list label to command history
            for (int i = 0; i < file.ToolBars.Count; i++)
              RhinoApp.WriteLine(file.ToolBars.Item(i).TextString);
          }
          else {
            string toolbar_label = gs.StringResult();
            toolbar = file.ToolBars.ItemFrom(toolbar_label);
            if (toolbar == null) {
              RhinoApp.WriteLine(Localization.LocalizeString("Invalid toolbar name", 30));
            }
          }
        }
      }
      // Reached only through a cancel, after which toolbar is null, or after a valid toolbar was
      // found.
      return rc;
    }
  }
}
