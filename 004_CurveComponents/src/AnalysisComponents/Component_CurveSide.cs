/*
 * Reports which side of a curve a point lies on, judged after flattening both onto a plane. The
 * result is -1 with Left true, +1 with Right true, or 0 with both false when the point sits on the
 * curve. SolveInstance reads the curve, the point and the optional plane, refreshes the cached
 * FlatCurve in _flat, and asks it to classify the point. The cache survives between solutions, and
 * FlatCurve.Update returns the same instance while the curve goo and the plane mode match, so the
 * curve is only projected again when they change.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace AnalysisComponents
{
  public class Component_CurveSide : GH_Component
  {
    /// <summary>
    /// Cached flattened curve, reused across solutions while the input curve and plane stay the
    /// same.
    /// </summary>
    private FlatCurve _flat;

    public Component_CurveSide()
      : base("Curve Side", "Side", "Find on which side of a curve a point exists", "Curve", "Analysis")
    {
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Curve", "C", "Base curve", GH_ParamAccess.item);
      pManager.AddPointParameter("Point", "P", "Point to measure.", GH_ParamAccess.item);
      pManager.AddPlaneParameter("Plane", "Pl", "Optional plane to measure in. If omitted, the curve plane will be used.", GH_ParamAccess.item);
      pManager[2].Optional = true;
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {
      pManager.AddIntegerParameter("Side", "S", "Side of curve on which point was found (-1=Left, 0=Coincident, +1=Right).", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Left", "L", "Boolean indicating whether a point is to the left of the curve.", GH_ParamAccess.item);
      pManager.AddBooleanParameter("Right", "R", "Boolean indicating whether a point is to the right of the curve.", GH_ParamAccess.item);
    }

    protected override void SolveInstance(IGH_DataAccess access)
    {
      GH_Curve curveParam = null;
      Plane plane = Plane.Unset;
      Point3d point = Point3d.Unset;

      if (!access.GetData(0, ref curveParam))
        return;
      if (curveParam.Value is null)
        return;
      if (!access.GetData(1, ref point))
        return;
      // A supplied plane flattens the curve onto that plane, otherwise onto its own; switching
      // between the two modes always rebuilds the cache.
      if (!access.GetData(2, ref plane))
      {
        if (_flat is null)
          _flat = new FlatCurve(curveParam);
        else
          _flat = _flat.Update(curveParam);
      }
      else
      {
        if (_flat is null)
          _flat = new FlatCurve(curveParam, plane);
        else
          _flat = _flat.Update(curveParam, plane);
      }

      if (_flat.DetermineSide(point, out var left, out var right, out var kind))
      {
        access.SetData(0, kind);
        access.SetData(1, left);
        access.SetData(2, right);
      }
      else
      {
        // Failure still writes 0 and two false values, so every output receives a value.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Side could not be determined");
        access.SetData(0, 0);
        access.SetData(1, false);
        access.SetData(2, false);
      }
    }

    public override Guid ComponentGuid => new Guid("{BB2E13DA-09CA-43FD-BEF8-8D71F3653AF9}");

    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    protected override Bitmap Icon => CurveComponents.Properties.Resources.CurveSide_24x24;

    /// <summary>
    /// Holds the input curve flattened onto a measuring plane, plus the projection onto that plane,
    /// which DetermineSide also applies to each query point.
    /// </summary>
    private class FlatCurve
    {
      private readonly GH_Curve _goo;
      private readonly Curve    _curve;
      private readonly Plane    _plane;
      private readonly bool     _planeOverride;
      private readonly Transform _project;

      /// <summary>
      /// The plane is fitted with a loose tolerance of 1000 and flipped so its normal has
      /// non-negative world Z, so the left/right convention does not depend on which way the fitted
      /// normal points. Planar curves are used as they are; others are duplicated before
      /// projection, so goo.Value is not changed. If no plane fits, the projection stays onto world
      /// XY and the curve is left unprojected.
      /// </summary>
      public FlatCurve(GH_Curve goo)
      {
        _goo = goo ?? throw new ArgumentNullException(nameof(goo));
        _planeOverride = false;
        _curve = goo.Value;
        _plane = Plane.WorldXY;
        _project = Transform.PlanarProjection(_plane);

        if (_curve is null)
          return;
        if (!_curve.TryGetPlane(out _plane, 1000.0))
          return;
        if (_plane.ZAxis.Z < 0)
          _plane.Flip();
        _project = Transform.PlanarProjection(_plane);
        if (_curve.IsPlanar())
          return;

        _curve = _curve.DuplicateCurve();
        _curve.Transform(_project);
      }

      /// <summary>
      /// With an explicit plane the curve is always duplicated and projected, even when it is
      /// already planar.
      /// </summary>
      public FlatCurve(GH_Curve goo, Plane plane)
      {
        _goo = goo ?? throw new ArgumentNullException(nameof(goo));
        _plane = plane;
        _planeOverride = true;
        _curve = goo.Value;
        _project = Transform.PlanarProjection(_plane);
        if (_curve is null)
          return;

        _curve = _curve.DuplicateCurve();
        _curve.Transform(_project);
      }

      /// <summary>
      /// A previous plane override always forces a rebuild onto the curve's own plane; otherwise
      /// the goo is compared with ==.
      /// </summary>
      public FlatCurve Update(GH_Curve goo)
      {
        if (_planeOverride)
          return new FlatCurve(goo);
        if (_goo == goo)
          return this;
        return new FlatCurve(goo);
      }

      public FlatCurve Update(GH_Curve goo, Plane plane)
      {
        if (!_planeOverride)
          return new FlatCurve(goo, plane);
        if (_goo == goo && _plane == plane)
          return this;
        return new FlatCurve(goo, plane);
      }

      /// <summary>
      /// Returns false only when there is no curve or the cross products are invalid; a point on
      /// the curve, or a tangent that vanishes after projection, returns true with kind 0 and both
      /// flags false.
      /// </summary>
      public bool DetermineSide(Point3d point, out bool left, out bool right, out int kind)
      {
        left = false;
        right = false;
        kind = 0;
        if (_curve is null)
          return false;

        point.Transform(_project);

        _curve.ClosestPoint(point, out var t);

        var pt = _curve.PointAt(t);
        // The curve point is projected as well, which matters when the curve itself was left
        // unprojected.
        pt.Transform(_project);

        var toPoint = point - pt;
        if (!toPoint.Unitize())
          return true;

        // One-sided derivatives from below and above t differ at a kink; both are kept so a corner
        // is judged by the side more perpendicular to the point direction.
        var tLeft = _curve.DerivativeAt(t, 1, CurveEvaluationSide.Below)[1];
        var tRight = _curve.DerivativeAt(t, 1, CurveEvaluationSide.Above)[1];
        tLeft.Transform(_project);
        tRight.Transform(_project);
        if (!tLeft.Unitize() || !tRight.Unitize())
          return true;

        var cLeft = Vector3d.CrossProduct(toPoint, tLeft);
        var cRight = Vector3d.CrossProduct(toPoint, tRight);
        if (!cLeft.IsValid || !cRight.IsValid)
          return false;

        var lenLeft = cLeft.SquareLength;
        var lenRight = cRight.SquareLength;

        // The longer cross product comes from the tangent more perpendicular to toPoint.
        var cross = lenLeft > lenRight ? cLeft : cRight;
        // With a quarter-turn tolerance the parallel test acts as a sign check of the cross
        // product against the plane normal. Example on world XY: tangent (1,0,0) and toPoint
        // (0,1,0) give a cross of (0,0,-1), so val is -1 and the point counts as left.
        var val = cross.IsParallelTo(_plane.ZAxis, Math.PI / 2.0);
        if (val < 0)
        {
          kind = -1;
          left = true;
          right = false;
        }
        else if (val > 0)
        {
          kind = 1;
          left = false;
          right = true;
        }

        return true;
      }
    }
  }
}
