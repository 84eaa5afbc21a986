/*
 * Holds the state of a developable loft between two NURBS rails: fixed rulings placed by the
 * caller, and the full ruling list generated between them. A ruling is a Point2d whose X is a
 * parameter on Rail0 and whose Y is a parameter on Rail1. Fixed rulings are kept ordered so both
 * parameters increase. RebuildRulings fills each span between consecutive fixed rulings with
 * evenly spaced rulings, by arc length or by parameter. Changing the rails, spacing or density
 * clears the generated list, and so does a successful fixed-ruling edit, so the Rulings getter
 * rebuilds it on the next read.
 */
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System.Collections.Generic;
using System.Linq;

namespace Commands.Commands
{
  public class DevLoft
  {

    NurbsCurve m_rail0;
    NurbsCurve m_rail1;
    /// <summary>
    /// Lengths spaces generated rulings by equal arc length, and Params spaces them by equal
    /// parameter steps.
    /// </summary>
    SpacingType m_spacing_type = SpacingType.Lengths;
    int m_density = 3;

    /// <summary>
    /// Kept so X and Y both increase along the list, which AddFixedRuling preserves by inserting
    /// only at the ends or strictly between neighbours.
    /// </summary>
    List<Point2d> m_fixed_rulings = new List<Point2d>();
    /// <summary>
    /// Generated rulings, fixed ones included. An empty list means stale and is rebuilt when
    /// Rulings is read.
    /// </summary>
    List<Point2d> m_rulings = new List<Point2d>();
    List<Surface> m_surfaces = new List<Surface>();

    public enum SpacingType
    {
      Params,
      Lengths

    };

    /// <summary>
    /// Compared by reference, so assigning a different rail, or null, drops the generated rulings
    /// while the fixed rulings stay as parameters.
    /// </summary>
    public NurbsCurve Rail0
    {
      get { return m_rail0; }
      set
      {
        if (m_rail0 == value)
          return;
        m_rail0 = value;
        m_rulings.Clear();
      }

    }
    public NurbsCurve Rail1
    {
      get { return m_rail1; }
      set
      {
        if (m_rail1 == value)
          return;
        m_rail1 = value;
        m_rulings.Clear();
      }
    }
    public SpacingType Spacing
    {
      get => m_spacing_type;
      set
      {
        if (value == m_spacing_type)
          return;
        m_spacing_type = value;
        m_rulings.Clear();
      }
    }

    // Return index of fixed ruling
    public int AddFixedRuling(double t0, double t1)
    {
      //if there are 0 or 1 rulings, just add the incoming
      if (m_rulings.Count < 2)
      {
        // With fewer than two generated rulings cached, the pair is appended without any order
        // check.
        m_fixed_rulings.Add(new Point2d(t0, t1));
        m_rulings.Clear();
        return m_fixed_rulings.Count() - 1;
      }

      // The ruling becomes the new start only if it is earlier on both rails. If it is earlier on
      // just one rail, it would cross the first ruling and falls through.
      if (t0 < m_fixed_rulings[0].X)
      {
        if (t1 < m_fixed_rulings[0].Y)
        {
          m_fixed_rulings.Insert(0, new Point2d(t0, t1));
          m_rulings.Clear();
          return 0;
        }
      }

      if (t0 > m_fixed_rulings[m_fixed_rulings.Count - 1].X)
      {
        if (t1 > m_fixed_rulings[m_fixed_rulings.Count - 1].Y)
        {
          m_fixed_rulings.Add(new Point2d(t0, t1));
          m_rulings.Clear();
          return m_fixed_rulings.Count() - 1;
        }
      }

      //if in middle, need to add one where it fits in...
      for (int i = 1; i < m_fixed_rulings.Count; i++)
      {
        //keep clear of the neighbouring rulings by 1% of the span
        var lenth_d0_tol = (m_fixed_rulings[i].X - m_fixed_rulings[i - 1].X) * 0.01;
        // Example: neighbours (0,0) and (10,20) give margins of 0.1 and 0.2, so (5,5) is inserted
        // at index 1, while (0.05,5) is too close on rail 0.
        var lenth_d1_tol = (m_fixed_rulings[i].Y - m_fixed_rulings[i - 1].Y) * 0.01;
        if (t0 > m_fixed_rulings[i - 1].X + lenth_d0_tol)
        {
          if (t0 < m_fixed_rulings[i].X - lenth_d0_tol)
          {
            if (t1 > m_fixed_rulings[i - 1].Y + lenth_d1_tol)
            {
              if (t1 < m_fixed_rulings[i].Y - lenth_d1_tol)
              {
                m_fixed_rulings.Insert(i, new Point2d(t0, t1));
                m_rulings.Clear();
                return i;
              }
            }
          }
        }
      }

      // Reached when no slot fits, because the ruling crosses or crowds an existing one; nothing
      // is changed.
      return -1;
    }

    public void SetFixedRuling(int idx, double t0, double t1)
    {
      if (idx >= m_rulings.Count)
        return;
      if (m_rulings.Count < 2)
      {
        m_fixed_rulings.Add(new Point2d(t0, t1));
        m_rulings.Clear();
      }
      else
      {
        // Clamp each parameter into its rail's domain, so a position past a rail end stops at that
        // end.
        var d0 = Rail0.Domain;
        var d1 = Rail1.Domain;

        if (t0 < d0.Min)
          t0 = d0.Min;
        if (t0 > d0.Max)
          t0 = d0.Max;


        if (t1 < d1.Min)
          t1 = d1.Min;
        if (t1 > d1.Max)
          t1 = d1.Max;


        //reject a position that would cross another fixed ruling
        for (int i = 0; i < m_fixed_rulings.Count; i++)
        {
          if (i != idx)
          {
            // Example: with another ruling at (5,8), the pair (4,9) is below on rail 0 and above
            // on rail 1, so the two would cross and the move is dropped. Sharing either parameter
            // with another ruling also trips one of these tests.
            if (t0 <= m_fixed_rulings[i].X)
            {
              if (t1 >= m_fixed_rulings[i].Y)
                return;
            }
            if (t0 >= m_fixed_rulings[i].X)
            {
              if (t1 <= m_fixed_rulings[i].Y)
                return;
            }
          }
        }
        // Removal happens only after the crossing check, and AddFixedRuling then applies its
        // ordering and margin rules to the new position.
        m_fixed_rulings.RemoveAt(idx);
        AddFixedRuling(t0, t1);
      }
    }
    /// <summary>
    /// With fewer than two fixed rulings, replaces them with the rail start pair (Min, Min) and end
    /// pair (Max, Max). Returns null, with the list emptied, if a rail is missing, and otherwise
    /// returns the live list.
    /// </summary>
    public List<Point2d> FixedRulings
    {
      get
      {
        if (m_fixed_rulings.Count < 2)
        {
          m_fixed_rulings.Clear();
          if (Rail0 == null || Rail1 == null)
            return null;

          var d0 = Rail0.Domain;
          var d1 = Rail1.Domain;
          m_fixed_rulings.Add(new Point2d(d0.Min, d1.Min));
          m_fixed_rulings.Add(new Point2d(d0.Max, d1.Max));
        }
        return m_fixed_rulings;
      }
    }

    /// <summary>
    /// Lists of two or fewer are ignored. Any later change that clears rulings discards the
    /// replacement.
    /// </summary>
    public void ReplaceRulings(List<Point2d> rulings)
    {
      var count = rulings.Count();
      if (count <= 2)
        return;
      m_rulings.Clear();
      m_rulings = rulings.ToList();
    }

    /// <summary>
    /// Uses the density argument, not m_density. Each span adds its interior rulings and then its
    /// closing fixed ruling, so every fixed ruling appears in the output.
    /// </summary>
    public void RebuildRulings(int density)
    {
      if (m_rail0 == null || m_rail1 == null)
        return;

      if (m_rulings == null)
        m_rulings = new List<Point2d>();
      m_rulings.Clear();

      var t0 = m_rail0.Domain;
      var t1 = m_rail1.Domain;

      // AddFixedRuling appends both end rulings because m_rulings was just cleared.
      if (m_fixed_rulings.Count < 2)
      {
        // starting and ending rulngs...
        m_fixed_rulings.Clear();
        AddFixedRuling(t0.Min, t1.Min);
        AddFixedRuling(t0.Max, t1.Max);
      }

      double rail0len = m_spacing_type == SpacingType.Lengths ? m_rail0.GetLength() : t0.Length;
      double rail1len = m_spacing_type == SpacingType.Lengths ? m_rail1.GetLength() : t1.Length;


      m_rulings.Add(m_fixed_rulings[0]);

      //Now, add in the others, although these could be "not as nicely spaced out"
      for (int i = 1; i < m_fixed_rulings.Count; i++)
      {
        var i0 = new Interval(m_fixed_rulings[i - 1].X, m_fixed_rulings[i].X);
        var i1 = new Interval(m_fixed_rulings[i - 1].Y, m_fixed_rulings[i].Y);

        if (m_spacing_type == SpacingType.Lengths)
        {
          var length0 = m_rail0.GetLength(i0);
          var length1 = m_rail1.GetLength(i1);

          // With more than two fixed rulings, density is shared by each span's fraction of the
          // total length and truncated: density 3 for a span holding 40% gives (int)1.2 = 1, so
          // the span has no interior rulings. With two fixed rulings, rails 30 and 60 long and
          // density 3 give steps of 10 and 20 and two interior rulings.
          int dens = m_fixed_rulings.Count > 2 ? (int)(density * ((length0 + length1) / (rail0len + rail1len))) : density;
          var delta0 = length0 / dens;
          var delta1 = length1 / dens;

          // Arc length from the rail start to the span's first ruling. The steps are added to it
          // and LengthParameter turns the sums into rail parameters.
          double after_length_0 = m_rail0.GetLength(new Interval(t0.Min, m_fixed_rulings[i - 1].X));
          double after_length_1 = m_rail1.GetLength(new Interval(t1.Min, m_fixed_rulings[i - 1].Y));

          for (int j = 1; j < dens; j++)
          {
            after_length_0 = after_length_0 + delta0;
            after_length_1 = after_length_1 + delta1;

            m_rail0.LengthParameter(after_length_0, out double param0);
            m_rail1.LengthParameter(after_length_1, out double param1);


            Point2d parameter = new Point2d(param0, param1);

            // A candidate is kept only if it moves forward on both rails, so the list stays
            // strictly increasing.
            if (m_rulings.Last().X < parameter.X)
            {
              if (m_rulings.Last().Y < parameter.Y)
              {
                m_rulings.Add(parameter);
              }
            }
          }
        }
        else
        {
          var length0 = i0.Length;
          var length1 = i1.Length;

          int dens = m_fixed_rulings.Count > 2 ? (int)(density * ((length0 + length1) / (rail0len + rail1len))) : density;
          var delta0 = length0 / dens;
          var delta1 = length1 / dens;

          double after_length_0 = m_fixed_rulings[i - 1].X;
          double after_length_1 = m_fixed_rulings[i - 1].Y;

          for (int j = 1; j < dens; j++)
          {
            after_length_0 = after_length_0 + delta0;
            after_length_1 = after_length_1 + delta1;


            Point2d parameter = new Point2d(after_length_0, after_length_1);

            if (m_rulings.Last().X < parameter.X)
            {
              if (m_rulings.Last().Y < parameter.Y)
              {
                m_rulings.Add(parameter);
              }
            }
          }
        }

        m_rulings.Add(m_fixed_rulings[i]);
      }
    }

    public int Density
    {
      get { return m_density; }
      set
      {
        // The clamped value is the one compared, so setting 0 while the density is 1 keeps the
        // rulings.
        if (value < 1)
          value = 1;
        if (value == m_density)
          return;
        m_density = value;
        m_rulings.Clear();
      }
    }
    public List<Point2d> Rulings
    {
      get
      {
        // Stays empty while either rail is null, since RebuildRulings returns early.
        if (m_rulings == null || m_rulings.Count < 1)
          RebuildRulings(m_density);

        return m_rulings;
      }
    }

    /// <summary>
    /// Crosses each rail's frame normal with the unit direction of the ruling from rail0 at t0 to
    /// rail1 at t1, then returns the dot product of the two results; it is positive when both
    /// results point the same way. Returns -1 for a null rail, a failed frame or coincident points.
    /// </summary>
    public static double CalcRulingTwist(NurbsCurve rail0, NurbsCurve rail1, double t0, double t1)
    {
      double ret = -1;

      if (rail0 == null || rail1 == null)
        return ret;

      if (rail0.FrameAt(t0, out Plane frame0) && rail1.FrameAt(t1, out Plane frame1))
      {
        var vec = frame1.Origin - frame0.Origin;
        if (vec.Unitize())
        {
          var v0 = Vector3d.CrossProduct(vec, frame0.Normal);
          var v1 = Vector3d.CrossProduct(vec, frame1.Normal);


          ret = v0 * v1;
        }
      }

      return ret;

    }

  }
}
