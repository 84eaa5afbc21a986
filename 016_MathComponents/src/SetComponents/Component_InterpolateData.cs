/*
 * A Grasshopper component that takes a list of simple values and a normalised parameter and
 * returns one value sampled along the list, using block, linear, cubic or Catmull-Rom blending.
 * SolveInstance drops nulls and settles one common quick-cast type for the whole list. It converts
 * every item to that type and passes the typed list to the matching Interpolate overload. Each
 * overload turns the parameter into a segment index and a fraction within it, then blends each
 * scalar part (coordinates, interval ends, colour channels) through the shared Sample helpers. The
 * chosen method lives in m_algorithm, which the context menu sets, the component message shows,
 * and the document saves.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using Rhino.Geometry;

namespace MathComponents.SetComponents
{

  public class Component_InterpolateData : GH_Component
  {

    /// <summary>
    /// The numeric values are what Write stores and Read maps back, so renumbering them changes the
    /// saved format. Read names only 1, 3 and 4 and treats every other number as Linear.
    /// </summary>
    private enum Interpolation
    {
      Block = 1,
      Linear = 2,
      Cubic = 3,
      Catmull = 4
    }

    /// <summary>
    /// The active blending method, and the only state kept between solutions. Every Interpolate
    /// overload switches on it, and Write and Read persist it.
    /// </summary>
    private Interpolation m_algorithm;

    public Component_InterpolateData()
      : base("Interpolate data", "Interp", "Interpolate a collection of data.", "Maths", "Util")
    {

      // Linear is the default for new components, matching the fallback in Read. UpdateMessage
      // runs here so the label shows before any menu choice is made.
      m_algorithm = Interpolation.Linear;
      UpdateMessage();

    }

    public override GH_Exposure Exposure
    {
      get
      {
        // Places the component in the third group of the Maths > Util panel.
        return GH_Exposure.tertiary;
      }
    }

    public override Guid ComponentGuid
    {
      get
      {
        // Saved documents use this fixed identity to find the component type, so changing it would
        // stop existing files from loading it.
        return new Guid("{E168FF6B-E5C0-48f1-B831-F6996BF3B459}");
      }
    }

    protected override Bitmap Icon
    {
      get
      {
        return My.Resources.Resources.InterpolateData_24x24;
      }
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {

      // Input 0 is a list so all items reach a single SolveInstance call. Any data is accepted
      // here, and the type check happens at solve time.
      pManager.AddGenericParameter("Data", "D", "Data to interpolate (simple data types only).", GH_ParamAccess.list);
      // Input 1 is read once per solution. In Interpolate, positions below 0 return the first item
      // and parameters of 1 or more return the last.
      pManager.AddNumberParameter("Parameter", "t", "Normalised interpolation parameter.", GH_ParamAccess.item);

    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {

      // Output 0 receives either the blended value or, for a single item, that item unchanged.
      pManager.AddGenericParameter("Value", "V", "Interpolated value.", GH_ParamAccess.item);

    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {

      List<IGH_QuickCast> data = new List<IGH_QuickCast>();
      double parameter = 0.0;

      // The && short-circuits, so if the list cannot be collected the parameter is not read.
      // Either failure leaves the output unset and adds no message here.
      if (DA.GetDataList(0, data) && DA.GetData(1, ref parameter))
      {

        // Walks backwards so that RemoveAt does not shift items that are still to be checked.
        for (int i = data.Count - 1; i >= 0; i--)
        {
          if (data[i] == null) data.RemoveAt(i);
        }

        // Reached when the list was empty or held only nulls.
        if (data.Count == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Interpolation data must consist of at least one value");
          return;
        }
        else if (data.Count == 1)
        {
          // With one item there is nothing to blend, so it is passed through unchanged whatever
          // its type, and the type checks below are skipped.
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "A single value cannot be interpolated");
          DA.SetData(0, data[0]);
          return;
        }

        // Starting type for the compatibility scan. A leading bool is treated as int so boolean
        // items go down the integer path.
        GH_QuickCastType cast_type = data[0].QC_Type;
        if (cast_type == GH_QuickCastType.@bool) cast_type = GH_QuickCastType.@int;

        // Widens cast_type as items are visited. Int and bool mix as int, and any num among int or
        // bool turns the whole list into num. Points and vectors may mix but keep the first item's
        // type, and any other mismatch is an error. For example, [1, true, 2.5] starts as int,
        // accepts the bool, then widens to num.
        for (int i = 1; i <= data.Count - 1; i++)
        {
          GH_QuickCastType new_type = data[i].QC_Type;

          if (cast_type != new_type)
          {

            // Inside these nested switches, continue moves on to the next list item. A break only
            // leaves the outer switch and falls through to the error below.
            switch (cast_type)
            {
              case GH_QuickCastType.@bool:
                switch (new_type)
                {
                  case GH_QuickCastType.@int: cast_type = GH_QuickCastType.@int; continue;
                  case GH_QuickCastType.num: cast_type = GH_QuickCastType.num; continue;
                }
                break;
              case GH_QuickCastType.@int:
                switch (new_type)
                {
                  case GH_QuickCastType.@bool: continue;
                  case GH_QuickCastType.num: cast_type = GH_QuickCastType.num; continue;
                }
                break;
              case GH_QuickCastType.num:
                switch (new_type)
                {
                  case GH_QuickCastType.@bool: continue;
                  case GH_QuickCastType.@int: continue;
                }
                break;
              case GH_QuickCastType.pt:
                switch (new_type)
                {
                  case GH_QuickCastType.vec: continue;
                }
                break;
              case GH_QuickCastType.vec:
                switch (new_type)
                {
                  case GH_QuickCastType.pt: continue;
                }
                break;
            }

            // Reached only when the inner switches found no compatible pair. The solution stops
            // here without output.
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Only lists of similar data types can be interpolated");
            return;

          }
        }

        // Converts each item to the settled type and calls the overload for that type. Only these
        // six types set the output.
        switch (cast_type)
        {

          case GH_QuickCastType.@int:
            {
              List<int> ints = new List<int>();
              // Bool items also arrive here, because an int cast_type absorbs them.
              foreach (IGH_QuickCast datum in data) { ints.Add(datum.QC_Int()); }
              DA.SetData(0, Interpolate(ints, parameter));
              break;
            }

          case GH_QuickCastType.num:
            {
              List<double> numbers = new List<double>();
              foreach (IGH_QuickCast datum in data) { numbers.Add(datum.QC_Num()); }
              DA.SetData(0, Interpolate(numbers, parameter));
              break;
            }

          case GH_QuickCastType.interval:
            {
              List<Interval> intervals = new List<Interval>();
              foreach (IGH_QuickCast datum in data) { intervals.Add(datum.QC_Interval()); }
              DA.SetData(0, Interpolate(intervals, parameter));
              break;
            }

          case GH_QuickCastType.pt:
            {
              List<Point3d> points = new List<Point3d>();
              // A list whose first item is a point stays on this path even when later items are
              // vectors. The vector case below works the same way the other way round.
              foreach (IGH_QuickCast datum in data) { points.Add(datum.QC_Pt()); }
              DA.SetData(0, Interpolate(points, parameter));
              break;
            }

          case GH_QuickCastType.vec:
            {
              List<Vector3d> vectors = new List<Vector3d>();
              foreach (IGH_QuickCast datum in data) { vectors.Add(datum.QC_Vec()); }
              DA.SetData(0, Interpolate(vectors, parameter));
              break;
            }

          case GH_QuickCastType.col:
            {
              List<Color> colours = new List<Color>();
              foreach (IGH_QuickCast datum in data) { colours.Add(datum.QC_Col()); }
              DA.SetData(0, Interpolate(colours, parameter));
              break;
            }

        }
      }

    }

    /// <summary>
    /// Nearest-sample step. The midpoint t = 0.5 still returns v0, so the switch to v1 happens just
    /// past halfway.
    /// </summary>
    private double SampleBlock(double v0, double v1, double t)
    {

      return t <= 0.5 ? v0 : v1;

    }

    /// <summary>
    /// Weighted blend where t = 0 gives v0 and t = 1 gives v1. For example, v0 = 4, v1 = 8 and t =
    /// 0.25 give 5.
    /// </summary>
    private double SampleLinear(double v0, double v1, double t)
    {

      return v0 * (1.0 - t) + v1 * t;

    }

    /// <summary>
    /// A cubic that equals v0 at t = 0 and v1 at t = 1, since a + b + c + d reduces to v1; the
    /// neighbours v00 and v11 shape the curve between. For example, inputs 0, 1, 2, 3 give a = 2, b
    /// = -3, c = 2, d = 1, so t = 0.5 yields 1.5.
    /// </summary>
    private double SampleCubic(double v00, double v0, double v1, double v11, double t)
    {

      double a = v11 - v1 - v00 + v0;
      double b = v00 - v0 - a;
      double c = v1 - v00;
      double d = v0;

      return a * (t * t * t) + b * (t * t) + c * t + d;

    }

    /// <summary>
    /// A Catmull-Rom segment through v0 and v1. The slope at v0 is half of v1 - v00 and the slope
    /// at v1 is half of v11 - v0. Evenly spaced inputs 0, 1, 2, 3 give a = b = 0 and c = d = 1, so
    /// the result is exactly 1 + t.
    /// </summary>
    private double SampleCatmull(double v00, double v0, double v1, double v11, double t)
    {

      double a = -0.5 * v00 + 1.5 * v0 - 1.5 * v1 + 0.5 * v11;
      double b = v00 - 2.5 * v0 + 2.0 * v1 - 0.5 * v11;
      double c = -0.5 * v00 + 0.5 * v1;
      double d = v0;

      return a * (t * t * t) + b * (t * t) + c * t + d;

    }

    /// <summary>
    /// Maps the parameter onto count segments: v is the position in item units, i its segment and v
    /// - i the fraction within it. For example, with five values and parameter 0.3, count = 4, v =
    /// 1.2 and i = 1, so values[1] and values[2] are blended at t = 0.2. SolveInstance only calls
    /// this with two or more values.
    /// </summary>
    private double Interpolate(List<double> values, double parameter)
    {

      int count = values.Count - 1;

      double v = parameter * count;
      // Convert.ToInt32 throws OverflowException when v is NaN or beyond the int range, so a
      // non-finite or huge parameter stops at this line.
      int i = Convert.ToInt32(Math.Floor(v));

      // Clamps at the ends: a negative position returns the first item and v at or past count
      // returns the last. This keeps values[i + 1] below in range.
      if (i < 0) return values[0];
      if (i >= count) return values[count];

      switch (m_algorithm)
      {

        case Interpolation.Block:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            return SampleBlock(i0, i1, v - i);
          }

        case Interpolation.Linear:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            return SampleLinear(i0, i1, v - i);
          }

        case Interpolation.Cubic:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            // At the ends there is no real neighbour, so one is mirrored: 2·values[0] - values[1]
            // before the start and 2·values[count] - values[count - 1] after the end. With only
            // the values 2 and 5, i00 = -1 and i11 = 8. Otherwise i + 2 is at most count, so
            // values[i + 2] is in range.
            double i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            double i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            return SampleCubic(i00, i0, i1, i11, v - i);
          }

        case Interpolation.Catmull:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            double i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            double i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            return SampleCatmull(i00, i0, i1, i11, v - i);
          }

      }

      // Reached only if m_algorithm holds none of the four members.
      return 0.0;

    }

    /// <summary>
    /// Uses the same segment mapping as the double overload, blending in double and rounding back.
    /// Convert.ToInt32 rounds halves to the nearest even number, so a Linear blend of 2 and 3 at t
    /// = 0.5 gives 2, while 3 and 4 give 4.
    /// </summary>
    private int Interpolate(List<int> values, double parameter)
    {

      int count = values.Count - 1;

      double v = parameter * count;
      int i = Convert.ToInt32(Math.Floor(v));

      if (i < 0) return values[0];
      if (i >= count) return values[count];

      switch (m_algorithm)
      {

        case Interpolation.Block:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            return Convert.ToInt32(SampleBlock(i0, i1, v - i));
          }

        case Interpolation.Linear:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            return Convert.ToInt32(SampleLinear(i0, i1, v - i));
          }

        case Interpolation.Cubic:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            double i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            double i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            return Convert.ToInt32(SampleCubic(i00, i0, i1, i11, v - i));
          }

        case Interpolation.Catmull:
          {
            double i0 = values[i];
            double i1 = values[i + 1];

            double i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            double i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            return Convert.ToInt32(SampleCatmull(i00, i0, i1, i11, v - i));
          }

      }

      return 0;

    }

    /// <summary>
    /// Blends X, Y and Z independently, using the same segment and fraction for each.
    /// </summary>
    private Point3d Interpolate(List<Point3d> values, double parameter)
    {

      int count = values.Count - 1;

      double v = parameter * count;
      int i = Convert.ToInt32(Math.Floor(v));

      if (i < 0) return values[0];
      if (i >= count) return values[count];

      switch (m_algorithm)
      {

        case Interpolation.Block:
          {
            Point3d i0 = values[i];
            Point3d i1 = values[i + 1];

            double x = SampleBlock(i0.X, i1.X, v - i);
            double y = SampleBlock(i0.Y, i1.Y, v - i);
            double z = SampleBlock(i0.Z, i1.Z, v - i);

            return new Point3d(x, y, z);
          }

        case Interpolation.Linear:
          {
            Point3d i0 = values[i];
            Point3d i1 = values[i + 1];

            double x = SampleLinear(i0.X, i1.X, v - i);
            double y = SampleLinear(i0.Y, i1.Y, v - i);
            double z = SampleLinear(i0.Z, i1.Z, v - i);

            return new Point3d(x, y, z);
          }

        case Interpolation.Cubic:
          {
            Point3d i0 = values[i];
            Point3d i1 = values[i + 1];

            // Point minus point gives a vector and point minus vector gives a point, so the
            // mirrored neighbour stays a Point3d.
            Point3d i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            Point3d i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            double x = SampleCubic(i00.X, i0.X, i1.X, i11.X, v - i);
            double y = SampleCubic(i00.Y, i0.Y, i1.Y, i11.Y, v - i);
            double z = SampleCubic(i00.Z, i0.Z, i1.Z, i11.Z, v - i);

            return new Point3d(x, y, z);
          }

        case Interpolation.Catmull:
          {
            Point3d i0 = values[i];
            Point3d i1 = values[i + 1];

            Point3d i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            Point3d i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            double x = SampleCatmull(i00.X, i0.X, i1.X, i11.X, v - i);
            double y = SampleCatmull(i00.Y, i0.Y, i1.Y, i11.Y, v - i);
            double z = SampleCatmull(i00.Z, i0.Z, i1.Z, i11.Z, v - i);

            return new Point3d(x, y, z);
          }

      }

      return Point3d.Origin;

    }

    /// <summary>
    /// Works like the point overload, but the mirrored neighbours are built with vector arithmetic.
    /// </summary>
    private Vector3d Interpolate(List<Vector3d> values, double parameter)
    {

      int count = values.Count - 1;

      double v = parameter * count;
      int i = Convert.ToInt32(Math.Floor(v));

      if (i < 0) return values[0];
      if (i >= count) return values[count];

      switch (m_algorithm)
      {

        case Interpolation.Block:
          {
            Vector3d i0 = values[i];
            Vector3d i1 = values[i + 1];

            double x = SampleBlock(i0.X, i1.X, v - i);
            double y = SampleBlock(i0.Y, i1.Y, v - i);
            double z = SampleBlock(i0.Z, i1.Z, v - i);

            return new Vector3d(x, y, z);
          }

        case Interpolation.Linear:
          {
            Vector3d i0 = values[i];
            Vector3d i1 = values[i + 1];

            double x = SampleLinear(i0.X, i1.X, v - i);
            double y = SampleLinear(i0.Y, i1.Y, v - i);
            double z = SampleLinear(i0.Z, i1.Z, v - i);

            return new Vector3d(x, y, z);
          }

        case Interpolation.Cubic:
          {
            Vector3d i0 = values[i];
            Vector3d i1 = values[i + 1];

            Vector3d i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            Vector3d i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            double x = SampleCubic(i00.X, i0.X, i1.X, i11.X, v - i);
            double y = SampleCubic(i00.Y, i0.Y, i1.Y, i11.Y, v - i);
            double z = SampleCubic(i00.Z, i0.Z, i1.Z, i11.Z, v - i);

            return new Vector3d(x, y, z);
          }

        case Interpolation.Catmull:
          {
            Vector3d i0 = values[i];
            Vector3d i1 = values[i + 1];

            Vector3d i00 = i <= 0 ? i0 - (i1 - i0) : values[i - 1];
            Vector3d i11 = i >= count - 1 ? i1 - (i0 - i1) : values[i + 2];

            double x = SampleCatmull(i00.X, i0.X, i1.X, i11.X, v - i);
            double y = SampleCatmull(i00.Y, i0.Y, i1.Y, i11.Y, v - i);
            double z = SampleCatmull(i00.Z, i0.Z, i1.Z, i11.Z, v - i);

            return new Vector3d(x, y, z);
          }

      }

      return Vector3d.Zero;

    }

    /// <summary>
    /// Blends the T0 ends together and the T1 ends together. For example, [0, 10] and [2, 4]
    /// blended linearly at t = 0.5 give [1, 7].
    /// </summary>
    private Interval Interpolate(List<Interval> values, double parameter)
    {

      int count = values.Count - 1;

      double v = parameter * count;
      int i = Convert.ToInt32(Math.Floor(v));

      if (i < 0) return values[0];
      if (i >= count) return values[count];

      switch (m_algorithm)
      {

        case Interpolation.Block:
          {
            Interval i0 = values[i];
            Interval i1 = values[i + 1];

            double x = SampleBlock(i0.T0, i1.T0, v - i);
            double y = SampleBlock(i0.T1, i1.T1, v - i);

            return new Interval(x, y);
          }

        case Interpolation.Linear:
          {
            Interval i0 = values[i];
            Interval i1 = values[i + 1];

            double x = SampleLinear(i0.T0, i1.T0, v - i);
            double y = SampleLinear(i0.T1, i1.T1, v - i);

            return new Interval(x, y);
          }

        case Interpolation.Cubic:
          {
            Interval i0 = values[i];
            Interval i1 = values[i + 1];

            // Mirrored neighbours are built one end at a time, using the same rule as the scalar
            // case.
            Interval i00 = i <= 0 ? new Interval(i0.T0 - (i1.T0 - i0.T0), i0.T1 - (i1.T1 - i0.T1)) : values[i - 1];
            Interval i11 = i >= count - 1 ? new Interval(i1.T0 - (i0.T0 - i1.T0), i1.T1 - (i0.T1 - i1.T1)) : values[i + 2];

            double x = SampleCubic(i00.T0, i0.T0, i1.T0, i11.T0, v - i);
            double y = SampleCubic(i00.T1, i0.T1, i1.T1, i11.T1, v - i);

            return new Interval(x, y);
          }

        case Interpolation.Catmull:
          {
            Interval i0 = values[i];
            Interval i1 = values[i + 1];

            Interval i00 = i <= 0 ? new Interval(i0.T0 - (i1.T0 - i0.T0), i0.T1 - (i1.T1 - i0.T1)) : values[i - 1];
            Interval i11 = i >= count - 1 ? new Interval(i1.T0 - (i0.T0 - i1.T0), i1.T1 - (i0.T1 - i1.T1)) : values[i + 2];

            double x = SampleCatmull(i00.T0, i0.T0, i1.T0, i11.T0, v - i);
            double y = SampleCatmull(i00.T1, i0.T1, i1.T1, i11.T1, v - i);

            return new Interval(x, y);
          }

      }

      return new Interval(0, 0);

    }

    /// <summary>
    /// Blends the alpha, red, green and blue channels separately as doubles. Col then rounds them
    /// and clamps them back to the 0–255 range.
    /// </summary>
    private Color Interpolate(List<Color> values, double parameter)
    {

      int count = values.Count - 1;

      double v = parameter * count;
      int i = Convert.ToInt32(Math.Floor(v));

      if (i < 0) return values[0];
      if (i >= count) return values[count];

      switch (m_algorithm)
      {

        case Interpolation.Block:
          {
            Color i0 = values[i];
            Color i1 = values[i + 1];

            double a = SampleBlock(i0.A, i1.A, v - i);
            double r = SampleBlock(i0.R, i1.R, v - i);
            double g = SampleBlock(i0.G, i1.G, v - i);
            double b = SampleBlock(i0.B, i1.B, v - i);

            return Col(a, r, g, b);
          }

        case Interpolation.Linear:
          {
            Color i0 = values[i];
            Color i1 = values[i + 1];

            double a = SampleLinear(i0.A, i1.A, v - i);
            double r = SampleLinear(i0.R, i1.R, v - i);
            double g = SampleLinear(i0.G, i1.G, v - i);
            double b = SampleLinear(i0.B, i1.B, v - i);

            return Col(a, r, g, b);
          }

        case Interpolation.Cubic:
          {
            Color i0 = values[i];
            Color i1 = values[i + 1];

            // Unlike the other overloads, the colour path repeats the end item as its missing
            // neighbour instead of mirroring it. So i00 equals i0 on the first segment, and i11
            // equals i1 on the last.
            Color i00 = values[i <= 0 ? i : i - 1];
            Color i11 = values[i >= count - 1 ? i + 1 : i + 2];

            double a = SampleCubic(i00.A, i0.A, i1.A, i11.A, v - i);
            double r = SampleCubic(i00.R, i0.R, i1.R, i11.R, v - i);
            double g = SampleCubic(i00.G, i0.G, i1.G, i11.G, v - i);
            double b = SampleCubic(i00.B, i0.B, i1.B, i11.B, v - i);

            return Col(a, r, g, b);
          }

        case Interpolation.Catmull:
          {
            Color i0 = values[i];
            Color i1 = values[i + 1];

            Color i00 = values[i <= 0 ? i : i - 1];
            Color i11 = values[i >= count - 1 ? i + 1 : i + 2];

            double a = SampleCatmull(i00.A, i0.A, i1.A, i11.A, v - i);
            double r = SampleCatmull(i00.R, i0.R, i1.R, i11.R, v - i);
            double g = SampleCatmull(i00.G, i0.G, i1.G, i11.G, v - i);
            double b = SampleCatmull(i00.B, i0.B, i1.B, i11.B, v - i);

            return Col(a, r, g, b);
          }

      }

      return Color.Transparent;

    }

    /// <summary>
    /// Rounds each channel and clamps it to 0–255, the range Color.FromArgb accepts. Cubic and
    /// Catmull curves can overshoot, so a red of 263.4 becomes 255 and -3 becomes 0.
    /// </summary>
    private Color Col(double a, double r, double g, double b)
    {

      int _a = Math.Min(Math.Max(Convert.ToInt32(a), 0), 255);
      int _r = Math.Min(Math.Max(Convert.ToInt32(r), 0), 255);
      int _g = Math.Min(Math.Max(Convert.ToInt32(g), 0), 255);
      int _b = Math.Min(Math.Max(Convert.ToInt32(b), 0), 255);

      return Color.FromArgb(_a, _r, _g, _b);

    }

    /// <summary>
    /// Adds one item per method, and the item matching m_algorithm is drawn checked. Each item has
    /// its own click handler.
    /// </summary>
    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {

      ToolStripMenuItem mnu_block = GH_DocumentObject.Menu_AppendItem(menu, "Block", Menu_BlockClicked, true, m_algorithm == Interpolation.Block);
      ToolStripMenuItem mnu_linear = GH_DocumentObject.Menu_AppendItem(menu, "Linear", Menu_LinearClicked, true, m_algorithm == Interpolation.Linear);
      ToolStripMenuItem mnu_cubic = GH_DocumentObject.Menu_AppendItem(menu, "Cubic", Menu_CubicClicked, true, m_algorithm == Interpolation.Cubic);
      ToolStripMenuItem mnu_catmull = GH_DocumentObject.Menu_AppendItem(menu, "Catmull", Menu_CatmullClicked, true, m_algorithm == Interpolation.Catmull);

      mnu_block.ToolTipText = "Block interpolation takes on the value of the nearest sample point";
      mnu_linear.ToolTipText = "Linear interpolation blends between adjacent sample points with constant speed";
      mnu_cubic.ToolTipText = "Cubic interpolation blends between sample points with smooth continuity across samples";
      mnu_catmull.ToolTipText = "Catmull interpolation is similar to Cubic but overshoots less between samples";

    }

    private void Menu_BlockClicked(object sender, EventArgs e)
    {

      // A click on the method already active does nothing, so no empty undo record or recompute is
      // made.
      if (m_algorithm != Interpolation.Block)
      {

        // The undo record is taken before the field changes so that undo restores the previous
        // method. The label is then refreshed, and ExpireSolution(true) recomputes the output with
        // the new method.
        RecordUndoEvent("Interpolation Algorithm");
        m_algorithm = Interpolation.Block;
        UpdateMessage();
        ExpireSolution(true);

      }

    }

    private void Menu_LinearClicked(object sender, EventArgs e)
    {

      // Same sequence as Menu_BlockClicked, for Linear.
      if (m_algorithm != Interpolation.Linear)
      {

        RecordUndoEvent("Interpolation Algorithm");
        m_algorithm = Interpolation.Linear;
        UpdateMessage();
        ExpireSolution(true);

      }

    }

    private void Menu_CubicClicked(object sender, EventArgs e)
    {

      // Same sequence as Menu_BlockClicked, for Cubic.
      if (m_algorithm != Interpolation.Cubic)
      {

        RecordUndoEvent("Interpolation Algorithm");
        m_algorithm = Interpolation.Cubic;
        UpdateMessage();
        ExpireSolution(true);

      }

    }

    private void Menu_CatmullClicked(object sender, EventArgs e)
    {

      // Same sequence as Menu_BlockClicked, for Catmull.
      if (m_algorithm != Interpolation.Catmull)
      {

        RecordUndoEvent("Interpolation Algorithm");
        m_algorithm = Interpolation.Catmull;
        UpdateMessage();
        ExpireSolution(true);

      }

    }

    /// <summary>
    /// Shows the active method as the component's message label. The default branch clears the
    /// label for any unnamed value.
    /// </summary>
    private void UpdateMessage()
    {

      switch (m_algorithm)
      {
        case Interpolation.Block: Message = "Block"; break;
        case Interpolation.Linear: Message = "Linear"; break;
        case Interpolation.Cubic: Message = "Cubic"; break;
        case Interpolation.Catmull: Message = "Catmull"; break;
        default: Message = null; break;
      }

    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {

      // Stored as the enum's integer, so the numbers in Interpolation are part of the saved data.
      writer.SetInt32("Interpolation", (int)m_algorithm);
      return base.Write(writer);

    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {

      // Set first so that any stored value other than 1, 3 or 4, including 2, ends up as Linear.
      m_algorithm = Interpolation.Linear;

      switch (reader.GetInt32("Interpolation"))
      {
        case 1: m_algorithm = Interpolation.Block; break;
        case 3: m_algorithm = Interpolation.Cubic; break;
        case 4: m_algorithm = Interpolation.Catmull; break;
      }

      // Refreshes the label, because loading replaces m_algorithm without going through a menu
      // handler.
      UpdateMessage();
      return base.Read(reader);

    }

  }

}
