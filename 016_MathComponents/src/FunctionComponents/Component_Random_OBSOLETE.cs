/*
 * Generates Number pseudo-random values inside the Range interval from a System.Random seeded by
 * Seed. A boolean Integers input rounds each value before output. Every value leaves as a
 * GH_Number, so integer mode yields whole-valued numbers rather than integer goo. The component is
 * hidden from the toolbar and follows the global prudery level. Its constructor subscribes to the
 * level's change event, Icon picks one of two bitmaps by level, and the handler clears the icon
 * cache and schedules a canvas redraw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
	public class Component_Random_OBSOLETE : GH_Component, IGH_InitCodeAware
	{
		public Component_Random_OBSOLETE()
			: base("Random", "Random", "Generate a list of pseudo random numbers.", "Sets", "Sequence")
		{
			CentralSettings.PruderyLevelChanged += PruderyLevelChanged;
		}

		public void SetInitCode(string code)
		{
			AssignInitCodeToInputParameter(1, code);
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddIntervalParameter("Range", "R", "Domain of random numeric range", GH_ParamAccess.item, new Interval(0, 1));
			pManager.AddIntegerParameter("Number", "N", "Number of random values", GH_ParamAccess.item, 1);
			pManager.AddIntegerParameter("Seed", "S", "Seed of random engine", GH_ParamAccess.item, 2);
			pManager.AddBooleanParameter("Integers", "I", "Limit to integers only", GH_ParamAccess.item, false);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddNumberParameter("Range", "R", "Range of random numbers", GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			Interval range = default(Interval);
			int numbers = 0, seed = 0;
			bool integers = false;

			if (!DA.GetData(0, ref range)) return;
			if (!DA.GetData(1, ref numbers)) return;
			if (!DA.GetData(2, ref seed)) return;
			// All four inputs must be read; if any read fails, the solve ends with no output.
			if (!DA.GetData(3, ref integers)) return;

			if (!range.IsValid || numbers <= 0)
			{
				return;
			}

			range.MakeIncreasing();

			var n = new List<GH_Number>();
			var r = new Random(seed);
			for (int i = 1; i <= numbers; i++)
			{
				double value = range.T0 + r.NextDouble() * range.Length;
				// Convert.ToInt32 rounds half to even, so 2.5 becomes 2 and 3.5 becomes 4. The
				// rounded value is stored back as a double.
				if (integers) value = Convert.ToInt32(value);

				n.Add(new GH_Number(value));
			}

			DA.SetDataList(0, n);
		}

		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.hidden; }
		}

		protected override Bitmap Icon
		{
			get
			{
				switch (CentralSettings.PruderyLevel)
				{
					case GH_PruderyFilter.None:
					case GH_PruderyFilter.Tiny:
					case GH_PruderyFilter.Mild:
						return Resources.Random_24x24;

					default:
						return Resources.Random_Safe__24x24;
				}
			}
		}

		public override Guid ComponentGuid
		{
			get { return new Guid("{B7E4E0EF-A01D-48c4-93BE-2A12D4417E22}"); }
		}

		protected override string HelpDescription
		{
			get { return Description + " The number sequence is unique but stable for each seed value. If you do not like a random distribution, try different seed values."; }
		}

		void PruderyLevelChanged()
		{
			DestroyIconCache();
			if (Attributes != null)
				Attributes.ExpireLayout();

			if (Instances.ActiveCanvas != null)
				Instances.ActiveCanvas.ScheduleRegen(50);
		}
	}
}
