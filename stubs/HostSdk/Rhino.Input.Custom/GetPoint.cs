// Stand-in for the host SDK's point prompt: the answer is a point typed as x,y,z (or x,y), moved onto the
// constraint set (a line, a plane, a curve where its closest point is known, a distance from the base point).
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetPoint : GetBaseClass
  {
    Point3d m_point = Point3d.Unset;

    /// <summary>The rubber-band line is drawn from here; this host draws nothing.</summary>
    public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { }

    public void EnableDrawLineFromPoint(bool enable) { }

    bool m_acceptUndo;

    /// <summary>With undo accepted, the answer `Undo` gives GetResult.Undo.</summary>
    public void AcceptUndo(bool enable) => m_acceptUndo = enable;

    /// <summary>A point prompt takes points whatever is set: the point is the answer it waits for.</summary>
    public void AcceptPoint(bool enable) { }

    /// <summary>An empty answer ends the input (GetResult.Nothing).</summary>
    public void AcceptEnterWhenDone(bool enable) => AcceptNothing(enable);

    Point3d m_basePoint = Point3d.Unset;
    System.Func<Point3d, Point3d> m_constraint = p => p;
    double m_distance = RhinoMath.UnsetValue;

    /// <summary>The point distances are measured from; this host draws no rubber band from it.</summary>
    public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) => m_basePoint = basePoint;

    /// <summary>Points go to the nearest point of the infinite line.</summary>
    public bool Constrain(Line line)
    {
      m_constraint = p => line.ClosestPoint(p, false);
      return line.IsValid;
    }

    /// <summary>Points go to the plane (projected straight onto it).</summary>
    public bool Constrain(Plane plane, bool allowElevator)
    {
      m_constraint = p => plane.ClosestPoint(p);
      return plane.IsValid;
    }

    /// <summary>Points go to the nearest point of the curve, where that is known (else they stay where typed).</summary>
    public bool Constrain(Curve curve, bool allowPickingPointOffObject)
    {
      m_curve = curve;
      m_constraint = p => curve != null && curve.ClosestPoint(p, out var t) ? curve.PointAt(t) : p;
      return curve != null;
    }

    Curve m_curve;

    /// <summary>The curve the point is constrained to and the point's parameter on it; null when there is none.</summary>
    public Curve PointOnCurve(out double t)
    {
      t = RhinoMath.UnsetValue;
      return m_curve != null && m_point.IsValid && m_curve.ClosestPoint(m_point, out t) ? m_curve : null;
    }

    public void ClearConstraints()
    {
      m_curve = null;
      m_constraint = p => p;
      m_distance = RhinoMath.UnsetValue;
    }

    /// <summary>A point prompt keeps no default here (an empty answer is no point).</summary>
    public void ClearDefault() { }

    readonly System.Collections.Generic.List<Point3d> m_constructionPoints = new System.Collections.Generic.List<Point3d>();

    /// <summary>Points object snaps would find (nothing snaps here: points are typed).</summary>
    public void AddConstructionPoint(Point3d point) => m_constructionPoints.Add(point);

    public void ClearConstructionPoints() => m_constructionPoints.Clear();

    public Point3d[] GetConstructionPoints() => m_constructionPoints.ToArray();

    /// <summary>The colour of the prompt's feedback (drawn by no view here).</summary>
    public System.Drawing.Color DynamicDrawColor { get; set; } = ApplicationSettings.AppearanceSettings.FeedbackColor;

    /// <summary>Points go to that distance from the base point, in the direction typed.</summary>
    public void ConstrainDistanceFromBasePoint(double distance) => m_distance = distance;

    /// <summary>Points are typed, never snapped onto an object: no object.</summary>
    public DocObjects.ObjRef PointOnObject() => null;

    /// <summary>Object snaps to the point; nothing snaps here, points are typed.</summary>
    public void AddSnapPoint(Point3d point) { }

    public void AddSnapPoints(Point3d[] points) { }

    /// <summary>Whether the views redraw whole while the point is picked; no view draws here.</summary>
    public bool FullFrameRedrawDuringGet { get; set; }

    /// <summary>The views keep no prompt feedback to clear here.</summary>
    public void EnableNoRedrawOnExit(bool noRedraw) { }

    /// <summary>The view the point was given in: the active view.</summary>
    public Display.RhinoView View() => RhinoDoc.ActiveDoc?.Views.ActiveView;

    public GetResult Get()
    {
      while (true)
      {
        var rc = Ask(out var answer);
        if (rc != GetResult.NoResult)
          return rc;
        if (m_acceptUndo && answer.Equals("Undo", System.StringComparison.OrdinalIgnoreCase))
          return SetResult(GetResult.Undo);
        if (TakeNumber(answer))
          return SetResult(GetResult.Number);
        if (Point3d.TryParse(answer, out m_point))
        {
          m_point = m_constraint(m_point);
          if (m_distance != RhinoMath.UnsetValue && m_basePoint.IsValid && m_point != m_basePoint)
          {
            var direction = m_point - m_basePoint;
            direction.Unitize();
            m_point = m_basePoint + m_distance * direction;
          }
          return SetResult(GetResult.Point);
        }
        RhinoApp.WriteLine($"\"{answer}\" is no point; type x,y,z.");
      }
    }

    public Point3d Point() => m_point;

    /// <summary>Raised as the mouse moves over a view; there is no mouse here.</summary>
    public event System.EventHandler<GetPointMouseEventArgs> MouseMove;

    /// <summary>Raised as a view draws the prompt's feedback; no view draws here.</summary>
    public event System.EventHandler<GetPointDrawEventArgs> DynamicDraw;

    protected virtual void OnMouseMove(GetPointMouseEventArgs e) => MouseMove?.Invoke(this, e);

    protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) => DynamicDraw?.Invoke(this, e);
  }
}
