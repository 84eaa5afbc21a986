/*
 * Adds any number of inputs by folding them from left to right. Each connected, non-null input is
 * converted through Operation.GooToQuickType, and each later value is added to a running sum kept
 * in the first slot of the converted list. Inputs can be inserted or removed on the canvas;
 * VariableParameterMaintenance, which also runs at registration, renames them A, B, C… by position
 * and gives each an ordinal description. An iteration with no usable value records its target path
 * in _emptyPaths, and AfterSolveInstance creates those branches in the output tree, because gap
 * logic is turned off while solving. Both BeforeSolveInstance and AfterSolveInstance clear that
 * set, so it only ever holds paths from the current solution.
 */
using System;
using Grasshopper.Kernel;
using MathComponents.Operations;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using System.Drawing;
using System.Collections.Generic;

namespace MathComponents.OperatorComponents
{

    public class Component_VariableAddition : GH_Component, IGH_VariableParameterComponent, IGH_InitCodeAware
    {
        /// <summary>
        /// Target paths of iterations that produced no output, filled in SolveInstance and used in
        /// AfterSolveInstance; being a set, a path reached twice is stored once.
        /// </summary>
        private readonly HashSet<GH_Path> _emptyPaths = new HashSet<GH_Path>();
        /// <summary>
        /// Sentinel used as the name and nickname of a newly created input;
        /// VariableParameterMaintenance replaces a nickname only while it still equals this value.
        /// Component_VariableSubtraction uses this same constant.
        /// </summary>
        public const string UnnamedConstant = "E149E9DDF7D1";

        public Component_VariableAddition()
            : base("Addition", "A+B", "Mathematical addition", "Math", "Operators")
        {
        }

        /// <summary>
        /// Passes typed init code to the input at index 1, the second operand; the first input is
        /// left as it is.
        /// </summary>
        public void SetInitCode(string code)
        {
            this.AssignInitCodeToInputParameter(1, code);
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Addition_24x24;
            }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.primary;
            }
        }

        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("{A0D62394-A118-422D-ABB3-6AF115C75B25}");
            }
        }

        /// <summary>
        /// Both inputs start with an empty name and the sentinel nickname, and the maintenance call
        /// after them assigns the names A and B, matching nicknames and descriptions.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(string.Empty, UnnamedConstant, string.Empty, GH_ParamAccess.item);
            pManager.AddGenericParameter(string.Empty, UnnamedConstant, string.Empty, GH_ParamAccess.item);

            this.VariableParameterMaintenance();
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Result of addition", GH_ParamAccess.item);
        }

        /// <summary>
        /// Clears the set at the start of each solution so branches recorded by an earlier solution
        /// are not recreated.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _emptyPaths.Clear();
        }

        protected override void AfterSolveInstance()
        {
            if (_emptyPaths.Count > 0)
            {
                // The single output is registered as a generic parameter, which is why this cast
                // to Param_GenericObject holds.
                GH_Structure<IGH_Goo> _innerTree = ((Param_GenericObject)Params.Output[0]).VolatileData;

                foreach (GH_Path _path in _emptyPaths)
                {
                    // EnsurePath adds an empty branch at this path if none exists, so downstream
                    // components still see a branch for an iteration that had no inputs.
                    _innerTree.EnsurePath(_path);
                }
            }

            _emptyPaths.Clear();
        }

        /// <summary>
        /// Example: inputs 1, 2 and 3 give 1+2=3 in the first slot, then 3+3=6 as the output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            // With gap logic off, an iteration that sets no data leaves nothing in the output; the
            // empty branch for it is supplied later through _emptyPaths.
            access.DisableGapLogic();

            //Make a list of Goo instances, to try to cast
            List<IGH_Goo> _in = new List<IGH_Goo>();
            // Inputs are optional, so a missing or null value is skipped rather than stopping the
            // iteration; the values that remain keep their input order.
            for (int _i = 0; _i <= Params.Input.Count - 1; _i++)
            {
                IGH_Goo _arg = null;
                if (access.GetData(_i, ref _arg))
                {
                    if (_arg != null)
                    {
                        _in.Add(_arg);
                    }
                }
            }

            //Convert Goo instances to IGH_QuickCast items
            List<IGH_QuickCast> _transformed =
                Operation.GooToQuickType(_in);

            //Short circuits after type conversion
            if (_transformed.Count == 0)
            {
                // No usable value at all: nothing is output for this iteration, and only its path
                // is remembered for AfterSolveInstance.
                _emptyPaths.Add(access.ParameterTargetPath(0));
                return;
            }
            else if (_transformed.Count == 1)
            {
                // A single value is passed straight through, without calling the addition.
                access.SetData(0, _transformed[0]);
                return;
            }

            Addition _mathop = Addition.Instance;
            // Starts at index 1 because index 0 holds the running sum.
            for (int _i = 1; _i <= _transformed.Count - 1; _i++)
            {

                //Arguments provided across all inputs
                IGH_QuickCast _subject = _transformed[0];
                IGH_QuickCast _with = _transformed[_i];

                //Attempt to perform mathematical operation
                IGH_QuickCast _type = null;
                // Perform returns a message and sets _type to the result; a null result marks a
                // failed or unsupported pairing, and the message says why.
                string _message = _mathop.Perform(_subject, _with, out _type);

                //Display message
                if (_type == null)
                {
                    // The failing operand is skipped and the running sum kept, so the output is
                    // still the sum of the rest: 5, an unsupported value and 2 output 7, along
                    // with the error.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, _message);
                    continue;
                }

                // Overwriting the first slot makes the next pass add onto the sum so far.
                _transformed[0] = _type;
            }

            //Output
            access.SetData(0, _transformed[0]);
        }

        public bool CanInsertParameter(GH_ParameterSide side, int index)
        {
            return side == GH_ParameterSide.Input;
        }

        /// <summary>
        /// The output can never be removed; an input can be removed only while at least two exist,
        /// so one input always remains.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;

            if (Params.Input.Count < 2) return false;

            return true;
        }

        /// <summary>
        /// The new input carries the sentinel name and nickname until VariableParameterMaintenance
        /// gives it its letter and description.
        /// </summary>
        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            return new Param_GenericObject()
            {
                Name = UnnamedConstant,
                NickName = UnnamedConstant
            };
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// Renames every input from its position, so after an insert or removal the names run A, B,
        /// C in order with no gaps.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            GH_StringPattern _keylist = new GH_StringPattern("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            for (int _i = 0; _i <= Params.Input.Count - 1; _i++)
            {
                IGH_Param _param = Params.Input[_i];

                //Never allow missing inputs, also ensure item access
                _param.Optional = true;
                // Forces item access so SolveInstance reads one value per input in each iteration.
                _param.Access = GH_ParamAccess.item;

                //Always name parameters so they ascend through the alphabet
                _param.Name = _keylist.Next();

                //Change nick name if it has the same nick name as name (don't override custom naming)
                if (_param.NickName == UnnamedConstant)
                {
                    // A nickname the user has changed no longer matches the sentinel and is kept;
                    // only untouched nicknames follow the letter name.
                    _param.NickName = _param.Name;
                }

                //Prepare ordinal section of description
                string _ordpost;
                // Indices 0 to 9 get spelled-out words; from index 10 on, the description uses the
                // number i+1 with a suffix.
                switch (_i)
                {
                    case 0: _ordpost = "First"; break;
                    case 1: _ordpost = "Second"; break;
                    case 2: _ordpost = "Third"; break;
                    case 3: _ordpost = "Fourth"; break;
                    case 4: _ordpost = "Fifth"; break;
                    case 5: _ordpost = "Sixth"; break;
                    case 6: _ordpost = "Seventh"; break;
                    case 7: _ordpost = "Eighth"; break;
                    case 8: _ordpost = "Ninth"; break;
                    case 9: _ordpost = "Tenth"; break;
                    default:
                        _ordpost = (_i + 1).ToString();
                        // The 11, 12 and 13 endings are tested before the 1, 2 and 3 endings so
                        // that 11, 12, 13 and 111 take th; for example index 20 gives 21st, index
                        // 21 gives 22nd and index 110 gives 111th.
                        if (_ordpost.EndsWith("11") ||
                            _ordpost.EndsWith("12") ||
                            _ordpost.EndsWith("13") ||
                            _ordpost.EndsWith("4") ||
                            _ordpost.EndsWith("5") ||
                            _ordpost.EndsWith("6") ||
                            _ordpost.EndsWith("7") ||
                            _ordpost.EndsWith("8") ||
                            _ordpost.EndsWith("9") ||
                            _ordpost.EndsWith("0"))
                        {

                            _ordpost += "th";

                        }
                        else if (_ordpost.EndsWith("1"))
                        {

                            _ordpost += "st";

                        }
                        else if (_ordpost.EndsWith("2"))
                        {

                            _ordpost += "nd";

                        }
                        else if (_ordpost.EndsWith("3"))
                        {

                            _ordpost += "rd";

                        }
                        break;
                }

                //Description
                _param.Description = string.Format("{0} item for addition", _ordpost);
            }
        }
    }

}
