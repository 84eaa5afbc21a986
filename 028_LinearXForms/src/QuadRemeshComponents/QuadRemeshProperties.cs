/*
 * Defines a Grasshopper data type, a parameter and two components for quad-remeshing.
 * QuadRemeshSettingsGoo wraps a QuadRemeshParameters object: it copies it on Duplicate, validates
 * its ranges, converts from a positive integer, and saves and loads it through named keys.
 * QuadRemeshSettingsParameter carries that goo between components and wraps raw
 * QuadRemeshParameters values when they arrive. QuadRemeshSettingsComponent builds a settings
 * object from seven inputs, clamping out-of-range values with warnings. QuadRemeshComponent feeds
 * a mesh, optional guide curves and those settings to Mesh.QuadRemesh.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Commands;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace QuadRemeshComponents
{
    /// <summary>
    /// Value may be null, and the members below that read it check for null first.
    /// </summary>
    public sealed class QuadRemeshSettingsGoo : GH_Goo<QuadRemeshParameters>
    {
        #region Constructor
        /// <summary>
        /// The default constructor leaves Value null, which IsValid reports as invalid.
        /// </summary>
        public QuadRemeshSettingsGoo() : this(null)
        {
        }

        public QuadRemeshSettingsGoo(QuadRemeshParameters parameters)
        {
            Value = parameters;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies the seven settings field by field into a new parameters object, so edits to the
        /// duplicate do not reach this instance's Value. A null Value duplicates to an empty goo.
        /// </summary>
        public override IGH_Goo Duplicate()
        {
            if (Value == null)
                return new QuadRemeshSettingsGoo();

            var dup = new QuadRemeshParameters
            {
                AdaptiveQuadCount = Value.AdaptiveQuadCount,
                AdaptiveSize = Value.AdaptiveSize,
                DetectHardEdges = Value.DetectHardEdges,
                GuideCurveInfluence = Value.GuideCurveInfluence,
                PreserveMeshArrayEdgesMode = Value.PreserveMeshArrayEdgesMode,
                SymmetryAxis = Value.SymmetryAxis,
                TargetQuadCount = Value.TargetQuadCount
            };
            return new QuadRemeshSettingsGoo(dup);
        }

        /// <summary>
        /// Accepts anything Grasshopper can convert to an integer, using both primary and secondary
        /// conversions, and treats it as a target quad count. Every other setting keeps its
        /// QuadRemeshParameters default. For example, 500 gives TargetQuadCount 500, while 0 or -3
        /// returns false and leaves Value untouched.
        /// </summary>
        public override bool CastFrom(object source)
        {
            int target;
            if (GH_Convert.ToInt32(source, out target, GH_Conversion.Both))
            {
                if (target <= 0) return false;
                Value = new QuadRemeshParameters
                {
                    TargetQuadCount = target,
                };
                return true;
            }
            return false;
        }

        /// <summary>
        /// Succeeds only when Q can hold a QuadRemeshParameters, such as QuadRemeshParameters
        /// itself or object, and Value is not null. The target receives this goo's own Value
        /// instance, not a copy.
        /// </summary>
        public override bool CastTo<Q>(out Q target)
        {
            target = default;
            if (typeof(Q).IsAssignableFrom(typeof(QuadRemeshParameters)))
            {
                if (Value == null)
                    return false;

                target = (Q)(object)Value;
                return true;
            }

            return false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Script components receive a duplicated parameters object, so a script changing it does
        /// not alter this goo; a null Value yields null.
        /// </summary>
        public override object ScriptVariable()
        {
            return ((QuadRemeshSettingsGoo)Duplicate()).Value;
        }

        public override bool IsValid
        {
            get
            {
                // The goo is valid exactly when IsValidWhyNot returns null or blank text.
                return string.IsNullOrWhiteSpace(IsValidWhyNot);
            }
        }

        public override string IsValidWhyNot
        {
            get
            {
                // The rules are checked in order and only the first failure is reported; for
                // example, TargetQuadCount 0 with AdaptiveSize 150 reports only the quad count
                // message.
                if (Value == null)
                    return "Quad meshing settings are null.";
                if (Value.TargetQuadCount <= 0)
                    return "Target quad count must be strictly positive";
                if (Value.AdaptiveSize < 0.0)
                    return "Adaptive size must be in the range [0, 100].";
                if (Value.AdaptiveSize > 100.0)
                    return "Adaptive size must be in the range [0, 100].";
                // GuideCurveInfluence is accepted from 0 to 2, the same range that
                // QuadRemeshSettingsComponent clamps to.
                if (Value.GuideCurveInfluence < 0 || Value.GuideCurveInfluence > 2)
                    return "Guide curve influence is not a valid state.";
                return null;
            }
        }

        public override string TypeName
        {
            get { return ("Quad meshing settings"); }
        }

        public override string TypeDescription
        {
            get { return ("A collection of settings used for quad-remeshing"); }
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            var value = Value;
            if (value == null)
                return "null quadmeshing settings.";

            var aqc = value.AdaptiveQuadCount ? "Yes" : "No";
            // The size is formatted with no decimals. For example, 1000 quads at adaptive size
            // 37.6 with adaptive count on prints Target:1000, Size:38%, Adaptive:Yes.
            return $"Target:{value.TargetQuadCount}, Size:{value.AdaptiveSize:0}%, Adaptive:{aqc}" ;
        }

        /// <summary>
        /// Serialize this instance to a Grasshopper binary writer.
        /// </summary>
        /// <param name="writer">Writer to serialize with.</param>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            var value = Value;

            // The null flag is written first, and it is the only key written when Value is null;
            // Read checks the same flag before reading any other key.
            writer.SetBoolean("null", value == null);
            if (value == null) return true;

            writer.SetBoolean("aqc", value.AdaptiveQuadCount);
            writer.SetDouble("as", value.AdaptiveSize);
            writer.SetBoolean("dhe", value.DetectHardEdges);
            writer.SetInt32("gci", value.GuideCurveInfluence);
            writer.SetInt32("pme", value.PreserveMeshArrayEdgesMode);
            // The symmetry enum is stored as its integer value and cast back to the enum in Read.
            writer.SetInt32("sa", (int)value.SymmetryAxis);
            writer.SetInt32("tqc", value.TargetQuadCount);

            return true;
        }

        /// <summary>
        /// Deserialize this instance from a Grasshopper binary reader.
        /// </summary>
        /// <param name="reader">Reader to deserialize from.</param>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            if (reader.GetBoolean("null"))
            {
                Value = null;
                return true;
            }

            // The key names and value types here must stay identical to those in Write, or saved
            // settings will not read back into the same fields.
            Value = new QuadRemeshParameters
            {
                AdaptiveQuadCount = reader.GetBoolean("aqc"),
                AdaptiveSize = reader.GetDouble("as"),
                DetectHardEdges = reader.GetBoolean("dhe"),
                GuideCurveInfluence = reader.GetInt32("gci"),
                PreserveMeshArrayEdgesMode = reader.GetInt32("pme"),
                SymmetryAxis = (QuadRemeshSymmetryAxis)reader.GetInt32("sa"),
                TargetQuadCount = reader.GetInt32("tqc")
            };

            return true;
        }
        #endregion
    }

    /// <summary>
    /// Carries QuadRemeshSettingsGoo values between components and can hold persistent data, as
    /// QuadRemeshComponent does for its default settings.
    /// </summary>
    public sealed class QuadRemeshSettingsParameter : GH_PersistentParam<QuadRemeshSettingsGoo>
    {
        public QuadRemeshSettingsParameter() : base("Quadmesh Settings", "QMS", "A collection of Quad-Remeshing settings", "Mesh", "Triangulation")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B7CBE6EB-0608-4038-88E0-50495A559A41}"); }
        }

        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.hidden;
            }
        }
        /// <summary>
        /// The hidden exposure keeps this parameter out of the ribbon; it still appears as the
        /// settings input and output of the components below.
        /// </summary>
        protected override Bitmap Icon { get { return XformComponents.Properties.Resources.QuadRemeshPropertiesParameter_24x24; } }

        /// <summary>
        /// Raw QuadRemeshParameters, such as the value QuadRemeshSettingsComponent sets on its
        /// output, are wrapped directly; any other data goes to the base cast logic.
        /// </summary>
        protected override QuadRemeshSettingsGoo PreferredCast(object data)
        {
            if (data is QuadRemeshParameters dqre)
                return new QuadRemeshSettingsGoo(dqre);
            return base.PreferredCast(data);
        }
        /// <summary>
        /// Returns a blank goo with a null Value.
        /// </summary>
        protected override QuadRemeshSettingsGoo InstantiateT()
        {
            return new QuadRemeshSettingsGoo();
        }

        /// <summary>
        /// Both prompts return cancel, so settings cannot be picked interactively through the
        /// parameter and must come from wires or persistent data.
        /// </summary>
        protected override GH_GetterResult Prompt_Plural(ref List<QuadRemeshSettingsGoo> values)
        {
            return GH_GetterResult.cancel;
        }

        protected override GH_GetterResult Prompt_Singular(ref QuadRemeshSettingsGoo value)
        {
            return GH_GetterResult.cancel;
        }
    }

    public sealed class QuadRemeshSettingsComponent : GH_Component
    {
        public QuadRemeshSettingsComponent() : base("Quad Remesh Settings", "QRSettings", "Create setting for Quad-remeshing.", "Mesh", "Triangulation")
        {
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{F562505B-4C49-49D1-932D-C8804B3FCEC6}"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.septenary | GH_Exposure.obscure; }
        }
        protected override Bitmap Icon { get { return XformComponents.Properties.Resources.QuadRemeshSettings_24x24; } }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Target Count", "Tc", "Number of quads to aim for in the result.", GH_ParamAccess.item, 1000);
            pManager.AddNumberParameter("Adaptive Size", "As", "A number in the range [0, 100] controlling how the quad sizes change depending on curvature.", GH_ParamAccess.item, 0.0);
            pManager.AddBooleanParameter("Adaptive Count", "Ac", "True if the number of quads is allowed to be higher for high-curvature areas.", GH_ParamAccess.item, false);
            pManager.AddBooleanParameter("Hard Edges", "He", "Detect and retain hard edges in the input mesh.", GH_ParamAccess.item, false);
            pManager.AddIntegerParameter("Seam Edges", "Se", "Detect and retain brep-face boundary edges (0=Off, 1=Smart, 2=Strict).", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Symmetry", "Sy", "Symmetry axis (0=none, 1=X, 2=Y, 3=Z).", GH_ParamAccess.item, 0);
            pManager.AddIntegerParameter("Guide Curves", "Gc", "Guide curve influence. (0=approximate, 1=edge-ring, 2=edge-loop).", GH_ParamAccess.item, 0);

            // Indices 4, 5 and 6 must match the registration order above, since the casts assume
            // those three are integer parameters. The named values let users choose each mode by
            // name from the parameter's menu.
            var sePar = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[4];
            var symPar = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[5];
            var gciPar = (Grasshopper.Kernel.Parameters.Param_Integer)pManager[6];

            sePar.AddNamedValue("Off", 0);
            sePar.AddNamedValue("Smart", 1);
            sePar.AddNamedValue("Strict", 2);
            symPar.AddNamedValue("None", 0);
            symPar.AddNamedValue("X-Axis", 1);
            symPar.AddNamedValue("Y-Axis", 2);
            symPar.AddNamedValue("Z-Axis", 3);
            gciPar.AddNamedValue("Approximate", 0);
            gciPar.AddNamedValue("Interpolate Edge-Ring", 1);
            gciPar.AddNamedValue("Interpolate Edge-Loop", 2);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new QuadRemeshSettingsParameter(), "Settings", "S", "Quad-remesher settings", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            // A failed GetData leaves these starting values in place; a target count of 0 is then
            // corrected to 1 below.
            int targetQuadCount = 0;
            double adaptiveSize = 0.0;
            bool adaptiveCount = false;
            bool hardEdges = false;
            int seamMode = 0;
            int symAxis = 0;
            int gci = 0;

            access.GetData(0, ref targetQuadCount);
            access.GetData(1, ref adaptiveSize);
            access.GetData(2, ref adaptiveCount);
            access.GetData(3, ref hardEdges);
            access.GetData(4, ref seamMode);
            access.GetData(5, ref symAxis);
            access.GetData(6, ref gci);

            // A non-positive target is replaced by 1, not by the input's default of 1000.
            if (targetQuadCount <= 0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Target count must be positive.");
                targetQuadCount = 1;
            }

            // Out-of-range sizes are clamped to the nearest bound with a warning; for example, 150
            // becomes 100 and -5 becomes 0.
            if (adaptiveSize < 0.0 || adaptiveSize > 100.0)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Adaptive Size must be in the range [0, 100].");
                adaptiveSize = Math.Min(Math.Max(adaptiveSize, 0.0), 100.0);
            }

            // The integer modes use the same clamp; a seam mode of 5 becomes 2, and a seam mode of
            // -1 becomes 0.
            if (seamMode < 0 || seamMode > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Seam edge mode must be either 0, 1, or 2.");
                seamMode = Math.Min(Math.Max(seamMode, 0), 2);
            }

            // A symmetry axis of 7 becomes 3, and one of -2 becomes 0.
            if (symAxis < 0 || symAxis > 3)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "The symmetry axis must be either 0, 1, 2, or 3.");
                symAxis = Math.Min(Math.Max(symAxis, 0), 3);
            }

            if (gci < 0 || gci > 2)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Guide curve influence mode must be either 0, 1, or 2.");
                gci = Math.Min(Math.Max(gci, 0), 2);
            }

            // symAxis is cast straight to the enum, which relies on its values lining up with the
            // 0 = none, 1 = X, 2 = Y, 3 = Z numbering in the input description. The raw parameters
            // object is set on the output, where QuadRemeshSettingsParameter.PreferredCast wraps
            // it into goo.
            var result = new QuadRemeshParameters
            {
                AdaptiveQuadCount = adaptiveCount,
                AdaptiveSize = adaptiveSize,
                DetectHardEdges = hardEdges,
                GuideCurveInfluence = gci,
                PreserveMeshArrayEdgesMode = seamMode,
                TargetQuadCount = targetQuadCount,
                SymmetryAxis = (QuadRemeshSymmetryAxis)symAxis
            };

            access.SetData(0, result);
        }
    }


    /// <summary>
    /// Remeshes one mesh into quads using a settings object and optional guide curves, then
    /// rebuilds normals on the result.
    /// </summary>
    public sealed class QuadRemeshComponent : GH_Component
    {
        public QuadRemeshComponent() : base("Quad Remesh", "QRMesh", "Perform quad-remeshing on a shape.", "Mesh", "Triangulation")
        {
        }

        public override Guid ComponentGuid => new Guid("{1A17D3F0-C8F8-4EE9-8DAB-EA1C29DB6A49}");

        protected override System.Drawing.Bitmap Icon => XformComponents.Properties.Resources.QuadRemeshComponent_24x24;


        public override GH_Exposure Exposure => GH_Exposure.septenary | GH_Exposure.obscure;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddMeshParameter("Mesh", "M", "Mesh to operate on", GH_ParamAccess.item);
            pManager.AddCurveParameter("Guides", "G", "Guide curves", GH_ParamAccess.list);
            pManager.AddParameter(new QuadRemeshSettingsParameter(), "Settings", "S", "Remeshing settings", GH_ParamAccess.item);
            // Guides may be left unconnected, and the settings input gets a persistent default
            // below.
            pManager[1].Optional = true;

            // The default is a fresh QuadRemeshParameters with its own default values, so the
            // component can run with only a mesh connected.
            var settings = pManager[2] as QuadRemeshSettingsParameter;
            settings.SetPersistentData(new QuadRemeshSettingsGoo(new QuadRemeshParameters()));
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddMeshParameter("Quad result", "Q", "Resulting mesh with quad faces only.", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess access)
        {
            var curves = new List<Curve>();
            Mesh mesh = null;
            QuadRemeshParameters settings = null;

            // A missing mesh or settings value ends the solve with no output. The guides are read
            // afterwards without checking the result, since they are optional.
            if (!access.GetData(0, ref mesh))
            {
                return;
            }
            if (!access.GetData(2, ref settings))
            {
                return;
            }

            access.GetDataList(1, curves);

            // Remove any null entries from the curve list.
            curves.RemoveAll(c => c == null);

            Mesh result = null;
            // With no guides, the overload that takes only settings is used; otherwise the
            // remaining curves are passed along.
            if (curves.Count == 0)
            {
                result = mesh.QuadRemesh(settings);
            }
            else
            {
                result = mesh.QuadRemesh(settings, curves);
            }

            // A null result skips the normal rebuild and is written to the output as it is.
            if (result != null)
            {
                result.RebuildNormals();
            }

            access.SetData(0, result);
        }
    }

}
