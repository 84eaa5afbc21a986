/*
 * Measures how far a set of input points lies from chosen breps, surfaces, curves or meshes, and
 * keeps one instance per document that drives a Display conduit of colored hairs. GetClosestPoints
 * matches points to objects and fills UsedPoints and Hairs in lockstep. TestPoints turns each
 * match into a distance and alignment pair in DistanceAndAngles and derives count, mean, median,
 * standard deviation, minimum and maximum. Apply and CreateHairs then sort each pair into a color
 * band and push it to the Display. These lists share indices, so clearing Hairs forces a full
 * recompute. Replace and delete events on tracked objects rerun the pipeline, and Finish can bake
 * the hairs as lines on per-color layers and print the statistics.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Color = System.Drawing.Color;

namespace Commands.Commands.PointDeviationCommand
{
  /// <summary>
  /// Bindable state for one document: settings-backed thresholds and colors, the computed
  /// statistics with their formatted strings, and the index-aligned work lists.
  /// </summary>
  class PointDeviationViewModel : ViewModel, IDisposable
  {
    readonly uint m_document_run_time_serial_number;

    /// <summary>
    /// Set by a handled replace so that the next delete notification is ignored once, instead of
    /// dropping the replaced object from Objects.
    /// </summary>
    private bool m_b_replace_object;
    /// <summary>
    /// Set only while OnReplaceRhinoObject recomputes, so FindObject can map the old id to the
    /// replacement object.
    /// </summary>
    private RhinoObject m_replace_object_new;
    private RhinoObject m_replace_object_old;

    /// <summary>
    /// This is the singleton view model for a document. Independent
    /// but concurrent calculations are not supported.
    /// </summary>
    public static PointDeviationViewModel FromDocument(RhinoDoc doc)
    {
      // GetValue creates the instance on the first request and returns the cached one afterwards,
      // so every caller for a document shares one set of lists. A null document yields null.
      return doc?.RuntimeData.GetValue(typeof(PointDeviationViewModel),
        (RhinoDoc rhinoDoc) =>
        {
          return new PointDeviationViewModel(doc.RuntimeSerialNumber);
        });
    }

    public static PointDeviationViewModel FromDocument(uint documentSerialNumber)
    {
      // An unknown serial number resolves to a null document, so this returns null.
      return FromDocument(RhinoDoc.FromRuntimeSerialNumber(documentSerialNumber));
    }

    private PointDeviationCommand Command => PointDeviationCommand.Instance;

    /// <summary>
    /// Resolved from the serial number on each access, so no document reference is kept; it is null
    /// once the document is gone.
    /// </summary>
    public RhinoDoc Document => RhinoDoc.FromRuntimeSerialNumber(m_document_run_time_serial_number);

    public Display Display { get; }

    #region Fields

    private string m_min_distance_string;
    private double m_min_distance;

    private string m_max_distance_string;
    private double m_max_distance;

    private string m_point_count_string;
    private int m_point_count;

    private string m_mean_distance_string;
    private double m_mean_distance;

    private string m_median_distance_string;
    private double m_median_distance;

    private string m_standard_deviation_string;
    private double m_standard_deviation;

    private Eto.Drawing.Color m_onsurf_color;
    private Eto.Drawing.Color m_good_color;
    private Eto.Drawing.Color m_middle_color;
    private Eto.Drawing.Color m_bad_color;
    private Eto.Drawing.Color m_ignore_color;

    private bool m_enabled;

    private bool m_create_lines;

    private double m_hair_scale;

    private double m_proximity_angle;

    private double m_good_distance;
    private double m_bad_distance;
    private double m_ignore_distance;

    private bool m_show_hair = true;

    private bool m_auto_update = true;

    /// <summary>
    /// One entry per UsedPoints entry, in the same order; CreateHairs reads it by that index.
    /// </summary>
    public readonly List<DistAnglePair> DistanceAndAngles = new List<DistAnglePair>();

    public readonly List<Point3d> InputPoints = new List<Point3d>();
    /// <summary>
    /// Gets one entry per point and object match, so a point near two objects appears twice and the
    /// count can exceed InputPoints.
    /// </summary>
    public readonly List<Point3d> UsedPoints = new List<Point3d>();

    /// <summary>
    /// Hairs refer to objects by index into this list, so removing an entry shifts those indices
    /// and the hairs must be rebuilt.
    /// </summary>
    public readonly List<Guid> Objects = new List<Guid>();

    /// <summary>
    /// Holds the closest-point parameters for each UsedPoints entry; an empty list is the signal
    /// for TestPoints to recompute everything.
    /// </summary>
    public readonly List<PointOnGeometry> Hairs = new List<PointOnGeometry>();




    #endregion Fields

    public PointDeviationViewModel(uint documentRunTimeSerialNumber)
    {
      m_document_run_time_serial_number = documentRunTimeSerialNumber;
      Display = new Display(documentRunTimeSerialNumber);
      Display.ClearHairs();

      // Each threshold is read from the command settings with a document-based default and goes
      // through its setter, which writes it back to the settings.
      ProximityAngle = Command.Settings.GetDouble("ProximityAngle",
        Document != null ? Math.Floor(Document.ModelAngleToleranceRadians + 0.05) :
        Math.Floor(RhinoMath.ToRadians(1) + 0.05));
      GoodDistance = Command.Settings.GetDouble("GoodDistance", Document?.ModelAbsoluteTolerance ?? 0.01);
      BadDistance = Command.Settings.GetDouble("BadDistance", 10 * GoodDistance);
      // The field starts at 0, so assigning a positive value here takes the setter's recompute
      // path on the still empty lists.
      IgnoreDistance = Command.Settings.GetDouble("IgnoreDistance", 10 * BadDistance);

      // let's try to make sure ignore distance is greater than bad distance is greater than good distance is greater than 0
      if (GoodDistance >= BadDistance)
      {
        if (0 != GoodDistance)
          BadDistance = 10 * GoodDistance;
        else
          BadDistance = 10 * (Document?.ModelAbsoluteTolerance) ?? 0.01;
      }
      if (BadDistance >= IgnoreDistance)
      {
        IgnoreDistance = 10 * BadDistance;
      }

      HairScale = Command.Settings.GetDouble("HairScale", 10);

      // Colors go straight into the fields and bypass the setters, so nothing is persisted or
      // redrawn here; the Display is given them explicitly below.
      m_ignore_color = ConvertSystemColor(Command.Settings.GetColor("IgnoreColor", Color.Red));
      m_bad_color = ConvertSystemColor(Command.Settings.GetColor("BadColor", Color.Yellow));
      m_middle_color = ConvertSystemColor(Command.Settings.GetColor("MiddleColor", Color.Green));
      m_good_color = ConvertSystemColor(Command.Settings.GetColor("GoodColor", Color.Cyan));
      m_onsurf_color = ConvertSystemColor(Command.Settings.GetColor("OnSurfaceColor", Color.Blue));

      // Set the conduit colors
      Display.SetColor(HairColor.OnSurface, m_onsurf_color);
      Display.SetColor(HairColor.Good, m_good_color);
      Display.SetColor(HairColor.Middle, m_middle_color);
      Display.SetColor(HairColor.Bad, m_bad_color);
      Display.SetColor(HairColor.Ignore, m_ignore_color);

      // These are static events raised for every document, which is why both handlers compare
      // serial numbers and Dispose must unsubscribe.
      RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
      RhinoDoc.DeleteRhinoObject += OnDeleteRhinoObject;
    }

    public void Dispose()
    {
      RhinoDoc.ReplaceRhinoObject -= OnReplaceRhinoObject;
      RhinoDoc.DeleteRhinoObject -= OnDeleteRhinoObject;
    }

    /// <summary>
    /// Drops a deleted object from Objects and recomputes the hairs for the remaining objects.
    /// </summary>
    void OnDeleteRhinoObject(object sender, RhinoObjectEventArgs args)
    {
      if (m_b_replace_object)
      {
        m_b_replace_object = false;
        return;
      }

      // A missing document maps to 0, so events from other or detached documents are skipped.
      if ((args.TheObject.Document?.RuntimeSerialNumber ?? 0u) != m_document_run_time_serial_number)
        return;

      var found = false;

      var viewModel = PointDeviationViewModel.FromDocument(args.TheObject.Document);
      if (null != viewModel)
      {
        // Only the first matching id is removed; the loop stops once found.
        for (var i = 0; (i < viewModel.Objects.Count) && !found; i++)
        {
          if (viewModel.Objects[i] == args.ObjectId)
          {
            viewModel.Objects.RemoveAt(i);
            found = true;
          }
        }

        if (found)
        {
          // When the last tracked object is gone, the panel is switched with SetMode and no
          // recompute is run.
          if (viewModel.Objects.Count == 0)
          {
            // Disable UI if all the objects have been deleted.

            PointDeviationPanel.FromDocument(m_document_run_time_serial_number)?.SetMode(true, true);
            return;
          }

          // Removing an entry shifted the ObjInd indices, so the matches are rebuilt from scratch.
          viewModel.Hairs.Clear();
          viewModel.UsedPoints.Clear();
          this.TestPoints();
          this.Apply();
        }
      }
    }

    /// <summary>
    /// Because we do delete and add for a object replacing we pass in the new object id and the old object id
    /// to FindObject if we want to find a object that is in the process of being replaced
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    RhinoObject FindObject(Guid id)
    {
      // While a replace is in progress, the old id resolves to the pending new object; otherwise
      // the document table is searched.
      if (id != Guid.Empty)
      {
        if (m_replace_object_old?.Id == id)
          return m_replace_object_new;
      }

      return Document.Objects.Find(id);
    }

    private void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs args)
    {
      // Replacements are ignored while the display is off, for other documents, or for objects not
      // in Objects.
      if (!Display.Enabled || (args.Document?.RuntimeSerialNumber ?? 0u) != m_document_run_time_serial_number)
        return;
      var found = false;

      var viewModel = PointDeviationViewModel.FromDocument(args.Document);
      if (null != viewModel)
      {
        for (var i = 0; (i < viewModel.Objects.Count) && !found; i++)
        {
          if (viewModel.Objects[i] == args.ObjectId)
            found = true;
        }
      }

      if (!found)
      {
        return;
      }

      // The old and new objects are held only for the recompute below and are cleared afterwards,
      // so FindObject behaves normally again.
      m_b_replace_object = true;
      m_replace_object_old = args.OldRhinoObject;
      m_replace_object_new = args.NewRhinoObject;

      viewModel.Hairs.Clear();
      viewModel.UsedPoints.Clear();
      this.TestPoints();
      this.Apply();

      m_replace_object_new = null;
      m_replace_object_old = null;
    }

    /// <summary>
    /// Rebuilds the distance pairs only when Hairs is empty; otherwise it reuses DistanceAndAngles
    /// and only reruns the statistics, for example after a threshold change.
    /// </summary>
    public void TestPoints()
    {
      this.MinDistance = 0.0;
      this.MaxDistance = 0.0;
      if (0 == this.Hairs.Count)
      {
        DistanceAndAngles.Clear();
        DistanceAndAngles.Capacity = this.InputPoints.Count;

        this.GetClosestPoints();

        // If the two lists ever differ in length the pairs stay empty and the statistics are left
        // unset.
        if (UsedPoints.Count != this.Hairs.Count)
          return;

        for (var i = 0; i < UsedPoints.Count; i++)
        {
          var cp = Point3d.Unset;
          var tan = Vector3d.Unset;
          int dim = -1;

          var success = false;
          if (null != this.Hairs[i] && 0 <= Hairs[i].ObjInd)
          {
            // Re-evaluates the stored parameters on the object; the test point steers face choice
            // at brep edges and vertices.
            success = EvaluateGeometry(out cp, out tan, out dim,
              FindObject(this.Objects[Hairs[i].ObjInd]),
              Hairs[i].Ci, Hairs[i].S, Hairs[i].T, UsedPoints[i]);
          }

          var pair = new DistAnglePair();
          if (!success)
          {
            // there is no closest point so this point can't contribute to the stats
            pair.Dist = double.MaxValue;
          }
          else
          {
            var dir = cp - UsedPoints[i];
            pair.Dist = dir.Length;
            // A point on the geometry has no direction, so it counts as fully aligned with Angle
            // 1.
            if (pair.Dist < RhinoMath.SqrtEpsilon)
              pair.Angle = 1;
            else
            {
              dir.Unitize();
              if (1 == dim) // for curves rotate the angle so we get closest to normal we are perpendicular to curve
              {
                // For curves the dot product with the tangent is the cosine; this turns it into
                // the sine, so a hair perpendicular to the curve gives 1 and one along the tangent
                // gives 0. The check below guards against a small negative from rounding.
                pair.Angle = dir * tan;
                var sineSquared = 1 - Math.Abs(pair.Angle * pair.Angle);
                pair.Angle = sineSquared > 0 ? Math.Sqrt(sineSquared) : 0;
              }
              else
                pair.Angle = Math.Abs(dir * tan);
            }
          }

          DistanceAndAngles.Add(pair);
        }
      }

      var count = 0;
      var sum = 0.0;
      var sum_sq = 0.0;

      // ProximityAngle is taken in degrees. At 1 degree the cutoff is cos(1°) ≈ 0.99985, so only
      // hairs almost along the normal count.
      var angle_out = Math.Cos(this.ProximityAngle * Math.PI / 180.0);
      var ignore_distance = IgnoreDistance;
      foreach (var pair in this.DistanceAndAngles)
      {
        // A pair counts only if it lies within the ignore distance and its alignment reaches the
        // cutoff.
        if (pair.Dist >= ignore_distance || pair.Angle < angle_out)
          continue;
        count++;
        sum += pair.Dist;
        sum_sq += pair.Dist * pair.Dist;
      }

      // The sort puts aligned pairs first by rising distance. Pairs beyond the ignore distance are
      // larger, so they follow the counted ones, and the counted pairs take the front count slots.
      var comparer = new DistAngleComparer(angle_out);
      var  sorted_pairs = new List<DistAnglePair>(this.DistanceAndAngles);
      sorted_pairs.Sort(comparer);

      if (count > 0)
      {
        MinDistance = sorted_pairs[0].Dist;
        MaxDistance = sorted_pairs[count - 1].Dist;

        PointCount = count;
        MeanDistance = sum / count;
        // An odd count takes the middle entry; for count 4 the median averages indices 1 and 2.
        if ((1 == (count % 2)) || (1 == count))
          MedianDistance = sorted_pairs[count / 2].Dist;
        else
          MedianDistance = 0.5 * (sorted_pairs[(count / 2) - 1].Dist + sorted_pairs[count / 2].Dist);

        // Sample standard deviation from running sums. Example: distances 1, 2, 3 give sum 6 and
        // squares 14, so (14 − 36/3)/2 = 1 and the result is 1.
        StandardDeviation = count > 1 ? Math.Sqrt((sum_sq - (sum * sum / count)) / (count - 1)) : 0.0;
      }
      else
      {
        PointCount = 0;
        MeanDistance = 0;
        MedianDistance = 0;
        StandardDeviation = 0;
        MinDistance = 0;
        MaxDistance = 0;
      }

      RaisePropertyChanged(() => PointCount);
      RaisePropertyChanged(() => MeanDistance);
      RaisePropertyChanged(() => MedianDistance);
      RaisePropertyChanged(() => StandardDeviation);
      RaisePropertyChanged(() => MinDistance);
      RaisePropertyChanged(() => MaxDistance);
    }

    /// <summary>
    /// Turns the conduit off first and back on only after hairs are rebuilt for at least one
    /// object; with no document it returns with the display off.
    /// </summary>
    public void Apply()
    {
      this.Display.Enabled = false;

      if (this.Document == null)
        return;

      if (0 < this.Objects.Count)
      {
        this.CreateHairs();

        this.Display.Enabled = true;
      }

      RedrawDocument();
    }

    /// <summary>
    /// Five fixed decimals with invariant culture, so 0.1234567 is shown as "0.12346".
    /// </summary>
    string ToStringMask => "0.00000";

    public string MinDistanceString
    {
      get { return this.m_min_distance_string; }
      private set
      {
        SetProperty(value, ref this.m_min_distance_string);
      }
    }

    public double MinDistance
    {
      get { return this.m_min_distance; }
      // Each numeric setter also refreshes its string twin, which is the bound value that
      // notifies.
      private set
      {
        this.m_min_distance = value;
        this.MinDistanceString = this.m_min_distance.ToString(ToStringMask, CultureInfo.InvariantCulture);
      }
    }

    public string MaxDistanceString
    {
      get { return this.m_max_distance_string; }
      private set
      {
        SetProperty(value, ref this.m_max_distance_string);
      }
    }

    public double MaxDistance
    {
      get { return this.m_max_distance; }
      private set
      {
        this.m_max_distance = value;
        this.MaxDistanceString = this.m_max_distance.ToString(ToStringMask, CultureInfo.InvariantCulture);
      }
    }

    public string PointCountString
    {
      get { return this.m_point_count_string; }
      private set
      {
        SetProperty(value, ref this.m_point_count_string);
      }
    }

    public int PointCount
    {
      get { return this.m_point_count; }
      private set
      {
        this.m_point_count = value;
        this.PointCountString = this.m_point_count.ToString();
      }
    }

    public string MeanDistanceString
    {
      get { return this.m_mean_distance_string; }
      private set
      {
        SetProperty(value, ref this.m_mean_distance_string);
      }
    }

    public double MeanDistance
    {
      get { return this.m_mean_distance; }
      private set
      {
        this.m_mean_distance = value;
        this.MeanDistanceString = this.m_mean_distance.ToString(ToStringMask, CultureInfo.InvariantCulture);
      }
    }

    public string MedianDistanceString
    {
      get { return this.m_median_distance_string; }
      private set
      {
        SetProperty(value, ref this.m_median_distance_string);
      }
    }

    public double MedianDistance
    {
      get { return this.m_median_distance; }
      private set
      {
        this.m_median_distance = value;
        this.MedianDistanceString = this.m_median_distance.ToString(ToStringMask, CultureInfo.InvariantCulture);
      }
    }

    public string StandardDeviationString
    {
      get { return this.m_standard_deviation_string; }
      private set
      {
        SetProperty(value, ref this.m_standard_deviation_string);
      }
    }

    public double StandardDeviation
    {
      get { return this.m_standard_deviation; }
      private set
      {
        this.m_standard_deviation = value;
        this.StandardDeviationString = this.m_standard_deviation.ToString(ToStringMask, CultureInfo.InvariantCulture);
      }
    }

    public static Color ConvertEtoColor(Eto.Drawing.Color etocolor)
    {
      return Color.FromArgb(etocolor.ToArgb());
    }

    public static Eto.Drawing.Color ConvertSystemColor(Color color)
    {
      return color.ToEto();
    }

    /// <summary>
    /// The color getters return gray while disabled, so a change here re-announces all five colors
    /// to refresh bound controls.
    /// </summary>
    public bool Enabled
    {
      get { return this.m_enabled; }
      set
      {
        if (!SetProperty(value, ref this.m_enabled))
          return;
        RaisePropertyChanged("OnSurfaceColor");
        RaisePropertyChanged("GoodColor");
        RaisePropertyChanged("MiddleColor");
        RaisePropertyChanged("BadColor");
        RaisePropertyChanged("IgnoreColor");
      }
    }

    void RedrawDocument()
    {
      Document?.Views.Redraw();
    }

    public Eto.Drawing.Color OnSurfaceColor
    {
      get
      {
        // The stored color is kept; only the reported value turns gray while disabled.
        if (!this.Enabled)
        {
          return Eto.Drawing.Color.FromArgb(SystemColors.GrayText.ToArgb());
        }
        return this.m_onsurf_color;
      }
      // Each color setter returns early when SetProperty reports no change; otherwise it updates
      // the conduit, stores the color in the settings as a System.Drawing.Color, and redraws.
      set
      {
        if (!SetProperty(value, ref this.m_onsurf_color))
          return;
        this.Display.SetColor(HairColor.OnSurface, value);
        this.Command.Settings.SetColor("OnSurfaceColor", ConvertEtoColor(value));
        RedrawDocument();
      }
    }

    public Eto.Drawing.Color GoodColor
    {
      get
      {
        if (!this.Enabled)
        {
          return Eto.Drawing.Color.FromArgb(SystemColors.GrayText.ToArgb());
        }
        return this.m_good_color;
      }
      set
      {
        if (!SetProperty(value, ref this.m_good_color))
          return;
        this.Display.SetColor(HairColor.Good, value);
        this.Command.Settings.SetColor("GoodColor", ConvertEtoColor(value));
        RedrawDocument();
      }
    }

    public Eto.Drawing.Color MiddleColor
    {
      get
      {
        if (!this.Enabled)
        {
          return Eto.Drawing.Color.FromArgb(SystemColors.GrayText.ToArgb());
        }

        return this.m_middle_color;
      }
      set
      {
        if (!SetProperty(value, ref this.m_middle_color))
          return;
        this.Display.SetColor(HairColor.Middle, value);
        this.Command.Settings.SetColor("MiddleColor", ConvertEtoColor(value));
        RedrawDocument();
      }
    }

    public Eto.Drawing.Color BadColor
    {
      get
      {
        if (!this.Enabled)
        {
          return Eto.Drawing.Color.FromArgb(SystemColors.GrayText.ToArgb());
        }

        return this.m_bad_color;
      }
      set
      {
        if (!SetProperty(value, ref this.m_bad_color))
          return;
        this.Display.SetColor(HairColor.Bad, value);
        this.Command.Settings.SetColor("BadColor", ConvertEtoColor(value));
        RedrawDocument();
      }
    }

    public Eto.Drawing.Color IgnoreColor
    {
      get
      {
        if (!this.Enabled)
        {
          return Eto.Drawing.Color.FromArgb(SystemColors.GrayText.ToArgb());
        }

        return this.m_ignore_color;
      }
      set
      {
        if (!SetProperty(value, ref this.m_ignore_color))
          return;
        this.Display.SetColor(HairColor.Ignore, value);
        this.Command.Settings.SetColor("IgnoreColor", ConvertEtoColor(value));
        RedrawDocument();
      }
    }

    public bool CreateLines
    {
      get { return this.m_create_lines; }
      set
      {
        SetProperty(value, ref this.m_create_lines);
      }
    }

    public bool ShowHair
    {
      get { return this.m_show_hair; }
      set
      {
        SetProperty(value, ref this.m_show_hair);
      }
    }

    public bool AutoUpdate
    {
      get { return this.m_auto_update; }
      set
      {
        SetProperty(value, ref this.m_auto_update);
      }
    }

    /// <summary>
    /// Statistics must be computed before Apply, since CreateHairs reads DistanceAndAngles by
    /// index.
    /// </summary>
    public void UpdateValues()
    {
      TestPoints();
      Apply();
    }

    /// <summary>
    /// Only scales the drawn hair length in CreateHairs and triggers no rebuild; the value is saved
    /// even when unchanged.
    /// </summary>
    public double HairScale
    {
      get { return this.m_hair_scale; }
      set
      {
        SetProperty(value, ref this.m_hair_scale);
        Command.Settings.SetDouble("HairScale", value);
      }
    }

    public double ProximityAngle
    {
      get { return this.m_proximity_angle; }
      set
      {
        // Values below 1 are raised to 1, so 0.5 is stored as 1.
        if (value < 1.0)
          value = 1.0;

        SetProperty(value, ref this.m_proximity_angle);
        Command.Settings.SetDouble("ProximityAngle", value);
      }
    }

    public void RaiseInvalidProperty()
    {
      RaiseInvalidPropertyValue("RaiseInvalidProperty");
    }


    /// <summary>
    /// Good and bad distances only move the color bands; they are saved but trigger no recompute.
    /// </summary>
    public double GoodDistance
    {
      get { return this.m_good_distance; }
      set
      {
        SetProperty(value, ref this.m_good_distance);
        Command.Settings.SetDouble("GoodDistance", value);
      }
    }

    public double BadDistance
    {
      get { return this.m_bad_distance; }
      set
      {
        SetProperty(value, ref this.m_bad_distance);
        Command.Settings.SetDouble("BadDistance", value);
      }
    }

    public double IgnoreDistance
    {
      get { return this.m_ignore_distance; }
      set
      {
        var original_ignore_distance = m_ignore_distance;
        SetProperty(value, ref this.m_ignore_distance);
        Command.Settings.SetDouble("IgnoreDistance", value);

        // GetClosestPoints limits its search to the ignore distance, so raising it needs new
        // matches. Lowering it keeps the existing ones, which the next TestPoints filters against
        // the new limit.
        if (value > original_ignore_distance)
        {
          this.Hairs.Clear();
          this.UsedPoints.Clear();
          this.TestPoints();
          this.Apply();
        }
      }
    }

    /// <summary>
    /// Finds or creates one layer per band, with slots 0 to 4 for on surface, good, mid, bad and
    /// ignore. New layers take their color from the public getters, so they get the gray text color
    /// while Enabled is false.
    /// </summary>
    int[] GetLayerIndices(RhinoDoc doc)
    {
      var layer_indices = new int[5];

      var layer_name = Localization.LocalizeString("Point Test (on surface)", 71);
      var on_index = null != doc.Layers.FindName(layer_name) ? doc.Layers.FindName(layer_name).Index : -1;
      if (on_index == -1)
      {
        layer_indices[0] = doc.Layers.Add(layer_name, ConvertEtoColor(this.OnSurfaceColor));
      }
      else
      {
        layer_indices[0] = on_index;
      }

      layer_name = Localization.LocalizeString("Point Test (good)", 74);
      var good_index = null != doc.Layers.FindName(layer_name) ? doc.Layers.FindName(layer_name).Index : -1;
      if (good_index == -1)
      {
        layer_indices[1] = doc.Layers.Add(layer_name, ConvertEtoColor(this.GoodColor));
      }
      else
      {
        layer_indices[1] = good_index;
      }

      layer_name = Localization.LocalizeString("Point Test (mid)", 83);
      var middle_index = null != doc.Layers.FindName(layer_name) ? doc.Layers.FindName(layer_name).Index : -1;
      if (middle_index == -1)
      {
        layer_indices[2] = doc.Layers.Add(layer_name, ConvertEtoColor(this.MiddleColor));
      }
      else
      {
        layer_indices[2] = middle_index;
      }

      layer_name = Localization.LocalizeString("Point Test (bad)", 84);
      var bad_index = null != doc.Layers.FindName(layer_name) ? doc.Layers.FindName(layer_name).Index : -1;
      if (bad_index == -1)
      {
        layer_indices[3] = doc.Layers.Add(layer_name, ConvertEtoColor(this.BadColor));
      }
      else
      {
        layer_indices[3] = bad_index;
      }

      layer_name = Localization.LocalizeString("Point Test (ignore)", 85);
      var ignore_index = null != doc.Layers.FindName(layer_name) ? doc.Layers.FindName(layer_name).Index : -1;
      if (ignore_index == -1)
      {
        layer_indices[4] = doc.Layers.Add(layer_name, ConvertEtoColor(this.IgnoreColor));
      }
      else
      {
        layer_indices[4] = ignore_index;
      }

      return layer_indices;
    }

    /// <summary>
    /// Slots are picked by (int)color, so this relies on HairColor's numeric values following the
    /// slot order of GetLayerIndices. Hairs with Unknown color are skipped.
    /// </summary>
    public void AddResultsToDoc(RhinoDoc doc)
    {
      var layer_indices = this.GetLayerIndices(doc);
      // One attributes object is reused; only its layer index changes per line.
      var atts = new ObjectAttributes();

      var lines = this.Display.GetHairs(out HairColor[] colors);
      for (var i = 0; i < lines.Length; i++)
      {
        var color = colors[i];
        if (color == HairColor.Unknown)
          continue;
        atts.LayerIndex = layer_indices[(int)color];
        Document.Objects.AddLine(lines[i], atts);
      }
    }

    /// <summary>
    /// Clears every list and the conduit, then zeroes and re-announces the statistics, leaving the
    /// view model with no objects or points.
    /// </summary>
    public void Reset()
    {
      this.Display.Enabled = false;

      this.Display.ClearHairs();
      Document?.Views.Redraw();
      this.InputPoints.Clear();
      this.UsedPoints.Clear();
      this.Objects.Clear();

      this.DistanceAndAngles.Clear();
      this.Hairs.Clear();

      this.PointCount = 0;
      this.MeanDistance = 0;
      this.MedianDistance = 0;
      this.StandardDeviation = 0;
      this.MinDistance = 0;
      this.MaxDistance = 0;

      RaisePropertyChanged(() => PointCount);
      RaisePropertyChanged(() => MeanDistance);
      RaisePropertyChanged(() => MedianDistance);
      RaisePropertyChanged(() => StandardDeviation);
      RaisePropertyChanged(() => MinDistance);
      RaisePropertyChanged(() => MaxDistance);
    }

    /// <summary>
    /// Pads the box by the same amount on every axis. Example: min (0,0,0), max (1,1,1), adjustment
    /// 0.5 gives (−0.5,−0.5,−0.5) to (1.5,1.5,1.5).
    /// </summary>
    BoundingBox AdjustBoundingBox(BoundingBox bboxIn, double adjustment)
    {
      var pt = bboxIn.Min;
      pt.X -= adjustment;
      pt.Y -= adjustment;
      pt.Z -= adjustment;
      var pt2 = bboxIn.Max;
      pt2.X += adjustment;
      pt2.Y += adjustment;
      pt2.Z += adjustment;
      return new BoundingBox(pt, pt2);
    }

    /// <summary>
    /// For each object, tests every input point and appends a match to UsedPoints and Hairs
    /// together. Objects that cannot be found are skipped, and ObjInd records the object's index in
    /// Objects.
    /// </summary>
    private void GetClosestPoints()
    {
      var num_objects = Objects.Count;
      var num_points = InputPoints.Count;

      for (int i = 0; i < num_objects; i++)
      {
        var rhino_object = FindObject(Objects[i]);
        if (rhino_object == null)
        {
          continue;
        }

        if (rhino_object.Geometry is Brep brep)
        {
          // A point outside the padded box is farther than the ignore distance, so the costly
          // closest-point query is skipped for it.
          var bbox = AdjustBoundingBox(brep.GetBoundingBox(true), IgnoreDistance);
          for (var k = 0; k < num_points; k++)
          {
            if (!bbox.Contains(InputPoints[k]))
              continue;
            var hair = new PointOnGeometry() { ObjInd = i };
            // The brep query also gives the component hit, its parameters and a normal, and fails
            // beyond the ignore distance.
            if (brep.ClosestPoint(InputPoints[k], out hair.ClosestPoint, out hair.Ci, out hair.S, out hair.T, IgnoreDistance, out hair.Normal))
            {
              UsedPoints.Add(InputPoints[k]);
              Hairs.Add(hair);
            }
          }
        }
        else if (rhino_object.Geometry is Surface surface)
        {
          var bbox = AdjustBoundingBox(surface.GetBoundingBox(true), IgnoreDistance);
          for (var k = 0; k < num_points; k++)
          {
            if (!bbox.Contains(InputPoints[k]))
              continue;
            var hair = new PointOnGeometry() { ObjInd = i };
            // This query has no distance limit, so the ignore distance is checked by hand below
            // and such points are dropped.
            surface.ClosestPoint(InputPoints[k], out hair.S, out hair.T);
            hair.ClosestPoint = surface.PointAt(hair.S, hair.T);
            hair.Ci = new ComponentIndex();
            hair.Normal = InputPoints[k] - hair.ClosestPoint;
            if (IgnoreDistance <= InputPoints[k].DistanceTo(hair.ClosestPoint))
              continue;
            UsedPoints.Add(InputPoints[k]);
            Hairs.Add(hair);
          }
        }
        else if (rhino_object.Geometry is Curve curve)
        {
          var bbox = AdjustBoundingBox(curve.GetBoundingBox(true), IgnoreDistance);
          for (var k = 0; k < num_points; k++)
          {
            if (!bbox.Contains(InputPoints[k]))
              continue;
            var hair = new PointOnGeometry() { ObjInd = i };
            // Only the curve parameter is found here; the point and the direction toward the input
            // point are derived from it.
            if (curve.ClosestPoint(InputPoints[k], out hair.S, IgnoreDistance))
            {
              hair.ClosestPoint = curve.PointAt(hair.S);
              hair.Ci = new ComponentIndex();
              hair.Normal = InputPoints[k] - hair.ClosestPoint;
              UsedPoints.Add(InputPoints[k]);
              Hairs.Add(hair);
            }
          }
        }
        else if (rhino_object.Geometry is Mesh mesh)
        {
          var bbox = AdjustBoundingBox(mesh.GetBoundingBox(true), IgnoreDistance);
          for (var k = 0; k < num_points; k++)
          {
            if (!bbox.Contains(InputPoints[k]))
              continue;
            var hair = new PointOnGeometry() { ObjInd = i };
            // A face index of −1 means no point within the ignore distance. Parameters are left
            // unset because EvaluateGeometry reruns the mesh query from the point.
            if (-1 == mesh.ClosestPoint(InputPoints[k], out hair.ClosestPoint, out hair.Normal, IgnoreDistance))
              continue;
            UsedPoints.Add(InputPoints[k]);
            Hairs.Add(hair);
          }
        }
      }
    }

    /// <summary>
    /// Splits good to bad into thirds. Example: good 0.01 and bad 0.1 give 0.04 and 0.07, with
    /// ignore kept as the last limit.
    /// </summary>
    private double[] GetColorDistances()
    {
      var distances = new double[5];
      distances[0] = GoodDistance;
      distances[3] = BadDistance;
      distances[1] = (2.0 * distances[0] + distances[3]) / 3.0;
      distances[2] = (2.0 * distances[3] + distances[0]) / 3.0;
      distances[4] = IgnoreDistance;
      return distances;
    }

    /// <summary>
    /// Clears the conduit and adds one hair or point per aligned match, colored by its distance
    /// band.
    /// </summary>
    public void CreateHairs()
    {
      // Nothing to draw. Existing display hairs are cleared in this case.
      if (Hairs.Count == 0 || UsedPoints.Count == 0)
      {
        this.Display.ClearHairs();
        return;
      }

      this.Display.ClearHairs();

      var distances = GetColorDistances();
      var angle_out = Math.Cos(this.ProximityAngle * Math.PI / 180.0);
      for (var i = 0; i < UsedPoints.Count; i++)
      {
        if (null == Hairs[i] || 0 > Hairs[i].ObjInd)
          continue;

        var unset_point = Point3d.Unset;

        var cp = new Point3d(); Vector3d normal;

        // The test point is passed only when the component index is invalid; otherwise Unset is
        // passed and brep edge and vertex face choice gets no view direction.
        var result = EvaluateGeometry(out cp, out normal, out int dim, FindObject(Objects[Hairs[i].ObjInd]),
          Hairs[i].Ci, Hairs[i].S, Hairs[i].T, Hairs[i].Ci.ComponentIndexType == ComponentIndexType.InvalidType ? UsedPoints[i] : unset_point);
        if (!result)
          continue;
        // The hair runs from the closest point toward the test point. With scale 10, a point 0.2
        // off the surface gives a hair 2 long.
        normal = UsedPoints[i] - cp;
        var end = HairScale * normal + cp;

        // Relies on DistanceAndAngles matching UsedPoints by index, so TestPoints must run after
        // the matches change.
        if (DistanceAndAngles[i].Angle < angle_out)
          continue;

        var hairColor = HairColor.Unknown;
        // Example with bands 0.01, 0.04, 0.07, 0.1, 1: a distance of 0.005 is on surface, 0.05 is
        // middle, 0.5 is ignore, and 1 or more stays Unknown and is not drawn.
        if (DistanceAndAngles[i].Dist <= distances[0])
        {
          hairColor = HairColor.OnSurface;
        }
        else if (DistanceAndAngles[i].Dist < distances[1])
        {
          hairColor = HairColor.Good;
        }
        else if (DistanceAndAngles[i].Dist < distances[2])
        {
          hairColor = HairColor.Middle;
        }
        else if (DistanceAndAngles[i].Dist < distances[3])
        {
          hairColor = HairColor.Bad;
        }
        else if (DistanceAndAngles[i].Dist < distances[4])
        {
          hairColor = HairColor.Ignore;
        }
        if (hairColor != HairColor.Unknown)
        {
          if (ShowHair)
            this.Display.AddHair(new Line(cp, end), UsedPoints[i], hairColor);
          else
            this.Display.AddPoint(UsedPoints[i], hairColor);
        }
      }
    }

    /// <summary>
    /// Re-evaluates a stored match into a closest point and direction, a normal for surfaces and
    /// faces or a tangent for curves, plus the dimension. Surfaces are tested before breps.
    /// </summary>
    static bool EvaluateGeometry(out Point3d cp, out Vector3d tan, out int dimension, Rhino.DocObjects.RhinoObject obj, ComponentIndex compIndex, double s, double t, Point3d basePoint)
    {
      cp = Point3d.Unset;
      tan = Vector3d.Unset;
      dimension = 0;

      if (obj == null)
      {
        return false;
      }

      // Deal with surfaces first
      if (obj.Geometry is Surface surface)
      {
        cp = surface.PointAt(s, t);
        tan = surface.NormalAt(s, t);
        dimension = 2; // Two dimensional
        return true;
      }

      if (obj.Geometry is Brep brep)
      {
        switch (compIndex.ComponentIndexType)
        {
          case ComponentIndexType.BrepFace:
            {
              if ((0 > compIndex.Index) || (brep.Faces.Count <= compIndex.Index))
                return false;

              var face = brep.Faces[compIndex.Index];
              if (face == null)
              {
                return false;
              }

              cp = face.PointAt(s, t);
              tan = face.NormalAt(s, t);
              dimension = 2;
            }
            break;
          // For an edge, the trims find the adjacent faces, and the face normal most parallel to
          // the view direction wins. Example: a point straight above an edge between a top face
          // and a side face picks the top normal (|dot| 1 against 0). Because the test is >=,
          // later ties win.
          case ComponentIndexType.BrepEdge:
            {
              if ((0 > compIndex.Index) || (brep.Edges.Count <= compIndex.Index))
                return false;
              var edge = brep.Edges[compIndex.Index];
              if (edge == null)
              {
                return false;
              }

              cp = edge.PointAt(s);
              // What face(surface) corresponds here
              var view_dir = new Vector3d(0, 0, 0);
              if (Point3d.Unset != basePoint)
              {
                view_dir = basePoint - cp;
                view_dir.Unitize();
              }

              // With no test point the view direction stays zero, every value is 0, and the last
              // trim's normal is taken.
              var normal_compare = 0.0;

              // Get trims for this edge
              var trim_indices = edge.TrimIndices();
              foreach (var trim_index in trim_indices)
              {
                var trim = brep.Trims[trim_index];
                if (!trim.GetTrimParameter(s, out double trim_param))
                  continue;
                var trim_point = trim.PointAt(trim_param);
                // The trim point's X and Y are the face surface's u and v, which is why they are
                // passed to NormalAt.
                var trim_normal = brep.Surfaces[trim.Face.SurfaceIndex].NormalAt(trim_point[0], trim_point[1]);
                var val = Math.Abs(trim_normal * view_dir);
                // choose the faces that has a normal closest to direction
                if (val >= normal_compare)
                {
                  normal_compare = val;
                  tan = trim_normal;
                }
              }

              dimension = 2;
            }
            break;
          case ComponentIndexType.BrepVertex:
            {
              var vertex = brep.Vertices[compIndex.Index];
              cp = vertex.Location;

              var view_dir = new Vector3d(0, 0, 0);
              if (Point3d.Unset != basePoint)
              {
                view_dir = basePoint - cp;
                view_dir.Unitize();
              }

              var normal_compare = 0.0;
              // Based on the edges coming into this vertex, determine which edge has a tangent
              // closest to the view direction.  Use that tangent and a point on that edge
              // (evaluated at a parameter closest to this vertex for that base edge) to
              // find what face corresponds (use that face's normal).
              var edge_indices = vertex.EdgeIndices();
              foreach (var edge_index in edge_indices)
              {
                var edge = brep.Edges[edge_index];

                // Order 0 means the vertex is the edge's start. A reversed trim flips it so the
                // trim domain end at the vertex is evaluated.
                var order = edge.StartVertex == vertex ? 0 : 1;

                // Get trims for this edge
                var trim_indices = edge.TrimIndices();
                foreach (var trim_index in trim_indices)
                {
                  var trim = brep.Trims[trim_index];
                  var trim_order = trim.IsReversed() ? 1 - order : order;
                  var param = (trim_order == 1) ? trim.Domain[1] : trim.Domain[0];
                  var trim_point = trim.PointAt(param);

                  var trim_normal = brep.Surfaces[trim.Face.SurfaceIndex].NormalAt(trim_point[0], trim_point[1]);
                  var val = Math.Abs(trim_normal * view_dir);
                  if (val >= normal_compare)
                  {
                    normal_compare = val;
                    tan = trim_normal;
                  }
                }
              }

              dimension = 2;
            }
            break;
        }
        // Brep done
        return true;
      }

      // Deal with curves next
      if (obj.Geometry is Curve curve)
      {
        cp = curve.PointAt(s);
        tan = curve.TangentAt(s);
        dimension = 1; // One dimensional
        return true;
      }

      // Deal with point cloud last
      if (obj.Geometry is PointCloud cloud)
      {
        // Only the point's location is set; the direction stays Unset.
        cp = cloud[compIndex.Index].Location;
        dimension = 0;
        return true;
      }

      if (obj.Geometry is Mesh mesh)
      {
        // Reruns the mesh query from the test point to get a point and normal, then unitizes the
        // normal.
        mesh.ClosestPoint(basePoint, out cp, out tan, 0);
        tan.Unitize();
        dimension = 2; // Two dimensional
        return true;
      }

      return false;
    }

    /// <summary>
    /// Hides the conduit and, unless cancelled, bakes the lines inside one undo record so they undo
    /// together, then prints the statistics.
    /// </summary>
    public void Finish(bool bCancelled, [CallerMemberName] string caller = null)
    {
      this.Display.Enabled = false;

      Document?.Views.Redraw();

      if (!bCancelled && null != Document)
      {
        // add hairs to the Rhino doc.
        var undo_record = Document.BeginUndoRecord("PointDeviation");
        if (CreateLines)
          AddResultsToDoc(Document);

        // A record number of 0 means no record was opened, so there is nothing to close.
        if (undo_record > 0)
          Document.EndUndoRecord(undo_record);

        // Write results out to the command line
        PrintResults();
      }

      Document?.Views.Redraw();
    }

    public string FormatResults()
    {
      var strResult = string.Empty;
      strResult += Localization.LocalizeString("Point test statistics:\n\n", 212);
      // The total counts point and object matches, so a point near several objects counts more
      // than once.
      strResult += string.Format(Localization.LocalizeString("Total points: {0}\n", 213), UsedPoints.Count);
      strResult += string.Format(Localization.LocalizeString("Close point count: {0}\n", 214), PointCount);
      strResult += string.Format(Localization.LocalizeString("Average distance: {0}\n", 215), DoubleToString(MeanDistance));
      strResult += string.Format(Localization.LocalizeString("Median distance: {0}\n", 216), DoubleToString(MedianDistance));
      strResult += string.Format(Localization.LocalizeString("Standard deviation: {0}\n", 217), DoubleToString(StandardDeviation));
      strResult += string.Format(Localization.LocalizeString("Maximum distance: {0}\n", 218), DoubleToString(MaxDistance));
      strResult += string.Format(Localization.LocalizeString("Minimum distance: {0}\n", 216), DoubleToString(MinDistance));
      return strResult;
    }

    public void PrintResults()
    {
      // Nothing is printed when no point matched any object.
      if (0 >= UsedPoints.Count)
        return;
      Rhino.RhinoApp.WriteLine(FormatResults());
    }

    private static string DoubleToString(double d)
    {
      // Up to seven significant digits with invariant culture.
      return d.ToString("G7", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Orders pairs above the cutoff before all others, by rising distance among themselves. Pairs
    /// that both fail the cutoff compare equal, and nulls come first.
    /// </summary>
    class DistAngleComparer : IComparer<DistAnglePair>
    {
      readonly double m_cos_out_angle;

      public DistAngleComparer(double cosOutAngle)
      {
        this.m_cos_out_angle = cosOutAngle;
      }

      public int Compare(DistAnglePair x, DistAnglePair y)
      {
        if (x == null)
        {
          if (y != null)
            return -1;
          return 0;
        }

        if (y == null)
        {
          return 1;
        }

        if (x.Angle > m_cos_out_angle && y.Angle > m_cos_out_angle)
        {
          if (x.Dist < y.Dist)
          {
            return -1;
          }
          if (x.Dist > y.Dist)
          {
            return 1;
          }
        }
        else if (x.Angle > m_cos_out_angle)
        {
          return -1;
        }
        else if (y.Angle > m_cos_out_angle)
        {
          return 1;
        }

        return 0;
      }
    }
  }
}
