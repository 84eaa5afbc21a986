// Stand-in for the host SDK's display pipeline: the viewport being drawn, and the events raised around each object.
// This host draws nothing itself, so there is nothing pending to flush.
using System;

namespace Rhino.Display
{
  public class DisplayPipeline
  {
    internal DisplayPipeline(RhinoViewport viewport) { Viewport = viewport; }

    public RhinoViewport Viewport { get; }

    public static event EventHandler<DrawObjectEventArgs> PreDrawObject;

    public static event EventHandler<DrawObjectEventArgs> PostDrawObject;

    /// <summary>Raised as views draw their overlays; no view draws here, so it is never raised.</summary>
    public static event EventHandler<DrawEventArgs> DrawOverlay;

    /// <summary>Raised as views find what they draw; no view draws here, so it is never raised.</summary>
    public static event EventHandler<CalculateBoundingBoxEventArgs> CalculateBoundingBox;

    /// <summary>Raised as views draw in front of everything; no view draws here, so it is never raised.</summary>
    public static event EventHandler<DrawEventArgs> DrawForeground;

    /// <summary>Nothing prints or is captured through a view's own pipeline here.</summary>
    public bool IsPrinting => false;

    public bool IsInViewCapture => false;

    /// <summary>Screen pixels per logical pixel: 1 (no screen).</summary>
    public float DpiScale => 1;

    public void Draw2dRectangle(System.Drawing.Rectangle rectangle, System.Drawing.Color strokeColor, int thickness, System.Drawing.Color fillColor) { }

    public void Draw2dText(string text, System.Drawing.Color color, Geometry.Point2d screenCoordinate, bool middleJustified, int height) { }

    public void DrawCurvatureGraph(Geometry.Curve curve, System.Drawing.Color color, int hairScale) { }

    internal static void OnPreDrawObject(DrawObjectEventArgs e) => PreDrawObject?.Invoke(null, e);

    internal static void OnPostDrawObject(DrawObjectEventArgs e) => PostDrawObject?.Invoke(null, e);

    public void Flush() { }

    /// <summary>How drawn depths are biased; kept as set (this host draws nothing).</summary>
    public ZBiasMode ZBiasMode { get; set; }

    /// <summary>Whether the pipeline draws a prompt's dynamic feedback; it draws nothing here.</summary>
    public bool IsDynamicDisplay => false;

    readonly System.Collections.Generic.Stack<Geometry.Transform> m_model_transforms = new System.Collections.Generic.Stack<Geometry.Transform>();

    public void PushModelTransform(Geometry.Transform xform) => m_model_transforms.Push(xform);

    public void PopModelTransform()
    {
      if (m_model_transforms.Count > 0)
        m_model_transforms.Pop();
    }

    public void DrawCurve(Geometry.Curve curve, System.Drawing.Color color) { }

    public void DrawPoint(Geometry.Point3d point, System.Drawing.Color color) { }

    public void DrawLight(Geometry.Light light, System.Drawing.Color wireframeColor) { }

    public void DrawLine(Geometry.Line line, System.Drawing.Color color) { }

    /// <summary>A dashed line (the pattern's bits are its dashes); this host draws nothing.</summary>
    public void DrawPatternedLine(Geometry.Line line, System.Drawing.Color color, int pattern, int thickness) { }

    /// <summary>The object drawn moved by the transform; this host draws nothing.</summary>
    public void DrawObject(DocObjects.RhinoObject rhinoObject, Geometry.Transform xform) { }

    public void Draw2dText(string text, System.Drawing.Color color, Geometry.Point2d screenCoordinate, bool middleJustified) { }

    public void DrawLine(Geometry.Point3d from, Geometry.Point3d to, System.Drawing.Color color) { }

    public void DrawArrow(Geometry.Line line, System.Drawing.Color color) { }

    public void DrawArc(Geometry.Arc arc, System.Drawing.Color color) { }

    public void DrawBrepWires(Geometry.Brep brep, System.Drawing.Color color) { }

    public void DrawBrepWires(Geometry.Brep brep, System.Drawing.Color color, int wireDensity) { }

    public void DrawExtrusionWires(Geometry.Extrusion extrusion, System.Drawing.Color color) { }

    public void DrawDottedLine(Geometry.Point3d from, Geometry.Point3d to, System.Drawing.Color color) { }

    public void DrawDottedPolyline(System.Collections.Generic.IEnumerable<Geometry.Point3d> points, System.Drawing.Color color, bool close) { }

    public void DrawPoint(Geometry.Point3d point, PointStyle style, int radius, System.Drawing.Color color) { }

    public void DrawAnnotation(Geometry.AnnotationBase annotation, System.Drawing.Color color) { }

    public void DrawAnnotationArrowhead(Geometry.Arrowhead arrowhead, Geometry.Transform xform, System.Drawing.Color color) { }

    public void DrawText(Geometry.TextEntity text, System.Drawing.Color color, Geometry.Transform xform) { }

    /// <summary>Viewports draw nothing here.</summary>
    public void DrawLines(System.Collections.Generic.IEnumerable<Geometry.Line> lines, System.Drawing.Color color) { }

    public void DrawDot(Geometry.Point3d worldPosition, string text) { }

    public void DrawDot(Geometry.TextDot dot, System.Drawing.Color fillColor, System.Drawing.Color textColor, System.Drawing.Color borderColor) { }
  
    // This host draws no viewports: the drawing calls draw nothing.
    public void DrawMeshFalseColors(Geometry.Mesh mesh) { }

    public void DrawLineArrow(Geometry.Line line, System.Drawing.Color color, int thickness, double size) { }

    public void DrawPoint(Geometry.Point3d point) { }

    public void DrawCircle(Geometry.Circle circle, System.Drawing.Color color) { }

    public void DrawPoint(Geometry.Point3d point, PointStyle style, float radius, System.Drawing.Color color) { }

    public void DrawPoints(System.Collections.Generic.IEnumerable<Geometry.Point3d> points, PointStyle style, int radius, System.Drawing.Color color) { }

    public void DrawMeshWires(Geometry.Mesh mesh, System.Drawing.Color color) { }

    /// <summary>The transform applied to what is drawn next (kept; nothing is drawn here).</summary>
    public Geometry.Transform ModelTransform { get; set; } = Geometry.Transform.Identity;

    /// <summary>The attributes of the display mode drawing; the host's defaults here.</summary>
    public DisplayPipelineAttributes DisplayPipelineAttributes { get; } = new DisplayPipelineAttributes();

    public void DrawLine(Geometry.Point3d from, Geometry.Point3d to, System.Drawing.Color color, int thickness) { }

    public void DrawLine(Geometry.Line line, System.Drawing.Color color, int thickness) { }

    public void DrawArc(Geometry.Arc arc, System.Drawing.Color color, int thickness) { }

    public void DrawCurvatureGraph(Geometry.Curve curve, System.Drawing.Color color) { }

    public void DrawDirectionArrow(Geometry.Point3d location, Geometry.Vector3d direction, System.Drawing.Color color) { }

    public void DrawActivePoint(Geometry.Point3d point) { }

    public void DrawPolygon(System.Collections.Generic.IEnumerable<Geometry.Point3d> polygon, System.Drawing.Color color, bool filled) { }

    public void Draw3dText(Text3d text, System.Drawing.Color color) { }

    public void DrawHatch(Geometry.Hatch hatch, System.Drawing.Color hatchColor, System.Drawing.Color boundaryColor) { }

    public void DrawMarker(Geometry.Point3d tip, Geometry.Vector3d direction, System.Drawing.Color color, int thickness, double size, double rotation) { }

    public void DrawPoints(System.Collections.Generic.IEnumerable<Geometry.Point3d> points, Enum style, System.Drawing.Color strokeColor, System.Drawing.Color fillColor,
      float radius, float strokeWidth, float secondarySize, float rotationRadians, bool diameterIsInPixels) { }
  }
}
