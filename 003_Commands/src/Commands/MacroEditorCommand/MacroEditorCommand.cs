/*
 * Provides the MacroEditor command, which shows or hides the macro editor panel identified by
 * MacroEditorPanel.PanelId. When run interactively it only opens the panel if it is hidden. When
 * scripted it asks for a Visible option (Yes, No or Toggle) in a loop, applying each choice at
 * once. The loop ends when the user accepts with nothing or cancels. DoHelp lets other code open
 * this command's help page.
 */
using System.Runtime.InteropServices;

using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino;

namespace Commands.Commands.MacroEditorCommand
{
    using UI = Rhino.UI;

    /// <summary>
    /// The Guid attribute gives the command the identity that DoHelp looks up through
    /// typeof(...).GUID.
    /// </summary>
    [System.Runtime.InteropServices.Guid("A2B6FE36-461D-4260-A892-493EAC72CDFD"), CommandStyle(Style.DoNotRepeat)]
	public class MacroEditorCommand : Command
    {
        public override string EnglishName => UI.LOC.COMMANDNAME("MacroEditor");

          /// <summary>
          /// In interactive mode, an already visible panel is left as is and the command still
          /// returns Success.
          /// </summary>
          protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (mode == RunMode.Interactive)
            {
                if (!UI.Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
                {
                    UI.Panels.OpenPanel(MacroEditorPanel.PanelId);
                    return Result.Success;
                }
            }
            else if (mode == RunMode.Scripted)
            {
                // The list positions matter: 0 is Yes (open), 1 is No (close), and 2 is Toggle,
                // matching the branches below.
                var options = new UI.LocalizeStringPair[]
                {
                    UI.Localization.LocalizeCommandOptionValue("Yes", 636),
                    UI.Localization.LocalizeCommandOptionValue("No", 637),
                    UI.Localization.LocalizeCommandOptionValue("Toggle", 649),
                };

                GetOption go;
                GetResult res;
                while( true )
                {
                    // This is read again on every pass, so the default shown in the prompt follows
                    // the panel's current state: Yes if it is visible, No if it is hidden.
                    var list_option_idx = UI.Panels.IsPanelVisible(MacroEditorPanel.PanelId, true) ? 0 : 1;
                    go = new GetOption();
                    go.SetCommandPrompt(UI.Localization.LocalizeString("Choose MacroEditor option", 638));
                    go.AddOptionList(UI.Localization.LocalizeCommandOptionName("Visible", 635), options, list_option_idx);
                    // Pressing Enter with no option gives GetResult.Nothing, which leaves the loop
                    // and ends in Success.
                    go.AcceptNothing(true);
                    res = go.Get();

                    if( res != GetResult.Option )
                        break;

                    var option = go.Option();
                    if( option.Index == 0 )
                        return Result.Failure;

                    // Example: with the panel hidden, choosing Toggle gives index 2, so the panel
                    // opens. The next prompt then defaults to Yes.
                    list_option_idx = option.CurrentListOptionIndex;

                    if( list_option_idx == 0 )
                    {
                        if (!UI.Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
                            UI.Panels.OpenPanel(MacroEditorPanel.PanelId);
                    }
                    else if( list_option_idx == 1 )
                    {
                        if (UI.Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
                            UI.Panels.ClosePanel(MacroEditorPanel.PanelId);
                    }
                    else // should be Toggle
                    {
                        if (UI.Panels.IsPanelVisible(MacroEditorPanel.PanelId, true))
                            UI.Panels.ClosePanel(MacroEditorPanel.PanelId);
                        else
                            UI.Panels.OpenPanel(MacroEditorPanel.PanelId);
                    }
                }
                // Any result other than Option or Nothing, such as Escape, ends the command as
                // Cancel.
                if( res != GetResult.Nothing )
                  return Result.Cancel;
            }
            return Result.Success;
        }

        /// <summary>
        /// Opens the help topic registered for this command's Guid.
        /// </summary>
        public static void DoHelp()
        {
            Command.DisplayHelp(typeof(MacroEditorCommand).GUID);
        }
	}
}
