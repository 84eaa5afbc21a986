using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
    /// <summary>
    /// Defines a <see cref="GH_Component"/> class that involves two one-dimensional domains.
    /// </summary>
    public class Component_Construct2DInterval : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_Construct2DInterval"/> class.
        /// </summary>
        public Component_Construct2DInterval()
          : base("Construct Domain²", "Dom²", "Create a two-dimensional domain from two simple domains.", "Maths", "Domain")
        {
        }
        #endregion

        /// <summary>
        /// Registers the input param for the <see cref="Component_Construct2DInterval"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Both inputs default to 0 to 1, so an unconnected input still yields a unit side.
            // They are read back by position, U first and V second.
            pManager.AddIntervalParameter("Domain U", "U", "Domain in {u} direction", GH_ParamAccess.item, new Interval(0.0, 1.0));
            pManager.AddIntervalParameter("Domain V", "V", "Domain in {v} direction", GH_ParamAccess.item, new Interval(0.0, 1.0));
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_Construct2DInterval"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("2D Domain", "I²", "Two dimensional numeric domain of {u} and {v}", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_Construct2DInterval"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Interval U = null, V = null;
            // Reading the goo wrappers lets IsValid reject unset domains. If any check fails, no
            // output is written.
            if (DA.GetData(0, ref U) && DA.GetData(1, ref V) && U.IsValid && V.IsValid)
            {

                // The intervals go in unchanged, so a reversed domain such as 5 to 2 stays
                // reversed in the 2D result.
                DA.SetData(0, new UVInterval(U.Value, V.Value));
            }
        }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_Construct2DInterval"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_Construct2DInterval"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.Compose2DInterval_24x24; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_Construct2DInterval"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{8555A743-36C1-42b8-ABCC-06D9CB94519F}"); } }
    }

    /// <summary>
    /// Defines a <see cref="GH_Component"/> class that constructs a two-dimensional domain from
    /// four different numbers.
    /// </summary>
    public class Component_Construct2DInterval_Numeric : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_Construct2DInterval_Numeric"/> class.
        /// </summary>
        public Component_Construct2DInterval_Numeric()
          : base("Construct Domain²", "Dom²Num", "Create a two-dimensinal domain from four numbers.", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Registers the input param for the <see cref="Component_Construct2DInterval_Numeric"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Inputs 0 to 3 are read by position as U0, U1, V0 and V1. Reordering these
            // registrations would silently swap ends or axes.
            pManager.AddNumberParameter("U min", "U0", "Lower limit of domain in {u} direction", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("U max", "U1", "Upper limit of domain in {u} direction", GH_ParamAccess.item, 1.0);
            pManager.AddNumberParameter("V min", "V0", "Lower limit of domain in {v} direction", GH_ParamAccess.item, 0.0);
            pManager.AddNumberParameter("V max", "V1", "Upper limit of domain in {v} direction", GH_ParamAccess.item, 1.0);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_Construct2DInterval_Numeric"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddInterval2DParameter("2D Domain", "I²", "Two dimensional numeric domain of {u} and {v}", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_Construct2DInterval_Numeric"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Number U0 = null, U1 = null, V0 = null, V1 = null;
            // All four numbers must be present and valid; otherwise the output stays empty.
            if (DA.GetData(0, ref U0) && DA.GetData(1, ref U1) && DA.GetData(2, ref V0) && DA.GetData(3, ref V1) && U0.IsValid && U1.IsValid && V0.IsValid && V1.IsValid)
            {
                // The ends are not sorted: U min 4 with U max 1 gives the reversed interval 4 to
                // 1, and it is passed on as such.
                Interval IU = new Interval(U0.Value, U1.Value);
                Interval IV = new Interval(V0.Value, V1.Value);

                DA.SetData(0, new UVInterval(IU, IV));
            }
        }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_Construct2DInterval_Numeric"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_Construct2DInterval_Numeric"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.Compose2DIntervalNumeric_24x24; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_Construct2DInterval_Numeric"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{9083B87F-A98C-4e41-9591-077AE4220B19}"); } }
    }

    /// <summary>
    /// Defines a <see cref="GH_Component"/> class that can deconstruct a two-dimensional domain
    /// into its two <see cref="Interval"/> components.
    /// </summary>
    public class Component_Deconstruct2DInterval : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_Deconstruct2DInterval"/> class.
        /// </summary>
        public Component_Deconstruct2DInterval() : base("Deconstruct Domain²", "DeDom2", "Deconstruct a two-dimensional domain into its component parts", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Registers the input param for the <see cref="Component_Deconstruct2DInterval"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // There is no default here, so an unconnected input leaves both outputs empty.
            pManager.AddInterval2DParameter("Domain", "I", "Base domain", GH_ParamAccess.item);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_Deconstruct2DInterval"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddIntervalParameter("U component", "U", "{u} component of domain", GH_ParamAccess.item);
            pManager.AddIntervalParameter("V component", "V", "{v} component of domain", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_Deconstruct2DInterval"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Interval2D i2 = null;
            // An invalid 2D domain writes nothing, rather than passing on its parts.
            if (DA.GetData(0, ref i2) && i2.IsValid)
            {
                // Output 0 is U and output 1 is V; downstream wires depend on that order.
                DA.SetData(0, i2.Value.U);
                DA.SetData(1, i2.Value.V);
            }
        }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_Deconstruct2DInterval"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_Deconstruct2DInterval"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.Decompose2DInterval_24x24; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_Deconstruct2DInterval"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{F0ADFC96-B175-46a6-80C7-2B0EE17395C4}"); } }
    }

    /// <summary>
    /// Defines a <see cref="GH_Component"/> class that decomposes a two-dimensional
    /// domain into its four numerical components.
    /// </summary>
    public class Component_Deconstruct2DInterval_Numeric : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_Deconstruct2DInterval_Numeric"/> class.
        /// </summary>
        public Component_Deconstruct2DInterval_Numeric() :
          base("Deconstruct Domain²", "DeDom2Num", "Deconstruct a two-dimensional domain into four numbers", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Registers the input param for the <see cref="Component_Deconstruct2DInterval_Numeric"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // There is no default here, so an unconnected input leaves all four outputs empty.
            pManager.AddInterval2DParameter("Domain", "I", "Base domain", GH_ParamAccess.item);
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_Deconstruct2DInterval_Numeric"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // Output indices 0 to 3 must match the SetData calls in SolveInstance.
            pManager.AddNumberParameter("U min", "U0", "Lower limit of domain in {u} direction", GH_ParamAccess.item);
            pManager.AddNumberParameter("U max", "U1", "Upper limit of domain in {u} direction", GH_ParamAccess.item);
            pManager.AddNumberParameter("V min", "V0", "Lower limit of domain in {v} direction", GH_ParamAccess.item);
            pManager.AddNumberParameter("V max", "V1", "Upper limit of domain in {v} direction", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_Deconstruct2DInterval_Numeric"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Interval2D i2 = null;
            if (DA.GetData(0, ref i2) && i2.IsValid)
            {
                // Ends are written as stored, not as minimum and maximum. For a reversed U of 4 to
                // 1, U min reports 4 and U max reports 1.
                DA.SetData(0, new GH_Number(i2.Value.U0));
                DA.SetData(1, new GH_Number(i2.Value.U1));
                DA.SetData(2, new GH_Number(i2.Value.V0));
                DA.SetData(3, new GH_Number(i2.Value.V1));
            }
        }
        /// <summary>
        /// Gets the exposure of the <see cref="Component_Deconstruct2DInterval_Numeric"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.tertiary | GH_Exposure.obscure; } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon for the <see cref="Component_Deconstruct2DInterval_Numeric"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.Decompose2DIntervalNumeric_24x24; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_Deconstruct2DInterval_Numeric"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{47C30F9D-B685-4d4d-9B20-5B60E48D5AF8}"); } }
    }
}
