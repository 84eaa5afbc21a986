/*
 * Grasshopper component that builds a colour from four floating-point channels, where 1.0 means
 * full intensity. Each solve reads alpha, red, green and blue as GH_Number values and requires
 * each to report IsValid. It passes them to the double overload of ColourUtil.ColourFromARGB,
 * which scales by 255, rounds and clamps.
 */
using System;
using System.Drawing;
using MathComponents.My.Resources;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.ColourComponents
{
	public class Component_ColourRGB_Fractional : GH_Component
	{
		public Component_ColourRGB_Fractional() : base("Colour RGB (f)", "fRGB", "Create a colour from floating point {RGB} channels.", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddNumberParameter("Alpha", "A", "Alpha channel (1.0 = opaque)", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("Red", "R", "Red channel", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Green", "G", "Green channel", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Blue", "B", "Blue channel", GH_ParamAccess.item, 0.0);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Number alpha = null;
			GH_Number red = null;
			GH_Number green = null;
			GH_Number blue = null;
			// Validity is checked only after all four reads succeed; a failure at any step leaves
			// the output empty for this iteration.
			if (DA.GetData(0, ref alpha) && DA.GetData(1, ref red) && DA.GetData(2, ref green) && DA.GetData(3, ref blue) && alpha.IsValid && red.IsValid && green.IsValid && blue.IsValid)
			{
				// Example: red 0.5 scales to 127.5 and rounds to 128; red 1.5 scales to 382.5 and
				// is clamped to 255.
				DA.SetData(0, ColourUtil.ColourFromARGB(alpha.Value, red.Value, green.Value, blue.Value));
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
				return new Guid("{F35132C0-C298-4b9c-B446-42E960F52677}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.ARGB_Fractional_24x24;
			}
		}
	}
}
