/*
 * Reflects geometry in a freeform surface, point by point. SolveInstance morphs a duplicate of the
 * input with SurfaceMirrorSpaceMorph. That morph finds each point's closest point on the mirror
 * Brep and reflects the point either across the tangent frame there or straight through that
 * closest point. Any lookup that fails leaves the point unmoved.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

// ReSharper disable InconsistentNaming

namespace SquishyXMorphs
{
	public class Component_MirrorSurface : GH_Component
	{
		#region constructors and registration
		public Component_MirrorSurface()
		  : base("Mirror Surface", "Mirror", "Mirror geometry in a freeform surface.", "Transform", "Morph")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "G", "Geometry to mirror", GH_ParamAccess.item);
			pManager.AddSurfaceParameter("Surface", "S", "Mirror surface", GH_ParamAccess.item);
			pManager.AddBooleanParameter("Frame", "F", "Mirror frame (if true, mirror behaviour extends beyond surface edge)", GH_ParamAccess.item, true);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "G", "Mirrored geometry", GH_ParamAccess.item);
		}
		#endregion

		#region main
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			IGH_GeometricGoo geometry = null;
			Brep mirror = null;
			bool frame = true;

			if (false == DA.GetData(0, ref geometry)) { return; }
			if (false == DA.GetData(1, ref mirror)) { return; }
			if (false == DA.GetData(2, ref frame)) { return; }

			IGH_GeometricGoo geometry_out = geometry.DuplicateGeometry();

			SurfaceMirrorSpaceMorph morph = new SurfaceMirrorSpaceMorph(mirror, frame);
			morph.PreserveStructure = false;
			morph.QuickPreview = false;

			geometry_out = geometry_out.Morph(morph);

			DA.SetData(0, geometry_out);
		}
		#endregion

		#region properties
		public override GH_Exposure Exposure { get { return GH_Exposure.secondary | GH_Exposure.obscure; } }

		public override Guid ComponentGuid
		{
			get { return new Guid("{6CE1AA3C-626B-4db7-8B5B-BF74C78F8C5E}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return XformComponents.Properties.Resources.SurfaceMirror_24x24; }
		}
		#endregion

		#region morph class
		public class SurfaceMirrorSpaceMorph : SpaceMorph
		{
			#region members
			/// <summary>
			/// m_mirror is searched for closest points. m_surface, copied from the first face,
			/// supplies frames at parameters even when the hit lies on an edge or vertex.
			/// </summary>
			protected Brep m_mirror;
			protected Surface m_surface;
			protected bool m_frame;
			#endregion

			#region constructors
			public SurfaceMirrorSpaceMorph(Brep mirror, bool frame)
			{
				if (null == mirror)
				{
					throw new ArgumentNullException("Mirror cannot be a null reference");
				}

				m_mirror = mirror;
				m_surface = m_mirror.Faces[0].DuplicateSurface();
				m_frame = frame;
			}
			#endregion

			#region methods
			public override Point3d MorphPoint(Point3d point)
			{
				// Find closest point on mirror surface
				ComponentIndex ci;
				Point3d mp;
				Vector3d nv;
				double u;
				double v;
				// Double.MaxValue as the distance limit means points are projected however far
				// they are from the mirror.
				if (false == m_mirror.ClosestPoint(point, out mp, out ci, out u, out v, Double.MaxValue, out nv))
				{
					return point;
				}

				// Frameless mode reflects through the closest point: (0,0,3) with closest point
				// (0,0,1) maps to (0,0,-1). Frame mode reflects across the tangent plane instead,
				// which gives a different result when the point is off the normal through the hit.
				if (m_frame)
				{
					// For an edge or vertex hit, u and v are not guaranteed to be face parameters,
					// so they are recovered by projecting the hit point onto m_surface.
					if (ci.ComponentIndexType != ComponentIndexType.BrepFace)
					{
						if (false == this.m_surface.ClosestPoint(mp, out u, out v))
						{
							return point;
						}
					}

					// Get the coordinate frame at the found UV
					Plane p;
					if (false == m_surface.FrameAt(u, v, out p))
					{
						return point;
					}

					// Find the XYZ-coordinates of the original point in the coordinate frame
					Point3d plane_coords;
					// In plane space Z is the height above the tangent plane, so negating it
					// reflects the point: 3 units above becomes 3 units below, with X and Y kept.
					if (false == p.RemapToPlaneSpace(point, out plane_coords))
					{
						return point;
					}

					// Mirror the point on the Z-axis of the plane
					plane_coords.Z *= -1.0;

					// Find what the mirrored point is in world space
					Point3d mp_world = p.PointAt(plane_coords.X, plane_coords.Y, plane_coords.Z);

					return mp_world;
				}
				else
				{
					// Default frameless behaviour calculates the delta from the mirroring point to the
					// incoming point, and adds that delta onto the mirroring point
					return mp + (mp - point);
				}
			}
			#endregion
		}
		#endregion
	}
}
