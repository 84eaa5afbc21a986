/*
 * Uses the same three-point construction as the current rectangle component, but outputs the
 * closed polyline itself as a curve together with the sum of its segment lengths. Its exposure is
 * hidden, and its id differs from the current component's.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace CurveComponents
{
	public class Component_Rectangle3Pt_OBSOLETE : GH_Component
	{
		public Component_Rectangle3Pt_OBSOLETE()
			: base("Rectangle 3Pt", "Rec 3Pt", "Create a rectangle from three points", "Curve", "Primitive")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddPointParameter("Point A", "A", "First corner of rectangle", GH_ParamAccess.item);
			pManager.AddPointParameter("Point B", "B", "Second corner of rectangle", GH_ParamAccess.item);
			pManager.AddPointParameter("Point C", "C", "Point along rectangle edge opposite to AB", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddCurveParameter("Rec", "R", "Rectangle", GH_ParamAccess.item);
			pManager.AddNumberParameter("Length", "L", "Length of rectangle curve", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{

			Point3d aa = Point3d.Unset;
			Point3d bb = Point3d.Unset;
			Point3d cc = Point3d.Unset;
			if (!DA.GetData(0, ref aa)) return;
			if (!DA.GetData(1, ref bb)) return;
			if (!DA.GetData(2, ref cc)) return;

			if (!aa.IsValid) return;
			if (!bb.IsValid) return;
			if (!cc.IsValid) return;

			Polyline pl = new Polyline(5);

			// Exit early for zero sized rectangles
			if (aa.DistanceTo(bb) < 1e-64)
			{
				// Coincident A and B give no edge direction, so the input points form the polyline
				// directly.
				pl.Add(aa);
				pl.Add(bb);
				pl.Add(cc);
				pl.Add(cc);
				pl.Add(aa);

				DA.SetData(0, pl);
				// The length sums the segments A to B, B to C, the zero-length C to C and C back
				// to A.
				DA.SetData(1, pl.Length);
				return;
			}

			Line line = new Line(aa, bb);
			Point3d pp = line.ClosestPoint(cc, false);
			// vv is the perpendicular offset from the unbounded line AB to C, e.g. (0,3,0) for A
			// (0,0,0), B (4,0,0) and C (1,3,0), giving corners (4,3,0) and (0,3,0) and length 14.
			Vector3d vv = cc - pp;

			pl.Add(aa);
			pl.Add(bb);
			pl.Add(bb + vv);
			pl.Add(aa + vv);
			pl.Add(aa);

			DA.SetData(0, pl);
			DA.SetData(1, pl.Length);
		}

		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.hidden; }
		}

		public override Guid ComponentGuid
		{
			get { return new Guid("{34493EF6-3DFB-47c0-B149-691D02A93588}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return Properties.Resources.Rectangle3pt_24x24; }
		}
	}
}
