/*
 * Provides curve derivative components for Grasshopper. The hidden component evaluates a
 * user-chosen count of derivatives into one list output. Component_CurveDerivatives instead gives
 * each derivative its own output, and the number of outputs sets the derivative order. Its
 * SolveInstance fills those outputs and collects short preview lines across iterations, which
 * ClippingBox and DrawViewportWires then read. Outputs can only be added or removed at the end,
 * and VariableParameterMaintenance names each derivative output after its index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Parameters;
using Rhino;
using Rhino.Geometry;
using CurveComponents.Properties;
using Line = Rhino.Geometry.Line;

namespace AnalysisComponents
{
  /// <summary>
  /// Single-output variant driven by a Count input; Hidden exposure keeps it off the toolbar.
  /// </summary>
  public class Component_CurveDerivatives_OBSOLETE : GH_Component
  {
    public Component_CurveDerivatives_OBSOLETE()
      : base("Derivatives", "CDiv", "Evaluate the derivatives of a curve at a specified parameter.", "Curve",
        "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Count", "N", "Number of derivatives to solve", GH_ParamAccess.item, 3);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on curve at {t}", GH_ParamAccess.item);
      pManager.AddVectorParameter("Derivatives", "d", "Curve derivative vectors at {t}", GH_ParamAccess.list);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve curve = null;
      if (!DA.GetData(0, ref curve))
        return;

      double t = double.NaN;
      if (!DA.GetData(1, ref t))
        return;
      if (!RhinoMath.IsValidDouble(t))
        return;

      int count = 0;
      if (!DA.GetData(2, ref count))
        return;

      Vector3d[] Vs = null;
      // A count of zero or less raises an error without returning, so the point output below is
      // still set.
      if (count <= 0)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "You must supply a positive derivative count");
      }
      else
      {
        // DerivativeAt returns the point at index 0, followed by derivatives 1 to count.
        Vs = curve.DerivativeAt(t, count);
        if (null == Vs)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be evaluated at: " + t);
        }
      }

      DA.SetData(0, curve.PointAt(t));
      DA.SetDataList(1, Vs);
    }

    public override GH_Exposure Exposure => GH_Exposure.hidden;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{C2E16CA3-9508-4fa4-AEB3-0B1F0EBB72E3}");

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => Resources.CurveDerivatives_24x24;
  }

  /// <summary>
  /// Attributes that only change the tooltip; Component_CurveDerivatives installs them in
  /// CreateAttributes.
  /// </summary>
  public class Component_CurveDerivativesAttributes : GH_ComponentAttributes
  {
    public Component_CurveDerivativesAttributes(Component_CurveDerivatives owner)
      : base(owner)
    {
    }

    public override void SetupTooltip(PointF canvasPoint, GH_TooltipDisplayEventArgs e)
    {
      // The base tooltip is built first and its description is then replaced, because the preview
      // lines all have a fixed length.
      base.SetupTooltip(canvasPoint, e);
      e.Description = "Note: Derivative vectors in viewport\nonly indicate direction, not magnitude.";
    }
  }

  public class Component_CurveDerivatives : GH_Component, IGH_VariableParameterComponent
  {
    /// <summary>
    /// Preview lines for every solve iteration, each starting at the evaluated point; m_tags holds
    /// the derivative order of the line at the same index.
    /// </summary>
    List<Line> m_lines;
    List<int> m_tags;
    /// <summary>
    /// Static, so the bitmap array built by ParticleBitmaps is shared by all instances.
    /// </summary>
    static Rhino.Display.DisplayBitmap[] m_bitmaps;

    public Component_CurveDerivatives()
      : base("Derivatives", "CDiv", "Evaluate the derivatives of a curve at a specified parameter.", "Curve",
        "Analysis")
    {
    }

    public override void CreateAttributes()
    {
      m_attributes = new Component_CurveDerivativesAttributes(this);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Curve to evaluate", GH_ParamAccess.item);
      pManager.AddNumberParameter("Parameter", "t", "Parameter on curve domain to evaluate", GH_ParamAccess.item);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddPointParameter("Point", "P", "Point on curve at {t}", GH_ParamAccess.item);
      // Registered unnamed; VariableParameterMaintenance sets the name, nickname and description
      // of every output from index 1 on.
      pManager.AddVectorParameter("", "", "", GH_ParamAccess.item);
    }

    /// <summary>
    /// Dropping the preview lists here leaves a cleared component with nothing to draw or to add to
    /// the clipping box.
    /// </summary>
    public override void ClearData()
    {
      m_lines = null;
      m_tags = null;
      base.ClearData();
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // The lists are rebuilt on the first iteration, so lines accumulate over one solution and
      // are not carried into the next.
      if (0 == DA.Iteration)
      {
        m_lines = new List<Line>();
        m_tags = new List<int>();
      }

      Curve curve = null;
      if (!DA.GetData(0, ref curve))
        return;

      double t = 0.0;
      if (!DA.GetData(1, ref t))
        return;
      if (!RhinoMath.IsValidDouble(t))
        return;

      // Output 0 is the point, so Output.Count - 1 is the derivative order: outputs P, 1, 2 and 3
      // request derivatives up to the third.
      Vector3d[] Vs = curve.DerivativeAt(t, Params.Output.Count - 1);
      if (null == Vs)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve could not be evaluated at: " + t);
        return;
      }

      // Output i gets Vs[i], so index 0 receives the zeroth entry, the position. The loop stops
      // early if fewer vectors come back than there are outputs.
      for (int i = 0; i < Params.Output.Count; i++)
      {
        if (i >= Vs.Length)
          break;
        DA.SetData(i, Vs[i]);
      }

      // Every preview line is 5% of the curve length whatever the derivative's magnitude: a
      // 20-unit curve gives 1-unit lines.
      double pscale = curve.GetLength();
      pscale *= 0.05;

      for (int i = 1; i < Vs.Length; i++)
      {
        var P = new Point3d(Vs[0]);
        var V = Vs[i];

        V.Unitize();
        V *= pscale;

        m_lines.Add(new Line(P, V));
        m_tags.Add(i);
      }
    }

    public override BoundingBox ClippingBox
    {
      get
      {
        // Widened by each preview line so that derivative lines reaching past the curve are not
        // clipped.
        var clip = base.ClippingBox;
        if (null != m_lines)
        {
          foreach (Line line in m_lines)
            clip.Union(line.BoundingBox);
        }

        return clip;
      }
    }

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);

      if (null != m_lines)
      {
        Color color = args.WireColour;
        if (null != Attributes && Attributes.Selected)
          color = args.WireColour_Selected;

        args.Display.DrawLines(m_lines, color);

        for (int i = 0; i < m_lines.Count; i++)
          args.Display.DrawDot(m_lines[i].To, m_tags[i].ToString());
      }
    }

    Rhino.Display.DisplayBitmap[] ParticleBitmaps()
    {
      // Built on the first call and then reused, holding eight derivative bitmaps at indices 0 to
      // 7.
      if (null == m_bitmaps)
      {
        m_bitmaps = new Rhino.Display.DisplayBitmap[8];
        m_bitmaps[0] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative0);
        m_bitmaps[1] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative1);
        m_bitmaps[2] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative2);
        m_bitmaps[3] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative3);
        m_bitmaps[4] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative4);
        m_bitmaps[5] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative5);
        m_bitmaps[6] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative6);
        m_bitmaps[7] = new Rhino.Display.DisplayBitmap(Resources.CurveDerivative7);
      }

      return m_bitmaps;
    }

    public override GH_Exposure Exposure => GH_Exposure.obscure | GH_Exposure.tertiary;

    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{AB14760F-87A6-462e-B481-4A2C26A9A0D7}");

    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override Bitmap Icon => Resources.CurveDerivatives_24x24;

    /// <summary>
    /// Only outputs can be added, never at index 0 and only at the end. Insertion stops once there
    /// are more than six outputs, so at most seven exist: the point plus six derivatives.
    /// </summary>
    public bool CanInsertParameter(GH_ParameterSide side, int index)
    {
      if (GH_ParameterSide.Input == side)
        return false;
      if (0 == index)
        return false;

      if (Params.Output.Count > 6)
        return false;
      if (index < Params.Output.Count)
        return false;

      return true;
    }

    /// <summary>
    /// Only the last output can be removed, and never when one output or fewer remain, so the point
    /// output at index 0 is always kept.
    /// </summary>
    public bool CanRemoveParameter(GH_ParameterSide side, int index)
    {
      if (GH_ParameterSide.Input == side)
        return false;
      if (Params.Output.Count < 2)
        return false;

      if (index < Params.Output.Count - 1)
        return false;

      return true;
    }

    public IGH_Param CreateParameter(GH_ParameterSide side, int index)
    {
      return new Param_Vector();
    }

    public bool DestroyParameter(GH_ParameterSide side, int index)
    {
      return true;
    }

    /// <summary>
    /// For i = 2 the name becomes "Second derivative", the nickname "2" and the description "Second
    /// curve derivative at t (Acceleration)".
    /// </summary>
    public void VariableParameterMaintenance()
    {
      string[] pnumbers = {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9"};

      string[] pnames =
      {
        "Position",
        "Velocity",
        "Acceleration",
        "Jolt",
        "Jounce"
      };

      string[] descriptions =
      {
        "Zeroth",
        "First",
        "Second",
        "Third",
        "Fourth",
        "Fifth",
        "Sixth",
        "Seventh",
        "Eighth",
        "Ninth",
        "Tenth"
      };

      for (int i = 1; i < Params.Output.Count; i++)
      {
        string n = i.ToString();
        string nn = "d" + i;
        string nname = string.Empty;
        switch (n[n.Length - 1])
        {
          case '1':
            n = n + "st";
            break;
          case '2':
            n = n + "nd";
            break;
          case '3':
            n = n + "rd";
            break;

          case '0':
          case '4':
          case '5':
          case '6':
          case '7':
          case '8':
          case '9':
            n = n + "th";
            break;
        }

        // Table entries override the computed values. pnames covers only orders 1 to 4, so higher
        // orders get no name in parentheses.
        if (i < descriptions.Length)
          n = descriptions[i];
        if (i < pnumbers.Length)
          nn = pnumbers[i];
        if (i < pnames.Length)
          nname = pnames[i];

        if (!string.IsNullOrEmpty(nname))
          nname = string.Format(" ({0})", nname);

        var p = Params.Output[i];
        p.NickName = nn;
        p.Name = $"{n} derivative";
        p.Description = $"{n} curve derivative at t{nname}";
        // Nicknames are fixed, so users cannot rename the derivative outputs.
        p.MutableNickName = false;
      }
    }
  }
}
