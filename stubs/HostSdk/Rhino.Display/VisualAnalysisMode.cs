// Stand-in for the host SDK's visual analysis modes: the host's built-in modes by id, each taking the object types its
// analysis applies to; whether an object is shown in a mode is kept on the object. The analysis colours are drawn by
// the display, which this host does not run.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;

namespace Rhino.Display
{
  public class VisualAnalysisMode
  {
    public enum EdgeContinuityMode
    {
      Distance,
      Tangency,
      Curvature
    }

    public static Guid RhinoEdgeAnalysisModeId { get; } = new Guid("197B765D-CDB1-43F5-8F3B-0F5BA2E0E7A1");
    public static Guid RhinoCurvatureGraphAnalysisModeId { get; } = new Guid("DF59A9CF-E8A4-4A5B-9A0E-9A4C5B8E0F21");
    public static Guid RhinoZebraStripeAnalysisModeId { get; } = new Guid("0CCAF4B4-7B2F-4D1E-A1F4-3B8D1F5C6A02");
    public static Guid RhinoEmapAnalysisModeId { get; } = new Guid("5C1B2F9E-3A4D-4E6F-8B7C-9D0E1F2A3B43");
    public static Guid RhinoCurvatureColorAnalyisModeId { get; } = new Guid("639E9144-1C1A-4BBA-8248-D330F50D7B64");
    public static Guid RhinoDraftAngleAnalysisModeId { get; } = new Guid("F08463F4-22E2-4CF1-B810-F01925446D75");
    public static Guid RhinoThicknessAnalysisModeId { get; } = new Guid("B5B5E5B4-8D3C-4A9F-9E2D-7C6B5A4F3E86");
    public static Guid RhinoEdgeContinuityAlalysisModeId { get; } = new Guid("A3E7F2C1-6B5D-4C8E-9F0A-1B2C3D4E5F97");

    const ObjectType Surfaces = ObjectType.Surface | ObjectType.Brep | ObjectType.Extrusion;

    static readonly Dictionary<Guid, VisualAnalysisMode> g_modes = new Dictionary<Guid, VisualAnalysisMode>
    {
      [RhinoEdgeAnalysisModeId] = new VisualAnalysisMode(RhinoEdgeAnalysisModeId, "Edge", Surfaces | ObjectType.Mesh | ObjectType.SubD),
      [RhinoCurvatureGraphAnalysisModeId] = new VisualAnalysisMode(RhinoCurvatureGraphAnalysisModeId, "Curvature graph", ObjectType.Curve | Surfaces),
      [RhinoZebraStripeAnalysisModeId] = new VisualAnalysisMode(RhinoZebraStripeAnalysisModeId, "Zebra", Surfaces | ObjectType.Mesh | ObjectType.SubD),
      [RhinoEmapAnalysisModeId] = new VisualAnalysisMode(RhinoEmapAnalysisModeId, "Environment map", Surfaces | ObjectType.Mesh | ObjectType.SubD),
      [RhinoCurvatureColorAnalyisModeId] = new VisualAnalysisMode(RhinoCurvatureColorAnalyisModeId, "Curvature", Surfaces | ObjectType.Mesh | ObjectType.SubD),
      [RhinoDraftAngleAnalysisModeId] = new VisualAnalysisMode(RhinoDraftAngleAnalysisModeId, "Draft angle", Surfaces | ObjectType.Mesh | ObjectType.SubD),
      [RhinoThicknessAnalysisModeId] = new VisualAnalysisMode(RhinoThicknessAnalysisModeId, "Thickness", Surfaces | ObjectType.Mesh | ObjectType.SubD),
      [RhinoEdgeContinuityAlalysisModeId] = new VisualAnalysisMode(RhinoEdgeContinuityAlalysisModeId, "Edge continuity", Surfaces),
    };

    readonly ObjectType m_types;

    VisualAnalysisMode(Guid id, string name, ObjectType types)
    {
      Id = id;
      Name = name;
      m_types = types;
    }

    public Guid Id { get; }

    public string Name { get; }

    public static VisualAnalysisMode Find(Guid id) => g_modes.TryGetValue(id, out var mode) ? mode : null;

    public bool ObjectSupportsAnalysisMode(RhinoObject obj) => obj != null && (m_types & obj.ObjectType) != 0;

    /// <summary>The analysis meshes are the display's; there are none to adjust here.</summary>
    public static void AdjustAnalysisMeshes(RhinoDoc doc, Guid analysisModeId) { }

    /// <summary>The mode's controls are the panel's own here: the host has none of its own to turn on or off.</summary>
    public void EnableUserInterface(bool enable) { }
  }
}
