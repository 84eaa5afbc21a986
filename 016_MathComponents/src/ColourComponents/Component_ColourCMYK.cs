/*
 * Grasshopper component that builds a colour from four floating-point CMYK channels using
 * RhinoCommon's ColorCMYK. Each solve reads the cyan, magenta, yellow and key inputs and rejects
 * any value that RhinoMath.IsValidDouble does not accept. It writes the converted System.Drawing
 * colour to the single output.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using MathComponents.My.Resources;
using Grasshopper.Kernel;

namespace MathComponents.ColourComponents
{
	public class Component_ColourCMYK : GH_Component
	{
		public Component_ColourCMYK() : base("Colour CMYK", "CMYK", "Create a colour from floating point {CMYK} channels.", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Each channel defaults to 0.0, so a read succeeds even when an input is unconnected.
			pManager.AddNumberParameter("Cyan", "C", "Cyan channel (cyan is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Magenta", "M", "Magenta channel (magenta is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Yellow", "Y", "Yellow channel (yellow is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Key", "K", "Key channel (key is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			double cyan = double.NaN;
			double magenta = double.NaN;
			double yellow = double.NaN;
			double k = double.NaN;
			// The reads come first, and the validity checks only run once all four reads succeed;
			// any failure leaves the output empty for this iteration.
			if (DA.GetData(0, ref cyan) && DA.GetData(1, ref magenta) && DA.GetData(2, ref yellow) && DA.GetData(3, ref k) && RhinoMath.IsValidDouble(cyan) && RhinoMath.IsValidDouble(magenta) && RhinoMath.IsValidDouble(yellow) && RhinoMath.IsValidDouble(k))
			{
				// The explicit cast turns the Rhino CMYK value into a System.Drawing.Color, the
				// type the colour output receives.
				Color color = (Color)new ColorCMYK(cyan, magenta, yellow, k);
				DA.SetData(0, color);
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
				return new Guid("{17AF01A5-A846-4769-9478-DE1DF65A0AFA}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.CMYK_24x24;
			}
		}
	}
}
