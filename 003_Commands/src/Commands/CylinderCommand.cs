/*
 * Gets the settings for a cylinder from the user, adds the cylinder to the document, and remembers
 * the last-used options. Stored radius, height, diameter-mode, cap and both-sides settings seed a
 * GetCylinder getter. On success, the cylinder is added as an extrusion when the application
 * prefers extrusions, or else as a Brep. The result becomes Failure if neither can be made. The
 * views are redrawn, and the getter's values and constraint are saved after every run, whatever
 * the outcome.
 */
using System;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Commands.UI;

namespace Commands.Commands
{
    [System.Runtime.InteropServices.Guid("63E74CB3-8A01-43d1-A824-4117ADAEC67F")]
    public class CylinderCommand : Rhino.Commands.Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Cylinder"); }
        }

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A negative stored radius is replaced by the 5.0 default.
            double default_r = Settings.GetDouble("DefaultRadius", 5.0);
            if (default_r < 0.0)
                default_r = 5.0;

            // Height is not range-checked before it is handed to the getter.
            double default_h = Settings.GetDouble("Height", 5.0);
            bool diameter_mode = Settings.GetBool("DiameterMode", false);
            bool cap_with_planar_srf = Settings.GetBool("Cap", true);
            bool both_sides = Settings.GetBool("BothSides", false);

            GetCylinder getCylinder = new GetCylinder();
            getCylinder.CylinderConstraint = m_dir;
            getCylinder.DefaultSize = default_r;
            getCylinder.InDiameterMode = diameter_mode;
            getCylinder.Cap = cap_with_planar_srf;
            getCylinder.BothSidesOption = both_sides;
            getCylinder.Height = default_h;
            Cylinder cylinder;
            Result rc = getCylinder.Get(out cylinder);
            if (rc == Result.Success)
            {
                // The cap choice is re-read because the user may change it while picking.
                cap_with_planar_srf = getCylinder.Cap;
                bool added = false;
                // Extrusion geometry is tried first only when the application setting asks for
                // extrusions.
                if (Rhino.ApplicationSettings.GeneralSettings.UseExtrusions)
                {
                    // The same flag caps both the bottom and the top.
                    Extrusion extrusion = Extrusion.CreateCylinderExtrusion(cylinder, cap_with_planar_srf, cap_with_planar_srf);
                    if (null != extrusion)
                    {
                        doc.Objects.AddExtrusion(extrusion);
                        added = true;
                    }
                }

                // This branch catches two cases: extrusions are turned off, or creating the
                // extrusion returned null.
                if (!added)
                {
                    Brep brep = Brep.CreateFromCylinder(cylinder, cap_with_planar_srf, cap_with_planar_srf);

                    if (null != brep)
                    {
                        doc.Objects.AddBrep(brep);
                        added = true;
                    }
                }
                // If neither an extrusion nor a Brep could be created, a successful get is
                // reported as Failure.
                if (!added)
                    rc = Result.Failure;
            }

            doc.Views.Redraw();

            // Unlike the geometry, the constraint and settings are saved even when the get was
            // cancelled or failed.
            m_dir = getCylinder.CylinderConstraint;
            Settings.SetDouble("DefaultRadius", getCylinder.DefaultSize);
            Settings.SetDouble("Height", getCylinder.Height);
            Settings.SetBool("DiameterMode", getCylinder.InDiameterMode);
            Settings.SetBool("Cap", getCylinder.Cap);
            Settings.SetBool("BothSides", getCylinder.BothSidesOption);

            return rc;
        }
        /// <summary>
        /// Holds the last-used constraint between runs of this command object; it starts as
        /// Vertical.
        /// </summary>
        CylinderConstraint m_dir = CylinderConstraint.Vertical;
    }
}
