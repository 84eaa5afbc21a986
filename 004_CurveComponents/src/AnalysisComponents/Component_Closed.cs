/*
 * Reports whether a curve is closed, through two Grasshopper components and an upgrader. The
 * hidden one-output component is mapped onto the two-output replacement. When a document holding
 * the old component is upgraded, the new component is swapped in by GUID and a Periodic output is
 * registered on it. The GUIDs written in the components and in the upgrader must therefore stay in
 * step.
 */
using Grasshopper.Kernel;
using Rhino;
using Rhino.Runtime;
using System;
using System.Drawing;
using Rhino.Geometry;

namespace AnalysisComponents
{
    /// <summary>
    /// Hidden from the toolbar by its exposure. Unlike the replacement, it returns without any
    /// output for a curve that fails IsValid.
    /// </summary>
    [Obsolete]
    public class Component_Closed_OBSOLETE : GH_Component
    {
        public Component_Closed_OBSOLETE() : base("Closed [OBSOLETE]", "Cls", "This component is OBSOLETE. It has been replaced with a new version.", "Curve", "Analysis") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Curve", "C", "Curve to test", GH_ParamAccess.item);
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager) => pManager.AddBooleanParameter("Closed", "C", "The curve close flag", GH_ParamAccess.item);
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) { return; }
            if (!crv.IsValid) { return; }
            DA.SetData(0, crv.IsClosed);
        }

        /// <summary>
        /// Must equal UpgradeFrom in Upgrade_ClosedComponent, or saved instances of this component
        /// are not matched by the upgrader.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{F2030FA9-DB3F-437e-9B50-5607DB6DAF87}");
        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.CurveClosed_24x24;
    }

    /// <summary>
    /// Reads the closed and periodic flags separately, so a curve whose ends meet but which is not
    /// periodic gives Closed true and Periodic false.
    /// </summary>
    public class Component_Closed : GH_Component
    {
        public Component_Closed() : base("Closed", "Cls", "Test if a curve is closed or periodic.", "Curve", "Analysis") { }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager) => pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddBooleanParameter("Closed", "C", "True if curve is closed or periodic", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Periodic", "P", "True if curve is periodic", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            Curve crv = null;
            if (!DA.GetData(0, ref crv)) return;
            DA.SetData(0, crv.IsClosed);
            DA.SetData(1, crv.IsPeriodic);
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        /// <summary>
        /// Must equal UpgradeTo in Upgrade_ClosedComponent; changing it breaks the upgrade of
        /// documents that hold the obsolete component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{323F3245-AF49-4489-8677-7A2C73664077}");

        protected override System.Drawing.Bitmap Icon => CurveComponents.Properties.Resources.CurveClosed_24x24;
    }

    public class Upgrade_ClosedComponent : IGH_UpgradeObject
    {
        public Guid UpgradeFrom => new Guid("{F2030FA9-DB3F-437e-9B50-5607DB6DAF87}");
        public Guid UpgradeTo => new Guid("{323F3245-AF49-4489-8677-7A2C73664077}");
        public DateTime Version => new DateTime(2011, 12, 7, 16, 15, 00);

        /// <summary>
        /// Returns null when the target is not a component. Otherwise SwapComponents builds the new
        /// component in place of the old one, and the Periodic output is appended second, which
        /// matches index 1 in Component_Closed.RegisterOutputParams.
        /// </summary>
        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            var original = target as IGH_Component;
            if (original == null) return null;

            // Perform basic component upgrade
            var upgrade = GH_UpgradeUtil.SwapComponents(original, UpgradeTo);
            
            // Add addition output parameter
            var param = new Grasshopper.Kernel.Parameters.Param_Boolean
            {
                Name = "Periodic",
                NickName = "P",
                Description = "True if curve is periodic"
            };
            // Without this registration, the upgraded component would have only one output, and
            // DA.SetData(1, ...) in the new SolveInstance would have no parameter to fill.
            upgrade.Params.RegisterOutputParam(param);

            // Return new component
            return upgrade;
        }
    }
}
