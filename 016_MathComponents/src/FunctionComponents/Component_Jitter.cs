/*
 * Shuffles a list locally by giving each item an integer noise key and sorting the items by those
 * keys. A seeded Random draws each key from a window around the item's own index. The window's
 * half-width is the jitter, clamped to [0, 1], times the list length. A jitter of 0 keeps the
 * input order, and larger values let items travel farther. Besides the reordered values it
 * outputs, for each new position, the index the item had in the input list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.FunctionComponents
{
	public class Component_Jitter : GH_Component
	{
		public Component_Jitter()
			: base("Jitter", "Jitter", "Randomly shuffles a list of values.", "Sets", "Sequence") {}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddGenericParameter("List", "L", "Values to shuffle", GH_ParamAccess.list);
			pManager.AddNumberParameter("Jitter", "J", "Shuffling strength. (0.0 = no shuffling, 1.0 = complete shuffling)", GH_ParamAccess.item, 1.0);
			pManager.AddIntegerParameter("Seed", "S", "Seed of shuffling engine", GH_ParamAccess.item, 2);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Values", "V", "Shuffled values", GH_ParamAccess.list);
			pManager.AddIntegerParameter("Indices", "I", "Index map of shuffled items", GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			var original = new List<IGH_Goo>();
			double jitter = 1.0;
			int seed = 0;

			if (!DA.GetDataList(0, original)) return;
			if (!DA.GetData(1, ref jitter)) return;
			if (!DA.GetData(2, ref seed)) return;
			// An empty list produces no output. A single item cannot move, so it is passed through
			// with index 0.
			if (original.Count <= 0) return;

			if (original.Count == 1)
			{
				DA.SetDataList(0, original);
				DA.SetDataList(1, new GH_Integer[] { new GH_Integer(0) });
				return;
			}

			// Noise is valid in the range [0..1]
			jitter = Math.Min(jitter, 1.0);
			jitter = Math.Max(jitter, 0.0);

			// Order each element by random noise
			var random = new Random(seed);
			// Item i draws a key from [round(i - radius), round(i + radius)), clamped to [0,
			// Count]. With 10 items and jitter 0.5 the radius is 5, so item 2 draws from 0..6 and
			// item 8 from 3..9. At jitter 0 the window is Next(i, i), which returns i, so every
			// key equals its index.
			double radius = jitter * original.Count;
			var noise = new List<double>();
			var indices = new int[original.Count];
			for (int i = 0; i < original.Count; i++)
			{
				int size = Convert.ToInt32(Math.Max(i - radius, 0.0));
				int span = Convert.ToInt32(Math.Min(i + radius, original.Count));
				double n = random.Next(size, span);

				noise.Add(n);
				indices[i] = i;
			}

			var jitted = original.ToArray();
			// Each call sorts a fresh copy of the keys, because Array.Sort rearranges its key
			// array in place. A shared array would already be sorted for the second call and would
			// leave the values unmoved.
			Array.Sort(noise.ToArray(), indices);
			Array.Sort(noise.ToArray(), jitted);

			DA.SetDataList(0, jitted);
			DA.SetDataList(1, indices);
		}

		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.tertiary; }
		}

		protected override Bitmap Icon
		{
			get { return Resources.Jitter_24x24; }
		}

		public override Guid ComponentGuid
		{
			get { return new Guid("{F02A20F6-BB49-4e3d-B155-8ED5D3C6B000}"); }
		}

		protected override string HelpDescription
		{
			get
			{
				return Description + 
					" The input list is reordered based on random noise. Jittering is a good way to get a random set with a good distribution. The jitter parameter sets radius of the random noise. If jitter equals 0.5, then each item is allowed to reposition itself randomly to within half the span of the entire set."
					+ " <BR><BR>\r\nInput:<BR><BR>\r\nList = {<i>A, B, C, D, E, F, G, H, I, J, K, L, M, N</i>}<BR><BR>\r\nSmall jitter value:"
					+ "<BR><BR>\r\nList = {<i>A, C, B, D, G, E, F, H, K, J, M, I, N, L</i>}<BR><BR>\r\nLarge jitter value:<BR><BR>\r\nList = {<i>D, M, K, E, A, L, H, J, B, N, C, F, G, I</i>}<BR><BR>";
			}
		}
	}
}
