/*
 * Subtracts every later input from the first, working left to right, so the order of the inputs
 * decides the result. Connected, non-null inputs are converted with Operation.GooToQuickType, and
 * the first slot of the converted list carries the running difference through the loop. Users can
 * add or remove inputs, and VariableParameterMaintenance renames them A, B, C… by position and
 * writes ordinal descriptions. Iterations with no usable value leave their target path in
 * _emptyPaths, and AfterSolveInstance turns those paths into empty output branches, since gap
 * logic is disabled during solving.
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

    public class Component_VariableSubtraction : GH_Component, IGH_VariableParameterComponent, IGH_InitCodeAware
    {
        /// <summary>
        /// Output paths of iterations that had nothing to output; SolveInstance adds to it and
        /// AfterSolveInstance reads and clears it.
        /// </summary>
        private readonly HashSet<GH_Path> _emptyPaths = new HashSet<GH_Path>();

        public Component_VariableSubtraction()
            : base("Subtraction", "A-B", "Mathematical subtraction", "Math", "Operators")
        {
        }

        /// <summary>
        /// Sends typed init code to the input at index 1, so it fills the first value subtracted
        /// from A.
        /// </summary>
        public void SetInitCode(string code)
        {
            this.AssignInitCodeToInputParameter(1, code);
        }

        protected override Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.Subtraction_24x24;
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
                // SubtractionUpdater.UpgradeTo returns this same GUID, so documents upgraded by it
                // rely on the value staying unchanged.
                return new Guid("{9C007A04-D0D9-48E4-9DA3-9BA142BC4D46}");
            }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Shares the sentinel constant from Component_VariableAddition;
            // VariableParameterMaintenance, called next, turns these into inputs A and B.
            pManager.AddGenericParameter(string.Empty, Component_VariableAddition.UnnamedConstant, string.Empty, GH_ParamAccess.item);
            pManager.AddGenericParameter(string.Empty, Component_VariableAddition.UnnamedConstant, string.Empty, GH_ParamAccess.item);

            this.VariableParameterMaintenance();
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Result", "R", "Result of subtraction", GH_ParamAccess.item);
        }

        /// <summary>
        /// Empties the set before a new solution, so paths recorded during an earlier solution are
        /// not reused.
        /// </summary>
        protected override void BeforeSolveInstance()
        {
            _emptyPaths.Clear();
        }

        protected override void AfterSolveInstance()
        {
            if (_emptyPaths.Count > 0)
            {
                // The output was registered with AddGenericParameter, so it is a
                // Param_GenericObject and this cast holds.
                GH_Structure<IGH_Goo> _innerTree = ((Param_GenericObject)Params.Output[0]).VolatileData;

                foreach (GH_Path _path in _emptyPaths)
                {
                    // Creates an empty branch at each recorded path, so an iteration with no
                    // inputs still leaves a matching branch in the output.
                    _innerTree.EnsurePath(_path);
                }
            }

            _emptyPaths.Clear();
        }

        /// <summary>
        /// Example: inputs 10, 3 and 2 give 10-3=7 in the first slot, then 7-2=5 as the output;
        /// reordering them to 2, 3, 10 gives -11.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess access)
        {
            // Stops the iteration from leaving an entry when no data is set; empty iterations are
            // handled instead by _emptyPaths.
            access.DisableGapLogic();

            //Make a list of Goo instances, to try to cast
            List<IGH_Goo> _in = new List<IGH_Goo>();
            // Every input is optional, so one that is missing or null is left out and the others
            // move up while keeping their order.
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
                // Nothing usable came in, so no data is set; only the path is kept so the branch
                // can be created after solving.
                _emptyPaths.Add(access.ParameterTargetPath(0));
                return;
            }
            else if (_transformed.Count == 1)
            {
                // A lone value is output as it is, with no subtraction performed.
                access.SetData(0, _transformed[0]);
                return;
            }

            Subtraction _mathop = Subtraction.Instance;
            // Index 0 is the running difference, so the operands to subtract start at index 1.
            for (int _i = 1; _i <= _transformed.Count - 1; _i++)
            {

                //Arguments provided across all inputs
                IGH_QuickCast _subject = _transformed[0];
                IGH_QuickCast _with = _transformed[_i];

                //Attempt to perform mathematical operation
                IGH_QuickCast _type = null;
                // The message comes back as the return value and the result through _type; a null
                // _type means the pairing could not be subtracted.
                string _message = _mathop.Perform(_subject, _with, out _type);

                //Display message
                if (_type == null)
                {
                    // The operand that failed is skipped while the running difference stays, so
                    // 10, an unsupported value and 4 output 6 together with the error message.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, _message);
                    continue;
                }

                // Storing the result in slot 0 makes it the value the next operand is subtracted
                // from.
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
        /// Outputs are fixed; an input is removable only while two or more exist, which leaves at
        /// least one input at all times.
        /// </summary>
        public bool CanRemoveParameter(GH_ParameterSide side, int index)
        {
            if (side == GH_ParameterSide.Output) return false;

            if (Params.Input.Count < 2) return false;

            return true;
        }

        public IGH_Param CreateParameter(GH_ParameterSide side, int index)
        {
            // Starts with the sentinel name and nickname, which VariableParameterMaintenance then
            // replaces with the letter for its position.
            return new Param_GenericObject()
            {
                Name = Component_VariableAddition.UnnamedConstant,
                NickName = Component_VariableAddition.UnnamedConstant
            };
        }

        public bool DestroyParameter(GH_ParameterSide side, int index)
        {
            return true;
        }

        /// <summary>
        /// Recomputes names and descriptions for all inputs from their positions, so inserting or
        /// removing one shifts the later letters instead of leaving gaps.
        /// </summary>
        public void VariableParameterMaintenance()
        {
            GH_StringPattern _keylist = new GH_StringPattern("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
            for (int _i = 0; _i <= Params.Input.Count - 1; _i++)
            {
                IGH_Param _param = Params.Input[_i];

                //Never allow missing inputs, also ensure item access
                _param.Optional = true;
                // Item access gives SolveInstance a single value per input in each iteration.
                _param.Access = GH_ParamAccess.item;

                //Always name parameters so they ascend through the alphabet
                _param.Name = _keylist.Next();

                //Change nick name if it has the same nick name as name (don't override custom naming)
                if (_param.NickName == Component_VariableAddition.UnnamedConstant)
                {
                    // Only a nickname still equal to the sentinel is replaced, so a nickname the
                    // user has typed stays.
                    _param.NickName = _param.Name;
                }

                //Prepare ordinal section of description
                string _ordpost;
                // Indices 0 to 9 are spelled out; larger indices fall to the numeric form built
                // from i+1.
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
                        // The 11, 12 and 13 endings are checked before 1, 2 and 3 so that 11, 12,
                        // 13 and 112 get th; index 10 gives 11th, index 22 gives 23rd and index 30
                        // gives 31st.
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
                _param.Description = string.Format("{0} operand for subtraction", _ordpost);
            }
        }
    }

}
