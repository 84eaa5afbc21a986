/*
 * Wraps geometry onto a surface by treating the surface's u and v plus an offset w along the
 * normal as a target coordinate system. SolveInstance validates the reference box and three
 * intervals and refuses zero-length intervals or zero box volume. It then morphs a duplicate of
 * the geometry with SurfaceUVWSpaceMorph. That morph turns each point into normalized parameters
 * along the reference box edges, stretches them into the U, V and W intervals, evaluates the first
 * face at (u, v) and moves the point along the normal by w.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

// ReSharper disable InconsistentNaming

namespace SquishyXMorphs
{
	public class Component_MorphToSurfaceSpace : GH_Component
	{
		#region constructors and registration
		public Component_MorphToSurfaceSpace() : base("Surface Morph", "SrfMorph", "Morph geometry into surface UVW coordinates", "Transform", "Morph")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "G", "Geometry to deform", GH_ParamAccess.item);
			pManager.AddBoxParameter("Reference", "R", "Reference box to map from", GH_ParamAccess.item);
			pManager.AddSurfaceParameter("Surface", "S", "Surface to map onto", GH_ParamAccess.item);
			pManager.AddIntervalParameter("U Domain", "U", "Surface space U extents", GH_ParamAccess.item);
			pManager.AddIntervalParameter("V Domain", "V", "Surface space V extents", GH_ParamAccess.item);
			pManager.AddIntervalParameter("W Domain", "W", "Surface space W extents", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "G", "Deformed geometry", GH_ParamAccess.item);
		}
		#endregion

		#region main
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			IGH_GeometricGoo geometry = null;
			Box reference_box = Box.Unset;
			Brep surface = null;
			Interval domain_u = Interval.Unset;
			Interval domain_v = Interval.Unset;
			Interval domain_w = Interval.Unset;

			if (false == DA.GetData(0, ref geometry)) { return; }
			if (false == DA.GetData(1, ref reference_box)) { return; }
			if (false == DA.GetData(2, ref surface)) { return; }
			if (false == DA.GetData(3, ref domain_u)) { return; }
			if (false == DA.GetData(4, ref domain_v)) { return; }
			if (false == DA.GetData(5, ref domain_w)) { return; }

			if (false == reference_box.IsValid) { return; }
			if (false == domain_u.IsValid) { return; }
			if (false == domain_v.IsValid) { return; }
			if (false == domain_w.IsValid) { return; }

			// A singleton interval would send every point to the same parameter or offset on that
			// axis and collapse the geometry, so each axis is rejected with an error.
			if (domain_u.IsSingleton)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface space U extents cannot be zero");
				return;
			}
			if (domain_v.IsSingleton)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface space V extents cannot be zero");
				return;
			}
			if (domain_w.IsSingleton)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Surface space W extents cannot be zero");
				return;
			}

			if (reference_box.Volume == 0.0)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Reference space volume cannot be zero");
				return;
			}

			// Only the first Brep face is used as the target surface, and the U and V intervals
			// refer to its parameter space.
			SurfaceUVWSpaceMorph morph = new SurfaceUVWSpaceMorph(surface.Faces[0], reference_box, domain_u, domain_v, domain_w);
			morph.PreserveStructure = false;
			morph.QuickPreview = false;

			IGH_GeometricGoo geometry_out = geometry.DuplicateGeometry();
			geometry_out = geometry_out.Morph(morph);

			DA.SetData(0, geometry_out);
		}
		#endregion

		#region properties
		public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }

		public override Guid ComponentGuid
		{
			get { return new Guid("{5889B68F-FD88-4032-860F-869FB69654DD}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return XformComponents.Properties.Resources.SurfacUVMorph_24x24; }
		}
		#endregion

		#region morph class
		public class SurfaceUVWSpaceMorph : SpaceMorph
		{
			#region members
			/// <summary>
			/// m_x, m_y and m_z are the reference box edges leaving its (0,0,0) corner. m_u, m_v
			/// and m_w give the ranges that the normalized edge parameters are stretched into.
			/// </summary>
			protected Line m_x;
			protected Line m_y;
			protected Line m_z;
			protected Surface m_srf;
			protected Interval m_u;
			protected Interval m_v;
			protected Interval m_w;
			#endregion

			#region constructors
			public SurfaceUVWSpaceMorph(Surface surface, Box reference, Interval u, Interval v, Interval w)
			{
				this.m_x = new Line(reference.PointAt(0, 0, 0), reference.PointAt(1, 0, 0));
				this.m_y = new Line(reference.PointAt(0, 0, 0), reference.PointAt(0, 1, 0));
				this.m_z = new Line(reference.PointAt(0, 0, 0), reference.PointAt(0, 0, 1));
				this.m_srf = surface;
				this.m_u = u;
				this.m_v = v;
				this.m_w = w;
			}
			#endregion

			#region methods
			public override Point3d MorphPoint(Point3d point)
			{
				// ClosestParameter on the infinite edge lines gives 0 at the shared corner and 1
				// at the far end, and it extrapolates for points outside the box.
				double t_x = this.m_x.ClosestParameter(point);
				double t_y = this.m_y.ClosestParameter(point);
				double t_z = this.m_z.ClosestParameter(point);

				// ParameterAt maps a normalized value into the interval: with U = [2, 6], t_x =
				// 0.25 becomes 2 + 0.25 * 4 = 3.
				t_x = this.m_u.ParameterAt(t_x);
				t_y = this.m_v.ParameterAt(t_y);
				t_z = this.m_w.ParameterAt(t_z);

				Point3d p = this.m_srf.PointAt(t_x, t_y);
				Vector3d n = this.m_srf.NormalAt(t_x, t_y);

				// The w value scales the surface normal. With W = [0, 1], the top of the reference
				// box lands one normal length above the surface, and negative W values place
				// geometry on the other side.
				return p + n * t_z;
			}
			#endregion
		}
		#endregion
	}
}
