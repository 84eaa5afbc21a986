/*
 * Grasshopper component computing the XNOR of two booleans: the result is True when both inputs
 * are equal. SolveInstance reads the two inputs and writes their equality. HelpDescription builds
 * a hand-written truth table that must match that comparison.
 */
using System;
using System.Drawing;
using Grasshopper.GUI.HTML;
using MathComponents.My.Resources;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.BooleanOperators
{
	public class Component_XnorGate : GH_Component
	{
		public Component_XnorGate() : base("Gate Xnor", "Xnor", "Perform boolean biconditional (XNOR gate).", "Maths", "Operators")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddBooleanParameter("A", "A", "Left hand boolean", GH_ParamAccess.item);
			pManager.AddBooleanParameter("B", "B", "Right hand boolean", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddBooleanParameter("Result", "R", "Resulting value", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Boolean b = null;
			GH_Boolean c = null;
			// A failed read on either input leaves the output unset for this iteration, and the
			// second input is not read when the first fails.
			if (DA.GetData(0, ref b) && DA.GetData(1, ref c))
			{
				// Comparing the two values already yields a bool, so Convert.ToBoolean passes it
				// through unchanged; e.g. False and False compare equal, giving True.
				DA.SetData(0, Convert.ToBoolean(b.Value == c.Value));
			}
		}

		public override GH_Exposure Exposure
		{
			get
			{
				return GH_Exposure.senary | GH_Exposure.obscure;
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.XNORGate_24x24;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				return new Guid("{B6AEDCAC-BF43-42d4-899E-D763612F834D}");
			}
		}

		protected override string HelpDescription
		{
			get
			{
				// Five rows by three columns: row 0 holds the headers and rows 1 to 4 cover every
				// input pair with its result. The cells are set by hand, not computed.
				GH_HtmlTable h = new GH_HtmlTable(5, 3, true);
				h.set_Content(0, 0, "Left");
				h.set_Content(0, 1, "Right");
				h.set_Content(0, 2, "Result");
				h.set_Content(1, 0, "True");
				h.set_Content(1, 1, "True");
				h.set_Content(1, 2, "True");
				h.set_Content(2, 0, "True");
				h.set_Content(2, 1, "False");
				h.set_Content(2, 2, "False");
				h.set_Content(3, 0, "False");
				h.set_Content(3, 1, "True");
				h.set_Content(3, 2, "False");
				h.set_Content(4, 0, "False");
				h.set_Content(4, 1, "False");
				h.set_Content(4, 2, "True");
				// The table HTML is appended after the description and the extra sentence about
				// identical inputs.
				return this.Description + " Both inputs must be identical for the result to be True. Xnor is an inverse XOR gate.<BR><BR> \r\n" + h.FormatHtml();
			}
		}
	}
}
