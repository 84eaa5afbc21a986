/*
 * View model that turns two input curves into NURBS rails, forwards ruling edits to a DevLoft, and
 * caches the swept surfaces and curvature-analysis meshes built from the rulings. The Rail0 and
 * Rail1 getters create rails lazily. A new input curve or flip therefore only nulls the loft rail,
 * which also drops its rulings. Edits to rails, spacing, density or rulings call ResetSurfaces,
 * and the next read of Surfaces or Meshes rebuilds them in that order. Indices of fixed rulings
 * added here are stacked so they can be popped later.
 */
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Commands.Commands
{
  public class DevLoftVM : ViewModel
  {
    DevLoft m_loft = new DevLoft();
    Curve m_input_curve0;
    Curve m_input_curve1;
    bool m_b_flip0;
    bool m_b_flip1;
    /// <summary>
    /// Runtime serial number of the document that gets redrawn; it is looked up again on each
    /// Document read.
    /// </summary>
    uint m_doc_rsn;

    Brep[] m_surfaces;
    Mesh[] m_meshes;

    /// <summary>
    /// Starts from the application's current curvature settings, and the first mesh build may
    /// overwrite its range.
    /// </summary>
    CurvatureAnalysisSettingsState m_curvature_settings = CurvatureAnalysisSettings.GetCurrentState();

    /// <summary>
    /// Indices returned by accepted adds, with the latest on top. PopAddedRuling removes only the
    /// entry, not the ruling.
    /// </summary>
    List<int> m_ruling_undo_idx = new List<int>();

    public DevLoftVM(uint doc_rsn)
    {
      m_doc_rsn = doc_rsn;
      m_loft = new DevLoft();
    }
    public DevLoftVM()
    {
      m_doc_rsn = 0;
      m_loft = new DevLoft();
    }
    public RhinoDoc Document
    {
      get { return RhinoDoc.FromRuntimeSerialNumber(m_doc_rsn); }
    }

    public CurvatureAnalysisSettingsState CurvatureSettings
    {
      get { return m_curvature_settings; }
      set
      {
        if (m_curvature_settings == value)
          return;
        m_curvature_settings = value;
      }
    }

    public Brep[] Surfaces
    {
      get
      {
        // A build that keeps no valid brep leaves an empty array, which CreateSurfaces does not
        // replace until ResetSurfaces nulls it.
        if (m_surfaces == null || m_surfaces.Count() == 0)
          CreateSurfaces();
        return m_surfaces;
      }
    }
    public Mesh[] Meshes
    {
      get
      {
        if (m_meshes == null || m_meshes.Count() == 0)
        {
          if (Surfaces != null)
          {
            int count = Surfaces.Count();

            for (int i = 0; i < count; i++)
            {
              Mesh[] meshes = Brep.CreateCurvatureAnalysisMesh(Surfaces[i], m_curvature_settings);
              if (m_meshes == null)
                m_meshes = meshes;
              else
                m_meshes = m_meshes.Concat(meshes).ToArray();
            }
            // Auto-range runs only on the first mesh build of this view model and writes the range
            // into m_curvature_settings.
            if (autorange)
            {
              CurvatureAnalysisSettings.CalculateCurvatureAutoRange(m_meshes, ref m_curvature_settings);
              autorange = false;
            }
          }

        }
        return m_meshes;
      }
    }

    bool autorange = true;

    public void CreateSurfaces()
    {
      if (m_surfaces != null)
        return;

      // Reading Rulings here also builds the rails and the generated rulings if they are not set.
      var frule_cnt = Rulings == null ? 0 : Rulings.Count();

      if (Rail0 == null ||
        Rail1 == null ||
        1 > frule_cnt)
        return;

      List<double> param0 = new List<double>();
      List<double> param1 = new List<double>();
      List<Curve> lines = new List<Curve>();
      Point2d[] parameters = Rulings.ToArray();
      for (int i = 0; i < frule_cnt; i++)
      {
        var pt0 = Rail0.PointAt(parameters[i].X);
        var pt1 = Rail1.PointAt(parameters[i].Y);
        var dist = pt0.DistanceTo(pt1);
        // At the first and last ruling, ends closer than 1E-7 but not identical merge at their
        // midpoint, so the sweep sees a point where the rails meet.
        if (i == 0 || frule_cnt - 1 == i)
        {
          if (dist < 1E-7 && dist > 1E-15)
          {
            var pt = (pt0 + pt1) / 2.0;
            pt0 = pt;
            pt1 = pt;
          }
        }
        lines.Add(new LineCurve(pt0, pt1));
        param0.Add(parameters[i].X);
        param1.Add(parameters[i].Y);
      }

      // The sweep is closed only when both rails are closed; the tolerance is 0.01.
      var srfs = Brep.CreateFromSweep(Rail0, Rail1, lines,
          Rail0.IsClosed && Rail1.IsClosed, 0.01);

      // The first pass counts valid breps to size the array, and the second pass copies them in
      // order.
      int count = 0;
      foreach (var srf in srfs)
      {
        if (srf.IsValid)
          count++;
      }
      m_surfaces = new Brep[count];
      
      count = 0;
      foreach (var srf in srfs)
      {
        if (srf.IsValid)
          m_surfaces[count++] = srf;
      }
    }

    public void ResetSurfaces()
    {
      m_surfaces = null;
      m_meshes = null;
    }

    public int AddedCount
    {
      get { return m_ruling_undo_idx.Count; }
    }
    public int PopAddedRuling()
    {
      int ret = -1;
      if (m_ruling_undo_idx.Count > 0)
      {
        ret = m_ruling_undo_idx[m_ruling_undo_idx.Count - 1];
        m_ruling_undo_idx.RemoveAt(m_ruling_undo_idx.Count - 1);
      }
      return ret;
    }

    /// <summary>
    /// Surfaces are reset and views redrawn even when the loft rejects the ruling; only an accepted
    /// index (0 or more) is pushed.
    /// </summary>
    public void AddFixedRuling(double t0, double t1)
    {
      var index = -1;
      if (m_loft != null)
      {
        index = m_loft.AddFixedRuling(t0, t1);
        ResetSurfaces();

        Document?.Views?.Redraw();

        if (index >= 0)
          m_ruling_undo_idx.Add(index);
      }

    }

    public void SetFixedRuling(int idx, double t0, double t1)
    {
      if (m_loft != null)
        m_loft.SetFixedRuling(idx, t0, t1);

      ResetSurfaces();
      Document?.Views?.Redraw();
    }


    public int RulingDensity
    {
      get { return m_loft.Density; }
      set
      {
        if (value == m_loft.Density)
          return;
        // Values under 2 are ignored here, although DevLoft itself accepts 1.
        if (value < 2)
          return;
        m_loft.Density = value;
        ResetSurfaces();
      }
    }

    public List<Point2d> Rulings
    {
      get
      {
        if (Rail0 == null || Rail1 == null)
          return null;
        return m_loft.Rulings;
      }
    }
    public List<Point2d> FixedRulings
    {
      get
      {
        if (m_loft == null)
          return null;
        return m_loft.FixedRulings;
      }
    }
    /// <summary>
    /// Untwisted rulings replace only the generated list. A list of two or fewer is ignored, and
    /// any later change that clears rulings regenerates the list from the fixed rulings.
    /// </summary>
    public void UntwistRulings()
    {
      IEnumerable<Point2d> rulings = Rulings;
      if (DevelopableSrf.UntwistRulings(Rail0, Rail1, ref rulings))
      {
        m_loft.ReplaceRulings(rulings.ToList());
        ResetSurfaces();
        Document?.Views?.Redraw();
      }
    }

    /// <summary>
    /// By declaration order, Params is 0 and Lengths is 1.
    /// </summary>
    public int SpacingIndex
    {
      get { return (int)SpacingType; }
      set
      {
        if ((int)SpacingType == value)
          return;

        SpacingType = (DevLoft.SpacingType)value;
      }
    }
    public DevLoft.SpacingType SpacingType
    {
      get
      {
        return m_loft.Spacing;
      }
      set
      {
        if (m_loft.Spacing == value)
          return;
        m_loft.Spacing = value;
        ResetSurfaces();
      }
    }

    public NurbsCurve Rail0
    {
      get
      {
        if (m_loft.Rail0 == null)
          m_loft.Rail0 = GetRailCurve(m_input_curve0, m_b_flip0);
        return m_loft.Rail0;
      }
    }
    public NurbsCurve Rail1
    {
      get
      {
        if (m_loft.Rail1 == null)
          m_loft.Rail1 = GetRailCurve(m_input_curve1, m_b_flip1);
        return m_loft.Rail1;
      }
    }

    /// <summary>
    /// Returns null when there is no input curve, and otherwise the curve in NURBS form, reversed
    /// when flip is set so its parameters run from the other end.
    /// </summary>
    NurbsCurve GetRailCurve(Curve input_curve, bool flip)
    {
      NurbsCurve rail = null;
      if (input_curve != null)
      {
        rail = input_curve.ToNurbsCurve();
        if (flip)
          rail.Reverse();
      }
      return rail;
    }

    public bool Flip0
    {
      get { return m_b_flip0; }
      // Changing a flip clears the existing rail and surfaces, so they are rebuilt with it.
      set { if (value == m_b_flip0) return; m_b_flip0 = value; m_loft.Rail0 = null; ResetSurfaces(); }
    }

    public bool Flip1
    {
      get { return m_b_flip1; }
      set { if (value == m_b_flip1) return; m_b_flip1 = value; m_loft.Rail1 = null; ResetSurfaces(); }
    }


    /// <summary>
    /// Write-only. Passing the same curve object keeps the current rails and rulings.
    /// </summary>
    public Curve InputCurve0
    {
      set
      {
        if (m_input_curve0 == value)
          return;
        m_input_curve0 = value;
        m_loft.Rail0 = null;
        ResetSurfaces();
        Document?.Views?.Redraw();
      }
    }

    public Curve InputCurve1
    {
      set
      {
        if (m_input_curve1 == value)
          return;
        m_input_curve1 = value;
        m_loft.Rail1 = null;
        ResetSurfaces();
        Document?.Views?.Redraw();
      }
    }

    public void ClearRails()
    {
      m_input_curve0 = null;
      m_input_curve1 = null;

      // Starts a new loft, dropping the fixed rulings, spacing and density. The undo indices and
      // cached surfaces are cleared as well.
      m_loft = new DevLoft();
      m_ruling_undo_idx.Clear();
      ResetSurfaces();
      Document?.Views?.Redraw();
    }
  }
}
