/*
 * Hidden, transparent test command that asks for two curves, subtracts the second from the first
 * with RhinoCommon's curve Boolean difference at the model's absolute tolerance, and adds each
 * resulting curve to the document as a selected object. SelectInput runs the two picks in a loop
 * and hands back the curve references through out parameters, setting both to null when a pick
 * yields no curve. RunCommand goes on to the Boolean step only when SelectInput returns Success.
 */
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace Commands.Commands
{
    [CommandStyle(Style.Hidden | Style.Transparent)]
    public class TestCurveBooleanInRhinoCommonCommand : Command
    {
        public override string EnglishName => "TestCurveBooleanInRhinoCommon";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var input_rc = SelectInput(doc, out var curve0, out var curve1);
            if (input_rc != Result.Success)
                return input_rc;

            // Deselect the curves so it's easier to see the results
            doc.Objects.UnselectAll();
            // Redraw after unselecting so the input curves no longer appear highlighted before the
            // new curves are added.
            doc.Views.Redraw();

            // The result can hold several curves, and each one is added as its own object.
            var curves = Curve.CreateBooleanDifference(curve0.Curve(), curve1.Curve(), doc.ModelAbsoluteTolerance);
                
            foreach( var curve in curves )
            {
                var id = doc.Objects.AddCurve(curve);
                doc.Objects.Select(id);
            }
            
            doc.Views.Redraw();
            // input_rc is Success at this point, so the command reports success.
            return input_rc;
        }

        Result SelectInput( RhinoDoc doc, out ObjRef curveRef0, out ObjRef curveRef1 )
        {
            curveRef0 = null;
            curveRef1 = null;

            // Select a curve input
            int curve_index = 0;
            // Each pass builds a fresh GetObject, where index 0 picks the first curve and index 1
            // picks the second.
            while (curve_index < 2)
            {
                GetObject go = new GetObject();
                go.EnablePreSelect(false, true);
                go.SubObjectSelect = true; // selection of individual naked edges is good.

                if (curve_index > 0)
                {
                    // If the user preselected the first object, then don't let them
                    // post-select the same object.
                    go.DeselectAllBeforePostSelect = false;
                    // Reference objects can be picked only for the second curve.
                    go.ReferenceObjectSelect = true;
                }
                else
                {
                    go.ReferenceObjectSelect = false;
                }

                go.SetCommandPrompt(curve_index > 0 ? "Pick second curve" : "Pick first curve");
                go.GeometryFilter = ObjectType.Curve;
                go.Get();

                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                if (curve_index == 0)
                {
                    curveRef0 = go.Object(0);
                    curveRef0.Object().Select(false);
                    // A reference that yields no curve clears both outputs and returns the
                    // GetObject result, which is Success here because failures were returned just
                    // above.
                    if (curveRef0.Curve() == null)
                    {
                        curveRef0 = null;
                        curveRef1 = null;
                        return go.CommandResult();
                    }
                }
                else
                {
                    curveRef1 = go.Object(0);
                    if (curveRef1.Curve() == null)
                    {
                        curveRef0 = null;
                        curveRef1 = null;
                        return go.CommandResult();
                    }
                }
                ++curve_index;
            }

            return Result.Success;
        }
    }
}
