/*
 * Keeps a persistent yes/no setting for whether the Eto linetypes options panel is enabled. When
 * constructed, the command stores itself as the instance and copies the saved setting into the
 * static ShowEtoLinetypes flag. Each run offers a No/Yes toggle seeded from that setting and saves
 * the picked value under the same key.
 */
using Rhino;
using Rhino.Commands;
using Eto.Serialization.Xaml;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Rhino.Input;
using Rhino.Input.Custom;
using wf = Eto.Forms;

namespace Commands.Commands.TestCommands
{
    [CommandStyle( Style.Hidden )]
    public class TestEnableETOLinetypesOptions : Command
    {
        private static TestEnableETOLinetypesOptions _instance;

        public TestEnableETOLinetypesOptions()
        {
            _instance = this;
            ShowEtoLinetypes = GetEtoLinetypesVisibleState();
        }

        ///<summary>The only instance of this command.</summary>
        public static TestEnableETOLinetypesOptions Instance => _instance;

        public bool GetEtoLinetypesVisibleState()
        {
            return this.Settings.GetBool("EnableETOLinetypes", false);
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "TestEnableETOLinetypesOptions";

        /// <summary>
        /// In this class the flag is only assigned by the constructor, so a change saved by
        /// RunCommand reaches it only when the command is created again, which is why the prompt
        /// asks for a restart.
        /// </summary>
        public static bool ShowEtoLinetypes;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            bool showAll = this.Settings.GetBool("EnableETOLinetypes", false);
            var opt_all_layers = new OptionToggle(showAll, "No", "Yes");

            GetOption go = new GetOption();
            go.SetCommandPrompt("Enable ETO Linetypes Options panel? (Requires Restart)");
            go.AddOptionToggle("Enable", ref opt_all_layers);
            go.Get();
            // Only a click on the toggle counts, and it flips the value once before saving;
            // anything else, such as pressing Escape, returns Cancel without touching the setting.
            if (go.Result() != GetResult.Option)
                return Result.Cancel;

            this.Settings.SetBool("EnableETOLinetypes", opt_all_layers.CurrentValue);
            return Result.Success;
        }
    }
}
