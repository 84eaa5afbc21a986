/*
 * Grasshopper component that builds a colour from alpha and CIE L*a*b channels through
 * RhinoCommon's ColorLAB. Each solve reads alpha, luminance and the two opposing colour channels
 * and checks every value with RhinoMath.IsValidDouble. It writes the converted System.Drawing
 * colour, and a failed read or an invalid value leaves the output empty.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using MathComponents.My.Resources;
using Grasshopper.Kernel;

namespace MathComponents.ColourComponents
{
	public class Component_ColourLAB : GH_Component
	{
		public Component_ColourLAB() : base("Colour L*ab", "L*AB", "Create a colour from floating point {CIE L*ab} channels.", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// The inputs are registered in the order alpha, luminance, A, B, and SolveInstance
			// reads them by indices 0 to 3, so any reordering here must be matched there.
			pManager.AddNumberParameter("Alpha", "A", "Alpha channel (alpha is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("Luminance", "L", "Luminance channel (luminance is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("A", "A", "First colour channel (A is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("B", "B", "Opposing colour channel (B is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.5);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			double alpha = double.NaN;
			double luminance = double.NaN;
			double channelA = double.NaN;
			double b = double.NaN;
			// The four reads run before the validity checks, and && stops at the first failure.
			if (DA.GetData(0, ref alpha) && DA.GetData(1, ref luminance) && DA.GetData(2, ref channelA) && DA.GetData(3, ref b) && RhinoMath.IsValidDouble(alpha) && RhinoMath.IsValidDouble(luminance) && RhinoMath.IsValidDouble(channelA) && RhinoMath.IsValidDouble(b))
			{
				// The arguments go to ColorLAB in the order alpha, luminance, A, B, the same order
				// in which the inputs are registered.
				Color color = (Color)new ColorLAB(alpha, luminance, channelA, b);
				DA.SetData(0, color);
			}
		}

		public override GH_Exposure Exposure
		{
			get
			{
				// Shown in the primary toolbar group but flagged obscure.
				return GH_Exposure.primary | GH_Exposure.obscure;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				return new Guid("{F922ED44-6E4A-44a0-8B4B-4B4A46BDFE29}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.CieLAB_24x24;
			}
		}
	}
}
