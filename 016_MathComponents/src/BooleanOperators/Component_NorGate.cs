/*
 * Grasshopper component computing the NOR of two booleans: the result is True only when both
 * inputs are False. SolveInstance reads both inputs and writes the negated OR. HelpDescription
 * builds a hand-written truth table that has to be kept consistent with that logic.
 */
using System;
using System.Drawing;
using Grasshopper.GUI.HTML;
using MathComponents.My.Resources;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.BooleanOperators
{
	public class Component_NorGate : GH_Component
	{
		public Component_NorGate() : base("Gate Nor", "Nor", "Perform boolean joint denial (NOR gate).", "Maths", "Operators")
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
			// If either input fails to read, nothing is written for this iteration; the second
			// read is skipped when the first fails.
			if (DA.GetData(0, ref b) && DA.GetData(1, ref c))
			{
				// Example: True and False give an OR of True, negated to False.
				DA.SetData(0, !(b.Value | c.Value));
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
				return Resources.NORGate_24x24;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				return new Guid("{548177C2-D1DB-4172-B667-BEC979E2D38B}");
			}
		}

		protected override string HelpDescription
		{
			get
			{
				// Five rows by three columns: row 0 holds the headers and rows 1 to 4 give each
				// input pair with its result. The cells are typed in, not derived from
				// SolveInstance.
				GH_HtmlTable h = new GH_HtmlTable(5, 3, true);
				h.set_Content(0, 0, "Left");
				h.set_Content(0, 1, "Right");
				h.set_Content(0, 2, "Result");
				h.set_Content(1, 0, "True");
				h.set_Content(1, 1, "True");
				h.set_Content(1, 2, "False");
				h.set_Content(2, 0, "True");
				h.set_Content(2, 1, "False");
				h.set_Content(2, 2, "False");
				h.set_Content(3, 0, "False");
				h.set_Content(3, 1, "True");
				h.set_Content(3, 2, "False");
				h.set_Content(4, 0, "False");
				h.set_Content(4, 1, "False");
				h.set_Content(4, 2, "True");
				// The table HTML follows the component description and a line break.
				return this.Description + " This is an inverse OR gate.<BR><BR> \r\n" + h.FormatHtml();
			}
		}
	}
}
