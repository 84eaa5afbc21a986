/*
 * Every method either has an empty body or returns its return type's default value. Bool queries
 * give false, sizes and rectangles are all zero, and the draw-array getters give default values.
 * So calling any member changes nothing and reports nothing as selectable, hit or enabled.
 */
using System;
using System.Collections.Generic;

namespace RDK.DataSources
{
  internal class CustomCurve
  {
    /// <summary>
    /// SelectModes is a class with two static properties of its own type. Nothing here assigns
    /// them, so Toggle and Select are null and compare equal to each other.
    /// </summary>
    public class SelectModes
    {
      public static global::RDK.DataSources.CustomCurve.SelectModes Toggle { get; set; }
      public static global::RDK.DataSources.CustomCurve.SelectModes Select { get; set; }
    }

    public void GetCurveInfo(int handle, Rhino.UI.Controls.DataSource.CurveInfo ci) { }

    public bool IsCurveEnabled(int handle) => default;

    public void SetCurveEnabled(int handle, bool bEnable) { }

    /// <summary>
    /// Both SelectPoints overloads, by rectangle or by point, return false for every input.
    /// </summary>
    public bool SelectPoints(Eto.Drawing.Rectangle rect, global::RDK.DataSources.CustomCurve.SelectModes select) => default;

    public bool SelectPoints(Eto.Drawing.Point p, global::RDK.DataSources.CustomCurve.SelectModes select) => default;

    public void SelectAllPoints(bool bSelect) { }

    public bool CanSelectAllPoints() => default;

    public void AddPointToActiveCurves(Eto.Drawing.Point p) { }

    public bool CanAddPointToActiveCurves() => default;

    public void DeleteSelectedPoints() { }

    public bool CanDeleteSelectedPoints() => default;

    public bool IsPointHit(Eto.Drawing.Point p) => default;

    public void ResetAxes() { }

    public bool CanResetActiveCurves() => default;

    public void ResetActiveCurves() { }

    public void MoveSelectedPoints(Eto.Drawing.Point p) { }

    public void EndMoveSelectedPoints() { }

    public void BeginMoveSelectedPoints(Eto.Drawing.Point p) { }

    public void Zoom(double delta, Eto.Drawing.Point p) { }

    public void Pan(Eto.Drawing.Size s) { }

    public void SetSize(Eto.Drawing.Size s) { }

    /// <summary>
    /// GetXML leaves the caller's string as it was passed in.
    /// </summary>
    public void GetXML(ref string xml) { }

    public void SetXML(string xml) { }

    public Eto.Drawing.Size GetSize() => default;

    public Eto.Drawing.Rectangle GetMinMaxPixelRect() => default;

    public Eto.Drawing.Rectangle GetInnerRect() => default;

    public Rhino.UI.Controls.DataSource.DrawRulerNumbersArray GetDrawRulerNumbers(Eto.Drawing.Color graphColor, Eto.Drawing.Color graphColor1, Eto.Drawing.Size arg2) => default;

    public Rhino.UI.Controls.DataSource.DrawSegmentsArray GetDrawSegments(object enabled) => default;

    public Rhino.UI.Controls.DataSource.DrawPointsArray GetDrawPoints(object enabled) => default;

    /// <summary>
    /// Enabled is 0, and so it is the default CurveState.
    /// </summary>
    public enum CurveState
    {
      Enabled,
      Disabled,
    }

    public Rhino.UI.Controls.DataSource.DrawGridLinesArray GetDrawGridLines(Eto.Drawing.Color graphColor) => default;
  }
}
