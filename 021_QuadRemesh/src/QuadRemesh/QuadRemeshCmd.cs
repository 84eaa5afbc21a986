/*
 * Runs the QuadRemesh command. The run mode picks one of two paths that end the same way. The
 * interactive path keeps any pre-selected curves aside, prompts for Brep, mesh or SubD objects,
 * and opens a semi-modal options dialog whose view model receives the objects and curves. The
 * scripted path builds its own view model, seeds command-line options from its engine settings,
 * lets the user change them in a loop, and then writes the chosen values back. Both paths share
 * the command's persistent Settings and call SetSelectedObjects before ApplyButtonClick.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using QuadRemesh.UI;
using QuadRemesh.EngineClasses;

namespace QuadRemesh
{
    public class QuadRemeshCmd : Command
    {
        public bool StartUpResetValues
        {
            get;
            set;
        }

        public QuadRemeshCmd()
        {
            Instance = this;
            StartUpResetValues = true;
        }

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed command object.
        /// </summary>
        public static QuadRemeshCmd Instance
        {
            get;
            private set;
        }

        public override string EnglishName => LOC.COMMANDNAME("QuadRemesh");


        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if(mode == RunMode.Scripted)
            {
                return ScriptedMode(doc);
            }

            InteractiveMode(doc);
            return Result.Success;
        }

        private Result InteractiveMode(RhinoDoc doc)
        {
            // Snapshots the selection, excluding lights and grips, before the object prompt can
            // change it; the curve objects are read from this array again below.
            var selection = doc.Objects.GetSelectedObjects(false, false).ToArray();
            var preSelectedCurves = selection
                .Where(c => c.ObjectType == ObjectType.Curve)
                .Select(c => c.Id)
                .ToList();
            // Deselects the curves so they are not part of the object pick; they are passed to the
            // dialog as guide curves instead.
            doc.Objects.Select(preSelectedCurves, false);
            doc.Views.Redraw();

            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select objects to quad mesh", 2));
            go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.PolysrfFilter;
            go.EnablePressEnterWhenDonePrompt(true);
            go.SubObjectSelect = false;
            go.GroupSelect = true;
            // Requires at least one object; with a maximum of 0 the pick continues until the user
            // presses Enter.
            go.GetMultiple(1, 0);

            if (go.Result() != GetResult.Object)
                return Result.Cancel;

            // Every later call through Vm is null-conditional, so each step is skipped when the
            // dialog has no view model.
            var dialog = new QuadRemeshDialogUi(doc, Settings) { Title = Localization.LocalizeString("Quad Remesh Detailed Options", 3) };

            dialog.Vm?.SetSelectedObjects(go.Objects().Select(c => c.Object()).ToList());
            if (preSelectedCurves.Any())
            {
                // Uses the earlier snapshot because the curves are no longer selected in the
                // document at this point.
                var preSelectedCurveObjects = selection?.Where(c => c.ObjectType == ObjectType.Curve).ToList();
                dialog.Vm?.SetSelectedGuideCurves(preSelectedCurveObjects);
            }

            // Any result other than Success counts as a cancel and notifies the view model, and
            // ApplyButtonClick runs only after a successful close.
            var result = dialog.ShowSemiModal(doc, Rhino.UI.RhinoEtoApp.MainWindow);
            if (result != Result.Success)
            {
                dialog.Vm?.DialogCancelled();
                return Result.Cancel;
            }

            dialog.Vm?.ApplyButtonClick();

            return Result.Success;
        }

        private Result ScriptedMode(RhinoDoc doc)
        {
            // The view model shares the command's persistent settings, and EngineSettings is the
            // object whose fields are overwritten after the option loop.
            var viewModel = new QuadRemesherViewModel(doc) { PersistentSettings = Settings };
            QuadRemeshSettings settings = viewModel.EngineSettings;

            string offString = Localization.LocalizeString("Off", 4);
            string onString = Localization.LocalizeString("On", 5);

            OptionInteger targetCountOption = new OptionInteger(settings.TargetQuadCount);
            // AdaptiveSize is limited to 1–100 on the command line, and TargetEdgeLength further
            // down to 0 or more.
            OptionDouble adaptiveSizeOption = new OptionDouble(settings.AdaptiveSize, 1, 100);
            OptionToggle adaptiveQuadOption = new OptionToggle(settings.AdaptiveQuadCount, offString, onString);
            OptionToggle detectEdgesOption = new OptionToggle(settings.DetectHardEdges, offString, onString);
            OptionToggle preserveQuadGroupOption = new OptionToggle(settings.UseIndexedNormals, offString, onString);
            OptionToggle convertToSubdOption = new OptionToggle(viewModel.ConvertToSubD, offString, onString);
            OptionToggle interpolateSubdOption = new OptionToggle(viewModel.InterpolateSubD, offString, onString);

            // The order matches the values stored in UseBrepFacesMode: 0 is None, 1 is Smart and 2
            // is Strict.
            var optionList = new[]
            {
                Localization.LocalizeString("None", 6),
                Localization.LocalizeString("Smart", 7),
                Localization.LocalizeString("Strict", 8)
            };

            // List options are not backed by a ref object, so the chosen index is kept in this
            // local and updated inside the loop.
            int slectedFacesMode = settings.UseBrepFacesMode;
            int symmetrySelectedIndex = viewModel.SymmetrySelectedIndex;

            OptionDouble targetEdgeLengthOption = new OptionDouble(settings.TargetEdgeLength, 0, double.MaxValue);
            // SymmetryAxis is matched by letter, so "XZ" switches the X and Z toggles on and
            // leaves Y off.
            bool symmetryXVal = settings.SymmetryAxis.Contains("X");
            bool symmetryYVal = settings.SymmetryAxis.Contains("Y");
            bool symmetryZVal = settings.SymmetryAxis.Contains("Z");

            var symmetryXOption = new OptionToggle(symmetryXVal, offString, onString);
            var symmetryYOption = new OptionToggle(symmetryYVal, offString, onString);
            var symmetryZOption = new OptionToggle(symmetryZVal, offString, onString);

            var go = new GetObject();
            go.SetCommandPrompt(Localization.LocalizeString("Select objects to quad mesh", 9));
            go.GeometryFilter = ObjectType.Brep | ObjectType.Mesh | ObjectType.SubD | ObjectType.PolysrfFilter;
            go.GroupSelect = true;
            // With a maximum of -1 the pick ends once the minimum of one object is selected.
            go.GetMultiple(1, -1);

            if (go.Result() != GetResult.Object)
                return Result.Cancel;

            var optionsDialog = new GetOption();
            optionsDialog.SetCommandPrompt(Localization.LocalizeString("Choose re-meshing option", 10));
            optionsDialog.AddOptionInteger(Localization.LocalizeString("TargetQuadCount", 11), ref targetCountOption);
            optionsDialog.AddOptionDouble(Localization.LocalizeString("AdaptiveSize", 12), ref adaptiveSizeOption);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("AdaptQuadCount", 13), ref adaptiveQuadOption);
            optionsDialog.AddOptionDouble(Localization.LocalizeString("TargetEdgeLength", 14), ref targetEdgeLengthOption);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("DetectEdges", 15), ref detectEdgesOption);
            optionsDialog.AddOptionList(Localization.LocalizeString("SurfaceFaceMode", 16), optionList, slectedFacesMode);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("Symmetry_X", 17), ref symmetryXOption);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("Symmetry_Y", 18), ref symmetryYOption);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("Symmetry_Z", 19), ref symmetryZOption);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("ToSubD", 21), ref convertToSubdOption);
            optionsDialog.AddOptionToggle(Localization.LocalizeString("InterpSubD", 22), ref interpolateSubdOption);
            // Lets Enter finish the prompt and keep the current values.
            optionsDialog.AcceptNothing(true);

            // Each option pick updates its ref-backed value and prompts again, and any other
            // result ends the loop.
            while(true)
            {
                var res = optionsDialog.Get();

                if (res == GetResult.Option)
                {
                    // Option indices are 1-based in the order the options were added:
                    // TargetQuadCount is 1 and SurfaceFaceMode is 6. Adding or reordering options
                    // before it changes this number.
                    if (optionsDialog.OptionIndex() == 6)
                        slectedFacesMode = optionsDialog.Option().CurrentListOptionIndex;

                    continue;
                }

                break;
            }

            // Only an explicit cancel aborts, while pressing Enter with nothing entered continues
            // and applies the values.
            if (optionsDialog.Result() == GetResult.Cancel)
                return Result.Cancel;

            settings.TargetQuadCount = targetCountOption.CurrentValue;
            settings.AdaptiveQuadCount = adaptiveQuadOption.CurrentValue;
            settings.DetectHardEdges = detectEdgesOption.CurrentValue;
            settings.AdaptiveSize = adaptiveSizeOption.CurrentValue;
            settings.UseIndexedNormals = preserveQuadGroupOption.CurrentValue;
            settings.UseBrepFacesMode = slectedFacesMode;

            // Symmetry, edge length and the SubD flags are set through the view model rather than
            // directly on EngineSettings.
            viewModel.SymmetryX = symmetryXOption.CurrentValue;
            viewModel.SymmetryY = symmetryYOption.CurrentValue;
            viewModel.SymmetryZ = symmetryZOption.CurrentValue;
            viewModel.TargetEdgeLength = targetEdgeLengthOption.CurrentValue;
            viewModel.ConvertToSubD = convertToSubdOption.CurrentValue;
            viewModel.InterpolateSubD = interpolateSubdOption.CurrentValue;

            viewModel.SetSelectedObjects(go.Objects().Select(c => c.Object()).ToList());

            // Runs the same apply step that the dialog's view model runs in interactive mode.
            viewModel.ApplyButtonClick();

            return Result.Success;
        }
    }
}
