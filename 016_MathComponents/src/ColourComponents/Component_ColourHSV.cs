/*
 * Grasshopper component that builds a colour from alpha, hue, saturation and value through
 * RhinoCommon's ColorHSV. A solve reads the four inputs and stops unless each one passes
 * RhinoMath.IsValidDouble. It then wraps the hue into 0..1 and writes the resulting System.Drawing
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
	public class Component_ColourHSV : GH_Component
	{
		public Component_ColourHSV() : base("Colour HSV", "HSV", "Create a colour from floating point {HSV} channels.", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Alpha, saturation and value all default to 1.0, so only the hue has to be connected
			// for a solve to produce a colour.
			pManager.AddNumberParameter("Alpha", "A", "Alpha channel (alpha is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("Hue", "H", "Hue channel (hue is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Saturation", "S", "Saturation channel (saturation is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("Value", "V", "Value channel (value/brightness is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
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
			double v = double.NaN;
			// A failed read on any input ends the solve with no output, and the validity checks
			// are not reached.
			if (DA.GetData(0, ref alpha) && DA.GetData(1, ref h) && DA.GetData(2, ref saturation) && DA.GetData(3, ref v))
			{
				if ((RhinoMath.IsValidDouble(alpha) && RhinoMath.IsValidDouble(h)) && (RhinoMath.IsValidDouble(saturation) && RhinoMath.IsValidDouble(v)))
				{
					// The % operator keeps the sign of the hue, so 2.6 wraps to about 0.6 but -1.4
					// only to about -0.4.
					if ((h < 0.0) || (h > 1.0))
					{
						h %= 1.0;
					}
					// Adding one turn finishes the wrap: about -0.4 becomes about 0.6, matching
					// 2.6. A hue of exactly 1.0 skips both steps.
					if (h < 0.0)
					{
						h += 1.0;
					}
					// The explicit cast converts the Rhino HSV value into the System.Drawing.Color
					// written to the output.
					Color color = (Color)new ColorHSV(alpha, h, saturation, v);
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
				return new Guid("{5958A658-20C2-4A2B-86BA-4D1B81BF5348}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.AHSV_24x24;
			}
		}
	}
}
