/*
 * Drives an interactive ribbon offset preview: each property setter stores its value and, when it
 * changes, calls CreateRibbonOffset, which offsets InputCurve, optionally rebuilds or refits the
 * result, and fills the preview conduit. Cross sections are lines from a point on the offset curve
 * to a point on the input curve. They come from the offset call's matching parameters, from
 * RecalculateCrossSections after a rebuild, or from points the user picks in AddSlashClick.
 * RibbonGenerationIndex selects the output: 0 keeps the offset curve plus optional export
 * segments, 1 sweeps both curves through picked sections, and 2 builds one surface per span
 * between consecutive sections. SystemSetup must be cleared and Document set before any
 * computation runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;


namespace Commands.UI
{
  /// <summary>
  /// Holds the ribbon options bound by the UI together with the curves and surfaces computed from
  /// them; the curve and surface lists are shared between the builders below and the preview
  /// conduit.
  /// </summary>
  public class RibbonOffsetViewModel : ViewModel
  {
    private double m_blend_radius = 1;
    /// <summary>
    /// Stored as a double; CreateRibbonOffset truncates it to an int when rebuilding, so 5.7 gives
    /// 5 control points.
    /// </summary>
    private double m_control_point_count = 5.0;
    private bool m_do_not_rebuild = true;
    private double m_offset_distance = 1.0;
    private double m_refit_value = 0.01;
    /// <summary>
    /// Nullable; CreateRibbonOffset compares it with false and with true separately, so null
    /// neither hides the preview nor builds any surfaces, but still takes the parameterised offset
    /// path in modes 1 and 2.
    /// </summary>
    private Nullable<bool> m_show_preview = false;
    /// <summary>
    /// Passed to CreateCrossSectionCurves as the tween flag and, in mode 2, picks
    /// SplitRibbonSections2 over SplitRibbonSections; null counts as false in both places.
    /// </summary>
    private Nullable<bool> m_simple_cross_sections = false;
    private bool m_rebuild_curve = false;
    private bool m_refit_curve = false;
    /// <summary>
    /// Takes the values 0, 1 or 2 tested in CreateRibbonOffset.
    /// </summary>
    private int m_ribbon_generation_index = 0;
    private bool m_export_segments = false;
    private bool m_export_cross_sections = false;
    /// <summary>
    /// Point picked on the input curve in AddSlashClick; Go2_DynamicDraw draws from it, and Unset
    /// means nothing has been picked yet.
    /// </summary>
    private Point3d m_input_crv_slash_pt = Point3d.Unset;
    /// <summary>
    /// Starts true so that property assignments made while the view model is populated return early
    /// from CreateRibbonOffset; it must be set false before any offset is computed.
    /// </summary>
    public bool SystemSetup { get; set; } = true;


    public bool DoNotRebuild
    {
      get { return m_do_not_rebuild; }
      set
      {
        // Recomputes only when the flag actually changes and becomes true; clearing it leaves the
        // current result on screen until another change triggers a recompute.
        bool changed = SetProperty(value, ref m_do_not_rebuild);
        if (!changed || !value) return;

        // Update the offset value
        CreateRibbonOffset();
      }
    }

    public bool RebuildCurve
    {
      get { return m_rebuild_curve; }
      set
      {
        // Only switching on triggers a recompute; switching off keeps the rebuilt curve until the
        // next CreateRibbonOffset call.
        bool changed = SetProperty(value, ref m_rebuild_curve);
        if (!changed || !value) return;

        // Update the offset value
        CreateRibbonOffset();
      }
    }

    public bool RefitCurve
    {
      get { return m_refit_curve; }
      set
      {
        bool changed = SetProperty(value, ref m_refit_curve);
        if (!changed || !value) return;

        // Update the offset value
        CreateRibbonOffset();
      }
    }

    public double RefitValue
    {
      get { return m_refit_value; }
      set
      {
        bool changed = SetProperty(value, ref m_refit_value);
        // Any change recomputes, even while RefitCurve is off, in which case the new value is not
        // used by that run.
        if (!changed) return;

        // Update the offset value
        CreateRibbonOffset();
      }
    }

    public double ControlPointCount
    {
      get { return m_control_point_count; }
      set
      {
        bool changed = SetProperty(value, ref m_control_point_count);
        // Any change recomputes, though the count is only applied while RebuildCurve is on.
        if (!changed) return;

        // Update the offset value
        CreateRibbonOffset();
      }
    }

    public bool ExportSegments
    {
      get { return m_export_segments; }
      set
      {
        // Only stored; CreateRibbonOffset reads it on the next run, where it forces the
        // parameterised offset in mode 0 and triggers the segment split.
        SetProperty(value, ref m_export_segments);
      }
    }

    public bool ExportCrossSections
    {
      get { return m_export_cross_sections; }
      set
      {
        // Only stored; in mode 0 it makes CreateRibbonOffset use the offset overload that also
        // returns cross-section parameters.
        SetProperty(value, ref m_export_cross_sections);
      }
    }

    public double BlendRadius
    {
      get { return m_blend_radius; }
      set
      {
        // Negative values are stored, but CreateRibbonOffset then returns after resetting the
        // conduit and before offsetting.
        var changed = SetProperty(value, ref m_blend_radius);
        if (changed)
        {
          // Update the offset value
          CreateRibbonOffset();
        }
      }
    }

    public double OffsetDistance
    {
      get { return m_offset_distance; }
      set
      {
        // Same negative-value rule as BlendRadius.
        var changed = SetProperty(value, ref m_offset_distance);
        if (changed)
        {
          // Update the offset value
          CreateRibbonOffset();
        }
      }


    }
    // Each time we will use a property, we raise the property change event

    public bool EnableAddSlashButton => RibbonGenerationIndex == 1;

    /// <summary>
    /// Computed from RibbonGenerationIndex, so the index setter raises change notifications for
    /// this and EnableAddSlashButton.
    /// </summary>
    public bool EnableAlignCrossSections => RibbonGenerationIndex == 2;

    public bool? ShowPreview
    {
      get { return m_show_preview; }
      set
      {
        bool changed = SetProperty(value, ref m_show_preview);

        if (!changed) return;

        // An explicit false clears everything drawn: the conduit is created if needed so the
        // clears have a target, the segment, section and brep data are emptied, and the views
        // redraw. Null or true recompute instead.
        if (value == false)
        {
          if (DrawOffsetPreviewConduit == null)
            DrawOffsetPreviewConduit = new DrawOffsetPreview();
          DrawOffsetPreviewConduit.DrawBreps = null;
          DrawOffsetPreviewConduit.DrawSegments = null;
          DrawOffsetPreviewConduit.DrawSweepCrossSections?.Clear();
          CurveSegments.Clear();
          CrossSectionCurves = null;
          SweepBreps.Clear();
          Document.Views.Redraw();
        }
        else
          CreateRibbonOffset();
      }
    }

    public bool? SimpleCrossSections
    {
      get { return m_simple_cross_sections; }
      set
      {
        bool changed = SetProperty(value, ref m_simple_cross_sections);
        if (changed)
        {
          CreateRibbonOffset();
        }
      }
    }

    public int RibbonGenerationIndex
    {
      get { return m_ribbon_generation_index; }
      set
      {
        bool changed = SetProperty(value, ref m_ribbon_generation_index);
        if (!changed) return;
        RaisePropertyChanged(nameof(EnableAddSlashButton));
        RaisePropertyChanged(nameof(EnableAlignCrossSections));

        // Every mode change rebuilds, because each index takes a different path through
        // CreateRibbonOffset.
        CreateRibbonOffset();
      }
    }
    public RhinoDoc Document { get; set; }
    /// <summary>
    /// Settable from outside only; passed to RibbonOffset to choose the side of the input curve the
    /// offset lies on.
    /// </summary>
    public Point3d OffsetSideLocation { private get; set; }
    public Curve InputCurve { private get; set; }
    public PersistentSettings Settings { get; set; }
    /// <summary>
    /// Result of the last CreateRibbonOffset, replaced by Rebuild or Fit when those flags are on.
    /// </summary>
    public Curve OffsetCurve { get; private set; }
    /// <summary>
    /// Each curve runs from a point on OffsetCurve to a point on InputCurve; GetSplitLocation,
    /// SortCrossSections and RecalculateCrossSections rely on that start and end order.
    /// </summary>
    public Curve[] CrossSectionCurves { get; private set; }
    /// <summary>
    /// Zero or Unset is replaced by the world Z axis in CreateRibbonOffset.
    /// </summary>
    public Vector3d DirectionVector3D { private get; set; }
    public DrawOffsetPreview DrawOffsetPreviewConduit { get; set; }
    /// <summary>
    /// Filled by the split methods with pieces of both curves; copied into the conduit as an array
    /// when the preview is shown.
    /// </summary>
    public List<Curve> CurveSegments { get; set; } = new List<Curve>();
    public List<Brep> SweepBreps { get; set; } = new List<Brep>();
    /// <summary>
    /// Sections used by SimpleSweep2Surfaces, seeded with the first computed cross section and
    /// extended by AddSlashClick; CreateRibbonOffset empties it on every run, discarding earlier
    /// picks.
    /// </summary>
    public List<Curve> SweepCrossSections { get; set; } = new List<Curve>();

    /// <summary>
    /// Resets the conduit, validates input, offsets, optionally rebuilds or refits, then dispatches
    /// on RibbonGenerationIndex. A null or invalid offset result clears the surfaces and sections
    /// and redraws, so the previous geometry does not stay drawn; a missing input curve or negative
    /// distance returns without redrawing.
    /// </summary>
    public void CreateRibbonOffset()
    {
      if (SystemSetup) return;
      DrawOffsetPreviewConduit?.Reset();
      SweepCrossSections.Clear();

      if (InputCurve == null || !InputCurve.IsValid)
        return;

      if (BlendRadius < 0 || OffsetDistance < 0)
        return;

      // Also covers a DirectionVector3D that was never assigned, since a default Vector3d is zero.
      if (DirectionVector3D == Vector3d.Zero || DirectionVector3D == Vector3d.Unset)
        DirectionVector3D = Vector3d.ZAxis;

      // The overload without parameters is used when nothing needs cross sections: mode 0 with no
      // export, or preview explicitly off. In that case CrossSectionCurves keeps whatever it held
      // before.
      if ((RibbonGenerationIndex == 0 && !ExportSegments && !ExportCrossSections) || ShowPreview == false)
      {
        OffsetCurve = InputCurve.RibbonOffset(OffsetDistance, BlendRadius, OffsetSideLocation, DirectionVector3D, Document.ModelAbsoluteTolerance);

      }
      else // create offset curve and cross section parameters. These parameters are used to create cross sections.
      {
        CreateOffsetCurveWithCrossSectionParameters();
      }

      // A failed offset drops surfaces and sections so nothing from the previous result stays on
      // screen.
      if (OffsetCurve == null)
      {
        SweepBreps.Clear();
        CrossSectionCurves = null;
        DrawOffsetPreviewConduit?.Reset();
        Document.Views.Redraw();
        return;
      }


      // allow the preview to be redrawn even when something else is enabled
      if (DrawOffsetPreviewConduit != null)
      {
        DrawOffsetPreviewConduit.Enabled = true;
        Document.Views.Redraw();
      }

      // Removes the cross sections handed to the conduit during the offset step, so the conduit
      // does not draw them after this run.
      if (DrawOffsetPreviewConduit != null)
        DrawOffsetPreviewConduit.DrawCrossSections = null;

      if (!OffsetCurve.IsValid)
      {
        SweepBreps.Clear();
        CrossSectionCurves = null;
        DrawOffsetPreviewConduit?.Reset();
        Document.Views.Redraw();
        return;
      }

      if (OffsetCurve == null)
      {
        DrawOffsetPreviewConduit?.Reset();
        Document.Views.Redraw();
        return;

      }
      if (!OffsetCurve.IsValid && !OffsetCurve.IsClosed && !InputCurve.IsValid && !InputCurve.IsClosed)
        return;

      // Degree 3 with tangents preserved; for example ControlPointCount 5.0 gives a five-point
      // cubic. When both flags are on, Fit runs after Rebuild and so refits the rebuilt curve.
      if (RebuildCurve)
        OffsetCurve = OffsetCurve.Rebuild((int)ControlPointCount, 3, true);

      if (RefitCurve)
        OffsetCurve = OffsetCurve.Fit(3, RefitValue, Document.ModelAngleToleranceDegrees);

      // Both operations move and reparameterise the curve, so each section's ends are snapped
      // again onto the curves; with no sections yet this yields an empty array rather than null.
      if (RefitCurve || RebuildCurve)
        CrossSectionCurves = RecalculateCrossSections();

      // Created here if still missing so the dispatch below can assign to it without null checks.
      if (DrawOffsetPreviewConduit == null)
        DrawOffsetPreviewConduit = new DrawOffsetPreview
        {
          Enabled = true
        };

      DrawOffsetPreviewConduit.DrawCurve = OffsetCurve;
      // Mode 0 shows just the curve; segments are split only for export and stay in CurveSegments,
      // not in the conduit.
      if (RibbonGenerationIndex == 0)
      {
        SweepBreps.Clear();
        DrawOffsetPreviewConduit.DrawBreps = null;
        Document.Views.Redraw();

        // Split the ribbon
        if (ExportSegments)
          SplitRibbonSections2();
        return;
      }
      // Modes 1 and 2 build surfaces only when the preview is explicitly on.
      if (RibbonGenerationIndex == 1 && ShowPreview == true)
      {
        SimpleSweep2Surfaces();
      }
      if (RibbonGenerationIndex == 2 && ShowPreview == true)
      {
        if (SimpleCrossSections == true)
          SplitRibbonSections2();
        else
          SplitRibbonSections();
      }
      if (ShowPreview == true)
      {
        // ToArray hands the conduit copies, so later clears of the lists do not change what it
        // already holds.
        DrawOffsetPreviewConduit.DrawSegments = CurveSegments.ToArray();
        DrawOffsetPreviewConduit.DrawBreps = SweepBreps.ToArray();
      }
      Document.Views.Redraw();
    }


    /// <summary>
    /// Uses the offset overload that also returns parallel parameter arrays, one entry per cross
    /// section, and turns them into section curves. A null or empty result leaves the previous
    /// CrossSectionCurves unchanged; preview explicitly off returns before OffsetCurve is replaced.
    /// </summary>
    private void CreateOffsetCurveWithCrossSectionParameters()
    {
      if (ShowPreview == false)
        return;
      OffsetCurve = InputCurve.RibbonOffset(OffsetDistance, BlendRadius, OffsetSideLocation, DirectionVector3D,
        Document.ModelAbsoluteTolerance, out var offsetCrvParameters, out var inputCrvParameters);
      Curve[] crosssectionCrvs = CreateCrossSectionCurves(offsetCrvParameters, inputCrvParameters, SimpleCrossSections);
      if (crosssectionCrvs != null && crosssectionCrvs.Any())
      {
        CrossSectionCurves = crosssectionCrvs;
        if (DrawOffsetPreviewConduit == null)
          DrawOffsetPreviewConduit = new DrawOffsetPreview();


        DrawOffsetPreviewConduit.DrawCrossSections = CrossSectionCurves;
      }
    }


    /// <summary>
    /// Without tween, one straight section per parameter pair runs from OffsetCurve to InputCurve;
    /// both arrays are indexed together, so they must be the same length. With tween, the result is
    /// the section at index 0 plus one midway section for each pair (1,2) up to (n-2,n-1): for four
    /// pairs that is the start section and two midway ones, n-1 curves in all.
    /// </summary>
    private Curve[] CreateCrossSectionCurves(double[] offsetCrvParameters, double[] inputCrvParameters, bool? tweencrvs)
    {
      bool tween = tweencrvs ?? false;
      List<Curve> cross_section_crvs = new List<Curve>();
      if (!tween)
      {
        for (int idx = 0; idx < offsetCrvParameters.Length; idx++)
        {
          double param0 = offsetCrvParameters[idx];
          double param1 = inputCrvParameters[idx];

          var pt0 = OffsetCurve.PointAt(param0);
          var pt1 = InputCurve.PointAt(param1);
          var controlpoint_crv = Curve.CreateControlPointCurve(new[] { pt0, pt1 });

          cross_section_crvs.Add(controlpoint_crv);
        }

        return cross_section_crvs.ToArray();
      }

      // User requests to split the ribbon with extra cross sections which will be between the original cross sections
      DrawOffsetPreviewConduit?.Dots.Clear();
      cross_section_crvs.Add(Curve.CreateControlPointCurve(new[] { OffsetCurve.PointAt(offsetCrvParameters[0]), InputCurve.PointAt(inputCrvParameters[0]) })); // from start parameterization
      for (int idx = 1; idx < offsetCrvParameters.Length - 1; idx++)
      {
        var offset_point_a = OffsetCurve.PointAt(offsetCrvParameters[idx]);
        var offset_point_b = OffsetCurve.PointAt(offsetCrvParameters[idx + 1]);
        // Averaging two points gives the chord midpoint, which lies off the curve wherever the
        // span bends, so it is projected back with ClosestPoint below.
        var offset_in_between_computed_crv_location = (offset_point_a + offset_point_b) / 2;
        var input_point_a = InputCurve.PointAt(inputCrvParameters[idx]);
        var input_point_b = InputCurve.PointAt(inputCrvParameters[idx + 1]);
        var input_in_between_computed_crv_location = (input_point_a + input_point_b) / 2;
        // these points are the location of the in between cross sections, now I must find the closest points on offset and input curve.
        OffsetCurve.ClosestPoint(offset_in_between_computed_crv_location, out var out_param0);
        InputCurve.ClosestPoint(input_in_between_computed_crv_location, out var out_param1);

        // these points are the new start and endpoints of the cross sections
        var controlpoint_crv = Curve.CreateControlPointCurve(new[] { OffsetCurve.PointAt(out_param0), InputCurve.PointAt(out_param1) });


        cross_section_crvs.Add(controlpoint_crv);
      }

      return cross_section_crvs.ToArray();
    }

    /// <summary>
    /// Maps one cross section back to curve parameters by projecting its end onto InputCurve and
    /// its start onto OffsetCurve. Returns input parameter then offset parameter, the order both
    /// split methods index by.
    /// </summary>
    private double[] GetSplitLocation(int crosssectionIndex)
    {
      var c = CrossSectionCurves[crosssectionIndex];

      InputCurve.ClosestPoint(c.PointAtEnd, out var inparam);
      OffsetCurve.ClosestPoint(c.PointAtStart, out var outparam);
      return new double[] { inparam, outparam };
    }
    /// <summary>
    /// Splits both curves between each pair of consecutive sections and, in mode 2, builds a
    /// surface per span, then does the same for the span from the last section back to the first.
    /// Returns on no sections; the conduit must already exist.
    /// </summary>
    private void SplitRibbonSections2()
    {
      // create curves of the original curve between each cross section
      //                                  either for the input curve                                      or for the ribbon offset curve
      if (CrossSectionCurves == null || CrossSectionCurves.Length == 0)
        return;

      CurveSegments.Clear();
      SweepBreps.Clear();


      if (CrossSectionCurves == null) return;

      // With 4 sections the loop visits pairs (0,1), (1,2) and (2,3); the pair (3,0) is handled
      // after the loop.
      for (int sectionIndex = CrossSectionCurves.Length - 1, i = 0; i < sectionIndex; i++)
      {
        double[] inparam0 = GetSplitLocation(i);
        double[] inparam1 = GetSplitLocation(i + 1);

        DrawOffsetPreviewConduit.DrawSegments = null;
        var inputcrv_split = InputCurve.Split(new[] { inparam0[0], inparam1[0] });
        var ribboncrv_split = OffsetCurve.Split(new[] { inparam0[1], inparam1[1] });

        Curve inputcurve = null;
        // Picks the first piece when it is shorter than the last, otherwise the second piece if
        // there is one. For two pieces of lengths 7 and 3 that is index 1, the 3-long piece; an
        // empty split gives null because a lifted comparison with null is false.
        if (inputcrv_split.FirstOrDefault()?.GetLength() < inputcrv_split.LastOrDefault()?.GetLength())
          inputcurve = inputcrv_split[0];
        else if (inputcrv_split.Length > 1)
          inputcurve = inputcrv_split[1];

        Curve offsetcurve = null;
        if (ribboncrv_split.FirstOrDefault()?.GetLength() < ribboncrv_split.LastOrDefault()?.GetLength())
          offsetcurve = ribboncrv_split[0];
        else if (ribboncrv_split.Length > 1)
          offsetcurve = ribboncrv_split[1];

        // we already stored the cross sections in a list, simply reuse them. Simply ribbon each part

        if (ribboncrv_split.Length == 1 || inputcrv_split.Length == 1)
        {
          // A one-piece split leaves that side's curve null, so only the side that was found is
          // kept, with a network surface through the two sections and that single rail.
          if (offsetcurve != null)
          {
            CurveSegments.Add(offsetcurve);
            if (RibbonGenerationIndex == 2)
            {
              var crossSectionBrep0 = NurbsSurface.CreateNetworkSurface(new[]
                {CrossSectionCurves[i], CrossSectionCurves[i + 1], offsetcurve}, 3, 0.001, 0.001, 0.001,
                out var _);
              if (crossSectionBrep0 != null)
                SweepBreps.Add(crossSectionBrep0.ToBrep());
            }
          }

          if (inputcurve != null)
          {
            CurveSegments.Add(inputcurve);
            if (RibbonGenerationIndex == 2)
            {
              var crossSectionBrep1 = NurbsSurface.CreateNetworkSurface(new[]
                {CrossSectionCurves[i], CrossSectionCurves[i + 1], inputcurve}, 3, 0.001, 0.001, 0.001,
                out var _);
              if (crossSectionBrep1 != null)
                SweepBreps.Add(crossSectionBrep1.ToBrep());
            }
          }
        }
        else
        {
          // Both sides split into several pieces: a two-rail sweep through the two bounding
          // sections, open, at 0.001 tolerance.
          CurveSegments.Add(inputcurve);
          CurveSegments.Add(offsetcurve);
          if (RibbonGenerationIndex == 2)
          {
            // Generate more cross sections
            var crossSectionBrep0 = Brep.CreateFromSweep(inputcurve, offsetcurve,
              new[] { CrossSectionCurves[i], CrossSectionCurves[i + 1] }, false, 0.001);

            if (crossSectionBrep0.Any())
              SweepBreps.AddRange(crossSectionBrep0);
          }
        }
      }

      // create a segment between start and endpoints
      var inparam2 = GetSplitLocation(CrossSectionCurves.Length - 1);
      var outparam2 = GetSplitLocation(0);

      // For the closing span the shortest piece is taken directly instead of the first-or-second
      // rule used in the loop.
      Curve inputcurveStartEnd = InputCurve.Split(new[] { inparam2[0], outparam2[0] })
        .OrderBy(c => c.GetLength()).FirstOrDefault();
      Curve ribboncurveStartEnd = OffsetCurve.Split(new[] { inparam2[1], outparam2[1] })
        .OrderBy(c => c.GetLength()).FirstOrDefault();


      if (inputcurveStartEnd == null || ribboncurveStartEnd == null)
      {
        if (ribboncurveStartEnd != null)
        {
          CurveSegments.Add(ribboncurveStartEnd);
          // Only mode 2 builds surfaces here; mode 0 export runs this method for segments alone.
          if (RibbonGenerationIndex > 1)
          {
            var crossSectionBrep1 = NurbsSurface.CreateNetworkSurface(new[]
              {CrossSectionCurves[CrossSectionCurves.Length - 1], CrossSectionCurves[0], ribboncurveStartEnd}, 3,
              0.001, 0.001, 0.001, out var _);
            if (crossSectionBrep1 != null)
              SweepBreps.Add(crossSectionBrep1.ToBrep());
          }
        }

        if (inputcurveStartEnd != null)
        {
          CurveSegments.Add(inputcurveStartEnd);
          if (RibbonGenerationIndex > 1)
          {
            var crossSectionBrep = NurbsSurface.CreateNetworkSurface(new[]
              {CrossSectionCurves[CrossSectionCurves.Length - 1], CrossSectionCurves[0], inputcurveStartEnd}, 3,
              0.001, 0.001, 0.001, out var _);
            if (crossSectionBrep != null)
              SweepBreps.Add(crossSectionBrep.ToBrep());
          }
        }
      }

      else
      {
        CurveSegments.Add(inputcurveStartEnd);
        CurveSegments.Add(ribboncurveStartEnd);
        if (RibbonGenerationIndex > 1)
        {
          // Generate more cross sections
          var a = Brep.CreateFromSweep(inputcurveStartEnd, ribboncurveStartEnd,
            new[] { CrossSectionCurves[CrossSectionCurves.Length - 1], CrossSectionCurves[0] }, false, 0.001);
          if (a.Any())
            SweepBreps.AddRange(a);
        }
      }
    }

    /// <summary>
    /// Same span-by-span split as SplitRibbonSections2, but the loop runs through the last index
    /// and pairs it with section 0, so the closing span is built inside the loop. Section ends are
    /// projected onto InputCurve and starts onto OffsetCurve, matching GetSplitLocation.
    /// </summary>
    private void SplitRibbonSections()
    {
      SweepBreps.Clear();
      CurveSegments.Clear();
      int index = CrossSectionCurves.Length - 1;
      Point3d startOtherSide = Point3d.Unset;
      Point3d endOtherSide = Point3d.Unset;
      Curve crvcrossSectionCurve1 = null;
      Curve[] offsetcurves;
      // For 3 sections: i=0 pairs (0,1), i=1 pairs (1,2), i=2 pairs (2,0).
      for (int i = 0; i <= index; i++)
      {
        var endpointCrv = CrossSectionCurves[i].PointAtEnd;
        Curve endpointcrvCrossSectionCurve0 = CrossSectionCurves[i];
        var startpointCrv = CrossSectionCurves[i].PointAtStart;
        if (i < index)
        {
          crvcrossSectionCurve1 = CrossSectionCurves[i + 1];
          startOtherSide = CrossSectionCurves[i + 1].PointAtEnd;
          endOtherSide = CrossSectionCurves[i + 1].PointAtStart;
        }
        else if (i == index)
        {
          endpointcrvCrossSectionCurve0 = CrossSectionCurves[index];
          endpointCrv = CrossSectionCurves[index].PointAtEnd;
          startpointCrv = CrossSectionCurves[index].PointAtStart;
          crvcrossSectionCurve1 = CrossSectionCurves[0];
          startOtherSide = CrossSectionCurves[0].PointAtEnd;
          endOtherSide = CrossSectionCurves[0].PointAtStart;
        }

        InputCurve.ClosestPoint(endpointCrv, out var inparam0);
        InputCurve.ClosestPoint(startOtherSide, out var inparam1);
        OffsetCurve.ClosestPoint(startpointCrv, out var outparam0);
        OffsetCurve.ClosestPoint(endOtherSide, out var outparam1);
        var inputcurves = InputCurve.Split(new[] { inparam0, inparam1 });

        Curve inputcurve = null;
        if (inputcurves.FirstOrDefault()?.GetLength() < inputcurves.LastOrDefault()?.GetLength())
          inputcurve = inputcurves[0];
        else if (inputcurves.Length > 1)
          inputcurve = inputcurves[1];
        offsetcurves = OffsetCurve.Split(new[] { outparam0, outparam1 });
        Curve offsetcurve = null;
        if (offsetcurves.FirstOrDefault()?.GetLength() < offsetcurves.LastOrDefault()?.GetLength())
          offsetcurve = offsetcurves[0];
        else if (offsetcurves.Length > 1)
          offsetcurve = offsetcurves[1];
        // we already stored the cross sections in a list, simply reuse them. Simply ribbon each part

        if (offsetcurve == null || inputcurve == null)
        {
          // Either rail may be null after piece selection; a network surface is built from the two
          // sections and whichever rail exists.
          if (offsetcurve != null)
          {
            CurveSegments.Add(offsetcurve);
            if (RibbonGenerationIndex == 2)
            {
              var crossSectionBrep0 =
                NurbsSurface.CreateNetworkSurface(new[]
                {
                  endpointcrvCrossSectionCurve0,
                  crvcrossSectionCurve1, offsetcurve
                }, 3, 0.001, 0.001, 0.001, out var _);
              if (crossSectionBrep0 != null)
                SweepBreps.Add(crossSectionBrep0.ToBrep());
            }
          }

          if (inputcurve != null)
          {
            CurveSegments.Add(inputcurve);
            if (RibbonGenerationIndex == 2)
            {
              var crossSectionBrep0 =
                NurbsSurface.CreateNetworkSurface(new[]
                {
                  endpointcrvCrossSectionCurve0,
                  crvcrossSectionCurve1, inputcurve
                }, 3, 0.001, 0.001, 0.001, out var _);
              if (crossSectionBrep0 != null)
                SweepBreps.Add(crossSectionBrep0.ToBrep());
            }
          }
        }
        else
        {
          CurveSegments.Add(offsetcurve);
          CurveSegments.Add(inputcurve);
          if (RibbonGenerationIndex == 2)

          {
            // Sweeps when both bounding sections exist; otherwise lofts the two rails with a
            // normal, open loft.
            if (endpointcrvCrossSectionCurve0 != null && crvcrossSectionCurve1 != null)
            {
              // Generate more cross sections
              var a = Brep.CreateFromSweep(inputcurve.ToNurbsCurve(), offsetcurve,
                new[] { endpointcrvCrossSectionCurve0, crvcrossSectionCurve1 }, false, 0.001);
              if (a.Any())
                SweepBreps.AddRange(a);
            }
            else
            {
              var brep0 = Brep.CreateFromLoft(new Curve[] { inputcurve.ToNurbsCurve(), offsetcurve }, Point3d.Unset,
                Point3d.Unset, LoftType.Normal, false);
              if (brep0.Any())
                SweepBreps.AddRange(brep0);
            }
          }
        }
      }
    }

    /// <summary>
    /// Rebuilds the mode 1 surface as a two-rail sweep of InputCurve and OffsetCurve through
    /// SweepCrossSections with closed set to true. When nothing was picked yet, the first computed
    /// section seeds the list so the sweep has a shape; without a document the tolerance falls back
    /// to 0.01.
    /// </summary>
    private void SimpleSweep2Surfaces()
    {
      SweepBreps.Clear();
      CurveSegments.Clear();
      DrawOffsetPreviewConduit.DrawBreps = null;
      DrawOffsetPreviewConduit.DrawSegments = null;
      // Needs CrossSectionCurves to be non-null; an empty array returns with the preview already
      // cleared.
      if (!CrossSectionCurves.Any()) return;
      if (SweepCrossSections.Count == 0)
      {
        SweepCrossSections.Add(CrossSectionCurves[0]);
        DrawOffsetPreviewConduit.DrawSweepCrossSections = SweepCrossSections;
      }
      var newSweepBreps = Brep.CreateFromSweep(InputCurve, OffsetCurve, SweepCrossSections, true,
        Document?.ModelAbsoluteTolerance ?? 0.01);
      SweepBreps.AddRange(newSweepBreps);
      DrawOffsetPreviewConduit.DrawBreps = newSweepBreps;
      Document?.Views.Redraw();


    }

    /// <summary>
    /// Mode 1 picking loop: each pass asks for a point on the input curve, then one on the offset
    /// curve while a tracking line is drawn, adds the section between them, re-sorts and resweeps.
    /// Cancel at either prompt ends the loop.
    /// </summary>
    public void AddSlashClick()
    {
      // create slash cross section curves, then use these cross sections to generate the ribboned surface (using SimpleSweep2Surfaces)

      // undo button
      string undoString = Localization.LocalizeString("Undo", 2098);

      // When it was false, setting it through the property runs CreateRibbonOffset, which also
      // empties SweepCrossSections before picking starts.
      if (ShowPreview == false) ShowPreview = true;
      while (true)
      {
        using (Rhino.Input.Custom.GetPoint go = new GetPoint())
        {
          go.Constrain(InputCurve, false);
          go.SetCommandPrompt(
            Localization.LocalizeString("Select point on input curve for start of cross section", 2099));

          // Undo is offered only with two or more sections, so the seed section added by
          // SimpleSweep2Surfaces stays.
          if (SweepCrossSections.Count > 1)
            go.AddOption(undoString);

          go.Get();

          if (go.Result() == GetResult.Cancel)
            break;
          if (go.Result() == GetResult.Option)
          {
            // Removes the last entry; because the list is kept sorted by offset-curve parameter,
            // that is the section furthest along OffsetCurve.
            SweepCrossSections.RemoveAt(SweepCrossSections.Count - 1);
            DrawOffsetPreviewConduit.DrawSweepCrossSections = SweepCrossSections;
            SimpleSweep2Surfaces();
          }
          if (go.Result() == GetResult.Point)
          {
            m_input_crv_slash_pt = go.Point();
            using (Rhino.Input.Custom.GetPoint getpoint = new GetPoint())
            {
              getpoint.SetBasePoint(m_input_crv_slash_pt, true);
              getpoint.PermitObjectSnap(true);
              getpoint.Constrain(OffsetCurve, false);
              getpoint.SetCommandPrompt(Localization.LocalizeString("Select point on offset curve for end of cross section",2100));
              getpoint.AddOption(undoString);
              getpoint.DynamicDraw += Go2_DynamicDraw;
              getpoint.Get();

              if (getpoint.Result() == GetResult.Cancel)
                break;

              if (getpoint.Result() == GetResult.Point)
              {
                var pt = getpoint.Point();
                // Built from the offset point to the input point, matching the orientation of the
                // computed cross sections.
                var line = Curve.CreateControlPointCurve(new[] { pt, m_input_crv_slash_pt });
                SweepCrossSections.Add(line);

                // Sort the cross sections
                SweepCrossSections = SortCrossSections(SweepCrossSections);

                DrawOffsetPreviewConduit.DrawSweepCrossSections = SweepCrossSections;
                SimpleSweep2Surfaces();
              }
              // Detached before the GetPoint is disposed at the end of the using block.
              getpoint.DynamicDraw -= Go2_DynamicDraw;
            }
          }
        }
      }
    }

    // sorts the cross sections by their parameter on the offset curve
    private List<Curve> SortCrossSections(List<Curve> unsortedlist)
    {
      // A list of pairs rather than a dictionary, so two sections at the same offset parameter are
      // both kept.
      List<KeyValuePair<double, double>> parameters_to_sort = new List<KeyValuePair<double, double>>();

      foreach (var crv in unsortedlist)
      {
        InputCurve.ClosestPoint(crv.PointAtEnd, out var inparam);
        OffsetCurve.ClosestPoint(crv.PointAtStart, out var outparam);
        parameters_to_sort.Add(new KeyValuePair<double, double>(outparam, inparam));
      }

      // Offset parameters 4.0, 1.5 and 2.5 come out as 1.5, 2.5, 4.0; OrderBy is stable, so ties
      // keep their input order.
      var orderedPairs = parameters_to_sort.OrderBy(c => c.Key);

      return orderedPairs.Select(kvp =>
      {

        // Each section is rebuilt from the projected points, so it is snapped onto both curves
        // even if it was picked slightly off them.
        var crv = Curve.CreateControlPointCurve(new[]
        {
                  OffsetCurve.PointAt(kvp.Key),
                  InputCurve.PointAt(kvp.Value),
                });
        return crv;
      }).ToList();

    }


    /// <summary>
    /// Attached to the offset-curve prompt in AddSlashClick; draws nothing until the first pick
    /// sets m_input_crv_slash_pt.
    /// </summary>
    private void Go2_DynamicDraw(object sender, GetPointDrawEventArgs e)
    {
      // draw the temporary line
      if (m_input_crv_slash_pt != Point3d.Unset)
        e.Display.DrawLine(m_input_crv_slash_pt, e.CurrentPoint, Rhino.ApplicationSettings.AppearanceSettings.TrackingColor);

    }

    /// <summary>
    /// Snaps each section onto the current OffsetCurve and InputCurve after a rebuild or refit,
    /// keeping the start on the offset curve and the end on the input curve. Returns an empty
    /// array, never null, when the offset curve or the sections are missing.
    /// </summary>
    private Curve[] RecalculateCrossSections()
    {
      var result = new List<Curve>();
      if (OffsetCurve == null)
        return result.ToArray();

      if (CrossSectionCurves == null)
        return result.ToArray();

      foreach (var crosssectionpolyline in CrossSectionCurves)
      {
        OffsetCurve.ClosestPoint(crosssectionpolyline.PointAtStart, out var outparam0);
        InputCurve.ClosestPoint(crosssectionpolyline.PointAtEnd, out var inparam1);

        var line = new LineCurve(OffsetCurve.PointAt(outparam0), InputCurve.PointAt(inparam1));
        result.Add(line);

      }

      return result.ToArray();

    }

  }
}
