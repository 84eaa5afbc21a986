/*
 * Grasshopper component that builds a colour from alpha, hue, saturation and luminance via
 * RhinoCommon's ColorHSL. Each solve reads all four inputs and requires each one to pass
 * RhinoMath.IsValidDouble. It then wraps the hue into the 0..1 range and writes the converted
 * colour.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using MathComponents.My.Resources;
using Grasshopper.Kernel;

namespace MathComponents.ColourComponents
{
	public class Component_ColourHSL : GH_Component
	{
		public Component_ColourHSL() : base("Colour HSL", "HSL", "Create a colour from floating point {HSL} channels.", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Defaults of alpha 1.0, saturation 1.0 and luminance 0.5 let a solve produce a colour
			// when only the hue is connected.
			pManager.AddNumberParameter("Alpha", "A", "Alpha channel (alpha is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("Hue", "H", "Hue channel (hue is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Saturation", "S", "Saturation channel (saturation is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("Luminance", "L", "Luminance channel (luminance is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.5);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			double alpha = double.NaN;
			double h = double.NaN;
			double saturation = double.NaN;
			double luminance = double.NaN;
			if (DA.GetData(0, ref alpha) && DA.GetData(1, ref h) && DA.GetData(2, ref saturation) && DA.GetData(3, ref luminance))
			{
				if ((RhinoMath.IsValidDouble(alpha) && RhinoMath.IsValidDouble(h)) && (RhinoMath.IsValidDouble(saturation) && RhinoMath.IsValidDouble(luminance)))
				{
					// Hue is treated as cyclic. The remainder keeps the sign of the dividend, so
					// 1.25 becomes 0.25 while -0.25 stays -0.25 at this step.
					if ((h < 0.0) || (h > 1.0))
					{
						h %= 1.0;
					}
					// Negative remainders are shifted up one turn, so -0.25 becomes 0.75; a hue of
					// exactly 1.0 is left unchanged by both steps.
					if (h < 0.0)
					{
						h += 1.0;
					}
					// The explicit cast converts the Rhino HSL value into the System.Drawing.Color
					// written to the output.
					Color color = (Color)new ColorHSL(alpha, h, saturation, luminance);
					DA.SetData(0, color);
				}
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
				return new Guid("{A45D68B3-C299-4b17-BDAE-7975F216CEC6}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.AHSL_24x24;
			}
		}
	}
}
