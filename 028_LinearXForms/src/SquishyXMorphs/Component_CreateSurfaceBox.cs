/*
 * Builds a twisted box standing on a surface patch. The four corners of a parameter rectangle form
 * the bottom, and each one is offset along its own surface normal, scaled by the height, to form
 * the matching top corner. The surface is read as a Brep and only its first face is evaluated, so
 * the domain values are that face's parameters.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

// ReSharper disable InconsistentNaming

namespace SquishyXMorphs
{
	public class Component_CreateSurfaceBox : GH_Component
	{
		#region constructors and registration
		public Component_CreateSurfaceBox()
		  : base("Surface Box", "SBox", "Create a twisted box on a surface patch.", "Transform", "Morph")
		{
		}

		protected override void RegisterInputParams(GH_InputParamManager pManager)
		{
			pManager.AddSurfaceParameter("Surface", "S", "Base surface", GH_ParamAccess.item);
			pManager.AddInterval2DParameter("Domain", "D", "Surface domain", GH_ParamAccess.item);
			// The 1.0 default lets the component solve with the height input unconnected.
			pManager.AddNumberParameter("Height", "H", "Height of surface box", GH_ParamAccess.item, 1.0);
		}

		protected override void RegisterOutputParams(GH_OutputParamManager pManager)
		{
			pManager.AddParameter(new Parameter_TwistedBox(), "Twisted Box", "B", "Resulting surface box", GH_ParamAccess.item);
		}
		#endregion

		#region main
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			Brep surface = null;
			UVInterval domain = new UVInterval(Interval.Unset, Interval.Unset);
			double height = Double.NaN;

			if (false == DA.GetData(0, ref surface)) { return; }
			if (false == DA.GetData(1, ref domain)) { return; }
			if (false == DA.GetData(2, ref height)) { return; }

			if (false == domain.IsValid) { return; }
			// IsValidDouble rejects NaN and Rhino's unset value, so the NaN starting value is
			// caught if the height is never assigned.
			if (false == RhinoMath.IsValidDouble(height)) { return; }

			Point3d a = surface.Faces[0].PointAt(domain.U.T0, domain.V.T0);
			Point3d b = surface.Faces[0].PointAt(domain.U.T1, domain.V.T0);
			Point3d c = surface.Faces[0].PointAt(domain.U.T1, domain.V.T1);
			Point3d d = surface.Faces[0].PointAt(domain.U.T0, domain.V.T1);

			if ((false == a.IsValid) || (false == b.IsValid) || (false == c.IsValid) || (false == d.IsValid))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not all domain corners could be evaluated");
				return;
			}

			Vector3d n_a = surface.Faces[0].NormalAt(domain.U.T0, domain.V.T0);
			Vector3d n_b = surface.Faces[0].NormalAt(domain.U.T1, domain.V.T0);
			Vector3d n_c = surface.Faces[0].NormalAt(domain.U.T1, domain.V.T1);
			Vector3d n_d = surface.Faces[0].NormalAt(domain.U.T0, domain.V.T1);

			if ((false == n_a.IsValid) || (false == n_b.IsValid) || (false == n_c.IsValid) || (false == n_d.IsValid))
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Not all domain normals could be evaluated");
				return;
			}

			// A negative height puts the top corners on the opposite side of the surface, and zero
			// gives a flat box whose top and bottom coincide.
			n_a *= height;
			n_b *= height;
			n_c *= height;
			n_d *= height;

			GH_TwistedBox new_box = new GH_TwistedBox();
			// The bottom ring follows (u0,v0), (u1,v0), (u1,v1), (u0,v1) and the top ring repeats
			// it, so corner 4 lies over corner 0, 5 over 1, and so on.
			new_box.Corner(0, a);
			new_box.Corner(1, b);
			new_box.Corner(2, c);
			new_box.Corner(3, d);
			new_box.Corner(4, a + n_a);
			new_box.Corner(5, b + n_b);
			new_box.Corner(6, c + n_c);
			new_box.Corner(7, d + n_d);

			DA.SetData(0, new_box);
		}
		#endregion

		#region properties
		public override GH_Exposure Exposure { get { return GH_Exposure.primary; } }

		public override Guid ComponentGuid
		{
			get { return new Guid("{4F65C681-9331-4818-9D54-6290CAE686C3}"); }
		}

		protected override System.Drawing.Bitmap Icon
		{
			get { return XformComponents.Properties.Resources.SurfaceBox_24x24; }
		}
		#endregion
	}
}
