using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;

namespace MathComponents.DomainComponents
{
    /// <summary>
    /// Defines a <see cref="GH_Component"/> class that re-maps a value from
    /// one numeric domain to another.
    /// </summary>
    public class Component_RemapNumbers : GH_Component
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="Component_RemapNumbers"/> class.
        /// </summary>
        public Component_RemapNumbers()
          : base("Remap Numbers", "ReMap", "Remap numbers into a new numeric domain", "Maths", "Domain")
        {
        }
        #endregion
        /// <summary>
        /// Gets the exposure of the <see cref="Component_RemapNumbers"/> component.
        /// </summary>
        public override GH_Exposure Exposure { get { return GH_Exposure.secondary; } }
        /// <summary>
        /// Gets the unique ID for the <see cref="Component_RemapNumbers"/> component.
        /// </summary>
        public override Guid ComponentGuid { get { return new Guid("{2FCC2743-8339-4CDF-A046-A1F17439191D}"); } }
        /// <summary>
        /// Gets the <see cref="Bitmap"/> icon tor the <see cref="Component_RemapNumbers"/> component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon { get { return MathComponents.My.Resources.Resources.RemapNumbers_24x24; } }
        /// <summary>
        /// Registers the input param for the <see cref="Component_RemapNumbers"/> component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Inputs are read back by position in SolveInstance, so Value, Source and Target must
            // keep indices 0, 1 and 2.
            pManager.AddNumberParameter("Value", "V", "Value to remap", GH_ParamAccess.item);
            pManager.AddIntervalParameter("Source", "S", "Source domain", GH_ParamAccess.item, new Interval(0.0, 1.0));
            pManager.AddIntervalParameter("Target", "T", "Target domain", GH_ParamAccess.item, new Interval(0.0, 1.0));
        }
        /// <summary>
        /// Registers the output parameters for the <see cref="Component_RemapNumbers"/> component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // The upgrader below registers a copy of the Clipped output on swapped components, so
            // its name, nickname, description and access have to stay in step with this
            // registration.
            pManager.AddNumberParameter("Mapped", "R", "Remapped number", GH_ParamAccess.item);
            pManager.AddNumberParameter("Clipped", "C", "Remapped and clipped number", GH_ParamAccess.item);
        }
        /// <summary>
        /// Defines the solution to be computed whenever the solver recomputes a new solution for
        /// <see cref="Component_RemapNumbers"/> component.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            double val = double.NaN;
            Interval source = Interval.Unset;
            Interval target = Interval.Unset;

            // If any input is missing, both outputs stay empty.
            if (!(DA.GetData(0, ref val) && DA.GetData(1, ref source) && DA.GetData(2, ref target))) { return; }
            if (!RhinoMath.IsValidDouble(val) || !target.IsValid || !source.IsValid) { return; }
            // A singleton source has zero length and would divide by zero below. A singleton
            // target maps every value to one number anyway. Both cases emit the target midpoint on
            // Mapped only.
            if (source.IsSingleton || target.IsSingleton)
            {
                DA.SetData(0, target.Mid);
                return;
            }

            // Length is T1 minus T0 and may be negative, so reversed domains flip the mapping
            // instead of failing. Source 0 to 10 with target 100 to 200 maps 2.5 to p 0.25 and
            // then to 125. A source of 10 to 0 maps 2.5 to p 0.75.
            double p = (val - source.T0) / source.Length;
            val = target.T0 + p * target.Length;

            // Values outside the source extrapolate: 15 in the example above gives 250 on Mapped
            // and 200 on Clipped. Clipping uses Min and Max, so it also works on a reversed
            // target.
            DA.SetData(0, val);
            DA.SetData(1, Math.Min(Math.Max(val, target.Min), target.Max));
        }
    }

    /// <summary>
    /// Defines a <see cref="IGH_UpgradeObject"/> to upgrade instances of
    /// the older remap numbers component into the current equivalent class.
    /// </summary>
    public class RemapNumberUpgrader : IGH_UpgradeObject
    {
        #region IGH_UpgradeObject Members
        /// <summary>
        /// Gets the unique ID of the component that is upgraded by the <see cref="RemapNumberUpgrader"/> class.
        /// </summary>
        public Guid UpgradeFrom { get { return new Guid("{FA314286-867B-41fa-A7F6-3F474197BB81}"); } }
        /// <summary>
        /// Gets the unique ID of the component that the <see cref="RemapNumberUpgrader"/> class upgrades to.
        /// </summary>
        public Guid UpgradeTo { get { return new Guid("{2FCC2743-8339-4CDF-A046-A1F17439191D}"); } }
        /// <summary>
        /// Gets the date and time of the upgrade performed by the <see cref="RemapNumberUpgrader"/> class.
        /// </summary>
        public DateTime Version { get { return new DateTime(2013, 10, 31, 14, 07, 00); } }
        /// <summary>
        /// Upgrades a Grasshopper IGH_DocumentObject to a specified GUID, within a specified GH_Document.
        /// The target and document inputs can be null, resulting in an invalid, but sufficient IGH_DocumentObject.
        /// The method returns an upgraded IGH_DocumentObject, which can also be null. If the method returns an
        /// object, the old IGH_DocumentObject will be removed and replaced with this return value.
        /// If an upgraded IGH_DocumentObject is created, it needs to retain the .InstanceGuid of the target. If the
        /// method return null, the upgraded control will remain untouched by the document.
        /// </summary>
        public IGH_DocumentObject Upgrade(IGH_DocumentObject target, GH_Document document)
        {
            IGH_Component comp = target as IGH_Component;
            // Only components can be swapped; any other object is left in place.
            if (comp == null) { return null; }

            IGH_Component upgrade = GH_UpgradeUtil.SwapComponents(comp, this.UpgradeTo);
            if (upgrade == null) { return null; }

            // This is registered after the swap so the upgraded component ends up with the same
            // two outputs as a newly created one.
            Param_Number param = new Param_Number();
            param.Name = "Clipped";
            param.NickName = "C";
            param.Description = "Remapped and clipped number";
            param.Access = GH_ParamAccess.item;

            upgrade.Params.RegisterOutputParam(param);
            return upgrade;
        }
        #endregion
    }
}
