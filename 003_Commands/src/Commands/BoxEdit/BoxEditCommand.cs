/*
 * Registers a docking panel when constructed and shows it when run interactively. From scripts or
 * macros it instead asks for a Visible option of Yes, No or Toggle and opens or closes the panel
 * to match. The panel's current visibility decides both the default option and whether an open or
 * close call is needed.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Resources;
using static Rhino.Resources.Assets.Rhino.SystemDrawing;
using Rhino.UI;
// ReSharper disable ClassNeverInstantiated.Global

namespace Commands.Commands.BoxEdit
{
    public class BoxEditCommand : Command
    {
        public BoxEditCommand()
        {
            Instance = this;
            Panels.RegisterPanel(PlugIn, typeof(BoxEditPanel), Localization.LocalizeString("BoxEdit", 403), Icons.TryGet(ResourceIds.BoxEditIco));
        }

        public static BoxEditCommand Instance { get; private set; }

        public override string EnglishName => LOC.COMMANDNAME("BoxEdit");

        Result RunCommandLine(bool bVisible)
        {
            var localized_option_strings = new List<LocalizeStringPair>
            {
                Localization.LocalizeCommandOptionValue("Yes", 209),
                Localization.LocalizeCommandOptionValue("No", 210),
                Localization.LocalizeCommandOptionValue("Toggle", 211)
            };

            // The default list choice mirrors the current state: index 0 (Yes) when the panel is
            // visible, 1 (No) when hidden.
            int current_option_index = bVisible ? 0 : 1;
            var go = new GetOption();
            go.SetCommandPrompt(Localization.LocalizeString("Choose BoxEdit option", 873));
            go.AddOptionList(Localization.LocalizeCommandOptionName("Visible", 181), localized_option_strings, current_option_index);
            GetResult grOption = go.Get();
            // Any result other than an option pick, such as Escape, cancels without touching the
            // panel.
            if (grOption == GetResult.Option)
            {
                var option = go.Option();
                if (option == null) return Result.Failure;
                current_option_index = option.CurrentListOptionIndex;

                // Open and close are called only when the state would change; e.g. choosing Yes
                // while the panel is already visible does nothing.
                if (current_option_index == 0)
                {
                    if (!bVisible)
                        Panels.OpenPanel(BoxEditPanel.PanelId);
                }
                else if (1 == current_option_index)
                {
                    if (bVisible)
                        Panels.ClosePanel(BoxEditPanel.PanelId);
                }
                else // last option, toggle
                {
                    if (bVisible)
                        Panels.ClosePanel(BoxEditPanel.PanelId);
                    else
                        Panels.OpenPanel(BoxEditPanel.PanelId);
                }
            }
            else
            {
                return Result.Cancel;
            }
            return Result.Success;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var visible = Panels.IsPanelVisible(BoxEditPanel.PanelId, true);
            // Non-interactive runs go through the option prompt; interactive runs just open the
            // panel.
            if ( RunMode.Interactive != mode )
                return RunCommandLine(visible);
            Panels.OpenPanel(BoxEditPanel.PanelId);
            return Result.Success;
        }
    }
}
