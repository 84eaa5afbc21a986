/*
 * Grasshopper component that outputs True when at least two of its three boolean inputs are True,
 * and False otherwise. Each solve reads the three inputs in order and writes one result only when
 * all three are present.
 */
using System;
using System.Drawing;
using MathComponents.My.Resources;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace MathComponents.BooleanOperators
{
	public class Component_BooleanMajorityVote : GH_Component
	{
		public Component_BooleanMajorityVote() : base("Gate Majority", "Vote", "Calculates the majority vote among three booleans.", "Maths", "Operators")
		{
		}

		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddBooleanParameter("A", "A", "First boolean", GH_ParamAccess.item);
			pManager.AddBooleanParameter("B", "B", "Second boolean", GH_ParamAccess.item);
			pManager.AddBooleanParameter("C", "C", "Third boolean", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddBooleanParameter("Result", "R", "Average value", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			GH_Boolean b = null;
			GH_Boolean c = null;
			GH_Boolean d = null;
			// The && chain stops at the first input that fails to read, and the output is then
			// left unset for this iteration.
			if (DA.GetData(0, ref b) && DA.GetData(1, ref c) && DA.GetData(2, ref d))
			{
				// Each pairwise AND checks one pair; e.g. A=True, B=False, C=True makes A&C True,
				// so the result is True.
				if ((b.Value & c.Value) | (b.Value & d.Value) | (c.Value & d.Value))
				{
					DA.SetData(0, true);
					return;
				}
				DA.SetData(0, false);
			}
		}

		public override GH_Exposure Exposure
		{
			get
			{
				// Places the component in the sixth toolbar group and marks it obscure.
				return GH_Exposure.senary | GH_Exposure.obscure;
			}
		}

		protected override Bitmap Icon
		{
			get
			{
				return Resources.TernaryMajorityVote_24x24;
			}
		}

		public override Guid ComponentGuid
		{
			get
			{
				return new Guid("{78669F9C-4FEA-44fd-AB12-2A69EEEC58DE}");
			}
		}
	}
}
