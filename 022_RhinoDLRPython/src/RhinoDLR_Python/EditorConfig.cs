/*
 * A hidden Rhino command lets the user view and change three script-editor settings from the
 * command line, and a static class stores them in the plug-in's persistent settings under fixed
 * keys. RunCommand seeds each option from EditorConfig's current value, then loops on GetOption
 * and writes the new value back to EditorConfig each time an option is picked. Pressing Enter ends
 * the loop with Success. Each getter falls back to a default (true, 4 or true) when its key has
 * never been stored.
 */
using System;
using System.Windows.Forms;

using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using IronPython.Hosting;

namespace RhinoDLR_Python
{
  [CommandStyle(Style.Hidden)]
  public class MyRhinoCommand : Command
  {
    public MyRhinoCommand()
    {
      // Rhino only creates one instance of each command class defined in a
      // plug-in, so it is safe to store a reference in a static property.
      Instance = this;
    }

    ///<summary>The only instance of this command.</summary>
    public static MyRhinoCommand Instance { get; private set; }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName
    {
      get { return "TestRhinoPythonSettings"; }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // demo options
      using (GetOption go = new GetOption())
      {
        go.SetCommandPrompt("RhinoPython settings");

        
        // Seeding the toggle from the stored value makes the prompt show the current setting, so
        // an untouched option writes nothing back.
        OptionToggle replace_tabs_with_spaces = new OptionToggle(EditorConfig.ReplaceTabsWithSpaces, "No", "Yes");
        int replace_tabs_with_spaces_idx = go.AddOptionToggle("ReplaceTabsWithSpaces", ref replace_tabs_with_spaces);

        // The 0 and 16 bounds limit what the user can type for the width.
        OptionInteger tab_width = new OptionInteger(EditorConfig.TabWidth, 0, 16);
        int tab_width_idx = go.AddOptionInteger("TabWidth", ref tab_width);

        OptionToggle backspace_unindents = new OptionToggle(EditorConfig.BackspaceUnindents, "No", "Yes");
        int backspace_unindents_idx = go.AddOptionToggle("BackspaceUnindents", ref backspace_unindents);

        // Accepting nothing lets Enter return GetResult.Nothing, which leaves the loop below.
        go.AcceptNothing(true);
        while (true)
        {
          GetResult res = go.Get();
          // On cancel the command returns the non-success result, but settings already written in
          // earlier passes stay stored.
          if (go.CommandResult() != Result.Success)
            return go.CommandResult();
          if (res != GetResult.Option)
            break;

          CommandLineOption option = go.Option();
          // -100 matches no option index, so a null option changes no setting.
          int idx = option == null ? -100 : option.Index;
          //Option chosen, should match with set below
          if (idx == replace_tabs_with_spaces_idx)
            EditorConfig.ReplaceTabsWithSpaces = replace_tabs_with_spaces.CurrentValue;

          if (idx == tab_width_idx)
            EditorConfig.TabWidth = tab_width.CurrentValue;

          if (idx == backspace_unindents_idx)
            EditorConfig.BackspaceUnindents = backspace_unindents.CurrentValue;
        }
      }

      return Result.Success;
    }
  }

  public static class EditorConfig
  {
    public static bool ReplaceTabsWithSpaces
    {
      get
      {
        bool replace_tabs_with_spaces;
        // A missing key, such as on first run, yields true without storing it.
        if (!IronPythonPlugIn.thePlugIn.Settings.TryGetBool("RhinoPython.replace_tabs_with_spaces",
          out replace_tabs_with_spaces))
          replace_tabs_with_spaces = true;
        return replace_tabs_with_spaces;
      }
      set
      {
        IronPythonPlugIn.thePlugIn.Settings.SetBool("RhinoPython.replace_tabs_with_spaces", value);
      }
    }

    public static int TabWidth
    {
      get
      {
        int tab_width;
        // Only the setter stores a value; until then every read returns 4.
        if (!IronPythonPlugIn.thePlugIn.Settings.TryGetInteger("RhinoPython.tab_width",
          out tab_width))
          tab_width = 4; //Default tab width
        return tab_width;
      }
      set
      {
        IronPythonPlugIn.thePlugIn.Settings.SetInteger("RhinoPython.tab_width", value);
      }
    }

    public static bool BackspaceUnindents
    {
      get
      {
        bool backspace_unindents;
        if (!IronPythonPlugIn.thePlugIn.Settings.TryGetBool("RhinoPython.backspace_unindents",
          out backspace_unindents))
          backspace_unindents = true;
        return backspace_unindents;
      }
      set
      {
        IronPythonPlugIn.thePlugIn.Settings.SetBool("RhinoPython.backspace_unindents", value);
      }
    }
  }
}
