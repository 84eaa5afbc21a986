/*
 * Generates Number pseudo-random values inside the Range interval from a System.Random seeded by
 * Seed. Each value is output as a GH_Number, or as a rounded GH_Integer when the Integers menu
 * option is on. That option lives in the component's stored values. The context menu toggles it,
 * ValuesChanged mirrors it into the Message label, and SolveInstance copies it into
 * m_integerCache. The constructor subscribes to the global prudery-level event, so the
 * level-dependent icon can be rebuilt when the level changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;
using Rhino.Geometry;

namespace MathComponents.FunctionComponents
{
	public class Component_Random : GH_Component, IGH_InitCodeAware
	{
		bool m_integerCache;

		public Component_Random()
			: base("Random", "Random", "Generate a list of pseudo random numbers.", "Sets", "Sequence")
		{
			CentralSettings.PruderyLevelChanged += PruderyLevelChanged;
		}

		public void SetInitCode(string code)
		{
			AssignInitCodeToInputParameter(1, code);
		}

		protected override Bitmap Icon
		{
			get
			{
				// None, Tiny and Mild use the standard icon; every other filter level uses the
				// alternate one.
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

		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.tertiary; }
		}

		public override Guid ComponentGuid
		{
			get { return new Guid("{2AB17F9A-D852-4405-80E1-938C5E57E78D}"); }
		}

		protected override string HelpDescription
		{
			get { return Description + " The number sequence is unique but stable for each seed value. If you do not like a random distribution, try different seed values."; }
		}

		void PruderyLevelChanged()
		{
			// Dropping the cached icon makes the next Icon read pick the bitmap for the new level.
			// The layout is then expired and a canvas redraw scheduled so the change shows.
			DestroyIconCache();
			if (Attributes != null)
				Attributes.ExpireLayout();

			if (Instances.ActiveCanvas != null)
				Instances.ActiveCanvas.ScheduleRegen(50);
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddIntervalParameter("Range", "R", "Domain of random numeric range", GH_ParamAccess.item, new Interval(0, 1));
			pManager.AddIntegerParameter("Number", "N", "Number of random values", GH_ParamAccess.item, 1);
			pManager.AddIntegerParameter("Seed", "S", "Seed of random engine", GH_ParamAccess.item, 2);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Random", "R", "Random numbers", GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// The menu flag is read only on the first iteration and reused by every later
			// iteration of the same solution.
			if (DA.Iteration == 0) m_integerCache = GetValue("Integers", false);

			Interval range = default(Interval);
			int numbers = 0, seed = 0;
			if (!DA.GetData<Interval>(0, ref range)) return;
			if (!DA.GetData<int>(1, ref numbers)) return;
			if (!DA.GetData<int>(2, ref seed)) return;

			if (!range.IsValid || numbers <= 0)
			{
				return;
			}

			// MakeIncreasing puts the smaller bound in T0, so a reversed range such as 5 to 2
			// samples the same span as 2 to 5.
			range.MakeIncreasing();

			var n = new List<IGH_Goo>();
			var r = new Random(seed);
			for (int i = 1; i <= numbers; i++)
			{
				// NextDouble lies in [0, 1), so with range 2 to 5 a draw of 0.5 gives 3.5. In
				// integer mode Convert.ToInt32 rounds half to even, so 3.5 becomes 4. Values near
				// T1 can round up to T1 itself.
				double value = range.T0 + r.NextDouble() * range.Length;

				IGH_Goo output = null;
				if (m_integerCache) output = new GH_Integer(Convert.ToInt32(value));
				else output = new GH_Number(value);

				n.Add(output);
			}

			DA.SetDataList(0, n);
		}

		protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
		{
			var item = Menu_AppendItem(menu, "Integer Numbers", Menu_IntegersClicked, true, GetValue("Integers", false));
			item.ToolTipText = "When checked, only integers are outputted";
		}

		void Menu_IntegersClicked(object sender, EventArgs e)
		{
			RecordUndoEvent("Random Integers");
			// Recording the undo event before flipping the flag lets the toggle be undone; the
			// expired solution then recomputes in the new mode.
			SetValue("Integers", !GetValue("Integers", false));
			ExpireSolution(true);
		}

		protected override void ValuesChanged()
		{
			if (GetValue("Integers", false))
				Message = "Integers";
			else
				Message = null;
		}
	}
}
