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

    /// <summary>The mouse cursor shown at the prompt; this host has no mouse.</summary>
    public void SetCursor(Rhino.UI.CursorStyle cursor) { }

    /// <summary>The point distances are measured from; this host draws no rubber band from it.</summary>
    public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) => m_basePoint = basePoint;

    /// <summary>Points go to the nearest point of the infinite line.</summary>
    public bool Constrain(Line line)
    {
      m_constraint = p => line.ClosestPoint(p, false);
      m_constraint_plane = null;
      m_constraint_curve = null;
      return line.IsValid;
    }

    public void ClearConstraints()
    {
      m_constraint_curve = null;
      m_constraint_plane = null;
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


    /// <summary>Points go to that distance from the base point, in the direction typed.</summary>
    public void ConstrainDistanceFromBasePoint(double distance) => m_distance = distance;

    /// <summary>Points go to the construction plane the prompt's view has (projected straight onto it).</summary>
    public bool ConstrainToTargetPlane() => Constrain(View()?.ActiveViewport.ConstructionPlane() ?? Plane.WorldXY, false);

    /// <summary>Whether object snaps may move the point; nothing snaps here (points are typed).</summary>
    public void PermitObjectSnap(bool permit) { }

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
        if (Point3d.TryParse(answer, out m_point) && ApplyConstraint())
        {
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

    Plane? m_constraint_plane;
    Curve m_constraint_curve;
    double m_curve_parameter = RhinoMath.UnsetValue;

    /// <summary>Points typed are moved onto the plane (to their closest point on it).</summary>
    public bool Constrain(Plane plane, bool allowElevator)
    {
      m_constraint = p => p;
      m_constraint_plane = plane;
      m_constraint_curve = null;
      return plane.IsValid;
    }

    /// <summary>Points typed are moved onto the curve (to their closest point on it); a point with no closest point there is not taken.</summary>
    public bool Constrain(Curve curve, bool allowPickingPointOffObject)
    {
      m_constraint = p => p;
      m_constraint_curve = curve;
      m_constraint_plane = null;
      return curve != null;
    }

    /// <summary>The plane points are constrained to: the constraint plane, else the view's construction plane.</summary>
    public bool GetPlanarConstraint(ref Display.RhinoViewport vp, out Plane plane)
    {
      plane = m_constraint_plane ?? vp?.ConstructionPlane() ?? Plane.WorldXY;
      return true;
    }

    /// <summary>The object the point snapped to; points are typed here, so none.</summary>
    public DocObjects.ObjRef PointOnObject() => null;

    /// <summary>The constraint curve and the point's parameter on it; null when the point is on no curve.</summary>
    public Curve PointOnCurve(out double t)
    {
      t = m_curve_parameter;
      return m_constraint_curve != null && RhinoMath.IsValidDouble(t) ? m_constraint_curve : null;
    }

    /// <summary>The colour the prompt's feedback draws in.</summary>
    public System.Drawing.Color DynamicDrawColor { get; set; } = ApplicationSettings.AppearanceSettings.FeedbackColor;

    /// <summary>The typed point, moved onto the constraint; false when it can't be.</summary>
    bool ApplyConstraint()
    {
      m_curve_parameter = RhinoMath.UnsetValue;
      m_point = m_constraint(m_point);
      if (m_constraint_plane != null)
        m_point = m_constraint_plane.Value.ClosestPoint(m_point);
      else if (m_constraint_curve != null)
      {
        if (!m_constraint_curve.ClosestPoint(m_point, out var t))
          return false;
        m_curve_parameter = t;
        m_point = m_constraint_curve.PointAt(t);
      }
      return true;
    }

    /// <summary>Raised as the mouse moves over a view; there is no mouse here.</summary>
    public event System.EventHandler<GetPointMouseEventArgs> MouseMove;

    /// <summary>Raised as a view draws the prompt's feedback; no view draws here.</summary>
    public event System.EventHandler<GetPointDrawEventArgs> DynamicDraw;

    protected virtual void OnMouseMove(GetPointMouseEventArgs e) => MouseMove?.Invoke(this, e);

    protected virtual void OnDynamicDraw(GetPointDrawEventArgs e) => DynamicDraw?.Invoke(this, e);
  }
}
