/*
 * Gets the settings for a cone from the user and adds the cone to the document. Stored radius,
 * angle, height, diameter-mode and cap settings are read and range-checked, then handed to a
 * GetCone getter. The getter runs the interactive or scripted input. When it succeeds with a valid
 * cone, the cone is turned into a Brep and added. The getter's final values are then written back
 * so the next run starts from them. The m_dir field carries the cone constraint from one run of
 * this command object to the next.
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
    [System.Runtime.InteropServices.Guid("717D8128-37C0-4f38-8C9F-338E9FA5B40E")]
    public class ConeCommand : Rhino.Commands.Command
    {
        public override string EnglishName
        {
            get { return LOC.COMMANDNAME("Cone"); }
        }

        protected override Rhino.Commands.Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // A negative stored radius is reset to 0.0, the same value used when nothing is
            // stored.
            double default_r = Settings.GetDouble("DefaultRadius", 0.0);
            if (default_r < 0.0)
                default_r = 0.0;

            bool diameter_mode = Settings.GetBool("DiameterMode", false);

            double base_angle = Settings.GetDouble("BaseAngle", 60);
            // Angles outside the range -90 to 90 degrees fall back to 60; for example, a stored
            // 120 becomes 60.
            if (base_angle < -90.0 || base_angle > 90.0)
                base_angle = 60;

            double apex_angle = Settings.GetDouble("ApexAngle", 60);
            if (apex_angle < -90.0 || apex_angle > 90.0)
                apex_angle = 60;

            // Height is passed through without any range check.
            double height = Settings.GetDouble("Height", 10.0);

            bool cap_with_planar_srf = Settings.GetBool("Cap", true);

            GetCone getCone = new GetCone();
            getCone.ConeConstraint = m_dir;
            getCone.DefaultSize = default_r;
            getCone.InDiameterMode = diameter_mode;
            getCone.BaseAngleDegrees = base_angle;
            getCone.ApexAngleDegrees = apex_angle;
            getCone.Cap = cap_with_planar_srf;
            getCone.Height = height;
            // Only scripted runs let the angle be typed in as input.
            if (mode == RunMode.Scripted)
                getCone.AllowInputAngle = true;
            Rhino.Geometry.Cone cone;
            Result rc = getCone.Get(out cone);
            // Both a successful get and a valid cone are required; otherwise nothing is added or
            // saved, and the getter's result is returned unchanged.
            if (rc == Result.Success && cone.IsValid)
            {
                // The cap flag is read back from the getter because the user may have toggled it
                // during input.
                Brep brep = cone.ToBrep(getCone.Cap);
                if (null != brep)
                {
                    doc.Objects.AddBrep(brep);
                    doc.Views.Redraw();
                }

                // The constraint and all settings are stored only on this success path, so a
                // cancelled run leaves the previous values in place.
                m_dir = getCone.ConeConstraint;

                Settings.SetDouble("DefaultRadius", getCone.DefaultSize);
                Settings.SetBool("DiameterMode", getCone.InDiameterMode);
                Settings.SetDouble("BaseAngle", getCone.BaseAngleDegrees);
                Settings.SetDouble("ApexAngle", getCone.ApexAngleDegrees);
                Settings.SetDouble("Height", getCone.Height);
                Settings.SetBool("Cap", getCone.Cap);
            }

            return rc;
        }
        /// <summary>
        /// Starts as Vertical and is updated after each successful run, so a later run reuses the
        /// last chosen constraint.
        /// </summary>
        ConeConstraint m_dir = ConeConstraint.Vertical;
    }
}
