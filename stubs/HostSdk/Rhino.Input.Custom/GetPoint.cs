// Stand-in for the host SDK's point prompt: the answer is a point typed as x,y,z (or x,y).
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
  public class GetPoint : GetBaseClass
  {
    Point3d m_point = Point3d.Unset;

    /// <summary>The rubber-band line is drawn from here; this host draws nothing.</summary>
    public void DrawLineFromPoint(Point3d startPoint, bool showDistanceInStatusBar) { }

    public void EnableDrawLineFromPoint(bool enable) { }

    bool m_acceptUndo, m_acceptNumber, m_acceptZero, m_acceptPoint = true;
    double m_number;

    /// <summary>With undo accepted, the answer `Undo` gives GetResult.Undo.</summary>
    public void AcceptUndo(bool enable) => m_acceptUndo = enable;

    /// <summary>With numbers accepted, a number typed is the answer (GetResult.Number); zero only when acceptZero.</summary>
    public void AcceptNumber(bool enable, bool acceptZero)
    {
      m_acceptNumber = enable;
      m_acceptZero = acceptZero;
    }

    /// <summary>Points are taken unless turned off (a prompt that wants a number only).</summary>
    public void AcceptPoint(bool enable) => m_acceptPoint = enable;

    /// <summary>An empty answer ends the input (GetResult.Nothing).</summary>
    public void AcceptEnterWhenDone(bool enable) => AcceptNothing(enable);

    public void SetDefaultNumber(double defaultNumber) => m_number = defaultNumber;

    public double Number() => m_number;

    /// <summary>The point distances and rubber bands are measured from; this host draws none.</summary>
    public void SetBasePoint(Point3d basePoint, bool showDistanceInStatusBar) { }

    /// <summary>Object snaps to the point; nothing snaps here, points are typed.</summary>
    public void AddSnapPoint(Point3d point) { }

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
        if (m_acceptNumber && double.TryParse(answer, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number)
          && (number != 0 || m_acceptZero))
        {
          m_number = number;
          return SetResult(GetResult.Number);
        }
        if (Point3d.TryParse(answer, out m_point) && m_acceptPoint)
          return SetResult(GetResult.Point);
        RhinoApp.WriteLine(m_acceptPoint ? $"\"{answer}\" is no point; type x,y,z." : $"\"{answer}\" is no number.");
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
