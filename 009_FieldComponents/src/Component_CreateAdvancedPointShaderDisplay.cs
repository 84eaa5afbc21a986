/*
 * Grasshopper component that collects eight style inputs into one SymbolDisplay value and outputs
 * it for Component_SymbolDisplay to draw. BeforeSolveInstance reads whether the Rotation input is
 * set to degrees and stores the answer in _degrees. SolveInstance uses that flag to convert the
 * angle to radians. It stops without output if any input is missing or the primary size is not
 * positive.
 */
using System;
using Grasshopper.Kernel.Parameters;

namespace FieldComponents
{
    /// <summary>
    /// Creates advanced symbol display properties.
    /// </summary>
    public class Component_CreateAdvancedPointShaderDisplay : Grasshopper.Kernel.GH_Component
    {
        /// <summary>
        /// Set once per solution in BeforeSolveInstance and read by every SolveInstance call in
        /// that solution; true means the Rotation input is in degrees.
        /// </summary>
        private bool _degrees;

        /// <inheritdoc />
        public Component_CreateAdvancedPointShaderDisplay()
          : base("Symbol (Advanced)", "SymAdv", "Advanced symbol display properties", "Display", "Preview")
        { }

        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            // Registration order fixes the indices used by GetData and Params.Input below; the
            // default style 11 is SymbolStyle.Tag.
            pManager.AddIntegerParameter("Style", "X", "Symbol style", Grasshopper.Kernel.GH_ParamAccess.item, 11);
            pManager.AddNumberParameter("Size Primary", "S1", "Symbol size", Grasshopper.Kernel.GH_ParamAccess.item, 20);
            pManager.AddNumberParameter("Size Secondary", "S2", "Alternative size or offset (depending on style).", Grasshopper.Kernel.GH_ParamAccess.item, 10);
            // Index 3 is the only input whose unit setting matters, because BeforeSolveInstance
            // reads its UseDegrees flag.
            pManager.AddAngleParameter("Rotation", "R", "Rotation angle", Grasshopper.Kernel.GH_ParamAccess.item, 0);
            pManager.AddColourParameter("Fill", "Cf", "Fill colour", Grasshopper.Kernel.GH_ParamAccess.item, System.Drawing.Color.YellowGreen);
            pManager.AddColourParameter("Edge", "Ce", "Edge colour", Grasshopper.Kernel.GH_ParamAccess.item, System.Drawing.Color.DarkGreen);
            pManager.AddNumberParameter("Width", "W", "Edge width", Grasshopper.Kernel.GH_ParamAccess.item, 2);
            // Adjust becomes SymbolDisplay.WorldSpace, and the display component passes its
            // negation to DrawPoints.
            pManager.AddBooleanParameter("Adjust", "A", "Adjust apparent size based on view", Grasshopper.Kernel.GH_ParamAccess.item, false);

            Component_CreateSimplePointShaderDisplay.AssignStylePresets(pManager[0] as Param_Integer);
        }

        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new Parameter_SymbolDisplayProperties(),"Symbol Display", "D", "Symbol display properties", Grasshopper.Kernel.GH_ParamAccess.item);
        }

        protected override void BeforeSolveInstance()
        {
            // Relies on index 3 being the Rotation angle parameter registered above.
            var angleParam = Params.Input[3] as Grasshopper.Kernel.Parameters.Param_Number;
            _degrees = angleParam.UseDegrees;
        }

        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            int style = -1;
            double size1 = 0.0;
            double size2 = 0.0;
            double rot = 0.0;
            System.Drawing.Color fill = System.Drawing.Color.Empty;
            System.Drawing.Color edge = System.Drawing.Color.Empty;
            bool adjust = false;
            double width = 0.0;

            // Any input that fails to resolve ends this iteration with no output set.
            if (!DA.GetData(0, ref style)) return;
            if (!DA.GetData(1, ref size1)) return;
            if (!DA.GetData(2, ref size2)) return;
            if (!DA.GetData(3, ref rot)) return;
            if (!DA.GetData(4, ref fill)) return;
            if (!DA.GetData(5, ref edge)) return;
            if (!DA.GetData(6, ref width)) return;
            if (!DA.GetData(7, ref adjust)) return;

            // A primary size of zero or less yields no output for this iteration.
            if (size1 <= 0) return;

            // Example: a Rotation of 90 in degree mode becomes about 1.5708 radians before it is
            // stored.
            if (_degrees) rot = Rhino.RhinoMath.ToRadians(rot);

            var symbol = SymbolStyle.Pin;
            try
            {
                symbol = (SymbolStyle)style;

            }
            catch (Exception)
            {
                AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Not a valid symbol style");
            }

            // Sizes, edge width and rotation are narrowed from double to float to fit
            // SymbolDisplay's fields.
            var p = new SymbolDisplay
            {
                WorldSpace = adjust,
                Style = symbol,
                PrimaryRadius = (float)size1,
                SecondaryRadius = (float)size2,
                FillColour = fill,
                EdgeColour = edge,
                EdgeWidth = (float)width,
                Rotation = (float)rot
            };
            DA.SetData(0, p);
        }

        /// <inheritdoc />
        public override Guid ComponentGuid => new Guid("{E5C82975-8011-412C-B56D-BB7FC9E7F28D}");

        /// <inheritdoc />
        protected override System.Drawing.Bitmap Icon => Properties.Resources.AdvancedSymbol_24x24;

        /// <inheritdoc />
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.tertiary | Grasshopper.Kernel.GH_Exposure.obscure;
    }
}
