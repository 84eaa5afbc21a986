/*
 * Stores a persistent yes/no setting for whether the Eto hatch options panel is enabled. The
 * constructor records the command instance and reads the setting into the static ShowEtoHatches
 * flag. Running the command shows a No/Yes toggle and writes the chosen value back under the same
 * key, which the constructor reads again the next time the command is created.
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
    public class TestEnableETOHatchOptions : Command
    {
        private static TestEnableETOHatchOptions _instance;

        public TestEnableETOHatchOptions()
        {
            _instance = this;
            ShowEtoHatches = GetEtoHatchesVisibleState();
        }

        ///<summary>The only instance of this command.</summary>
        public static TestEnableETOHatchOptions Instance => _instance;

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "TestEnableETOHatchOptions";

        public bool GetEtoHatchesVisibleState()
        {
            return this.Settings.GetBool("EnableETOHatches", false);
        }

        /// <summary>
        /// Within this class the flag is set only in the constructor, so a value saved by
        /// RunCommand is not seen here until the command is constructed again, matching the restart
        /// named in the prompt.
        /// </summary>
        public static bool ShowEtoHatches;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            bool showAll = this.Settings.GetBool("EnableETOHatches", false);
            var opt_all_layers = new OptionToggle(showAll, "No", "Yes");

            GetOption go = new GetOption();
            go.SetCommandPrompt("Enable ETO Hatches Options panel? (Requires Restart)");
            go.AddOptionToggle("Enable", ref opt_all_layers);
            go.Get();
            // The setting is saved only when the user clicks the toggle, which flips it once; any
            // other outcome, such as cancelling, returns Cancel and leaves the stored value
            // unchanged.
            if (go.Result() != GetResult.Option)
                return Result.Cancel;

            this.Settings.SetBool("EnableETOHatches", opt_all_layers.CurrentValue);
            return Result.Success;
        }
    }
}
