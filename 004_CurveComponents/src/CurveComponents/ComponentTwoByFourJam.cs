/*
 * Fits a rectangle of a given width between the four walls of a closed, planar, four-cornered room
 * by sampled search. SolveInstance reads and checks the room, width and sample count, then
 * SolveFit tries one offset per sample along the first wall. For each offset, CreateCorners builds
 * a candidate with one corner on each wall, using PointAtDistance and PointAtSection for the
 * intersections, and ValidateCorners scores it. The lowest-scoring candidate becomes the output
 * rectangle; if no offset yields a candidate, nothing is output.
 */
using System;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace CurveComponents
{
	public class ComponentTwoByFourJam : GH_Component
	{
		public ComponentTwoByFourJam()
			: base("TwoByFourJam", "2x4 Jam", "Jam a two-by-four into a crooked room", "Curve", "Primitive") 
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddCurveParameter("Room", "R", "Room polyline with 4 corners", GH_ParamAccess.item);
			pManager.AddNumberParameter("Width", "W", "Width of fitting rectangle", GH_ParamAccess.item, 1.0);
			pManager.AddIntegerParameter("Samples", "S", "Number of samples to take (more samples = better solution)", GH_ParamAccess.item, 1000);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddRectangleParameter("Rectangle", "R", "Fitted rectangle", GH_ParamAccess.item);
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			Curve room = null;
			double width = double.NaN;
			int samples = 0;

			if (!DA.GetData(0, ref room)) return;
			if (!DA.GetData(1, ref width)) return;
			if (!DA.GetData(2, ref samples)) return;

			if (room == null) return;
			// Sample counts below 10 are raised to 10, so the search tries at least nine offsets.
			samples = Math.Max(samples, 10);

			Polyline poly;
			// A room curve that is not a polyline ends the solve quietly, with no message.
			if (!room.TryGetPolyline(out poly)) return;

			if (!poly.IsClosed)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room must be a closed polyline");
				return;
			}

			// A closed polyline repeats its first point at the end, so four corners means five
			// points.
			if (poly.Count != 5)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room must have exactly four corners");
				return;
			}

			if (!room.IsPlanar(0.001))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Room must be a planar polyline");
				return;
			}

			Rectangle3d fit;
			// When no candidate was found, the output is left empty without a message.
			if (SolveFit(poly, width, samples, out fit))
			{
				DA.SetData(0, fit);
			}
		}

		static bool SolveFit(Polyline room, double width, int samples, out Rectangle3d rectangle)
		{
			Point3d[] best_corners = null;
			double best_error = double.MaxValue;

			// Offsets run from 1/samples to (samples-1)/samples of the width, excluding both ends;
			// with width 1 and 1000 samples that is 0.001 through 0.999.
			for (int i = 1; i < samples; i++)
			{
				// Generate solution candidate
				var t = (double)i / (double)samples;
				var x = t * width;
				var corners = CreateCorners(room, width, x);
				if (corners == null) continue;

				// Keep solution if it's the best found so far
				var error = ValidateCorners(corners, width);
				// Strict less-than keeps the earliest of equally scored candidates.
				if (error < best_error)
				{
					best_error = error;
					best_corners = corners;
				}
			}

			if (best_corners == null)
			{
				rectangle = Rectangle3d.Unset;
				return false;
			}

			// The plane has c0 as origin, its X axis toward c1 and its Y axis toward c3; c0 and c2
			// are the opposite corners.
			rectangle = new Rectangle3d(new Plane(best_corners[0], best_corners[1], best_corners[3]), best_corners[0], best_corners[2]);
			return true;
		}

		static Point3d[] CreateCorners(Polyline room, double width, double offset)
		{
			// Shortcut to line segments representing the four walls.
			var s0 = room.SegmentAt(0);
			var s1 = room.SegmentAt(1);
			var s2 = room.SegmentAt(2);
			var s3 = room.SegmentAt(3);

			// c0 lies on the first wall at the sampled distance from the first room corner, and c3
			// lies on the fourth wall exactly one width from c0.
			var c0 = PointAtDistance(room[0], offset, s0);
			if (!c0.IsValid) return null;

			var c3 = PointAtDistance(c0, width, s3);
			if (!c3.IsValid) return null;

			// c1 and c2 are cut from walls two and three by planes through c0 and c3 whose normal
			// is c3 to c0, so both long edges are perpendicular to the short edge c0–c3.
			var c1 = PointAtSection(c0, c0 - c3, s1);
			if (!c1.IsValid) return null;

			var c2 = PointAtSection(c3, c0 - c3, s2);
			if (!c2.IsValid) return null;

			return new Point3d[] {c0, c1, c2, c3};
		}

		static Point3d PointAtDistance(Point3d from, double distance, Line to)
		{
			// Intersecting the wall with a sphere finds points at exactly the given distance; p1
			// is tried first, and a hit counts only when its parameter on the wall is within 0..1,
			// that is, on the segment itself.
			var sphere = new Sphere(from, distance);

			Point3d p1, p2;
			var x = Intersection.LineSphere(to, sphere, out p1, out p2);
			switch (x)
			{
				case LineSphereIntersection.None:
					return Point3d.Unset;
				default:
					var t1 = to.ClosestParameter(p1);
					if (t1 >= 0 && t1 <= 1) return p1;

					var t2 = to.ClosestParameter(p2);
					if (t2 >= 0 && t2 <= 1) return p2;

					return Point3d.Unset;
			}
		}

		static Point3d PointAtSection(Point3d from, Vector3d normal, Line to)
		{
			var plane = new Plane(from, normal);

			// Returns Unset when the intersection call reports no hit.
			var x = Intersection.LinePlane(to, plane, out double t);
			return x ? to.PointAt(t) : Point3d.Unset;
		}

		private static double ValidateCorners(Point3d[] corners, double width)
		{
			// c0–c3 is one width by construction, so only c1–c2 is checked against the width,
			// weighted tenfold, plus the difference between the two long edges. Example: width 1,
			// c1–c2 of 1.02 and long edges of 3.0 and 3.1 score 0.2 + 0.1 = 0.3.
			var error = 0.0;

			// Penalize incorrect width
			error += Math.Abs(width - corners[1].DistanceTo(corners[2]));

			// Prioritize optimizing width
			error *= 10.0;

			// Penalize rotation
			error += Math.Abs(corners[0].DistanceTo(corners[1]) - corners[3].DistanceTo(corners[2]));

			return error;
		}

		public override GH_Exposure Exposure
		{
			// Hidden exposure keeps the component off the toolbar.
			get { return GH_Exposure.hidden; }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return Properties.Resources.TwoByFourJam_24x24; }
		}

		public override Guid ComponentGuid
		{
			// Grasshopper matches saved component instances by this id, so it must stay fixed.
			get { return new Guid("{C21E7BD5-B1F2-4448-AC56-206F98F90AA7}"); }
		}
	}
}
