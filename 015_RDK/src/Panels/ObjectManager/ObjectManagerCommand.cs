/*
 * Registers a per-document Block Definitions panel and provides a command that shows or hides it.
 * The constructor publishes itself through the static Instance property and registers the panel
 * type with the plug-in. Interactive runs simply open the panel. Other run modes prompt for a
 * Visible option of Yes, No or Toggle, which starts on the panel's current visibility, and then
 * open or close the panel to match the choice.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.Resources;
using Rhino.UI;

namespace RDK.Panels.ObjectManager
{
    public class ObjectManagerCommand : Command
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed command.
        /// </summary>
        public static ObjectManagerCommand Instance { get; private set; }

        public ObjectManagerCommand()
        {
            Instance = this;
            Rhino.UI.Panels.RegisterPanel(PlugIn, typeof(ObjectManagerBlocksPanel), Localization.LocalizeString("Block Definitions", 535), null, ResourceIds.Svg_ObjectManagerBlocksSvg, PanelType.PerDoc);
        }

        /// <summary>The command name as it appears on the Rhino command line.</summary>
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("BlockDefinitions"); }
        }

        private Result RunCommandLine(bool bVisible)
        {
            var visiblePairs = new List<LocalizeStringPair>(3)
            {
                Localization.LocalizeCommandOptionValue("Yes", 1213, 1823),
                Localization.LocalizeCommandOptionValue("No", 1214, 1824),
                Localization.LocalizeCommandOptionValue("Toggle", 1215, 1825)
            };

            // The default list entry mirrors the current state: visible selects Yes (0) and hidden
            // selects No (1).
            int visibleIndex = bVisible ? 0 : 1;
            var go = new GetOption();
            go.SetCommandPrompt(Localization.LocalizeString("Choose block definitions option", 536));
            go.AddOptionList(Localization.LocalizeCommandOptionName("Visible", 1822), visiblePairs, visibleIndex);

            var gr = go.Get();

            // Any result other than picking an option, including pressing Enter, returns Cancel
            // and leaves the panel unchanged.
            if (gr == GetResult.Option)
            {
                CommandLineOption option = go.Option();
                if (null == option)
                    return Result.Failure;
                visibleIndex = option.CurrentListOptionIndex;
                if (0 == visibleIndex)
                {
                    // The panel is opened only when hidden, so choosing Yes for a visible panel
                    // does nothing.
                    if (!bVisible)
                    {
                        Rhino.UI.Panels.OpenPanel(typeof(ObjectManagerBlocksPanel).GUID);
                    }
                }
                else if (1 == visibleIndex)
                {
                    if (bVisible)
                    {
                        Rhino.UI.Panels.ClosePanel(typeof(ObjectManagerBlocksPanel).GUID);
                    }
                }
                else
                {
                    // Index 2 is Toggle, which flips the state read before the prompt; for
                    // example, a visible panel is closed.
                    if (bVisible)
                    {
                        Rhino.UI.Panels.ClosePanel(typeof(ObjectManagerBlocksPanel).GUID);
                    }
                    else
                    {
                        Rhino.UI.Panels.OpenPanel(typeof(ObjectManagerBlocksPanel).GUID);
                    }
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
            bool bVisible = Rhino.UI.Panels.IsPanelVisible(typeof(ObjectManagerBlocksPanel).GUID, true);

            // Scripted runs go through the option prompt instead of unconditionally opening the
            // panel.
            if (mode != RunMode.Interactive)
                return RunCommandLine(bVisible);

            Rhino.UI.Panels.OpenPanel(typeof(ObjectManagerBlocksPanel).GUID);

            return Result.Success;
        }
    }
}
