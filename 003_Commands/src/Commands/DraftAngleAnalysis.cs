using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Runtime;
using Rhino.UI;
using Commands.UI;

namespace Commands.Commands
{
    /// <summary>
    /// Command that turns on the draft angle analysis display for the chosen surfaces,
    /// polysurfaces, meshes and SubD objects.
    /// </summary>
    public class DraftAngleAnalysis : Command
    {
        public DraftAngleAnalysis()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a reference in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static DraftAngleAnalysis Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => LOC.COMMANDNAME(nameof(DraftAngleAnalysis));

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            const Rhino.DocObjects.ObjectType geometry_filter = ObjectType.Surface | ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD;
            var go = new GetObject { GeometryFilter = geometry_filter };
            go.EnablePressEnterWhenDonePrompt(true);
            go.SetCommandPrompt(Localization.LocalizeString("Select objects for draft angle analysis", 1282));
            // Takes at least one object, with no upper limit; the user presses Enter when done.
            go.GetMultiple(1, 0);
            if (go.Result() != Rhino.Input.GetResult.Object)
                return Result.Cancel;

            // Clears the selection so the analysis colours show instead of the selection
            // highlight.
            doc.Objects.UnselectAll();
            doc.Views.Redraw();
            // Turns on the draft angle accent setting before the analysis mode is enabled, so the
            // mode starts with accents on.
            UnsafeNativeMethods.CRhAdvancedSettings_SetBool(Rhino.Runtime.AdvancedSetting.EnableDraftAngleAnalysisModeAccents, true);
            // Returns Nothing instead of Success when the analysis mode could not be enabled on
            // the selected objects.
            if (!AnalysisDisplayPanel.EnableAnalysisMode(go.Objects(), VisualAnalysisMode.RhinoDraftAngleAnalysisModeId, true))
                return Result.Nothing;

            return Result.Success;
        }
    }
}
