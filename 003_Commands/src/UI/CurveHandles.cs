/*
 * Keeps a set of NURBS curves, each under an integer key, with a count of leading control points
 * that act as draggable handles, and finds the handle nearest a point in screen space.
 * ChooseHandleGetPoint wraps one such set. On each mouse move it stores the nearest curve key and
 * handle index, and on each dynamic draw it draws that curve's handles with the active one
 * highlighted. The other GetPoint subclasses raise OnPointDrag on every mouse move with a set
 * point. Each event carries a DragPointEventArgs with the point, the document serial number, a
 * curve parameter and a point index.
 */
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Commands.UI
{
  public class CurveHandles
  {
    /// <summary>
    /// One entry per key; HandleCount is the number of leading control points of Curve that are
    /// treated as handles.
    /// </summary>
    class HandleCurve
    {
      internal HandleCurve(Rhino.Geometry.NurbsCurve curve, int handle_count, int key)
      {
        Curve = curve;
        HandleCount = handle_count;
        Key = key;
      }
      internal NurbsCurve Curve { get; set; }
      internal int HandleCount { get; set; }
      internal int Key { get; set; }
    }

    private List<HandleCurve> m_handle_curves;
    /// <summary>
    /// Created on first use, so every member can read the list without a null check.
    /// </summary>
    private List<HandleCurve> HandleCurves
    {
      get
      {
        if (null == m_handle_curves)
          m_handle_curves = new List<HandleCurve>();
        return m_handle_curves;
      }
    }

    public bool SetHandleCurve(NurbsCurve curve, int handle_count, int key)
    {
      // Rejects a null curve and handle counts outside 0 to 5. An existing key is updated in place
      // rather than added again, which keeps keys unique in the list.
      if (curve == null || handle_count < 0 || handle_count > 5)
        return false;

      for (int i = 0; i < HandleCurves.Count; i++)
      {
        if (key == HandleCurves[i].Key)
        {
          HandleCurves[i].Curve = curve;
          HandleCurves[i].HandleCount = handle_count;
          return true;
        }
      }
      var hc = new HandleCurve(curve, handle_count, key);
      HandleCurves.Add(hc);
      return true;
    }

    public bool RemoveHandleCurve(int key)
    {
      for (int i = 0; i < HandleCurves.Count; i++)
      {
        if (key == HandleCurves[i].Key)
        {
          HandleCurves.RemoveAt(i);
          return true;
        }
      }
      return false;
    }

    public bool SetCurve(int key, NurbsCurve curve)
    {
      for (int i = 0; i < HandleCurves.Count; i++)
      {
        if (key == HandleCurves[i].Key)
        {
          HandleCurves[i].Curve = curve;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Does not stop at the first match, so it returns the curve of the last entry with this key,
    /// or null when no entry has it.
    /// </summary>
    public NurbsCurve Curve(int key)
    {
      NurbsCurve rc = null;
      for (int i = 0; i <HandleCurves.Count; i++)
      {
        if ( key == HandleCurves[i].Key)
        {
          rc = HandleCurves[i].Curve;
        }
      }
      return rc;
    }

    public bool SetHandleCount(int key, int handle_count)
    {
      for (int i = 0; i < HandleCurves.Count; i++)
      {
        if (key == HandleCurves[i].Key)
        {
          HandleCurves[i].HandleCount = handle_count;
          return true;
        }
      }
      return false;
    }

    public int HandleCount(int key)
    {
      for (int i = 0; i < HandleCurves.Count; i++)
      {
        if (key == HandleCurves[i].Key)
        {
          return HandleCurves[i].HandleCount;
        }
      }
      // An unknown key reports zero handles, which ChooseHandleGetPoint.OnDynamicDraw takes to
      // mean nothing to draw.
      return 0;
    }

    public int CurveCount
    {
      get
      {
        return HandleCurves.Count;
      }
    }


    public bool FindClosestHandle(RhinoViewport vp, Point3d testpoint, out int curve_idx, out int point_idx)
    {
      curve_idx = -1;
      point_idx = -1;
      // The test point and each handle are both projected into screen coordinates and compared by
      // X and Y only, so depth is ignored and distance is measured in screen units.
      var xf = vp.GetTransform(Rhino.DocObjects.CoordinateSystem.World, Rhino.DocObjects.CoordinateSystem.Screen);
      testpoint.Transform(xf);
      var testpoint2d = new Point2d(testpoint.X, testpoint.Y);

      int index1 = -1;
      int index2 = -1;
      const double max_distance = 1e300;
      double distance = max_distance;
      for( int i = 0; i < HandleCurves.Count; i++)
      {
        var hc = HandleCurves[i];
        {
          // Reads the first HandleCount control points, so each curve must have at least that
          // many.
          for( int j = 0; j < hc.HandleCount; j ++)
          {
            var testpoint1 = hc.Curve.Points[j].Location;
            testpoint1.Transform(xf);
            var screenpoints2d = new Point2d(testpoint1.X, testpoint1.Y);
            double test_distance = testpoint2d.DistanceTo(screenpoints2d);
            if (test_distance < distance)
            {
              distance = test_distance;
              index1 = i;
              index2 = j;
            }
          }
          // curve_idx is the key of the curve, not its position in the list.
          curve_idx = index1 > -1 ? HandleCurves[index1].Key : -1;
          point_idx = index2;
        }
      }
      // With no curves or no handles, the out values stay -1 and this returns false; a curve
      // stored under a negative key is also never reported as found.
      return (curve_idx > -1 && point_idx > -1);
    }

    /// <summary>
    /// Joins the handles with an open dotted polyline, marks each one as a control point, then
    /// redraws the one at handle_idx as the active point. handle_idx must be below handles.Length;
    /// -1 skips the highlight.
    /// </summary>
    public static void DrawCurveHandles(DisplayPipeline dp, Point3d[] handles, int handle_idx, Color feedback_color)
    {
      dp.DrawDottedPolyline(handles, feedback_color, false);
      foreach (var p in handles)
        dp.DrawPoint(p, PointStyle.ControlPoint, 3, feedback_color);
      if (handle_idx >= 0)
        dp.DrawPoint(handles[handle_idx], PointStyle.ActivePoint, 3, feedback_color);
    }
  }

  /// <summary>
  /// Immutable carrier for one drag sample, filled in by the OnMouseMove overrides below.
  /// </summary>
  public class DragPointEventArgs : System.EventArgs
  {
    private readonly uint m_doc_sn;
    private readonly Point3d m_point;
    private readonly Rhino.Input.Custom.GetPoint m_source;
    private readonly double m_on_curve_t;
    private readonly int m_point_index;

    internal DragPointEventArgs(uint doc_sn, Rhino.Input.Custom.GetPoint source, Point3d point, double on_curve_t, int point_index)
    {
      m_doc_sn = doc_sn;
      m_point = point;
      m_source = source;
      m_on_curve_t = on_curve_t;
      m_point_index = point_index;
    }

    public Rhino.Input.Custom.GetPoint Source
    {
      get { return m_source; }
    }

    public Point3d Point
    {
      get { return m_point; }
    }

    public double OnCurve_t
    {
      get { return m_on_curve_t; }
    }

    public int PointIndex
    {
      get { return m_point_index; }
    }

    public uint DocSn
    {
      get { return m_doc_sn; }
    }
  }

  public class MatchDragCurvatureGetPoint : Rhino.Input.Custom.GetPoint
  {
    public NurbsCurve TargetCurve { get; set; }
    public NurbsCurve HandleCurve { get; set; }
    public Point3d StartPoint { get; set; }
    public Point3d CurvaturePoint { get; set; }
    public int PointIndex { get; set; } = -1;

    public event EventHandler<DragPointEventArgs> OnPointDrag;

    protected override void OnMouseMove(Rhino.Input.Custom.GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (Point3d.Unset != e.Point)
      {
        // Falls back to 0 when the viewport, its view or its document is missing.
        uint sn = e.Viewport?.ParentView?.Document?.RuntimeSerialNumber ?? 0;
        OnPointDrag?.Invoke(this, new DragPointEventArgs(sn, this, e.Point, 0, PointIndex));
      }
    }
  }

  public class MatchDragTangentGetPoint : Rhino.Input.Custom.GetPoint
  {
    public NurbsCurve TargetCurve { get; set; }
    public NurbsCurve HandleCurve { get; set; }
    public Point3d StartPoint { get; set; }
    public Point3d TangentPoint { get; set; }

    public event EventHandler<DragPointEventArgs> OnPointDrag;

    protected override void OnMouseMove(Rhino.Input.Custom.GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (Point3d.Unset != e.Point)
      {
        uint sn = e.Viewport?.ParentView?.Document?.RuntimeSerialNumber ?? 0;
        // The tangent drag always reports point index 1 and curve parameter 0.
        OnPointDrag?.Invoke(this, new DragPointEventArgs(sn, this, e.Point, 0, 1));
      }
    }
  }

  public class MatchDragPointGetPoint : Rhino.Input.Custom.GetPoint
  {
    public NurbsCurve Target {  get; set; }

    public event EventHandler<DragPointEventArgs> OnPointDrag;

    protected override void OnMouseMove(Rhino.Input.Custom.GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (Point3d.Unset != e.Point)
      {
        // The event is raised only when the picked point lies on a curve, and it then passes that
        // curve's parameter.
        var curve = PointOnCurve(out double curve_t);
        if( curve is object)
        {
          uint sn = e.Viewport?.ParentView?.Document?.RuntimeSerialNumber ?? 0;
          OnPointDrag?.Invoke(this, new DragPointEventArgs(sn, this, e.Point, curve_t, 0));
        }
      }
    }
  }

  public class ChooseHandleGetPoint: Rhino.Input.Custom.GetPoint
  {
    private int m_curve_key = -1;

    private int m_handle_index = -1;

    private CurveHandles m_curve_handles = new CurveHandles();

    public ChooseHandleGetPoint()
    {
      // Restricts picked points to the target plane from construction on.
      ConstrainToTargetPlane();
    }

    public bool SetHandleCurve(Rhino.Geometry.NurbsCurve curve, int handle_count, int key)
    {
      return m_curve_handles.SetHandleCurve(curve, handle_count, key);
    }

    public bool RemoveHandleCurve(int key)
    {
      return m_curve_handles.RemoveHandleCurve(key);
    }

    public bool SetCurve(int key, NurbsCurve curve)
    {
      return m_curve_handles.SetCurve(key, curve);
    }

    public bool SetHandleCount(int key, int handle_count)
    {
      return m_curve_handles.SetHandleCount(key, handle_count);
    }

    public NurbsCurve Curve(int key)
    {
      return m_curve_handles.Curve(key);
    }

    public int CurveCount
    {
      get
      {
        return m_curve_handles.CurveCount;
      }
    }


    public int HandleCount(int key)
    {
      return m_curve_handles.HandleCount(key);
    }

    public bool FindClosestHandle(RhinoViewport vp, Point3d testpoint)
    {
      // The found curve key is written straight into m_curve_key, which OnDynamicDraw later
      // passes to calls that expect a curve key.
      return m_curve_handles.FindClosestHandle(vp, testpoint, out m_curve_key, out m_handle_index);
    }

    public int CurveKey
    {
      get { return m_curve_key; }
      set {
        // Accepts only values from -1 to CurveCount - 1; other values are ignored without error.
        if (value < -1 || value >= CurveCount)
          return;
        m_curve_key = value;
          }
    }

    public int HandleIndex
    {
      get { return m_handle_index; }
      set {
        // The allowed range depends on the current curve key: with an unknown key HandleCount is
        // 0, so only -1 is accepted.
        if (value < -1 || value >= HandleCount(m_curve_key))
          return;
        m_handle_index = value;
          }
    }

    protected override void OnMouseMove(Rhino.Input.Custom.GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);
      if (Point3d.Unset != e.Point)
      {
        // Called on every move, so the chosen curve and handle follow the cursor; when nothing is
        // found, both are reset to -1.
        FindClosestHandle(e.Viewport, e.Point);
      }
    }

    protected override void OnDynamicDraw(Rhino.Input.Custom.GetPointDrawEventArgs e)
    {
      base.OnDynamicDraw(e);
      int count = m_curve_handles.HandleCount(m_curve_key);
      // Nothing is drawn until a curve with at least one handle has been chosen.
      if (count < 1)
        return;
      var handles = new Point3d[count];
      var curve = m_curve_handles.Curve(m_curve_key);
      for (int i = 0; i < count; ++i)
      {
        handles[i] = curve.Points[i].Location;
      }
      var feedback_color = Rhino.ApplicationSettings.AppearanceSettings.FeedbackColor;
      CurveHandles.DrawCurveHandles(e.Display, handles, m_handle_index, feedback_color);
    }
  }
}
