/*
 * Multiplies any number of optional generic inputs per iteration. The present items are converted
 * with Operations.Operation.GooToQuickType and folded left to right with
 * Operations.Multiplication. Gap logic is disabled, so an iteration with no items only records its
 * target path in _emptyPaths. AfterSolveInstance then adds those paths to the output as empty
 * branches. BeforeSolveInstance and AfterSolveInstance clear that set around each solution.
 * MultiplicationUpdater swaps an older component GUID for this one, and
 * VariableParameterMaintenance gives the inputs letter names and ordinal descriptions.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using System;
using System.Collections.Generic;

namespace MathComponents.OperatorComponents
{
    public class Component_VariableMultiplication : GH_Component, IGH_InitCodeAware, IGH_VariableParameterComponent
    {
        /// <summary>
        /// Output paths of iterations in the current solution that had nothing to multiply. Filled
        /// only by SolveInstance and consumed by AfterSolveInstance.
        /// </summary>
        private readonly HashSet<GH_Path> _emptyPaths;

        public Component_VariableMultiplication() : base("Multiplication", "A×B", "Mathematical multiplication", "Math", "Operators")
        {
            _emptyPaths = new HashSet<GH_Path>();
        }

        public void SetInitCode(string code)
        {
            // Init code goes to the second input, at index 1.
            AssignInitCodeToInputParameter(1, code);
        }

        protected override System.Drawing.Bitmap Icon => My.Resources.Resources.Multiplication_24x24;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{CE46B74E-00C9-43C4-805A-193B69EA4A11}");

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Both inputs start with the same placeholder nickname. VariableParameterMaintenance,
            // called right after, replaces any nickname still equal to it with the input's letter
            // name.
            pManager.AddGenericParameter(string.Empty, "E149E9DDF7D1", string.Empty, GH_ParamAccess.item);
            pManager.AddGenericParameter(string.Empty, "E149E9DDF7D1", string.Empty, GH_ParamAccess.item);
            VariableParameterMaintenance();
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Result of multiplication", GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            _emptyPaths.Clear();
        }

        protected override void AfterSolveInstance()
        {
            if (_emptyPaths.Count > 0)
            {
                // EnsurePath adds an empty branch for each recorded path, so the output tree keeps
                // a branch for iterations that produced no item.
                var output = ((Param_GenericObject)Params.Output[0]).VolatileData;
                foreach (var path in _emptyPaths)
                {
                    output.EnsurePath(path);
                }
            }

            _emptyPaths.Clear();
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            // Because gap logic is off, empty iterations are tracked through _emptyPaths instead.
            access.DisableGapLogic();

            var items = new List<IGH_Goo>();
            for (int i = 0; i <= Params.Input.Count - 1; i++)
            {
                IGH_Goo val = null;
                // Missing and null inputs are skipped, so items can be shorter than the input
                // list.
                if (access.GetData(i, ref val) && val is object)
                {
                    items.Add(val);
                }
            }

            var dataObjects = Operations.Operation.GooToQuickType(items);
            if (dataObjects.Count == 0)
            {
                // Nothing to multiply: no output is set, and only the path is remembered.
                _emptyPaths.Add(access.ParameterTargetPath(0));
                return;
            }
            else if (dataObjects.Count == 1)
            {
                // A single item is passed through in its converted form, with no multiplication.
                access.SetData(0, dataObjects[0]);
                return;
            }

            var mult = Operations.Multiplication.Instance;
            // dataObjects[0] acts as the accumulator. Example: items 2, 3, 4 give 2×3 = 6, then
            // 6×4 = 24.
            for (int i = 1, loopTo = dataObjects.Count - 1; i <= loopTo; i++)
            {
                var data1 = dataObjects[0];
                var data2 = dataObjects[i];
                IGH_QuickCast result = null;

                var message = mult.Perform(data1, data2, out result);
                // A pair that cannot be multiplied adds the returned message as an error, leaves
                // the accumulator unchanged and skips that item. Example: 2, an unmultipliable
                // item, 4 gives 8.
                if (result is null)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, message);
                    continue;
                }

                dataObjects[0] = result;
            }

            access.SetData(0, dataObjects[0]);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            // Only inputs can be added; the single output is fixed.
            return side is GH_ParameterSide.Input;
        }

        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output)
            {
                return false;
            }
            else if (Params.Input.Count < 2)
            {
                return false;
            }
            
            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // New inputs get the placeholder, and VariableParameterMaintenance renames them.
            return new Param_GenericObject()
            {
                Name = "E149E9DDF7D1",
                NickName = "E149E9DDF7D1"
            };
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        public void VariableParameterMaintenance()
        {
            //Change input parameter name
            var letterPattern = new GH_StringPattern("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            // The pattern restarts on every call, so Names follow current positions: the first
            // input is always A, the second B, and so on, even after removals. Nicknames change
            // only while they still equal the placeholder, so user-edited nicknames are kept.
            for (int i = 0, loopTo = Params.Input.Count - 1; i <= loopTo; i++)
            {
                var param = Params.Input[i];
                // Re-applied on every call, so inserted parameters match the registered ones.
                param.Optional = true;
                param.Access = GH_ParamAccess.item;
                param.Name = letterPattern.Next();
                if (param.NickName == "E149E9DDF7D1")
                    param.NickName = param.Name;
                string ordinal;
                switch (i)
                {

                    case 0:
                        {
                            ordinal = "First";
                            break;
                        }

                    case 1:
                        {
                            ordinal = "Second";
                            break;
                        }

                    case 2:
                        {
                            ordinal = "Third";
                            break;
                        }

                    case 3:
                        {
                            ordinal = "Fourth";
                            break;
                        }

                    case 4:
                        {
                            ordinal = "Fifth";
                            break;
                        }

                    case 5:
                        {
                            ordinal = "Sixth";
                            break;
                        }

                    case 6:
                        {
                            ordinal = "Seventh";
                            break;
                        }

                    case 7:
                        {
                            ordinal = "Eighth";
                            break;
                        }

                    case 8:
                        {
                            ordinal = "Ninth";
                            break;
                        }

                    case 9:
                        {
                            ordinal = "Tenth";
                            break;
                        }

                    default:
                        {
                            // Past the tenth input, the ordinal becomes the number plus a suffix.
                            ordinal = ((i + 1).ToString());
                            // The 11, 12 and 13 endings are tested before 1, 2 and 3, so teens get
                            // "th". Example: position 11 becomes "11th", 21 becomes "21st", 22
                            // becomes "22nd", and 112 becomes "112th".
                            if (ordinal.EndsWith("11") | ordinal.EndsWith("12") | ordinal.EndsWith("13") | ordinal.EndsWith("4") | ordinal.EndsWith("5") | ordinal.EndsWith("6") | ordinal.EndsWith("7") | ordinal.EndsWith("8") | ordinal.EndsWith("9") | ordinal.EndsWith("0"))
                            {
                                ordinal += "th";
                            }
                            else if (ordinal.EndsWith("1"))
                            {
                                ordinal += "st";
                            }
                            else if (ordinal.EndsWith("2"))
                            {
                                ordinal += "nd";
                            }
                            else if (ordinal.EndsWith("3"))
                            {
                                ordinal += "rd";
                            }

                            break;
                        }
                }

                // Example: the third input gets "Third item for multiplication".
                param.Description = String.Format("{0} item for multiplication", ordinal);
            }
        }
    }

    /// <summary>
    /// Upgrade object that replaces a component with the UpgradeFrom GUID by this multiplication
    /// component through SwapComponents. A target that is not a component gives null.
    /// </summary>
    public class MultiplicationUpdater : IGH_UpgradeObject
    {
        public MultiplicationUpdater() { }

        public DateTime Version => new DateTime(2017, 6, 19);

        public Guid UpgradeFrom => new Guid("{B8963BB1-AA57-476e-A20E-ED6CF635A49C}");

        public Guid UpgradeTo => new Guid("{CE46B74E-00C9-43C4-805A-193B69EA4A11}");

        public Grasshopper.Kernel.IGH_DocumentObject Upgrade(Grasshopper.Kernel.IGH_DocumentObject target, Grasshopper.Kernel.GH_Document document)
        {
            return target is IGH_Component c ? GH_UpgradeUtil.SwapComponents(c, UpgradeTo) : null;
        }
    }

}
