/*
 * Manages named selections, either through a per-document panel or through command-line prompts.
 * The constructor stores itself in a static field and registers the panel. Interactive runs only
 * open the panel. Other runs fetch or create a view model cached in the document's runtime data
 * and reload its saved selections. They then prompt for one option and hand List, Save, Select,
 * Delete and Rename to that view model, and TabVisibility to PanelVisibilitySetter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commands.UI;
using Commands.ViewModels;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace Commands.Commands
{
  /// <summary>
  /// Transparent lets the command run while another command is active; DoNotRepeat keeps it from
  /// being repeated by default.
  /// </summary>
  [CommandStyle(Style.Transparent | Style.DoNotRepeat)]
  public class NamedSelections : Command
  {
    /// <summary>
    /// Holds the most recently constructed instance and stays null until the constructor runs.
    /// </summary>
    private static NamedSelections g_instance;

    public static NamedSelections Instance => g_instance;

    public NamedSelections()
    {
      g_instance = this;
      // PerDoc gives each open document its own panel instance.
      Panels.RegisterPanel(PlugIn, typeof(NamedSelectionsPanel), Localization.LocalizeString("Named Selections", 1943), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(Rhino.Resources.ResourceIds.NamedSelectionsIco), PanelType.PerDoc);
    }

    ///<returns>The command name as it appears on the Rhino command line.</returns>
    public override string EnglishName
    {
      get { return LOC.COMMANDNAME(nameof(NamedSelections)); }
    }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // Non-interactive modes get prompts because they cannot rely on the panel. Success is
      // returned even when those prompts are cancelled.
      if (mode != RunMode.Interactive)
      {
        CreateNamedSelectionCommandLineOptions(doc);
      }
      else
      {
        Panels.OpenPanel(NamedSelectionsPanel.PanelId);
      }

      return Result.Success;
    }

    private void CreateNamedSelectionCommandLineOptions(RhinoDoc doc)
    {
      // The view model is cached in the document's RuntimeData and created through the factory on
      // first use. The fallback builds an uncached one only when the document lookup yields null.
      var viewModel = RhinoDoc.FromRuntimeSerialNumber(doc.RuntimeSerialNumber)?.RuntimeData.GetValue<NamedSelectionsViewModel>(typeof(NamedSelectionsViewModel), _ => new NamedSelectionsViewModel(doc.RuntimeSerialNumber))
        ?? new NamedSelectionsViewModel(doc.RuntimeSerialNumber);

      // Reloads saved selections so that List and the empty checks below see the document's
      // current data.
      viewModel.ReadSavedNamedSelectionArray();

      // Starts true, with the labels "Off" and "On"; its value reaches Save only.
      var toggleReplace = new OptionToggle(true, Localization.LocalizeString("Off", 2181), Localization.LocalizeString("On", 2182));

      var go = new GetOption();
      go.SetCommandPrompt(Localization.LocalizeString("Choose named selection option", 2143));
      var iList = go.AddOption(Localization.LocalizeString("List", 2144));
      var iSave = go.AddOption(Localization.LocalizeString("Save", 2145));
      var iSelect = go.AddOption(Localization.LocalizeString("Select", 2146));
      var iDelete = go.AddOption(Localization.LocalizeString("Delete", 2147));
      var iRename = go.AddOption(Localization.LocalizeString("Rename", 2148));
      var iVisibility = go.AddOption(Localization.LocalizeString("TabVisibility", 2149));
      var iReplace = go.AddOptionToggle(Localization.LocalizeString("Replace", 2183), ref toggleReplace);

      // Picking Replace only flips the toggle and prompts again. Any other outcome, including a
      // cancel, leaves the loop.
      while (true)
      {
        go.Get();

        if (go.OptionIndex() != iReplace)
        {
          break;
        }
      }

      // Only an option choice continues; cancels and other results end the command quietly.
      if (go.Result() != GetResult.Option)
      {
        return;
      }

      if (go.OptionIndex() == iList)
      {
        // Only top-level items of type NsGridItem are listed; other item types in the collection
        // are skipped.
        var listNames = viewModel.TreeGridCollection.OfType<NsGridItem>().Select(dataItem => dataItem.NamedSelection.Name).ToList();

        foreach (var name in listNames)
        {
          RhinoApp.WriteLine(name);
        }
      }

      if (go.OptionIndex() == iSave)
      {
        // Grips, reference objects and lights are included so that they can be saved too.
        var enumeratorSettings = new ObjectEnumeratorSettings()
        {
          NormalObjects = true,
          IncludeGrips = true,
          ReferenceObjects = true,
          IncludeLights = true
        };
        var rhinoGumballEnumerable = doc.Objects.GetObjectList(enumeratorSettings);
        // With the true argument, a positive return means the object or one of its sub-objects is
        // selected.
        var selectedRhinoObjects = rhinoGumballEnumerable.Where(i => i.IsSelected(true) > 0).ToList();

        // Stops before the name prompt when nothing is selected.
        if (!selectedRhinoObjects.Any())
        {
          RhinoApp.WriteLine(Localization.LocalizeString("No selected objects found", 2150));
          return;
        }

        var getname = new GetString();
        getname.SetCommandPrompt(Localization.LocalizeString("Name of saved selection", 2151));
        getname.Get();

        if (getname.Result() != GetResult.String)
        {
          return;
        }

        // Passes Scripted mode and the Replace toggle's current value.
        viewModel.CreateNamedSectionButtonClick(getname.StringResult(), RunMode.Scripted, toggleReplace.CurrentValue);
      }

      if (go.OptionIndex() == iSelect)
      {
        var gs = new GetString();
        gs.SetCommandPrompt(Localization.LocalizeString("Name of selection to select", 2152));
        gs.Get();
        if (gs.Result() != GetResult.String)
        {
          return;
        }

        // The name is asked first, and then the view model call is skipped if no selections exist.
        if (!viewModel.TreeGridCollection.Any())
        {
          return;
        }

        viewModel.SelectNamedSelections(gs.StringResult());
      }

      if (go.OptionIndex() == iDelete)
      {
        var gs = new GetString();
        gs.SetCommandPrompt(Localization.LocalizeString("Name of selection to delete", 2153));
        gs.Get();
        if (gs.Result() != GetResult.String)
        {
          return;
        }

        if (!viewModel.TreeGridCollection.Any())
        {
          return;
        }

        viewModel.DeleteNamedSelection(gs.StringResult());
      }

      if (go.OptionIndex() == iRename)
      {
        var getString = new GetString();
        getString.SetCommandPrompt(Localization.LocalizeString("Name of selection to rename", 2154));
        getString.Get();
        if (getString.Result() != GetResult.String)
        {
          return;
        }

        var newName = new GetString();
        newName.SetCommandPrompt(Localization.LocalizeString("New selection name", 2155));
        newName.Get();
        if (newName.Result() != GetResult.String)
        {
          return;
        }

        // Both names are collected before the empty check, so the user answers both prompts even
        // when there is nothing to rename.
        if (!viewModel.TreeGridCollection.Any())
        {
          return;
        }

        viewModel.RenamedNamedSelection(getString.StringResult(), newName.StringResult());
      }

      if (go.OptionIndex() == iVisibility)
      {
        PanelVisibilitySetter();
      }
    }

    /// <summary>
    /// Shows Yes/No/Toggle with the default set from the panel's current state. Yes opens the panel
    /// only if it is hidden, No closes it only if it is shown, and Toggle flips it. For example,
    /// with the panel visible, choosing Toggle (index 2) calls ClosePanel.
    /// </summary>
    private void PanelVisibilitySetter()
    {
      var currentState = Panels.IsPanelVisible(NamedSelectionsPanel.PanelId, true);
      var visibilityChoices = new List<LocalizeStringPair>
      {
        Localization.LocalizeCommandOptionValue("Yes", 1213),
        Localization.LocalizeCommandOptionValue("No", 1214),
        Localization.LocalizeCommandOptionValue("Toggle", 1215)
      };

      // Visible selects index 0 ("Yes") as the default, and hidden selects index 1 ("No").
      var currentAsInt = currentState ? 0 : 1;
      var getString = new GetOption();
      getString.SetCommandPrompt(Localization.LocalizeString("Choose named selections option", 1944));
      getString.AddOptionList(Localization.LocalizeCommandOptionName("TabVisible", 1212), visibilityChoices, currentAsInt);

      var res = getString.Get();

      if (res == GetResult.Option)
      {
        var visibilityChoice = getString.Option();
        // With no option object, the command returns and leaves the panel unchanged.
        if (visibilityChoice is null)
        {
          return;
        }

        currentAsInt = visibilityChoice.CurrentListOptionIndex;

        if (currentAsInt == 0)
        {
          if (!currentState)
          {
            Panels.OpenPanel(NamedSelectionsPanel.PanelId);
          }
        }
        else if (1 == currentAsInt)
        {
          if (currentState)
          {
            Panels.ClosePanel(NamedSelectionsPanel.PanelId);
          }
        }
        else
        {
          if (currentState)
          {
            Panels.ClosePanel(NamedSelectionsPanel.PanelId);
          }
          else
          {
            Panels.OpenPanel(NamedSelectionsPanel.PanelId);
          }
        }
      }
    }
  }
}
