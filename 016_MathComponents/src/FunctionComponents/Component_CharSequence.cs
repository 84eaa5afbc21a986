/*
 * Builds a list of text tags from a character pool. SolveInstance reads a count, the pool and an
 * optional format mask, and sets up a GH_StringPattern with the pool and mask. It resets the
 * pattern, then appends the result of Count calls to its Next method. A count of zero or less, or
 * an empty pool, ends the solve with no output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using MathComponents.My.Resources;

namespace MathComponents.FunctionComponents
{
	public class Component_CharSequence : GH_Component, IGH_InitCodeAware
	{
		public Component_CharSequence()
			: base("Char Sequence", "CharSeq", "Create a sequence of textual characters.", "Sets", "Sequence") { }

		public void SetInitCode(string code)
		{
			// Init code typed when the component is placed goes to input 0, the Count parameter.
			AssignInitCodeToInputParameter(0, code);
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddIntegerParameter("Count", "C", "Number of elements in the sequence.", GH_ParamAccess.item, 10);
			pManager.AddTextParameter("Char Pool", "P", "Pool of characters available to the sequence.", GH_ParamAccess.item, "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
			pManager.AddTextParameter("Format", "F", "Optional formatting mask", GH_ParamAccess.item, "{0}");

			pManager[2].Optional = true;
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddTextParameter("Sequence", "S", "Sequence of character tags", GH_ParamAccess.list);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			int count = 0;
			string chars = null;
			string format = null;

			if (!DA.GetData<int>(0, ref count)) return;
			if (!DA.GetData<string>(1, ref chars)) return;

			// Format is optional, so a failed read is not an exit. Format then stays null and is
			// replaced by "{0}" below, as an empty mask is.
			DA.GetData<string>(2, ref format);

			if (count <= 0) return;
			if (string.IsNullOrEmpty(chars)) return;

			if (string.IsNullOrEmpty(format))
				format = "{0}";

			var pattern = new GH_StringPattern(chars, 100);
			pattern.FormatMask = format;
			pattern.Reset();

			var cpool = new List<GH_String>();
			// Runs exactly count times, so a count of 3 yields three tags, each the next value the
			// pattern produces.
			for (int i = 1; i <= count; i++)
			{
				var c = new GH_String(pattern.Next());
				cpool.Add(c);
			}

			DA.SetDataList(0, cpool);
		}

		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.secondary | GH_Exposure.obscure; }
		}

		protected override Bitmap Icon
		{
			get { return Resources.Sequence_24x24; }
		}

		public override Guid ComponentGuid
		{
			get { return new Guid("{01640871-69EA-40ac-9380-4660D6D28BD2}"); }
		}
	}
}
