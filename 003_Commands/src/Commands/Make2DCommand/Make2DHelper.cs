using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Commands.Commands.Make2DCommand
{
  /// <summary>
  /// The hidden-line drawing of the Make2D and Elevation commands, written from their calls: the picked objects (their
  /// geometry, annotations and dots, each with its layer), the options, a projection computed by the host's hidden-line
  /// drawing, and the drawing's curves added flat on a plane, on the layers of the output table.
  /// </summary>
  class Make2DHelper
  {
    readonly RhinoDoc m_doc;
    readonly List<HldObject> m_objects = new List<HldObject>();
    readonly List<HldAnnotation> m_annotations = new List<HldAnnotation>();
    readonly List<HldDot> m_dots = new List<HldDot>();
    readonly List<Plane> m_clipping_planes = new List<Plane>();
    Make2DProperties m_properties;
    HiddenLineDrawing m_drawing;
    BoundingBox m_annotation_box = BoundingBox.Empty;

    public Make2DHelper(RhinoDoc doc, ObjRef[] objrefs, ClippingPlaneObject[] clippingPlanes, Make2DProperties properties, Polyline rectangle, bool isParallelProjection)
    {
      m_doc = doc;
      m_properties = properties;
      foreach (var obj in objrefs.Select(o => o?.Object()).Where(o => o != null))
      {
        var layer = (uint)Math.Max(0, obj.Attributes.LayerIndex);
        if (obj is AnnotationObjectBase annotation)
          m_annotations.Add(new HldAnnotation(annotation, layer, annotation.AnnotationGeometry.Plane.ZAxis));
        else if (obj is TextDotObject dot)
          m_dots.Add(new HldDot(dot, layer));
        else
          m_objects.Add(new HldObject(obj.Geometry, Transform.Identity, obj.Id, layer));
      }
      if (clippingPlanes != null)
        AddActiveClippingPlanes(clippingPlanes);
    }

    public int DotObjectsCount() => m_dots.Count;

    public int AnnotationObjectsCount() => m_annotations.Count;

    public void UpdateProperties(Make2DProperties properties, bool isParallelProjection, Polyline rectangle) => m_properties = properties;

    public void AddActiveClippingPlanes(ClippingPlaneObject[] clippingPlanes)
    {
      foreach (var clippingPlane in clippingPlanes)
        m_clipping_planes.Add(clippingPlane.ClippingPlaneGeometry.Plane);
    }

    /// <summary>Projects the objects as the viewport sees them; false (with the reason) when the host computes no drawing.</summary>
    public bool ComputeHld(ViewportInfo viewport, string progressMessage, out string errorMessage)
    {
      errorMessage = "";
      var parameters = new HiddenLineDrawingParameters
      {
        AbsoluteTolerance = m_doc.ModelAbsoluteTolerance,
        IncludeTangentEdges = m_properties.ShowTangents,
        IncludeTangentSeams = m_properties.ShowTangents,
        Flatten = true
      };
      parameters.SetViewport(viewport);
      foreach (var plane in m_clipping_planes)
        parameters.AddClippingPlane(plane);
      foreach (var obj in m_objects)
        parameters.AddGeometry(obj.Geom, obj);
      RhinoApp.WriteLine(progressMessage);
      m_drawing = HiddenLineDrawing.Compute(parameters, true);
      if (m_drawing == null)
        errorMessage = Rhino.UI.Localization.LocalizeString("Unable to compute the hidden line drawing.", 812);
      return m_drawing != null;
    }

    /// <summary>The box of the drawing's curves (in the drawing's own plane); empty before one is computed.</summary>
    public BoundingBox Make2DBoundingBox()
    {
      var box = BoundingBox.Empty;
      foreach (var segment in m_drawing?.Segments ?? Enumerable.Empty<HiddenLineDrawingSegment>())
        box.Union(segment.CurveGeometry?.GetBoundingBox(true) ?? BoundingBox.Empty);
      return box;
    }

    /// <summary>The box of the annotations' text in the world.</summary>
    public BoundingBox AnnotationBoxWorldAxisViews()
    {
      var box = BoundingBox.Empty;
      foreach (var annotation in m_annotations)
        box.Union(annotation.Annotation.Geometry.GetBoundingBox(true));
      return box;
    }

    public void SetWorldAnnotationBoundingBox(BoundingBox box) => m_annotation_box = box;

    /// <summary>Adds the drawing's visible (and hidden, tangent, silhouette, as the options ask) curves, scaled and placed on the plane at the offset.</summary>
    public void Draw2D(Point2d offset, Plane plane, JustificationStyle justification, double scale, bool fromView) =>
      Draw2D(offset, plane, justification, new Vector2d(scale, scale), fromView);

    /// <summary>As above, scaled by x and y on their own.</summary>
    public void Draw2D(Point2d offset, Plane plane, JustificationStyle justification, Vector2d scale, bool fromView)
    {
      if (m_drawing == null)
        return;
      var layers = new Make2DLayerTable(m_doc, m_properties);
      var box = Make2DBoundingBox();
      var anchor = justification == JustificationStyle.Centered ? box.Center : box.Min;
      var xform = Transform.PlaneToPlane(Plane.WorldXY, plane) * Transform.Translation(new Vector3d(offset.X, offset.Y, 0))
        * Transform.Scale(Plane.WorldXY, scale.X, scale.Y, 1) * Transform.Translation(Point3d.Origin - new Point3d(anchor.X, anchor.Y, 0));
      var group = m_properties.CreateGroup ? m_doc.Groups.Add(m_properties.LayerName) : -1;
      foreach (var segment in m_drawing.Segments)
      {
        var hidden = segment.SegmentVisibility != HiddenLineDrawingSegment.Visibility.Visible;
        var tangent = segment.ParentCurve?.SilhouetteType == SilhouetteType.Tangent;
        if ((hidden && !m_properties.CreateHidden) || (tangent && !m_properties.ShowTangents) || segment.CurveGeometry == null)
          continue;
        var type = segment.IsSceneSilhouette ? HiddenLineCurveOutputType.VisibleSceneSilhouette
          : tangent ? (hidden ? HiddenLineCurveOutputType.HiddenTangent : HiddenLineCurveOutputType.VisibleTangent)
          : hidden ? HiddenLineCurveOutputType.HiddenLine : HiddenLineCurveOutputType.VisibleLine;
        var source = segment.ParentCurve?.SourceObject?.Tag as HldObject;
        var curve = segment.CurveGeometry.DuplicateCurve();
        curve.Transform(xform);
        var attributes = new ObjectAttributes { LayerIndex = layers.GetLayerIndex((int)(source?.LayerIndex ?? 0), type) };
        if (group >= 0)
          attributes.AddToGroup(group);
        m_doc.Objects.AddCurve(curve, attributes);
      }
    }

    /// <summary>A parallel view looking square onto the plane, framing the box.</summary>
    public static ViewportInfo GetPlanView(Plane plane, BoundingBox box)
    {
      var viewport = new ViewportInfo();
      var size = Math.Max(box.Diagonal.Length, RhinoMath.ZeroTolerance * 10) * 0.6;
      viewport.SetCameraLocation(plane.ClosestPoint(box.Center) + plane.ZAxis * size * 2);
      viewport.SetCameraDirection(-plane.ZAxis);
      viewport.SetCameraUp(plane.YAxis);
      viewport.SetFrustum(-size, size, -size, size, size * 0.1, size * 4);
      return viewport;
    }

    /// <summary>A parallel view of the viewport's looking square onto the plane, framing the box.</summary>
    public static ViewportInfo GetPlanView(Rhino.Display.RhinoViewport viewport, Plane plane, BoundingBox box) => GetPlanView(plane, box);

    /// <summary>A view from the front, right and above, framing the box.</summary>
    public static ViewportInfo GetPerspectiveView(BoundingBox box)
    {
      var viewport = new ViewportInfo();
      var size = Math.Max(box.Diagonal.Length, RhinoMath.ZeroTolerance * 10);
      var direction = new Vector3d(-1, 1, -1);
      direction.Unitize();
      viewport.SetCameraLocation(box.Center - direction * size * 2);
      viewport.SetCameraDirection(direction);
      viewport.SetCameraUp(Vector3d.ZAxis);
      viewport.SetFrustum(-size * 0.6, size * 0.6, -size * 0.6, size * 0.6, size * 0.1, size * 4);
      return viewport;
    }
  }
}
