/*
 * Interactive biarc blend between two picked curves. GetArcBlendRatio takes the two picks and sets
 * a start point and tangent on the first curve and an end point and tangent on the second. On each
 * mouse move it recomputes two tangent-continuous arcs that meet at a shared point, and it draws
 * them with their curvature graphs. The cursor either sets the ratio of the two control-leg
 * lengths (Ratio mode) or slides one endpoint along its curve (Move0 and Move1 modes). Automatic
 * searches for a ratio that gives a wanted radius difference. SeekScreenPoint and GetArcBlendPoint
 * let the user hover over a list of points, with the nearest one found within 32 screen pixels.
 */
#region Usings

using System;
using Rhino;
using Rhino.Collections;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

#endregion

namespace Commands.Commands.Developer
{
  /// <summary>
  /// Interactive ratio stuff
  /// </summary>
  class GetArcBlendRatio : GetPoint
  {
    #region Fields

    /// <summary>
    /// Duplicates of the open picked curves, re-trimmed at the current blend ends; closed curves
    /// never get a copy, and the second curve gets none when both picks are on the same curve.
    /// </summary>
    private Curve m_pC0Copy;
    private Curve m_pC1Copy;
    private ObjRef m_ref0;
    private ObjRef m_ref1;
    /// <summary>
    /// Blend start point on the first curve; m_t0 is the unit tangent the first arc leaves with.
    /// </summary>
    private Point3d m_p0;
    private Point3d m_p1;
    /// <summary>
    /// Inner control points: m_pa0 = m_p0 + r*d*m_t0 and m_pa1 = m_p1 - d*m_t1, set by CreateBiArc
    /// and drawn as the dotted control polygon.
    /// </summary>
    private Point3d m_pa0;
    private Point3d m_pa1;
    private Vector3d m_t0;
    private Vector3d m_t1;
    private Arc m_arc0;
    private Arc m_arc1;
    private ArcCurve m_ac0;
    private ArcCurve m_ac1;
    private bool m_bHaveArcs;
    /// <summary>
    /// True when the matching tangent was reversed relative to the curve direction; this also
    /// decides which side of the parameter the trims keep.
    /// </summary>
    private bool m_bRev0;
    private bool m_bRev1;

    private Curve m_pC0;
    private Curve m_pC1;

    /// <summary>
    /// Ratio r of the first control-leg length to the second; 0.5 at construction, then rewritten
    /// by every CreateBiArc call.
    /// </summary>
    private double m_dRatio;

    private int m_mode;

    private bool m_bAlternate;

    /// <summary>
    /// Target value of arc0.Radius minus arc1.Radius used by Automatic.
    /// </summary>
    private double m_dRadiusDifference;

    private bool m_dAutoRatio;

    #endregion Fields

    #region Properties

    public Curve Curve0Copy
    {
      get { return m_pC0Copy; }
      set { m_pC0Copy = value; }
    }

    public Curve Curve1Copy
    {
      get { return m_pC1Copy; }
      set { m_pC1Copy = value; }
    }

    public Point3d Point0
    {
      get { return m_p0; }
      set { m_p0 = value; }
    }

    public Point3d Point1
    {
      get { return m_p1; }
      set { m_p1 = value; }
    }

    public bool Rev0
    {
      get { return m_bRev0; }
      set { m_bRev0 = value; }
    }

    public bool Rev1
    {
      get { return m_bRev1; }
      set { m_bRev1 = value; }
    }

    /// <summary>The values of Mode: slide the start point, slide the end point, set the ratio.</summary>
    public static class Modes
    {
      public const int Move0 = 0;
      public const int Move1 = 1;
      public const int Ratio = 2;
    }

    public int Mode
    {
      get { return m_mode; }
      set { m_mode = value; }
    }

    public bool Alternate
    {
      get { return m_bAlternate; }
      set { m_bAlternate = value; }
    }

    /// <summary>
    /// Write-only; it feeds the Automatic calls made from CalcRatio and OnMouseMove.
    /// </summary>
    public double RadiusDifference
    {
      set { m_dRadiusDifference = value; }
    }

    public bool AutoRatio
    {
      get { return m_dAutoRatio; }
      set { m_dAutoRatio = value; }
    }

    #endregion Properties

    #region Public methods

    /// <summary>
    /// Starts in Ratio mode (2). By default the blend uses the curve end nearest each pick. The
    /// first tangent is flipped so that it points away from curve 0, and the second is flipped so
    /// that the arc arrives into curve 1.
    /// </summary>
    public GetArcBlendRatio(ObjRef ref0, ObjRef ref1)
    {
      m_ref0 = ref0;
      m_ref1 = ref1;
      m_mode = 2;
      m_p0 = Point3d.Unset;
      m_p1 = Point3d.Unset;
      m_pa0 = Point3d.Unset;
      m_pa1 = Point3d.Unset;
      m_t0 = Vector3d.Unset;
      m_t1 = Vector3d.Unset;
      m_arc0 = default(Arc);
      m_arc1 = default(Arc);
      m_dRatio = 0.5;
      m_bHaveArcs = false;
      m_bRev0 = false;
      m_bRev1 = false;
      m_bAlternate = false;

      double t0;
      // The ObjRef supplies both the curve and the parameter where it was picked.
      m_pC0 = ref0.CurveParameter(out t0);
      double t1;
      m_pC1 = ref1.CurveParameter(out t1);

      // make copies – Trim() modifies underlying curve
      if (!m_pC0.IsClosed)
      {
        m_pC0Copy = m_pC0.DuplicateCurve();
      }

      // Comparing the curve references keeps a second picked copy from being made when both picks
      // hit the same curve.
      if (!m_pC1.IsClosed && m_pC0 != m_pC1)
      {
        m_pC1Copy = m_pC1.DuplicateCurve();
      }

      // assign new tangents and points according to closeness of picks
      if (t0 < m_pC0.Domain.Mid)
      {
        // A pick in the first half of the domain means the blend leaves from the start, so the
        // start tangent is reversed to point outward.
        m_t0 = m_pC0.TangentAtStart;
        m_p0 = m_pC0.PointAtStart;
        m_t0.Reverse();
        m_bRev0 = true;
      }
      else
      {
        m_t0 = m_pC0.TangentAtEnd;
        m_p0 = m_pC0.PointAtEnd;
      }

      // For the second curve the start tangent already points into the curve, so only the end
      // tangent is reversed.
      if (t1 < m_pC1.Domain.Mid)
      {
        m_p1 = m_pC1.PointAtStart;
        m_t1 = m_pC1.TangentAtStart;
      }
      else
      {
        m_p1 = m_pC1.PointAtEnd;
        m_t1 = m_pC1.TangentAtEnd;
        m_t1.Reverse();
        m_bRev1 = true;
      }

      // When the chosen ends coincide, for example on the same curve or on curves that share an
      // end, the blend is anchored at the picked parameters themselves.
      if (m_p1.DistanceTo(m_p0) < RhinoMath.SqrtEpsilon)
      {
        m_bRev0 = m_bRev1 = false;
        m_p0 = m_pC0.PointAt(t0);
        m_t0 = m_pC0.TangentAt(t0);
        m_p1 = m_pC1.PointAt(t1);
        m_t1 = m_pC1.TangentAt(t1);

        // special treatment when same closed curve
        if (m_pC0.IsClosed && ref0.Object() == ref1.Object())
        {
          // On one closed curve, a first pick in the first quarter and a second in the last
          // quarter is treated as a blend across the seam, so both tangents flip; the reverse
          // pairing keeps them unflipped.
          if (t0 < m_pC0.Domain.ParameterAt(0.25) && t1 > m_pC1.Domain.ParameterAt(0.75))
          {
            m_t0.Reverse();
            m_bRev0 = true;
            m_t1.Reverse();
            m_bRev1 = true;
          }
          else if (t1 < m_pC1.Domain.ParameterAt(0.25) && t0 > m_pC0.Domain.ParameterAt(0.75))
          {
            // inverted case
          }
          else if (!(t0 < t1))
          {
            m_t0.Reverse();
            m_bRev0 = true;
            m_t1.Reverse();
            m_bRev1 = true;
          }
        }
        else
        {
          // Picks below mid-domain on curve 0 or above mid-domain on curve 1 flip the tangent so
          // that the arcs leave and enter through the gap.
          if (t0 < m_pC0.Domain.Mid)
          {
            m_t0.Reverse();
            m_bRev0 = true;
          }
          if (t1 > m_pC1.Domain.Mid)
          {
            m_t1.Reverse();
            m_bRev1 = true;
          }
        }

        // Trims the copies to the picked parameters and recomputes points and tangents with the
        // flips just chosen.
        UpdateStart(t0);
        UpdateEnd(t1);
      }
    }

    /// <summary>
    /// Moves the blend start to parameter t on curve 0: it refreshes the trimmed copy, then the
    /// point and tangent, with the tangent flipped when m_bRev0 is set.
    /// </summary>
    public void UpdateStart(double t)
    {
      if (!m_pC0.IsClosed)
      {
        // The previous copy's domain keeps any earlier trim on the other end; a new duplicate is
        // then trimmed so trims do not pile up on one object.
        Interval di = m_pC0Copy?.Domain ?? m_pC0.Domain;
        m_pC0Copy = m_pC0.DuplicateCurve();

        if (m_pC0Copy != null)
        {
          if (m_bRev0)
          {
            // A reversed start leaves from the start side, so the kept piece is [t, end];
            // otherwise it is [start, t].
            di.T0 = t;
          }
          else
          {
            di.T1 = t;
          }

          // If Trim returns null, for example on a degenerate interval, the untrimmed duplicate is
          // kept.
          m_pC0Copy = m_pC0Copy.Trim(di) ?? m_pC0Copy;
        }
      }

      // These are evaluated on the original curve, so they work even for closed curves that have
      // no copy.
      m_p0 = m_pC0.PointAt(t);
      m_t0 = m_pC0.TangentAt(t);
      if (m_bRev0)
      {
        m_t0.Reverse();
      }
    }

    /// <summary>
    /// Moves the blend end to parameter t on curve 1; this mirrors UpdateStart with the opposite
    /// keep side.
    /// </summary>
    public void UpdateEnd(double t)
    {
      if (!m_pC1.IsClosed && m_pC0 != m_pC1)
      {
        Interval di = m_pC1Copy?.Domain ?? m_pC1.Domain;
        m_pC1Copy = m_pC1.DuplicateCurve();

        if (m_pC1Copy != null)
        {
          // An unreversed end tangent means the arc enters at the start side, so [t, end] is kept.
          if (!m_bRev1)
          {
            di.T0 = t;
          }
          else
          {
            di.T1 = t;
          }

          m_pC1Copy = m_pC1Copy.Trim(di) ?? m_pC1Copy;
        }
      }
      else if (m_pC0 == m_pC1 && m_pC0Copy != null)
      {
        // When both picks are on one open curve, this end trims the single shared copy again,
        // removing the other side.
        Interval di = m_pC0Copy.Domain;
        if (!m_bRev1)
        {
          di.T0 = t;
        }
        else
        {
          di.T1 = t;
        }
        m_pC0Copy = m_pC0Copy.Trim(di) ?? m_pC0Copy;
      }

      // Evaluated on the original curve; the tangent is flipped to match m_bRev1.
      m_p1 = m_pC1.PointAt(t);
      m_t1 = m_pC1.TangentAt(t);
      if (m_bRev1)
      {
        m_t1.Reverse();
      }
    }

    /// <summary>
    /// Uses the quadratic from CreateBiArc and reports a positive discriminant with a nonzero
    /// leading term.
    /// </summary>
    public bool HasTwoSolutions(double r)
    {
      double A = r * 2 * (m_t0 * m_t1 - 1);
      var B = m_p0 - m_p1;
      double C = 2 * B * (r * m_t0 + m_t1);
      double D = B * B;
      if (Math.Abs(A) >= RhinoMath.ZeroTolerance)
      {
        if ((C * C - 4 * A * D) > 0)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Derives the ratio from the cursor with CalcRatio and stores it before building.
    /// </summary>
    public bool CreateBiArc(Point3d pt, out Arc arc0, out Arc arc1, bool bShowStatus = false)
    {
      m_dRatio = CalcRatio(pt);
      return CreateBiArc(m_dRatio, out arc0, out arc1, bShowStatus);
    }

    /// <summary>
    /// Finds leg length d from A*d^2 + C*d + D = 0, which follows from requiring |m_pa1 - m_pa0| =
    /// r*d + d for unit tangents. The join point lies at fraction r/(1+r) along pa0 to pa1, so each
    /// arc is tangent there. Returns false when no valid pair is found.
    /// </summary>
    public bool CreateBiArc(double r, out Arc arc0, out Arc arc1, bool bShowStatus = false)
    {
      m_dRatio = r;
      if (bShowStatus)
      {
        Rhino.UI.StatusBar.SetDistancePane(r);
      }

      // B = p0 - p1; A vanishes when r is 0 or the tangents are parallel and point the same way.
      double A = r * 2 * (m_t0 * m_t1 - 1);
      var B = m_p0 - m_p1;
      double C = 2 * B * (r * m_t0 + m_t1);
      double D = B * B;
      arc0 = default(Arc);
      arc1 = default(Arc);

      double RR;
      // A near zero gives a linear equation, or a degenerate one when C is also near zero.
      if (Math.Abs(A) < RhinoMath.ZeroTolerance)
      {
        double d;
        if (Math.Abs(C) < RhinoMath.ZeroTolerance)
        {
          // Handle case of infinite solutions
          m_pa0 = m_p0;
          // The control points become the endpoints themselves, and the join is r/(1+r) along the
          // chord; with r = 1 it is the midpoint.
          m_pa1 = m_p1;
          var line = new Line(m_pa0, m_pa1);
          // If this join lies on an endpoint, control falls through and the second C test returns
          // false.
          var pt = line.PointAt(r / (1 + r));
          if (pt.DistanceTo(m_p0) > RhinoMath.SqrtEpsilon && pt.DistanceTo(m_p1) > RhinoMath.SqrtEpsilon)
          {
            arc0 = new Arc(m_p0, m_t0, pt);
            if (!arc0.IsValid)
            {
              return false;
            }

            arc1 = new Arc(m_p1, -m_t1, pt);
            if (!arc1.IsValid)
            {
              return false;
            }

            arc1.Reverse();
            return true;
          }
        }

        if (Math.Abs(C) < RhinoMath.ZeroTolerance)
        {
          return false;
        }

        // Linear root d = -D/C; a negative d is kept as a magnitude and the direction of the legs
        // is flipped through sign.
        d = -D / C;
        double sign = d > 0 ? 1 : -1;
        d = Math.Abs(d);
        if (d > 0)
        {
          m_pa0 = m_p0 + d * r * m_t0 * sign;
          m_pa1 = m_p1 - d * m_t1 * sign;
          var line = new Line(m_pa0, m_pa1);
          // The fraction r*d/(d + r*d) reduces to r/(1+r).
          var pt = line.PointAt(r * d / (d + r * d));
          if (pt.DistanceTo(m_p0) > RhinoMath.SqrtEpsilon && pt.DistanceTo(m_p1) > RhinoMath.SqrtEpsilon)
          {
            arc0 = new Arc(m_p0, m_t0, pt);
            if (!arc0.IsValid)
            {
              return false;
            }

            arc1 = new Arc(m_p1, -m_t1, pt);
            if (!arc1.IsValid)
            {
              return false;
            }

            arc1.Reverse();
            return true;
          }
        }
        return false;
      }

      // Discriminant of the quadratic; a negative value means no biarc for this ratio.
      RR = C * C - 4 * A * D;
      if (RR >= 0)
      {
        double k = 1 / (2 * A);
        int count = 0;
        Arc[] arc0s = { Arc.Unset, Arc.Unset };
        Arc[] arc1s = { Arc.Unset, Arc.Unset };
        Point3d[] pt0s = { Point3d.Unset, Point3d.Unset };
        Point3d[] pt1s = { Point3d.Unset, Point3d.Unset };
        if (RR > 0)
        {
          // With RR == 0, count stays 0 and the loop below runs once with i = -1, giving the
          // single double root.
          RR = Math.Sqrt(RR);
          count = 2;
        }
        int cnt = 0;
        // With two roots, i takes -1 and then 1, giving d = (-C - RR)/(2A) and then (-C +
        // RR)/(2A); cnt counts only roots that give two valid arcs.
        for (int i = -1; i < count; i += 2)
        {
          // Same handling as the linear case: the sign of d picks the leg direction, and |d| sets
          // the leg length.
          double d = (-C + i * RR) * k;
          double sign = d > 0 ? 1 : -1;
          d = Math.Abs(d);
          if (d > 0)
          {
            pt0s[cnt] = m_p0 + d * r * m_t0 * sign;
            pt1s[cnt] = m_p1 - d * m_t1 * sign;

            var line = new Line(pt0s[cnt], pt1s[cnt]);
            var pt = line.PointAt(r * d / (d + r * d));
            if (pt.DistanceTo(m_p0) > RhinoMath.SqrtEpsilon && pt.DistanceTo(m_p1) > RhinoMath.SqrtEpsilon)
            {
              arc0s[cnt] = new Arc(m_p0, m_t0, pt);
              if (arc0s[cnt].IsValid)
              {
                arc1s[cnt] = new Arc(m_p1, -m_t1, pt);
                if (arc1s[cnt].IsValid)
                {
                  arc1s[cnt].Reverse();
                  cnt++;
                }
              }
            }
          }
        }

        // select smaller arc
        if (cnt > 1)
        {
          // Index 0 or 1 for the pair with the smaller total arc length; Alternate swaps it for
          // the other solution.
          int i = (arc0s[0].Length + arc1s[0].Length < arc0s[1].Length + arc1s[1].Length) ? 0 : 1;
          if (m_bAlternate)
          {
            i = 1 - i;
          }
          arc0 = arc0s[i];
          arc1 = arc1s[i];
          m_pa0 = pt0s[i];
          m_pa1 = pt1s[i];
          return true;
        }

        // Only one root gave valid arcs, and it is always stored in slot 0.
        if (cnt > 0)
        {
          arc0 = arc0s[0];
          arc1 = arc1s[0];
          m_pa0 = pt0s[0];
          m_pa1 = pt1s[0];
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Searches for the ratio where arc0.Radius - arc1.Radius equals dRadiusDifference. It writes
    /// each trial into r, so a failed call can leave r at its last trial. Any failed build returns
    /// false.
    /// </summary>
    public bool Automatic(ref double r, double dRadiusDifference)
    {
      // calculate ideal r
      Arc arc0, arc1;
      // The bracket ends are stored as numerator/denominator pairs: 1/100 = 0.01 and 100/1 = 100.
      double ratio0 = 1;
      double div0 = 100;
      if (!CreateBiArc(ratio0 / div0, out arc0, out arc1, false))
      {
        return false;
      }

      double ideal0 = Math.Abs(arc0.Radius - arc1.Radius - dRadiusDifference);
      double ratio1 = 100;
      double div1 = 1;
      if (!CreateBiArc(ratio1 / div1, out arc0, out arc1, false))
      {
        return false;
      }

      double ideal1 = Math.Abs(arc0.Radius - arc1.Radius - dRadiusDifference);
      const int loop_max = 1000;
      double ideal2 = double.MaxValue;

      for (int i = 0; i < loop_max; i++)
      {
        // Numerators and denominators are averaged separately, so the first trial is 50.5/50.5 =
        // 1, not the arithmetic middle of 50.005.
        double ratio2 = (ratio0 + ratio1) * 0.5;
        double div2 = (div0 + div1) * 0.5;
        r = ratio2 / div2;
        if (!CreateBiArc(r, out arc0, out arc1, false))
        {
          return false;
        }

        ideal2 = Math.Abs(arc0.Radius - arc1.Radius - dRadiusDifference);
        if (ideal2 < RhinoMath.ZeroTolerance)
        {
          break;
        }

        // This reduces to ideal0 < ideal1: the end with the larger error is replaced by the trial.
        if (ideal2 + ideal0 < ideal2 + ideal1)
        {
          ideal1 = ideal2;
          ratio1 = ratio2;
          div1 = div2;
          continue;
        }

        ideal0 = ideal2;
        ratio0 = ratio2;
        div0 = div2;
      }

      // Succeeds only when the final error is below SqrtEpsilon, even if all 1000 trials ran.
      return ideal2 < RhinoMath.SqrtEpsilon;
    }

    /// <summary>
    /// Ratio of the cursor's distance to the start over its distance to the end; a cursor 3 units
    /// from m_p0 and 1 from m_p1 gives 3.
    /// </summary>
    public double CalcRatio(Point3d pt)
    {
      // A cursor on the end point would make the division blow up, and one on the start point
      // gives zero. Both fall back to Automatic, and to 1 if it fails.
      var l = pt.DistanceTo(m_p1);
      if (l < RhinoMath.ZeroTolerance)
      {
        if (!Automatic(ref l, m_dRadiusDifference))
        {
          l = 1;
        }
      }
      else
      {
        l = pt.DistanceTo(m_p0) / l;
        if (l < RhinoMath.ZeroTolerance)
        {
          if (!Automatic(ref l, m_dRadiusDifference))
          {
            l = 1;
          }
        }
      }
      return l;
    }

    /// <summary>
    /// Each move rebuilds the arcs, either from the cursor ratio (mode 2) or by sliding one
    /// endpoint and reusing m_dRatio. With AutoRatio set, the ratio is first re-solved by
    /// Automatic.
    /// </summary>
    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);

      if (m_mode == 2) // distance mode
      {
        m_bHaveArcs = CreateBiArc(e.Point, out m_arc0, out m_arc1, true);
      }
      else if (m_mode == 0) // t0 mode
      {
        double t;
        // PointOnCurve returns null when the cursor is not constrained to a curve, and then the
        // endpoint stays put.
        if (PointOnCurve(out t) != null)
        {
          UpdateStart(t);
          if (AutoRatio)
          {
            Automatic(ref m_dRatio, m_dRadiusDifference);
          }
        }
        m_bHaveArcs = CreateBiArc(m_dRatio, out m_arc0, out m_arc1, true);
      }
      else if (m_mode == 1) // t1 mode
      {
        double t;
        if (PointOnCurve(out t) != null)
        {
          UpdateEnd(t);
          if (AutoRatio)
          {
            Automatic(ref m_dRatio, m_dRadiusDifference);
          }
        }
        m_bHaveArcs = CreateBiArc(m_dRatio, out m_arc0, out m_arc1, true);
      }

      if (m_bHaveArcs)
      {
        // display curvature
        m_ac0 = new ArcCurve(m_arc0);
        // The ArcCurve wrappers exist only for DrawCurvatureGraph in OnDynamicDraw.
        m_ac1 = new ArcCurve(m_arc1);
      }
    }

    /// <summary>
    /// Draws only after a successful build. In Ratio mode it also draws the chord and the control
    /// polygon, but skips them when the ends nearly coincide.
    /// </summary>
    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      if (m_bHaveArcs)
      {
        if (m_mode == 2)
        {
          var dist = m_p1 - m_p0;
          if (dist.SquareLength > RhinoMath.SqrtEpsilon)
          {
            e.Display.DrawDottedLine(m_p0, m_p1, DynamicDrawColor);
            e.Display.DrawDottedLine(m_p0, m_pa0, DynamicDrawColor);
            e.Display.DrawDottedLine(m_pa0, m_pa1, DynamicDrawColor);
            e.Display.DrawDottedLine(m_pa1, m_p1, DynamicDrawColor);
          }
        }

        e.Display.DrawArc(m_arc0, DynamicDrawColor);
        e.Display.DrawArc(m_arc1, DynamicDrawColor);

        // display curvature
        e.Display.DrawCurvatureGraph(m_ac0, Rhino.ApplicationSettings.AppearanceSettings.TrackingColor);
        e.Display.DrawCurvatureGraph(m_ac1, Rhino.ApplicationSettings.AppearanceSettings.TrackingColor);

        // a few debug points
        if (m_mode == 2) // distance mode
        {
          e.Display.DrawPoint(m_pa0);
          e.Display.DrawPoint(m_pa1);
        }
        e.Display.DrawPoint(m_arc0.EndPoint);
        e.Display.DrawPoint(m_arc0.Center);
        e.Display.DrawPoint(m_arc1.Center);
        e.Display.DrawPoint(m_p0);
        e.Display.DrawPoint(m_p1);
      }
      base.OnDynamicDraw(e);
    }

    #endregion Public methods
  }

  /// <summary>
  /// Takes a collection of 3d points and finds the closest one to the
  /// specified 3d point after they have been projected onto the destination
  /// screen.
  /// </summary>
  class SeekScreenPoint
  {
    /// <summary>
    /// World-space targets; the list is shared with the caller, not copied.
    /// </summary>
    private Point3dList m_points;
    /// <summary>
    /// Cutoff in screen pixels; targets at or beyond it are ignored.
    /// </summary>
    private int m_pixel_radius;

    public SeekScreenPoint(Point3dList target_points)
    {
      m_points = target_points;
      m_pixel_radius = 32;
    }

    /// <param name="point">Viewport space screen point to test</param>
    /// <param name="pVport">Target viewport</param>
    /// <param name="distance_out">Closest distance (out value)</param>
    /// <returns>Index to closest point, or -1 if no target point was close under the min_distance threshold.</returns>
    public int Seek(Point3d point, RhinoViewport pVport, out double distance_out)
    {
      // The input point is mapped from world to screen coordinates, and only X and Y are compared.
      Transform ws_to_screen = pVport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);

      Point3d win_point = point;
      win_point.Transform(ws_to_screen);

      var spoint = new Point2d(win_point.X, win_point.Y);
      return Seek2d(spoint, pVport, out distance_out);
    }

    /// <summary>
    /// Returns the index of the nearest target strictly under 32 pixels, or -1 with distance
    /// double.MaxValue. Targets at 10 and 40 pixels yield the 10-pixel one, and ties keep the
    /// earlier index.
    /// </summary>
    private int Seek2d(Point2d spoint, RhinoViewport pVport, out double distance_out)
    {
      var points = new Point3dList();

      // Build a temporary list of points transformed in to the viewport screen space.
      var xform = pVport.GetTransform(CoordinateSystem.World, CoordinateSystem.Screen);
      for (var i = 0; i < m_points.Count; i++)
      {
        var test_pt = m_points[i];
        test_pt.Transform(xform);
        points.Add(test_pt);
      }

      // min_d is the radius cutoff, and cur_dist tracks the best distance found so far.
      var min_d = m_pixel_radius;
      var cur_dist = double.MaxValue;
      var cur_index = -1;

      for (var i = 0; i < m_points.Count; i++)
      {
        var test_pt = new Point2d(points[i].X, points[i].Y);

        var d = spoint.DistanceTo(test_pt);
        if (d < min_d && d < cur_dist)
        {
          cur_dist = d;
          cur_index = i;
        }
      }

      distance_out = cur_dist;
      return cur_index;
    }
  }

  /// <summary>
  /// Searching for a point while generating arc blends
  /// </summary>
  class GetArcBlendPoint : GetPoint
  {
    /// <summary>
    /// Points offered for hovering; m_index is the hovered one or -1.
    /// </summary>
    Point3dList m_points;

    Arc m_arc0;
    Arc m_arc1;

    int m_index;

    public Arc Arc0
    {
      get { return m_arc0; }
      set { m_arc0 = value; }
    }

    public Arc Arc1
    {
      get { return m_arc1; }
      set { m_arc1 = value; }
    }

    public GetArcBlendPoint(Point3dList points)
    {
      m_points = points;
      Arc0 = default(Arc);
      Arc1 = default(Arc);
      m_index = -1;
    }

    /// <summary>
    /// A new seeker is built on every call, so it always reflects the current list and view.
    /// </summary>
    public int FindClosestPoint(Rhino.Display.RhinoViewport vp, Point3d pt)
    {
      var test = new SeekScreenPoint(m_points);
      double distance_out;
      return test.Seek(pt, vp, out distance_out);
    }

    protected override void OnMouseMove(GetPointMouseEventArgs e)
    {
      base.OnMouseMove(e);
      // Recorded on each move so OnDynamicDraw can highlight the point under the cursor.
      m_index = FindClosestPoint(e.Viewport, e.Point);
    }

    protected override void OnDynamicDraw(GetPointDrawEventArgs e)
    {
      e.Display.DrawArc(m_arc1, DynamicDrawColor);
      e.Display.DrawArc(m_arc0, DynamicDrawColor);
      // The first two points are joined with a dotted line when there are at least two.
      if (m_points.Count > 1)
      {
        e.Display.DrawDottedLine(m_points[0], m_points[1], DynamicDrawColor);
      }

      for (var i = 0; i < m_points.Count; i++)
      {
        // The hovered point is drawn as active and skips the normal point drawing.
        if (m_index == i)
        {
          e.Display.DrawActivePoint(m_points[i]);
          continue;
        }
        e.Display.DrawPoint(m_points[i]);
      }
    }
  }
}
