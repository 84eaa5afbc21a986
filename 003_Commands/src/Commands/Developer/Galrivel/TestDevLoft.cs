/*
 * Hidden test command that builds a developable loft between two picked curves. A curve is flipped
 * when its pick parameter lies past the middle of its domain. Five parameter pairs, one value from
 * each curve, are passed as fixed rulings, and each resulting Brep is added to the document. The
 * private DevLoft helper drives DevLoftVM instead: it sets the curves, flip flags and ruling
 * density, adds the fixed rulings, untwists the rulings and returns the surfaces.
 */
using System;
using System.Collections.Generic;

using Rhino;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;
using System.Linq;

namespace Commands.Commands.Developer.Galrivel
{
  [CommandStyle(Style.Hidden)]
  public class TestDevLoft : Command
  {
    public override string EnglishName => "TestDevLoft";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      GetObject go = new GetObject();
      go.SetCommandPrompt("Pick 2 curves");
      GetResult res = go.GetMultiple(2,2);
      // If selection fails or does not yield two curves, nothing is added, but the command still
      // redraws and reports success.
      if( res == GetResult.Object && go.ObjectCount == 2 )
      {
        ObjRef objref0 = go.Object(0);
        ObjRef objref1 = go.Object(1);
        bool flip0 = false, flip1 = false;

        Curve crv0 = objref0.CurveParameter(out double t0);
        if (crv0 == null)
          return Result.Failure;
        flip0 = t0 > crv0.Domain.Mid;

        Curve crv1 = objref1.CurveParameter(out double t1);
        if (crv1 == null)
          return Result.Failure;
        
        flip1 = t1 > crv1.Domain.Mid;

        List<Point2d> fixed_rulings = new List<Point2d>();

        Interval domain0 = crv0.Domain;
        Interval domain1 = crv1.Domain;
        if (flip0) domain0.Reverse();
        if (flip1) domain1.Reverse();

        Point2d uv = new Point2d();
        uv.X = domain0.Min; uv.Y = domain1.Min; fixed_rulings.Add(uv);
        // ParameterAt counts from the interval's start value, so after Reverse the fractions run
        // from the original end: domain 0 to 10 reversed gives 9 at 0.1, while Min and Max still
        // give 0 and 10.
        uv.X = domain0.ParameterAt(0.1); uv.Y = domain1.ParameterAt(0.1);fixed_rulings.Add(uv);
        uv.X = domain0.ParameterAt(0.2); uv.Y = domain1.ParameterAt(0.2);fixed_rulings.Add(uv);
        uv.X = domain0.ParameterAt(0.3); uv.Y = domain1.ParameterAt(0.3);fixed_rulings.Add(uv);
        uv.X = domain0.Max; uv.Y = domain1.Max; fixed_rulings.Add(uv);

        NurbsCurve crvA = crv0.ToNurbsCurve();
        if (flip0) crvA.Reverse();
        NurbsCurve crvB = crv1.ToNurbsCurve();
        if (flip1) crvB.Reverse();
        Brep[] results = Brep.CreateDevelopableLoft(crvA, crvB, fixed_rulings);
        int loft_count = results.Count();
        for (int i = 0; i < loft_count; i++)
          doc.Objects.Add( results[i] );
      }
      doc?.Views?.Redraw();
      return Result.Success;
    }

    private Brep[] DevLoft(Curve crv0, Curve crv1, bool flip0, bool flip1, 
      int density, IEnumerable<Point2d> fixed_rulings)
    {
      DevLoftVM m_dev_loft = new DevLoftVM();
      m_dev_loft.InputCurve0 = crv0;
      m_dev_loft.InputCurve1 = crv1;
      m_dev_loft.Flip0 = flip0;
      m_dev_loft.Flip1 = flip1;
      m_dev_loft.RulingDensity = density;
      if (fixed_rulings != null)
        foreach (Point2d uv in fixed_rulings)
          m_dev_loft.AddFixedRuling(uv.X, uv.Y);

      m_dev_loft.UntwistRulings();

      return m_dev_loft.Surfaces;
    }
  }
}
