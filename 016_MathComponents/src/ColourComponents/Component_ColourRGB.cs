/*
 * Grasshopper component that builds a colour from four integer channels. Each solve reads alpha,
 * red, green and blue as GH_Integer values and hands them to ColourUtil.ColourFromARGB, which
 * clamps each channel to 0..255 before creating the colour.
 */
using System;
using System.Drawing;
using MathComponents.My.Resources;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.ColourComponents
{
	public class Component_ColourRGB : GH_Component
	{
		public Component_ColourRGB() : base("Colour RGB", "RGB", "Create a colour from {RGB} channels.", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Alpha defaults to 255 and the colour channels to 0, so an unconnected component
			// gives opaque black.
			pManager.AddIntegerParameter("Alpha", "A", "Alpha channel (255 = opaque)", GH_ParamAccess.item, 255);
			pManager.AddIntegerParameter("Red", "R", "Red channel", GH_ParamAccess.item, 0);
			pManager.AddIntegerParameter("Green", "G", "Green channel", GH_ParamAccess.item, 0);
			pManager.AddIntegerParameter("Blue", "B", "Blue channel", GH_ParamAccess.item, 0);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Integer alpha = null;
			GH_Integer red = null;
			GH_Integer green = null;
			GH_Integer blue = null;
			if (DA.GetData(0, ref alpha) && DA.GetData(1, ref red) && DA.GetData(2, ref green) && DA.GetData(3, ref blue))
			{
				// Out-of-range channels are clamped rather than rejected: red 300 with green -20
				// becomes red 255 and green 0.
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
				return new Guid("{49D2E200-B34E-4e1c-82A3-07FEB4CB9378}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.ARGB_24x24;
			}
		}
	}
}
