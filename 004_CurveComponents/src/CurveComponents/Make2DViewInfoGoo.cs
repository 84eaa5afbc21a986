using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace CurveComponents
{
  /// <summary>
  /// A Make2D view: the viewport (camera, projection and frustum) a hidden line drawing is seen
  /// through. Its preview is the frustum's edges.
  /// </summary>
  public class Make2DViewInfoGoo : GH_Goo<ViewportInfo>, IGH_PreviewData
  {
    public Make2DViewInfoGoo()
    {
    }

    public Make2DViewInfoGoo(ViewportInfo viewport)
    {
      Value = viewport;
    }

    public override bool IsValid => Value != null && Value.IsValid;

    public override string TypeName => "Make2D View";

    public override string TypeDescription => "Make2D projection details";

    /// <summary>The copy has its own viewport, so changing one view leaves the other as it was.</summary>
    public override IGH_Goo Duplicate() => new Make2DViewInfoGoo(Value == null ? null : new ViewportInfo(Value));

    public override string ToString()
    {
      if (Value == null)
        return "Null view";
      return $"{(Value.IsParallelProjection ? "Parallel" : "Perspective")} view from {Value.CameraLocation} along {Value.CameraDirection}";
    }

    public override bool CastFrom(object source)
    {
      if (source is ViewportInfo viewport)
      {
        Value = viewport;
        return true;
      }
      return false;
    }

    /// <summary>The box around the frustum's near and far rectangles.</summary>
    public BoundingBox ClippingBox => IsValid ? new BoundingBox(Value.GetNearPlaneCorners().Concat(Value.GetFarPlaneCorners())) : BoundingBox.Empty;

    public void DrawViewportMeshes(GH_PreviewMeshArgs args)
    {
    }

    /// <summary>The near and far rectangles of the frustum and the four edges joining them.</summary>
    public void DrawViewportWires(GH_PreviewWireArgs args)
    {
      if (!IsValid)
        return;

      // Corners come in the order left-bottom, right-bottom, left-top, right-top.
      var near = Value.GetNearPlaneCorners();
      var far = Value.GetFarPlaneCorners();
      foreach (var corners in new[] { near, far })
      {
        args.Pipeline.DrawLine(corners[0], corners[1], args.Color, args.Thickness);
        args.Pipeline.DrawLine(corners[1], corners[3], args.Color, args.Thickness);
        args.Pipeline.DrawLine(corners[3], corners[2], args.Color, args.Thickness);
        args.Pipeline.DrawLine(corners[2], corners[0], args.Color, args.Thickness);
      }
      for (int i = 0; i < 4; i++)
        args.Pipeline.DrawLine(near[i], far[i], args.Color, args.Thickness);
    }
  }
}
