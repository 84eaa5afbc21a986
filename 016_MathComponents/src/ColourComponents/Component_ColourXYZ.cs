/*
 * Grasshopper component that builds a colour from alpha and CIE 1931 XYZ stimulus values through
 * RhinoCommon's ColorXYZ. Each solve reads the four number inputs and checks them with
 * RhinoMath.IsValidDouble. It writes the converted System.Drawing colour to the single output.
 */
using System;
using System.Drawing;
using Rhino;
using Rhino.Display;
using MathComponents.My.Resources;
using Grasshopper.Kernel;

namespace MathComponents.ColourComponents
{
	public class Component_ColourXYZ : GH_Component
	{
		public Component_ColourXYZ() : base("Colour XYZ", "XYZ", "Create a colour from floating point {XYZ} channels (CIE 1931 spec).", "Display", "Colour")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// Alpha defaults to 1.0 and X, Y and Z to 0.0, so every read succeeds even when inputs
			// are left unconnected.
			pManager.AddNumberParameter("Alpha", "A", "Alpha channel (alpha is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 1.0);
			pManager.AddNumberParameter("X", "X", "X stimulus (X is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Y", "Y", "Y stimulus (y is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
			pManager.AddNumberParameter("Z", "Z", "Z stimulus (Z is defined in the range {0.0 to 1.0})", GH_ParamAccess.item, 0.0);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddColourParameter("Colour", "C", "Resulting colour", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			double alpha = double.NaN;
			double x = double.NaN;
			double y = double.NaN;
			double z = double.NaN;
			// The reads happen first and the validity checks follow, all joined by &&, so the
			// first failed read or invalid value ends the solve with no output.
			if (DA.GetData(0, ref alpha) && DA.GetData(1, ref x) && DA.GetData(2, ref y) && DA.GetData(3, ref z) && RhinoMath.IsValidDouble(alpha) && RhinoMath.IsValidDouble(x) && RhinoMath.IsValidDouble(y) && RhinoMath.IsValidDouble(z))
			{
				// The explicit cast converts the Rhino XYZ value into the System.Drawing.Color
				// expected by the colour output.
				Color color = (Color)new ColorXYZ(alpha, x, y, z);
				DA.SetData(0, color);
			}
		}

		public override GH_Exposure Exposure
		{
			get
			{
				// Listed in the primary toolbar group and flagged obscure.
				return GH_Exposure.primary | GH_Exposure.obscure;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				return new Guid("{77185DC2-2F18-469d-9686-00F5B6049195}");
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.XYZColor_24x24;
			}
		}
	}
}
