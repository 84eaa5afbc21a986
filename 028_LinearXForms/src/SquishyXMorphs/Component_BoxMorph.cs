/*
 * Deforms geometry by mapping the space of an ordinary reference box into a target twisted box.
 * SolveInstance rejects invalid inputs and reference boxes below 1e-16 volume, then applies a
 * GH_BoxMorph to a duplicate of the geometry. GH_BoxMorph converts each point into three
 * parameters measured along the reference box edges and passes them to the target's PointAt.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

// ReSharper disable InconsistentNaming

namespace SquishyXMorphs
{
	public class Component_BoxMorph : GH_Component
	{
		#region constructors and registration
		public Component_BoxMorph()
		  : base("Box Morph", "Morph", "Morph an object into a twisted box.", "Transform", "Morph")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "G", "Base geometry", GH_ParamAccess.item);
			pManager.AddBoxParameter("Reference", "R", "Reference box", GH_ParamAccess.item);
			pManager.AddParameter(new Parameter_TwistedBox(), "Target", "T", "Target box", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddGeometryParameter("Geometry", "G", "Translated geometry", GH_ParamAccess.item);
		}
		#endregion

		#region main
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			IGH_GeometricGoo geometry = null;
			Box reference_box = Box.Unset;
			GH_TwistedBox target_box = null;

			if (false == DA.GetData(0, ref geometry)) { return; }
			if (false == DA.GetData(1, ref reference_box)) { return; }
			if (false == DA.GetData(2, ref target_box)) { return; }

			if (false == reference_box.IsValid) { return; }
			if (false == target_box.IsValid) { return; }

			// A near-zero volume means a collapsed edge, and the edge parameters used by
			// GH_BoxMorph could not place points meaningfully along it.
			if (reference_box.Volume < 1e-16)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Cannot morph from a degenerate box");
				return;
			}

			GH_BoxMorph morph = new GH_BoxMorph(reference_box, target_box);
			morph.PreserveStructure = false;
			morph.QuickPreview = false;
			morph.Tolerance = DocumentTolerance();

			// The morph runs on a duplicate rather than on the incoming goo instance.
			IGH_GeometricGoo geometry_out = geometry.DuplicateGeometry();
			geometry_out = geometry_out.Morph(morph);

			DA.SetData(0, geometry_out);
		}
		#endregion

		#region properties
		public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

		public override Guid ComponentGuid
		{
			get { return new Guid("{D8940FF0-DD4A-4e74-9361-54DF537B50DB}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return XformComponents.Properties.Resources.BoxMorph_24x24; }
		}
		#endregion

		#region morph class
		public class GH_BoxMorph : SpaceMorph
		{
			#region members
			protected Line ref_x;
			protected Line ref_y;
			protected Line ref_z;

			protected GH_TwistedBox target;
			#endregion

			#region constructors
			public GH_BoxMorph(Box reference_box, GH_TwistedBox target_box)
			{
				if (false == reference_box.IsValid)
				{
					throw new ArgumentNullException("Reference box cannot be null");
				}
				else if (null == target_box)
				{
					throw new ArgumentNullException("Target box cannot be null");
				}

				// Each edge runs from the (0,0,0) corner to one adjacent corner, so its parameter
				// is 0 at the shared corner and 1 at the far end.
				this.ref_x = new Line(reference_box.PointAt(0, 0, 0), reference_box.PointAt(1, 0, 0));
				this.ref_y = new Line(reference_box.PointAt(0, 0, 0), reference_box.PointAt(0, 1, 0));
				this.ref_z = new Line(reference_box.PointAt(0, 0, 0), reference_box.PointAt(0, 0, 1));
				this.target = target_box;
			}
			#endregion

			#region methods
			/// <summary>
			/// Box edges are mutually perpendicular, so each projection measures one axis
			/// independently of the other two. ClosestParameter works on the infinite line, so
			/// points outside the box get values below 0 or above 1 and are extrapolated rather
			/// than clamped. Example: on a 10 unit x edge, a point 2.5 units along it gives t_x =
			/// 0.25.
			/// </summary>
			public override Point3d MorphPoint(Point3d point)
			{
				// Find out where exactly in the reference box point is positioned
				double t_x = this.ref_x.ClosestParameter(point);
				double t_y = this.ref_y.ClosestParameter(point);
				double t_z = this.ref_z.ClosestParameter(point);

				// Find equivalent position on target box
				return this.target.PointAt(t_x, t_y, t_z);
			}
			#endregion
		}
		#endregion
	}
}
