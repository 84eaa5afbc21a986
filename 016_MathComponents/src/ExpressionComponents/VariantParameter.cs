using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace MathComponents.ExpressionComponents
{
    /// <summary>
    /// An expression variable input: it holds any value as a variant, so components read it with
    /// DA.GetData(i, ref GH_Variant) and the editor reads its volatile data as VariantType items.
    /// </summary>
    public class VariantParameter : GH_Param<VariantType>
    {
        public VariantParameter()
            : base(new GH_InstanceDescription("Variant", "V", "Expression variable", "Params", "Primitive"))
        {
        }

        protected override Bitmap Icon { get { return MathComponents.My.Resources.Resources.VariantParameter_24x24; } }

        public override GH_Exposure Exposure { get { return GH_Exposure.hidden; } }

        public override Guid ComponentGuid { get { return new Guid("{A8B0E7C2-3D51-4F6A-9C2E-6B1F0D7A5E31}"); } }
    }
}
