// Stand-in for the host SDK's RenderMeshProviderProgress: how far a render-mesh provider (displacement, shut-lining, ...)
// has got making its meshes for some objects.
using System;
using System.Collections.Generic;

namespace Rhino.Render
{
  public class RenderMeshProviderProgress
  {
    public string Text { get; set; }
    public bool IsComplete { get; set; }
    public Guid ProviderId { get; set; }
  }

  /// <summary>The render-mesh providers' progress. The host runs no providers, so none is making meshes.</summary>
  public static class RenderMeshProvider
  {
    /// <summary>The progress of every provider on the objects (all objects when null); none here.</summary>
    public static RenderMeshProviderProgress[] ProgressForAll(RhinoDoc doc, Guid[] objectIds) => new RenderMeshProviderProgress[0];
  }

  /// <summary>The ids of the host's own render-mesh providers.</summary>
  public static class MeshProviderIds
  {
    public static Guid Displacement { get; } = new Guid("8f5d3c6d-52d9-4d35-8cb3-b5be3b7bbd08");
    public static Guid EdgeSoftening { get; } = new Guid("8ed7e11f-4f8d-4bd8-ab7b-4d3e5a4ee4b1");
    public static Guid Thickening { get; } = new Guid("6a4d4d2d-8b9b-4b1f-9a4d-4c8f5d2c1b3e");
    public static Guid CurvePiping { get; } = new Guid("2e8c4d6e-9a3b-4f7d-8e1c-5b6a7d8c9e0f");
    public static Guid ShutLining { get; } = new Guid("3f9d5e7f-0b4c-4a8e-9f2d-6c7b8e9d0f1a");
  }
}
