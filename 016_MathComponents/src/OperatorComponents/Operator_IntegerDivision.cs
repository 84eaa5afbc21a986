/*
 * Divides one integer by another with C# integer division and outputs the integer quotient. A zero
 * divisor adds an error and sets no output for that iteration.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace MathComponents.OperatorComponents
{
    public class Operator_IntegerDivision : GH_Component, IGH_InitCodeAware
    {
        public Operator_IntegerDivision()
            : base("Integer Division", "A\\B", "Mathematical integer division", "Maths", "Operators")
        {
        }

        public void SetInitCode(string code)
        {
            // Sends typed init code to input index 1, the divisor.
            this.AssignInitCodeToInputParameter(1, code);
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return My.Resources.Resources.IntegerDivision_24x24;
            }
        }

        public override System.Guid ComponentGuid
        {
            get
            {
                return new Guid("{54DB2568-3441-4ae2-BCEF-92C4CC608E11}");
            }
        }

        public override Grasshopper.Kernel.GH_Exposure Exposure
        {
            get
            {
                // Combines the secondary and obscure flags for this component's placement.
                return GH_Exposure.secondary | GH_Exposure.obscure;
            }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("A", "A", "Item to divide (dividend)", GH_ParamAccess.item);
            pManager.AddIntegerParameter("B", "B", "Item to divide with (divisor)", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Result", "R", "Result of integer division", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int a = 0;
            int b = 0;

            // Both inputs must supply a value; if either is missing, nothing is output and no
            // message is added here.
            if (DA.GetData<int>(0, ref a) && DA.GetData<int>(1, ref b))
            {
                // Checked before dividing, because integer division by zero throws instead of
                // producing a value.
                if (b == 0)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Division by zero");
                    return;
                }

                // C# integer division truncates toward zero: 7 and 2 give 3, and -7 and 2 give -3.
                DA.SetData(0, a / b);
            }
        }
    }

}
