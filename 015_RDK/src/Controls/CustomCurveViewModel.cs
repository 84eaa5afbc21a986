/*
 * Wraps the custom-curve data held by the GenericController base as simple operations for the
 * curve control. Each mutating method gets the data through CustomCurveWriter, applies one change
 * and then calls Commit for the custom-curve provider; when no data is returned it does nothing
 * and skips the commit. Queries go through CustomCurveReader and mostly return false, a 0x0 size
 * or an unchanged argument when data is missing. The two accessors differ only in the true flag
 * passed to GetData.
 */
using static Rhino.UI.Controls.DataSource;
namespace RDK.Controls
{
  using Eto.Drawing;
  using Eto.Forms;
  using DataSources;
  using static Rhino.UI.Controls.DataSource;
  using Utilities;

  internal class CustomCurveViewModel : GenericController
  {
    #region Accessors
    public CustomCurve CustomCurveWriter
    {
      get
      {
        // Fetched again on every access rather than cached, so each method works on whatever the
        // provider returns at that moment.
        return this.GetData(ProviderIds.CustomCurve, true) as CustomCurve;
      }
    }

    public CustomCurve CustomCurveReader
    {
      get
      {
        return this.GetData(ProviderIds.CustomCurve) as CustomCurve;
      }
    }

    #endregion Accessors

    #region Interface
    public void SetGraphXML(string xml)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.SetXML(xml);
        // Each mutator pairs exactly one writer change with one Commit for the custom-curve
        // provider.
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void GetGraphXML(ref string xml)
    {
      CustomCurve w = this.CustomCurveReader;
      if (w != null)
      {
        // When no reader is available, xml keeps the value the caller passed in.
        w.GetXML(ref xml);
      }
    }

    public void SetSize(Size s)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.SetSize(s);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public Size GetSize(Size s)
    {
      CustomCurve r = this.CustomCurveReader;
      if (r != null)
      {
        // With no curve data the method falls through and returns 0x0.
        return r.GetSize();
      }
      return new Size(0, 0);

    }

    public void Pan(Size s)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.Pan(s);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void Zoom(double delta, Point p)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        // delta is a scale factor (the control passes 1.2, 0.8 or 1/1.2), and p is the pixel point
        // to zoom about.
        w.Zoom(delta, p);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void BeginMoveSelectedPoints(Point p)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        // Begin, Move and End each commit separately, so a point drag produces one commit per
        // mouse event.
        w.BeginMoveSelectedPoints(p);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void EndMoveSelectedPoints()
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.EndMoveSelectedPoints();
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void MoveSelectedPoints(Point p)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.MoveSelectedPoints(p);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void ResetGraph()
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.ResetActiveCurves();
        Commit(ProviderIds.CustomCurve);
      }
    }

    public bool CanResetActiveCurves()
    {
      CustomCurve r = this.CustomCurveReader;
      if (r != null)
        return r.CanResetActiveCurves();
      return false;
    }

    public void ResetDisplay()
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        // Resets the axes rather than the curves; ResetGraph resets the active curves instead.
        w.ResetAxes();
        Commit(ProviderIds.CustomCurve);
      }
    }

    public bool IsPointHit(Point p)
    {
      CustomCurve r = this.CustomCurveReader;
      if (r != null)
        return r.IsPointHit(p);
      return false;
    }

    public bool CanDeleteSelectedPoints()
    {
        CustomCurve r = this.CustomCurveReader;
        if (r != null)
            return r.CanDeleteSelectedPoints();
        return false; 
    }
    public void DeleteSelectedPoints()
    {
        CustomCurve w = this.CustomCurveWriter;
        if (w != null)
        {
            w.DeleteSelectedPoints();
            Commit(ProviderIds.CustomCurve);
        }
    }

    public bool CanAddPointToActiveCurves()
    {
      CustomCurve r = this.CustomCurveReader;
      if (r != null)
        return r.CanAddPointToActiveCurves();
      return false;
    }

    public void AddPointToActiveCurves(Point p)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.AddPointToActiveCurves(p);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public bool CanSelectAllPoints()
    {
      CustomCurve r = this.CustomCurveReader;
      if (r != null)
        return r.CanSelectAllPoints();
      return false;
    }

    public void SelectAllPoints(bool bSelect)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.SelectAllPoints(bSelect);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public void SelectPoints(Rectangle rect, RDK.DataSources.CustomCurve.SelectModes select)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.SelectPoints(rect, select);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public bool SelectPoints(PointF point, RDK.DataSources.CustomCurve.SelectModes select)
    {
      bool bSelected = false;
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        // The float position is converted to an integer pixel point before hit testing.
        Point p = new Point(point);
        bSelected = w.SelectPoints(p, select);
        // Commits even when nothing was hit. A false result comes from either a miss or missing
        // data, and the control treats both as the start of a band selection.
        Commit(ProviderIds.CustomCurve);
      }

      return bSelected;
    }

    public void Initilalize()
    {
      // Gives the data a 200x200 starting size until the control's first handled resize replaces
      // it through SetSize.
      SetSize(new Size(200, 200));
    }

    
    public void SetCurveEnabled(int handle, bool bEnable)
    {
      CustomCurve w = this.CustomCurveWriter;
      if (w != null)
      {
        w.SetCurveEnabled(handle, bEnable);
        Commit(ProviderIds.CustomCurve);
      }
    }

    public bool IsCurveEnabled(int handle)
    {
      CustomCurve w = this.CustomCurveReader;
      if (w != null)
        return w.IsCurveEnabled(handle);
      return false;
    }

    public bool DrawBoldName(int handle)
    {
      CustomCurve r = this.CustomCurveReader;
      if (r != null)
      {
        // GetCurveInfo fills the CurveInfo, and the using block disposes it after the flag is
        // read.
        using (CurveInfo ci = new CurveInfo())
        {
          r.GetCurveInfo(handle, ci);
          return ci.DrawBoldName;
        }
      }
      return false;
    }

    public Color SegmentColor(int handle)
    {
      // The CurveInfo is created before the reader check, so when no data exists this returns the
      // ColorSegments of an unfilled CurveInfo.
      using (CurveInfo ci = new CurveInfo())
      {
        CustomCurve r = this.CustomCurveReader;
        if (r != null)
        {
          r.GetCurveInfo(handle, ci);

        }
        return ci.ColorSegments;
      }
    }
    #endregion Interface
  }
}
