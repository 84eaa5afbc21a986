/*
 * Builds a twisted box that spans two surfaces: the corners of a parameter rectangle on the first
 * surface form one end, and those on the second form the other. Both rectangles are sampled in the
 * same winding, (u0,v0), (u1,v0), (u1,v1), (u0,v1), so corner 0 pairs with corner 4, 1 with 5, and
 * so on. An invalid domain ends the solution quietly, and a corner that cannot be evaluated ends
 * it with an error.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

// ReSharper disable InconsistentNaming

namespace SquishyXMorphs
{
	public class Component_Create2SurfaceBox : GH_Component
	{
		#region constructors and registration
		public Component_Create2SurfaceBox()
		  : base("Blend Box", "BlendBox", "Create a twisted box between two surfaces.", "Transform", "Morph")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddSurfaceParameter("Surface A", "Sa", "First surface", GH_ParamAccess.item);
			pManager.AddInterval2DParameter("Domain A", "Da", "Domain on first surface", GH_ParamAccess.item);
			pManager.AddSurfaceParameter("Surface B", "Sb", "Second surface", GH_ParamAccess.item);
			pManager.AddInterval2DParameter("Domain B", "Db", "Domain on second surface", GH_ParamAccess.item);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Box", "B", "Resulting blend box", GH_ParamAccess.item);
		}
		#endregion

		#region main
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			Surface surface_a = null;
			UVInterval domain_a = new UVInterval(Interval.Unset, Interval.Unset);
			Surface surface_b = null;
			UVInterval domain_b = new UVInterval(Interval.Unset, Interval.Unset);

			if (false == DA.GetData(0, ref surface_a)) { return; }
			if (false == DA.GetData(1, ref domain_a)) { return; }
			if (false == DA.GetData(2, ref surface_b)) { return; }
			if (false == DA.GetData(3, ref domain_b)) { return; }

			// An unset or malformed domain fails IsValid, so nothing is output and no message is
			// shown.
			if (false == domain_a.IsValid) { return; }
			if (false == domain_b.IsValid) { return; }

			// This corner order must match the one used for the second surface below; changing
			// only one winding would pair corners from different sides of the two rectangles.
			Point3d a = surface_a.PointAt(domain_a.U.T0, domain_a.V.T0);
			Point3d b = surface_a.PointAt(domain_a.U.T1, domain_a.V.T0);
			Point3d c = surface_a.PointAt(domain_a.U.T1, domain_a.V.T1);
			Point3d d = surface_a.PointAt(domain_a.U.T0, domain_a.V.T1);
			if ((false == a.IsValid)
			 || (false == b.IsValid)
			 || (false == c.IsValid)
			 || (false == d.IsValid))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not all domain corners could be evaluated");
				return;
			}

			Point3d e = surface_b.PointAt(domain_b.U.T0, domain_b.V.T0);
			Point3d f = surface_b.PointAt(domain_b.U.T1, domain_b.V.T0);
			Point3d g = surface_b.PointAt(domain_b.U.T1, domain_b.V.T1);
			Point3d h = surface_b.PointAt(domain_b.U.T0, domain_b.V.T1);
			if ((false == e.IsValid)
			 || (false == f.IsValid)
			 || (false == g.IsValid)
			 || (false == h.IsValid))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not all domain corners could be evaluated");
				return;
			}

			// Slots 0 to 3 take the first surface's corners and slots 4 to 7 the second's, the
			// same layout the corner-point and surface box components use.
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
			get { return new Guid("{6283FB37-E273-4eb2-8D2A-E347881E3928}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return XformComponents.Properties.Resources.BlendBox_24x24; }
		}
		#endregion
	}
}
