/*
 * Assembles a twisted box directly from eight user-supplied points. SolveInstance reads the points
 * in input order and writes them unchanged into corner slots 0 to 7, so the corner layout depends
 * entirely on which point is wired to which input.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

// ReSharper disable InconsistentNaming

namespace SquishyXMorphs
{
	public class Component_CreateTwistedBox : GH_Component
	{
		#region constructors and registration
		public Component_CreateTwistedBox()
		  : base("Twisted Box", "TBox", "Create a twisted box from corner points.", "Transform", "Morph")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			// The descriptions give each corner's unit position. A, B, C and D circle the bottom
			// face and E to H repeat that circle one level up, so E sits above A and G above C.
			pManager.AddPointParameter("Corner A", "A", "First corner (0,0,0)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner B", "B", "Second corner (1,0,0)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner C", "C", "Third corner (1,1,0)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner D", "D", "Fourth corner (0,1,0)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner E", "E", "Fifth corner (0,0,1)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner F", "F", "Sixth corner (1,0,1)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner G", "G", "Seventh corner (1,1,1)", GH_ParamAccess.item);
			pManager.AddPointParameter("Corner H", "H", "Last corner (0,1,1)", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Box", "B", "Twisted box connecting all corners", GH_ParamAccess.item);
		}
		#endregion

		#region main
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			Point3d a = Point3d.Unset;
			Point3d b = Point3d.Unset;
			Point3d c = Point3d.Unset;
			Point3d d = Point3d.Unset;
			Point3d e = Point3d.Unset;
			Point3d f = Point3d.Unset;
			Point3d g = Point3d.Unset;
			Point3d h = Point3d.Unset;

			// Any missing input ends the solution with no output and no runtime message.
			if (false == DA.GetData(0, ref a)) { return; }
			if (false == DA.GetData(1, ref b)) { return; }
			if (false == DA.GetData(2, ref c)) { return; }
			if (false == DA.GetData(3, ref d)) { return; }
			if (false == DA.GetData(4, ref e)) { return; }
			if (false == DA.GetData(5, ref f)) { return; }
			if (false == DA.GetData(6, ref g)) { return; }
			if (false == DA.GetData(7, ref h)) { return; }

			// Point3d.Unset fails IsValid, so an unassigned point is caught here along with any
			// point that has non-finite coordinates.
			if (false == a.IsValid) { return; }
			if (false == b.IsValid) { return; }
			if (false == c.IsValid) { return; }
			if (false == d.IsValid) { return; }
			if (false == e.IsValid) { return; }
			if (false == f.IsValid) { return; }
			if (false == g.IsValid) { return; }
			if (false == h.IsValid) { return; }

			// Corner indices follow input indices one to one; reordering these calls would
			// silently reshape every box this component makes.
			GH_TwistedBox new_box = new GH_TwistedBox();
			new_box.Corner(0, a);
			new_box.Corner(1, b);
			new_box.Corner(2, c);
			new_box.Corner(3, d);
			new_box.Corner(4, e);
			new_box.Corner(5, f);
			new_box.Corner(6, g);
			new_box.Corner(7, h);

			DA.SetData(0, new_box);
		}
		#endregion

		#region properties
		public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

		/// <summary>
		/// The GUID identifies this component in saved definitions and must stay fixed.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("{124DE0F5-65F8-4ae0-8F61-8FB066E2BA02}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return XformComponents.Properties.Resources.TwistedBoxFromCorners_24x24; }
		}
		#endregion
	}
}
