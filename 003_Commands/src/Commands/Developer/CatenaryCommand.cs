/*
 * Implements a hidden Rhino command that builds a catenary curve from interactive input and adds
 * it to the document, with an optional apex point. RunCommand loads the options from the plug-in
 * settings and passes them by ref to GetCatenary, then saves them back. GetCatenary runs one
 * GetCatenaryPoint getter through four prompts in order: start point, end point, gravity
 * direction, and a mode-specific final input. The getter keeps the gathered points and gravity, so
 * its Catenary methods need only the last input. Option changes can be made at any prompt; each
 * one is written into the ref variables and the prompt is asked again.
 */
using System;
using Rhino;
using Rhino.Input;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Display;
using Rhino.UI;


namespace Commands.Commands.Developer
{
    [CommandStyle(Style.Hidden)]
    public class CatenaryCommand : Command
	{
        public override string EnglishName => "TestMCatenary";

		/// <summary>
		/// Every ref argument is both input and output: the option values are updated while the
		/// user works, and dLength and dParameter are overwritten only when a curve is built. The
		/// return value is Success only when curve_out was set.
		/// </summary>
		Result GetCatenary(
		    ref  int mode, 
		    ref  bool bSmooth, 
		    ref  int pointcount,
		    ref  double dParameter,
		    ref  double dLength,
		    ref  bool bMarkApex,
		    ref  Curve curve_out,
		    ref  Point3d apex_out)
		{
		  string sMode = Localization.LocalizeCommandOptionName("Mode", 197);
		  var sModeOptions = new string[] {
		    Localization.LocalizeCommandOptionValue("ThroughPoint", 201),
		    Localization.LocalizeCommandOptionValue("Length", 202),
		    Localization.LocalizeCommandOptionValue("Parameter", 532),
		    Localization.LocalizeCommandOptionValue("Apex", 542),
		  };
		  string sDrawResult = Localization.LocalizeCommandOptionName("Output", 198);
		  var blnDrawResult = new OptionToggle(bSmooth, Localization.LocalizeCommandOptionValue("Polyline", 543), Localization.LocalizeCommandOptionValue("Smooth", 544));
		  string sPointCount = Localization.LocalizeCommandOptionName("Count", 199);
		  var intPointCount = new OptionInteger(pointcount);
		  string sMarkApex = Localization.LocalizeCommandOptionName("MarkApex", 200);
		  var blnMarkApex = new OptionToggle(bMarkApex, Localization.LocalizeCommandOptionValue("No", 545), Localization.LocalizeCommandOptionValue("Yes", 546));
  
		  Localization.LocalizeString("Point count", 187);
  
		  Vector3d xyzGravity = new Vector3d();

		  var getCatenaryPoint = new GetCatenaryPoint();
		  getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Start of catenary", 188));
		  getCatenaryPoint.AcceptNumber(true, false);
		  int opt_mode, opt_draw_result, opt_pointcount, opt_markapex;
		  // Each pass clears and re-adds the options so the list shows the current mode. A typed
		  // number from 3 to 100000 sets the point count and asks again. Any other number, or any
		  // other result, ends the loop, and the check below then returns unless a point was
		  // picked.
		  for (; ; )
		  {
		    getCatenaryPoint.ClearCommandOptions();
		    getCatenaryPoint.UpdateSettings(mode, bSmooth, pointcount);
		    opt_mode = getCatenaryPoint.AddOptionList(sMode, sModeOptions, mode);
		    opt_draw_result = getCatenaryPoint.AddOptionToggle(sDrawResult, ref blnDrawResult);
		    opt_pointcount = getCatenaryPoint.AddOptionInteger(sPointCount, ref intPointCount);
		    opt_markapex = getCatenaryPoint.AddOptionToggle(sMarkApex, ref blnMarkApex);
		    getCatenaryPoint.Get();
		    if (getCatenaryPoint.Result() == GetResult.Option)
		    {
		      if (opt_mode == getCatenaryPoint.Option().Index)
		        mode = getCatenaryPoint.Option().CurrentListOptionIndex;
		      else if (opt_draw_result == getCatenaryPoint.Option().Index)
		        bSmooth = blnDrawResult.CurrentValue;
		      else if (opt_pointcount == getCatenaryPoint.Option().Index)
		        pointcount = intPointCount.CurrentValue;
		      else if (opt_markapex == getCatenaryPoint.Option().Index)
		        bMarkApex = blnMarkApex.CurrentValue;
		      continue;
		    }
		    if (getCatenaryPoint.Result() == GetResult.Number)
		    {
		      if (getCatenaryPoint.Number() >= 3.0 && getCatenaryPoint.Number() <= 100000.0)
		      {
		        pointcount = (int)Math.Abs(getCatenaryPoint.Number());
		        continue;
		      }
		    }
		    break;
		  }

		  if (GetResult.Point != getCatenaryPoint.Result())
		    return getCatenaryPoint.CommandResult();
  
		  Point3d pt0 = getCatenaryPoint.Point();
		  // Stored on the getter because the CatenaryFrom methods called at the end take only the
		  // final input and rely on these stored values.
		  getCatenaryPoint.Point0 = pt0;
		  getCatenaryPoint.AcceptNumber(false, false);
		  getCatenaryPoint.DrawLineFromPoint(pt0, true);
		  getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("End of catenary", 189));
		  // This loop does not clear the options, so the ones added in the first loop stay
		  // registered and the opt_ indices still identify them.
		  for (; ; )
		  {
		    getCatenaryPoint.UpdateSettings(mode, bSmooth, pointcount);
		    getCatenaryPoint.Get();
		    if (getCatenaryPoint.Result() != Rhino.Input.GetResult.Option)
		      break;
		    if (opt_mode == getCatenaryPoint.Option().Index)
		      mode = getCatenaryPoint.Option().CurrentListOptionIndex;
		    else if (opt_draw_result == getCatenaryPoint.Option().Index)
		      bSmooth = blnDrawResult.CurrentValue;
		    else if (opt_pointcount == getCatenaryPoint.Option().Index)
		      pointcount = intPointCount.CurrentValue;
		    else if (opt_markapex == getCatenaryPoint.Option().Index)
		      bMarkApex = blnMarkApex.CurrentValue;
		  }
		  if (GetResult.Point != getCatenaryPoint.Result())
		    return getCatenaryPoint.CommandResult();

		  Point3d pt1 = getCatenaryPoint.Point();
		  getCatenaryPoint.Point1 = pt1;
		  getCatenaryPoint.AcceptNumber(true, false);
		  getCatenaryPoint.DrawLineFromPoint(pt0, true);
		  getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Catenary axis direction. Press Enter for default", 190));
		  getCatenaryPoint.AcceptNothing(true);
		  for (; ; )
		  {
		    getCatenaryPoint.UpdateSettings(mode, bSmooth, pointcount);
		    getCatenaryPoint.ClearCommandOptions();
		    opt_mode = getCatenaryPoint.AddOptionList(sMode, sModeOptions, mode);
		    opt_draw_result = getCatenaryPoint.AddOptionToggle(sDrawResult, ref blnDrawResult);
		    opt_pointcount = getCatenaryPoint.AddOptionInteger(sPointCount, ref intPointCount);
		    opt_markapex = getCatenaryPoint.AddOptionToggle(sMarkApex, ref blnMarkApex);
		    getCatenaryPoint.Get();
		    if (getCatenaryPoint.Result() == GetResult.Option)
		    {
		      if (opt_mode == getCatenaryPoint.Option().Index)
		        mode = getCatenaryPoint.Option().CurrentListOptionIndex;
		      else if (opt_draw_result == getCatenaryPoint.Option().Index)
		        bSmooth = blnDrawResult.CurrentValue;
		      else if (opt_pointcount == getCatenaryPoint.Option().Index)
		        pointcount = intPointCount.CurrentValue;
		      else if (opt_markapex == getCatenaryPoint.Option().Index)
		        bMarkApex = blnMarkApex.CurrentValue;
		      continue;
		    }
		    if (getCatenaryPoint.Result() == GetResult.Number)
		    {
		      if (getCatenaryPoint.Number() >= 3.0 && getCatenaryPoint.Number() <= 100000.0)
		      {
		        pointcount = (int)Math.Abs(getCatenaryPoint.Number());
		        continue;
		      }
		    }
		    break;
		  }

		  // Continues only for a picked point, or for Enter when the getter has a view from which
		  // the default direction can be read.
		  if (GetResult.Point != getCatenaryPoint.Result() && (GetResult.Nothing != getCatenaryPoint.Result() || null == getCatenaryPoint.View()))
		    return getCatenaryPoint.CommandResult();

		  // Enter makes gravity point down the active construction plane's Y axis. A picked point
		  // makes gravity the vector from the start point to that point.
		  if (GetResult.Nothing == getCatenaryPoint.Result())
		    xyzGravity = -getCatenaryPoint.View().ActiveViewport.ConstructionPlane().YAxis;
		  else
		    xyzGravity = getCatenaryPoint.Point() - pt0;

		  getCatenaryPoint.Gravity = xyzGravity;

		  // Builds a frame with Y opposite gravity and X as the start-to-end direction with its
		  // gravity component removed. Example: gravity (0,-1,0) and pt1-pt0 (4,-3,0) give Z =
		  // (0,0,4) and X = Y×Z = (4,0,0).
		  Vector3d xyzCatenaryY = -xyzGravity;
		  Vector3d xyzCatenaryX = pt1 - pt0;
		  Vector3d xyzCatenaryZ = Vector3d.CrossProduct(xyzCatenaryX, xyzCatenaryY);
		  xyzCatenaryX = Vector3d.CrossProduct(xyzCatenaryY, xyzCatenaryZ);

		  Plane pl = new Plane(pt0, xyzCatenaryX, xyzCatenaryY);

		  // uv_pt1 holds the end point in plane coordinates: horizontal distance in X, height
		  // relative to the start in Y. With the example above it is (4,-3).
		  Point2d uv_pt1 = Point2d.Origin;
		  double dU, dV;
		  if (pl.ClosestParameter(pt1, out dU, out dV))
		  {
		    uv_pt1.X = dU;
		    uv_pt1.Y = dV;
		  }
		  // This is the point at the start's height, twice as far along X as the end point. For
		  // uv_pt1 = (4,-3) it lies at plane coordinates (8,0).
		  Point3d ptApexMax = pl.PointAt(2.0 * uv_pt1.X, 0.0);

		  // Each pass first clears the default, constraints, construction points, accepted inputs,
		  // line drawing and base point. The mode can change inside this loop, so each mode below
		  // must set up only its own prompt. Modes 0 to 3 follow the order of sModeOptions.
		  for (; ; )
		  {
		    getCatenaryPoint.UpdateSettings(mode, bSmooth, pointcount);
		    getCatenaryPoint.ClearDefault();
		    getCatenaryPoint.ClearConstraints();
		    getCatenaryPoint.ClearConstructionPoints();
		    getCatenaryPoint.AcceptNothing(false);
		    getCatenaryPoint.AcceptNumber(false, false);
		    getCatenaryPoint.EnableDrawLineFromPoint(false);
		    getCatenaryPoint.SetBasePoint(Point3d.Unset, false);
		    if (0 == mode)
		    {
		      // The extra construction point and the Enter shortcut are offered only when the end
		      // point lies below the start along gravity.
		      if (uv_pt1.Y < 0.0)
		      {
		        getCatenaryPoint.AddConstructionPoint(ptApexMax);
		        getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Point on catenary. Press Enter to end at apex", 191));
		        getCatenaryPoint.AcceptNothing(true);
		      }
		      else
		      {
		        getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Point on catenary", 192));
		      }
		    }
		    else if (1 == mode)
		    {
		      getCatenaryPoint.DrawLineFromPoint(pt0, true);
		      getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Catenary length", 193));
		      getCatenaryPoint.AcceptNumber(true, false);
		      // A stored length becomes a default only when it is positive. The setting is read as
		      // RhinoMath.UnsetValue, which is negative, so the first run offers no default.
		      if (dLength > 0.0)
		      {
		        getCatenaryPoint.SetDefaultNumber(dLength);
		        getCatenaryPoint.AcceptNothing(true);
		      }
		    }
		    else if (2 == mode)
		    {
		      getCatenaryPoint.DrawLineFromPoint(pt0, false);
		      getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Catenary parameter", 194));
		      getCatenaryPoint.AcceptNumber(true, false);
		      if (dParameter > 0.0)
		      {
		        getCatenaryPoint.SetDefaultNumber(dParameter);
		        getCatenaryPoint.AcceptNothing(true);
		      }
		    }
		    else if (3 == mode)
		    {
		      // through apex point
		      getCatenaryPoint.SetCommandPrompt(Localization.LocalizeString("Catenary apex", 195));
		    }
		    getCatenaryPoint.Get();
		    if (getCatenaryPoint.Result() != GetResult.Option)
		      break;
		    if (opt_mode == getCatenaryPoint.Option().Index)
		      mode = getCatenaryPoint.Option().CurrentListOptionIndex;
		    else if (opt_draw_result == getCatenaryPoint.Option().Index)
		      bSmooth = blnDrawResult.CurrentValue;
		    else if (opt_pointcount == getCatenaryPoint.Option().Index)
		      pointcount = intPointCount.CurrentValue;
		    else if (opt_markapex == getCatenaryPoint.Option().Index)
		      bMarkApex = blnMarkApex.CurrentValue;
		  }
		  // Point, Number and Nothing are the only results the mode handling below uses. Anything
		  // else, such as a cancel, returns the getter's own command result.
		  if (GetResult.Point != getCatenaryPoint.Result() && GetResult.Number != getCatenaryPoint.Result() && GetResult.Nothing != getCatenaryPoint.Result())
		    return getCatenaryPoint.CommandResult();


		  Curve crv = null;
		  double approx = 0.0;
		  if (0 == mode)
		  {
		    double dLength0 = 0.0;
		    double dParameter0 = 0.0;
		    // Enter here is accepted only when the construction point was offered, and it uses
		    // that point. CatenaryFromPoints is tried with false first, and with true only if that
		    // returns null.
		    Point3d ptAlpha = (GetResult.Nothing == getCatenaryPoint.Result()) ? ptApexMax : getCatenaryPoint.Point();
		    crv = getCatenaryPoint.CatenaryFromPoints(ptAlpha, false, ref dLength0, ref dParameter0, ref apex_out, ref approx);
		    if (null == crv)
		      crv = getCatenaryPoint.CatenaryFromPoints(ptAlpha, true, ref dLength0, ref dParameter0, ref apex_out, ref approx);
		    if (null != crv)
		    {
		      dLength = dLength0;
		      dParameter = dParameter0;
		    }
		  }
		  else if (1 == mode)
		  {
		    bool bPositive = false;
		    double dParameter0 = 0.0;
		    // The length is a typed number, or the distance from the start to a picked point, or
		    // the stored length when Enter takes the default.
		    double length = (GetResult.Number == getCatenaryPoint.Result()) ? getCatenaryPoint.Number() : (GetResult.Point == getCatenaryPoint.Result()) ? getCatenaryPoint.Point().DistanceTo(pt0) : dLength;
		    // For a picked point, bPositive is true when the point lies against gravity from the
		    // start (negative dot product). Example: gravity (0,-1,0) and a point 2 units above
		    // gives -2, so true. A typed negative number is negated and also sets bPositive, so -5
		    // becomes length 5 with bPositive true.
		    if (GetResult.Point == getCatenaryPoint.Result())
		      bPositive = (xyzGravity*(getCatenaryPoint.Point() - pt0) < 0.0);
		    else if (length < 0.0)
		    {
		      length = -length;
		      bPositive = true;
		    }
		    crv = getCatenaryPoint.CatenaryFromLength(length, bPositive, ref dParameter0, ref apex_out, ref approx);
		    if (null != crv)
		    {
		      dLength = length;
		      dParameter = dParameter0;
		    }
		  }
		  else if (2 == mode)
		  {
		    // Get parameter
		    bool bPositive = false;
		    double dLength0 = 0.0;
		    // The same rules as the length mode, applied to the catenary parameter.
		    double parameter = (GetResult.Number == getCatenaryPoint.Result()) ? getCatenaryPoint.Number() : (GetResult.Point == getCatenaryPoint.Result()) ? getCatenaryPoint.Point().DistanceTo(pt0) : dParameter;
		    if (GetResult.Point == getCatenaryPoint.Result())
		      bPositive = (xyzGravity*(getCatenaryPoint.Point() - pt0) < 0.0);
		    else if (parameter < 0.0)
		    {
		      parameter = -parameter;
		      bPositive = true;
		    }
		    crv = getCatenaryPoint.CatenaryFromParameter(parameter, bPositive, ref dLength0, ref apex_out, ref approx);
		    if (null != crv)
		    {
		      dParameter = parameter;
		      dLength = dLength0;
		    }
		  }
		  else if (3 == mode)
		  {
		    // through apex point
		    double dLength0 = 0.0;
		    double dParameter0 = 0.0;
		    // Like the points mode: the false variant is tried first, then the true one if the
		    // first returns null.
		    crv = getCatenaryPoint.CatenaryFromApex(getCatenaryPoint.Point(), false, ref dLength0, ref dParameter0, ref apex_out, ref approx);
		    if (null == crv)
		      crv = getCatenaryPoint.CatenaryFromApex(getCatenaryPoint.Point(), true, ref dLength0, ref dParameter0, ref apex_out, ref approx);

		    if (null != crv)
		    {
		      dLength = dLength0;
		      dParameter = dParameter0;
		    }
		  }

		  if (null == crv)
		    return Rhino.Commands.Result.Failure;

		  curve_out = crv;
		  // A positive approx is reported as the tolerance reached; zero prints nothing.
		  if (approx > 0.0)
		    RhinoApp.WriteLine(Localization.LocalizeString("Approximate achieved tolerance = %g\n", 196), approx);

		  return Rhino.Commands.Result.Success;
		}

		protected override Result RunCommand(RhinoDoc doc, RunMode mode)
		{
			Result rc;

			// The options persist across runs in the plug-in settings. Parameter and length start
			// as RhinoMath.UnsetValue, so they are not offered as defaults.
			int catenary_mode = Settings.GetInteger("CatenaryMode", 0);
			bool smooth = Settings.GetBool("Smooth", true);
			int pointcount = Settings.GetInteger("PointCount", 20);
			double dParameter = Settings.GetDouble("Parameter", RhinoMath.UnsetValue);
			double dLength = Settings.GetDouble("Length", RhinoMath.UnsetValue);
			bool markapex = Settings.GetBool("MarkApex", false);
			Point3d apex = Point3d.Unset;
			Curve newPipe = null;

			rc = GetCatenary(ref catenary_mode, ref smooth, ref pointcount, ref dParameter, ref dLength, ref markapex, ref newPipe, ref apex);

			// The settings are saved whatever the result, so option changes made before a cancel
			// or failure are kept.
			Settings.SetInteger("CatenaryMode", catenary_mode);
			Settings.SetBool("Smooth", smooth);
			Settings.SetInteger("PointCount", pointcount);
			Settings.SetDouble("Parameter", dParameter);
			Settings.SetDouble("Length", dLength);
			Settings.SetBool("MarkApex", markapex);

			// Objects are added only on success. The curve must also be valid, and the apex is
			// added only when MarkApex is on and a valid apex was returned.
			if (rc == Result.Success)
			{
				if (newPipe != null && newPipe.IsValid)
					doc.Objects.AddCurve(newPipe);
				if (markapex && apex.IsValid)
					doc.Objects.AddPoint(apex);
			}
			doc.Views.Redraw();
			return rc;
		}
	}
}
