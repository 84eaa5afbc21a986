/*
 * Holds the remesher's options as plain properties, moves them to and from a PersistentSettings
 * store under fixed key names, and turns them into the host's QuadRemeshParameters. Load and Save
 * use the same eight keys, so a saved set comes back unchanged. ToParameters folds the axis
 * letters into symmetry flags.
 */
using Rhino;
using Rhino.Geometry;

namespace QuadRemesh.EngineClasses
{
    /// <summary>
    /// The remesher's settings that the command and the dialog read and write. They are kept in
    /// the plug-in's settings between runs; a value never stored starts at the host's default.
    /// </summary>
    public class QuadRemeshSettings
    {
        public int TargetQuadCount { get; set; }
        public double TargetEdgeLength { get; set; }
        public bool AdaptiveQuadCount { get; set; }
        public double AdaptiveSize { get; set; }
        public bool DetectHardEdges { get; set; }
        public bool UseIndexedNormals { get; set; }
        // 0 None, 1 Smart, 2 Strict: how the edges between brep faces are kept.
        public int UseBrepFacesMode { get; set; }
        // One letter per symmetry axis, e.g. "XZ".
        public string SymmetryAxis { get; set; } = "";

        /// <summary>
        /// Each read falls back to a fresh QuadRemeshParameters value when its key is absent. The
        /// exceptions are UseIndexedNormals, which falls back to false, and SymmetryAxis, which
        /// falls back to an empty string.
        /// </summary>
        public static QuadRemeshSettings Load(PersistentSettings settings)
        {
            var defaults = new QuadRemeshParameters();
            return new QuadRemeshSettings
            {
                TargetQuadCount = settings.GetInteger("TargetQuadCount", defaults.TargetQuadCount),
                TargetEdgeLength = settings.GetDouble("TargetEdgeLength", defaults.TargetEdgeLength),
                AdaptiveQuadCount = settings.GetBool("AdaptiveQuadCount", defaults.AdaptiveQuadCount),
                AdaptiveSize = settings.GetDouble("AdaptiveSize", defaults.AdaptiveSize),
                DetectHardEdges = settings.GetBool("DetectHardEdges", defaults.DetectHardEdges),
                UseIndexedNormals = settings.GetBool("UseIndexedNormals", false),
                UseBrepFacesMode = settings.GetInteger("UseBrepFacesMode", defaults.PreserveMeshArrayEdgesMode),
                SymmetryAxis = settings.GetString("SymmetryAxis", "")
            };
        }

        public void Save(PersistentSettings settings)
        {
            // Writes every property, including unchanged ones, so Load later finds all its keys
            // present.
            settings.SetInteger("TargetQuadCount", TargetQuadCount);
            settings.SetDouble("TargetEdgeLength", TargetEdgeLength);
            settings.SetBool("AdaptiveQuadCount", AdaptiveQuadCount);
            settings.SetDouble("AdaptiveSize", AdaptiveSize);
            settings.SetBool("DetectHardEdges", DetectHardEdges);
            settings.SetBool("UseIndexedNormals", UseIndexedNormals);
            settings.SetInteger("UseBrepFacesMode", UseBrepFacesMode);
            settings.SetString("SymmetryAxis", SymmetryAxis);
        }

        /// <summary>The host's remesh parameters for these settings.</summary>
        public QuadRemeshParameters ToParameters()
        {
            // Each letter found adds its flag, so "XZ" gives X | Z and an empty string gives None.
            // The test is case-sensitive, so "x" adds nothing.
            var axis = QuadRemeshSymmetryAxis.None;
            if (SymmetryAxis.Contains("X")) axis |= QuadRemeshSymmetryAxis.X;
            if (SymmetryAxis.Contains("Y")) axis |= QuadRemeshSymmetryAxis.Y;
            if (SymmetryAxis.Contains("Z")) axis |= QuadRemeshSymmetryAxis.Z;
            return new QuadRemeshParameters
            {
                TargetQuadCount = TargetQuadCount,
                TargetEdgeLength = TargetEdgeLength,
                AdaptiveQuadCount = AdaptiveQuadCount,
                AdaptiveSize = AdaptiveSize,
                DetectHardEdges = DetectHardEdges,
                PreserveMeshArrayEdgesMode = UseBrepFacesMode,
                SymmetryAxis = axis
            };
        }
    }
}
