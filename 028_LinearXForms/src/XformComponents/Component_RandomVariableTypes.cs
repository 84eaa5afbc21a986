using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Grasshopper.Kernel;
using Rhino.Geometry;

using Grasshopper.GUI;
using GH_IO.Serialization;
using Grasshopper.Kernel.Parameters;


namespace XformComponents
{
    /// <summary>
    /// Represents an example component with a variable set of input and output parameters.
    /// </summary>
    public class Component_RandomVariableTypes : GH_Component, IGH_VariableParameterComponent
    {
        #region Nested types

        /// <summary>
        /// Enum used to specify the type of random data to create. This probably
        /// is not the best example of enums in general, as it's more like a 3-state boolean.
        /// </summary>
        public enum RandomType : int
        {
            /// <summary>
            /// Random integer
            /// </summary>
            Integer = 0,
            /// <summary>
            /// Random double
            /// </summary>
            Double = 1,
            /// <summary>
            /// Random point
            /// </summary>
            Point = 2
        }
        #endregion

        #region Fields & Properties

        private RandomType _type; // Private member, not exposed to Grasshopper.

        /// <summary>
        /// Auxiliary property in case you want to permanently change the 
        /// type of Random values from within the code.
        /// </summary>
        public RandomType Type
        {
            get
            {
                return _type;
            }
            set
            {
                // Returning early keeps a reselection of the current type from adding an undo
                // record or rebuilding parameters.
                if (_type == value)
                {
                    return; // Nothing to change.
                }

                // Record undo event (for Undo/Redo expire solution)
                RecordUndoEvent("Type change");

                // Change type
                _type = value;
                // Only the two limit inputs and the single output change type; Count and Seed stay
                // integer parameters.
                switch (_type)
                {
                    case RandomType.Integer:
                        this.SwapParameters<Param_Integer>();
                        break;
                    case RandomType.Double:
                        this.SwapParameters<Param_Number>();
                        break;
                    case RandomType.Point:
                        this.SwapParameters<Param_Point>();
                        break;
                }

                // Update message.
                UpdateMessage();

                // Solution has expired
                ExpireSolution(false);
            }
        }
        #endregion

        /// <summary>
        /// Create a new instance of this component.
        /// </summary>
        public Component_RandomVariableTypes()
          : base("RandomEx", "RndEx",
              "Generate random data between extremes.",
              "Sets", "Sequence")
        {
            // Sets the caption for the default type, Integer, because the Type setter is never run
            // for it.
            UpdateMessage();
        }

        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("{A12DDDBF-BB49-4EF4-AEB8-5653BC882CBD}"); }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }

        #region IO

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Min", "L0", "Lower limit", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Max", "L1", "Upper limit", GH_ParamAccess.item, 100);
            pManager.AddIntegerParameter("Count", "N", "Number of values to generate", GH_ParamAccess.item, 10);
            pManager.AddIntegerParameter("Seed", "S", "Random Seed", GH_ParamAccess.item, 0);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Values", "V", "Random values", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int num = 0; // Number of generated random items.
            int seed = 0; // Random seed.

            // The first thing we need to do is retrieve all data from input parameters.
            // We'll start by retrieving the two basic parameters, num and seed.
            if (!DA.GetData(2, ref num)) { return; }
            if (!DA.GetData(3, ref seed)) { return; }
            // Zero or negative counts produce no output at all rather than an empty list.
            if (num <= 0) { return; } // If less than or equal to zero, fail gracefully.

            // Prepare a random number generator.
            var rnd = new Random(seed);

            // Then switch over the actual type of random numbers to create.
            // Notice how min and max and declared inside the case statements.
            // Where types change between a switch/case statement, you must
            // declare all variables in a scope. For more information, check:
            // http://discourse.teltera.com/t/variable-declarations-inside-switch-statement/15607
            switch (_type)
            {
                // The Integer case reads inputs 0 and 1 as int, which matches the parameters only
                // while their type follows _type.
                case RandomType.Integer:
                    {
                        int min = 0, max = 0;
                        if (!DA.GetData(0, ref min)) { return; }
                        if (!DA.GetData(1, ref max)) { return; }

                        var output = new List<int>(num);
                        for (int i = 0; i < num; i++)
                        {
                            // Random.Next excludes max and throws when min is greater than max;
                            // with the defaults 0 and 100 the values run from 0 to 99.
                            output.Add(rnd.Next(min, max));
                        }

                        // If you need to use one index more than once, you should only call SetData once.
                        // Sometimes it is more meaningful to append your output to existing results, and
                        // for that you need a more complex implementation.
                        DA.SetDataList(0, output);
                        break;
                    }
                case RandomType.Double:
                    {
                        double min = 0, max = 0;
                        if (!DA.GetData(0, ref min)) { return; }
                        if (!DA.GetData(1, ref max)) { return; }

                        var output = new List<double>(num);
                        for (int i = 0; i < num; i++)
                        {
                            // Reversed limits still work here: with min 10 and max 0 the values
                            // lie between 0 and 10, never reaching 0 exactly.
                            output.Add(min + (rnd.NextDouble() * (max - min)));
                        }

                        DA.SetDataList(0, output);
                        break;
                    }
                case RandomType.Point:
                    {
                        Point3d min = Point3d.Origin;
                        Point3d max = Point3d.Origin;
                        if (!DA.GetData(0, ref min)) { return; }
                        if (!DA.GetData(1, ref max)) { return; }

                        var output = new List<Point3d>(num);
                        for (int i = 0; i < num; i++)
                        {
                            // Each axis is drawn on its own from the same generator, so the points
                            // fill the axis-aligned box between min and max, and a seed always
                            // gives the same sequence.
                            var x = min.X + (rnd.NextDouble() * (max.X - min.X));
                            var y = min.Y + (rnd.NextDouble() * (max.Y - min.Y));
                            var z = min.Z + (rnd.NextDouble() * (max.Z - min.Z));

                            output.Add(new Point3d(x, y, z));
                        }

                        DA.SetDataList(0, output);
                        break;
                    }
            }
        }
        #endregion

        #region Additional menu items

        /// <summary>
        /// This method adds new dropdown options to the component's context menu.
        /// Base implementation will add menu items for managing custom parameters.
        /// Remember to call the base implementation if you want this functionality.
        /// </summary>
        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            // Append your items first, the base will place the custom parameter menu at the bottom.
            Menu_AppendItem(menu, "Integers", IntegerClicked, true, Type == RandomType.Integer);
            // The final argument checks the item that matches the current type.
            Menu_AppendItem(menu, "Numbers", NumberClicked, true, Type == RandomType.Double);
            Menu_AppendItem(menu, "Points", PointClicked, true, Type == RandomType.Point);
        }
        private void IntegerClicked(object sender, EventArgs e)
        {
            Type = RandomType.Integer;
            // The setter already expires the solution without recompute; this call makes the
            // canvas solve again at once.
            ExpireSolution(true);
        }
        private void NumberClicked(object sender, EventArgs e)
        {
            Type = RandomType.Double;
            ExpireSolution(true);
        }
        private void PointClicked(object sender, EventArgs e)
        {
            Type = RandomType.Point;
            ExpireSolution(true);
        }

        private void UpdateMessage()
        {
            switch (_type)
            {
                case RandomType.Integer: Message = "Integer"; break;
                case RandomType.Double: Message = "Number"; break;
                case RandomType.Point: Message = "Point"; break;
                default: Message = "unknown"; break;
            }
        }

        /// <summary>
        /// New parameters are built, given the old settings and wires, then put in the same slots,
        /// so links survive a type change.
        /// </summary>
        private void SwapParameters<T>() where T : IGH_Param, new()
        {
            var param0 = new T();
            var param1 = new T();
            var param2 = new T();

            CopySettings(Params.Input[0], param0);
            CopySettings(Params.Input[1], param1);
            CopySettings(Params.Output[0], param2);

            // Connections are moved before the old parameters are unregistered, while they can
            // still be read.
            MoveConnections(Params.Input[0], param0);
            MoveConnections(Params.Input[1], param1);
            MoveConnections(Params.Output[0], param2);

            // Each old input is removed before its replacement is registered at the same index,
            // which keeps input positions 0 and 1.
            Params.UnregisterInputParameter(Params.Input[0]);
            Params.RegisterInputParam(param0, 0);
            Params.UnregisterInputParameter(Params.Input[1]);
            Params.RegisterInputParam(param1, 1);

            Params.UnregisterOutputParameter(Params.Output[0]);
            Params.RegisterOutputParam(param2, 0);

            // Tells the canvas that the parameter layout changed so the component is drawn again.
            Params.OnParametersChanged();
            ExpireSolution(false);
        }

        private void CopySettings(IGH_Param source, IGH_Param target)
        {
            target.Name = source.Name;
            target.NickName = source.NickName;
            target.Description = source.Description;
            target.Access = source.Access;
            target.DataMapping = source.DataMapping;
            target.Locked = source.Locked;
            target.Optional = source.Optional;
        }
        private void MoveConnections(IGH_Param param0, IGH_Param param1)
        {
            while (param0.SourceCount > 0)
            {
                // Sources[0] is read each time because RemoveSource makes the list shorter; the
                // loop ends once it is empty.
                var source = param0.Sources[0];
                param0.RemoveSource(source);
                param1.AddSource(source);
            }

            while (param0.Recipients.Count > 0)
            {
                // ReplaceSource takes param0 out of the recipient's sources, which makes
                // Recipients shorter and ends the loop.
                param0.Recipients[0].ReplaceSource(param0, param1);
            }
        }
        #endregion

        #region (De)serialization

        public override bool Write(GH_IWriter writer)
        {
            // The type is stored as its int value, so the enum numbers must stay the same for
            // saved files to load.
            writer.SetInt32("RandomType", (int)_type);
            UpdateMessage();
            return base.Write(writer);
        }
        public override bool Read(GH_IReader reader)
        {
            // The type is restored without swapping parameters, because base.Read loads the saved
            // parameters, whose types already match.
            _type = (RandomType)reader.GetInt32("RandomType");
            UpdateMessage();
            return base.Read(reader);
        }
        #endregion

        #region IGH_VariableParameter member

        bool IGH_VariableParameterComponent.CanInsertParameter(GH_ParameterSide side, int index)
        {
            // All these members refuse changes, so users can't add or remove parameters; only
            // SwapParameters changes them.
            return false;
        }
        bool IGH_VariableParameterComponent.CanRemoveParameter(GH_ParameterSide side, int index)
        {
            return false;
        }
        IGH_Param IGH_VariableParameterComponent.CreateParameter(GH_ParameterSide side, int index)
        {
            return null;
        }
        bool IGH_VariableParameterComponent.DestroyParameter(GH_ParameterSide side, int index)
        {
            return false;
        }
        void IGH_VariableParameterComponent.VariableParameterMaintenance()
        {
        }
        #endregion
    }
}
