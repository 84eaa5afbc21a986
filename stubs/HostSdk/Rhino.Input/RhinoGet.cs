// Stand-in for the host SDK's one-call prompts, made of the prompt classes; a string or a file name is read from
// the command line.
using System;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input.Custom;

namespace Rhino.Input
{
  public static class RhinoGet
  {
    public static Result GetOneObject(string prompt, bool acceptNothing, ObjectType filter, out ObjRef rhObject)
    {
      rhObject = null;
      using (var go = new GetObject())
      {
        go.SetCommandPrompt(prompt);
        go.AcceptNothing(acceptNothing);
        go.GeometryFilter = filter;
        if (go.Get() != GetResult.Object)
          return go.Result() == GetResult.Nothing ? Result.Nothing : go.CommandResult();
        rhObject = go.Object(0);
        return Result.Success;
      }
    }

    /// <summary>A yes/no answer: the off or on word (or the prompt's option of that name); an empty answer keeps the value when acceptNothing.</summary>
    public static Result GetBool(string prompt, bool acceptNothing, string offPrompt, string onPrompt, ref bool boolValue)
    {
      while (true)
      {
        var answer = RhinoApp.ReadAnswer($"{prompt} <{(boolValue ? onPrompt : offPrompt)}> ( {offPrompt} {onPrompt} )");
        if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
          return Result.Cancel;
        if (answer.Length == 0)
          return acceptNothing ? Result.Nothing : Result.Cancel;
        if (answer.Equals(offPrompt, StringComparison.OrdinalIgnoreCase) || answer.Equals(onPrompt, StringComparison.OrdinalIgnoreCase))
        {
          boolValue = answer.Equals(onPrompt, StringComparison.OrdinalIgnoreCase);
          return Result.Success;
        }
        RhinoApp.WriteLine($"\"{answer}\" is neither {offPrompt} nor {onPrompt}.");
      }
    }

    /// <summary>False: no point prompt is waiting when a caller asks (prompts here read their answer at once).</summary>
    public static bool InGetPoint(RhinoDoc doc) => false;

    /// <summary>False: no prompt is waiting when a caller asks (prompts here read their answer at once).</summary>
    public static bool InGet(RhinoDoc doc) => false;

    public static bool InGetObject(RhinoDoc doc) => false;

    /// <summary>The text as an option name (letters, digits and underscores, starting with a letter); null when none is left.</summary>
    public static string StringToCommandOptionName(string stringToConvert)
    {
      var name = new string((stringToConvert ?? "").Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
      return name.Length > 0 && char.IsLetter(name[0]) ? name : null;
    }

    /// <summary>A line of text; an empty answer is taken only when acceptNothing (keeping the default), Cancel or the end of input cancels.</summary>
    public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(outputString) ? prompt : $"{prompt} <{outputString}>");
      if (answer == null || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      if (answer.Length == 0)
        return acceptNothing ? Result.Nothing : Result.Cancel;
      outputString = answer;
      return Result.Success;
    }

    /// <summary>A view, typed by its title (an empty answer takes the active view); a title of no view is asked again; Cancel cancels.</summary>
    public static Result GetView(string commandPrompt, out Display.RhinoView view)
    {
      view = null;
      var doc = RhinoDoc.ActiveDoc;
      while (true)
      {
        var answer = RhinoApp.ReadAnswer($"{commandPrompt} <{doc?.Views.ActiveView?.ActiveViewport.Name}>");
        if (answer == null || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase))
          return Result.Cancel;
        view = answer.Length == 0 ? doc?.Views.ActiveView : doc?.Views.Find(answer, false);
        if (view != null)
          return Result.Success;
        RhinoApp.WriteLine($"\"{answer}\" is no view.");
      }
    }

    /// <summary>A colour, typed as r,g,b or a colour's name; an empty answer keeps the given one when acceptNothing; Cancel cancels.</summary>
    public static Result GetColor(string prompt, bool acceptNothing, ref System.Drawing.Color color)
    {
      var option = new Custom.OptionColor(color);
      for (;;)
      {
        var answer = RhinoApp.ReadAnswer($"{prompt} <{option}>");
        if (answer == null || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase))
          return Result.Cancel;
        if (answer.Length == 0)
          return acceptNothing ? Result.Nothing : Result.Cancel;
        if (option.TrySet(answer))
        {
          color = option.CurrentValue;
          return Result.Success;
        }
        RhinoApp.WriteLine($"\"{answer}\" is no colour.");
      }
    }

    /// <summary>A whole number; an empty answer keeps the given one when acceptNothing.</summary>
    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber) => GetInteger(prompt, acceptNothing, ref outputNumber, int.MinValue, int.MaxValue);

    /// <summary>A whole number within the limits; an empty answer keeps the given one when acceptNothing.</summary>
    public static Result GetInteger(string prompt, bool acceptNothing, ref int outputNumber, int lowerLimit, int upperLimit)
    {
      using (var gi = new GetInteger())
      {
        gi.SetLowerLimit(lowerLimit, false);
        gi.SetUpperLimit(upperLimit, false);
        gi.SetCommandPrompt(prompt);
        gi.AcceptNothing(acceptNothing);
        if (gi.Get() != GetResult.Number)
          return gi.Result() == GetResult.Nothing ? Result.Nothing : gi.CommandResult();
        outputNumber = gi.Number();
        return Result.Success;
      }
    }

    /// <summary>The kinds of image file a save dialog offers.</summary>
    [Flags]
    public enum BitmapFileTypes
    {
      bmp = 1,
      jpg = 2,
      pcx = 4,
      png = 8,
      tif = 16,
      tga = 32
    }

    /// <summary>An image file's name, read from the command line as other file names are.</summary>
    public static string GetFileName(GetFileNameMode mode, string defaultName, string title, object parent, BitmapFileTypes fileTypes) =>
      GetFileName(mode, defaultName, title, parent);

    /// <summary>The full path of the name typed, as a file dialog hands it back; null when the answer is empty or cancels.</summary>
    public static string GetFileName(GetFileNameMode mode, string defaultName, string title, object parent)
    {
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(defaultName) ? title : $"{title} <{defaultName}>");
      return string.IsNullOrEmpty(answer) || answer.Equals("Cancel", System.StringComparison.OrdinalIgnoreCase) ? null : System.IO.Path.GetFullPath(answer);
    }
      /// <summary>
    /// Two corners of a rectangle parallel to the world XY plane (at the first corner's height), with XCount and
    /// YCount options whose values stay at least the given minimums; the corners come counter-clockwise from the first.
    /// A second corner that makes no rectangle (same x or y) is asked again.
    /// </summary>
    public static Result GetRectangleWithCounts(int minimumXCount, ref int xCount, int minimumYCount, ref int yCount, out Geometry.Point3d[] corners)
    {
      corners = null;
      var counts = new[] { new OptionInteger(xCount, minimumXCount, int.MaxValue), new OptionInteger(yCount, minimumYCount, int.MaxValue) };
      var rc = GetCorner("First corner of rectangle", counts, out var first);
      if (rc == Result.Success)
      {
        while ((rc = GetCorner("Other corner", counts, out var other)) == Result.Success)
        {
          if (other.X != first.X && other.Y != first.Y)
          {
            corners = new[] { first, new Geometry.Point3d(other.X, first.Y, first.Z), new Geometry.Point3d(other.X, other.Y, first.Z), new Geometry.Point3d(first.X, other.Y, first.Z) };
            break;
          }
          RhinoApp.WriteLine("The corners make no rectangle.");
        }
      }
      xCount = counts[0].CurrentValue;
      yCount = counts[1].CurrentValue;
      return rc;
    }

    /// <summary>A rectangle as GetRectangleWithCounts, then its height (a non-zero number): the box's 8 corners, bottom then top.</summary>
    public static Result GetBoxWithCounts(int minimumXCount, ref int xCount, int minimumYCount, ref int yCount, int minimumZCount, ref int zCount, out Geometry.Point3d[] corners)
    {
      corners = null;
      var rc = GetRectangleWithCounts(minimumXCount, ref xCount, minimumYCount, ref yCount, out var bottom);
      if (rc != Result.Success)
        return rc;
      var zOption = new OptionInteger(zCount, minimumZCount, int.MaxValue);
      using (var gn = new GetNumber())
      {
        gn.SetCommandPrompt("Height");
        gn.AddOptionInteger("ZCount", ref zOption);
        while (true)
        {
          var got = gn.Get();
          if (got == GetResult.Option)
            continue;
          if (got != GetResult.Number)
            return gn.CommandResult();
          if (gn.Number() != 0)
            break;
          RhinoApp.WriteLine("The height must not be zero.");
        }
        zCount = zOption.CurrentValue;
        var up = new Geometry.Vector3d(0, 0, gn.Number());
        corners = new[] { bottom[0], bottom[1], bottom[2], bottom[3], bottom[0] + up, bottom[1] + up, bottom[2] + up, bottom[3] + up };
        return Result.Success;
      }
    }

    /// <summary>The vector turned about the world z axis; no turn gives it back exactly.</summary>
    static Geometry.Vector3d Rotated(Geometry.Vector3d v, double angle) =>
      angle == 0 ? v : new Geometry.Vector3d(v.X * Math.Cos(angle) - v.Y * Math.Sin(angle), v.X * Math.Sin(angle) + v.Y * Math.Cos(angle), v.Z);

    static Result GetCorner(string prompt, OptionInteger[] counts, out Geometry.Point3d corner)
    {
      corner = Geometry.Point3d.Unset;
      using (var gp = new GetPoint())
      {
        gp.SetCommandPrompt(prompt);
        gp.AddOptionInteger("XCount", ref counts[0]);
        gp.AddOptionInteger("YCount", ref counts[1]);
        GetResult got;
        while ((got = gp.Get()) == GetResult.Option) { }
        if (got != GetResult.Point)
          return gp.CommandResult();
        corner = gp.Point();
        return Result.Success;
      }
    }

    /// <summary>A point typed as x,y,z; an empty answer is taken only when acceptNothing.</summary>
    public static Result GetPoint(string prompt, bool acceptNothing, out Geometry.Point3d point)
    {
      point = Geometry.Point3d.Unset;
      using (var gp = new GetPoint())
      {
        gp.SetCommandPrompt(prompt);
        gp.AcceptNothing(acceptNothing);
        if (gp.Get() != GetResult.Point)
          return gp.Result() == GetResult.Nothing ? Result.Nothing : gp.CommandResult();
        point = gp.Point();
        return Result.Success;
      }
    }

    /// <summary>A plane from three points typed: its origin, a point on its X axis and one towards its Y axis; points on one line fail.</summary>
    public static Result GetPlane(out Geometry.Plane plane)
    {
      plane = Geometry.Plane.Unset;
      var rc = GetPoint("Plane origin", false, out var origin);
      if (rc != Result.Success)
        return rc;
      rc = GetPoint("X axis direction", false, out var xPoint);
      if (rc != Result.Success)
        return rc;
      rc = GetPoint("Y axis direction", false, out var yPoint);
      if (rc != Result.Success)
        return rc;
      plane = new Geometry.Plane(origin, xPoint, yPoint);
      return plane.IsValid ? Result.Success : Result.Failure;
    }

    /// <summary>The part of the capture's view to print, picked as two corners: the capture's own copy of the viewport
    /// is zoomed to show that window (the document's view is left as it is); a window of no area fails.</summary>
    public static Result GetPrintWindow(ref Display.ViewCaptureSettings settings)
    {
      if (settings?.Viewport == null)
        return Result.Failure;
      var rc = GetPoint("First corner of print window", false, out var first);
      if (rc != Result.Success)
        return rc;
      rc = GetPoint("Other corner of print window", false, out var second);
      if (rc != Result.Success)
        return rc;
      var toScreen = settings.Viewport.GetTransform(DocObjects.CoordinateSystem.World, DocObjects.CoordinateSystem.Screen);
      Geometry.Point3d a = toScreen * first, b = toScreen * second;
      if (Math.Abs(a.X - b.X) < 1 || Math.Abs(a.Y - b.Y) < 1)
      {
        RhinoApp.WriteLine("The print window has no area.");
        return Result.Failure;
      }
      settings.Viewport.ZoomBoundingBox(new Geometry.BoundingBox(new[] { first, second }));
      settings.SetModelScaleToFit(true);
      return Result.Success;
    }

    /// <summary>Objects picked by their numbers in the host's List.</summary>
    public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
    {
      rhObjects = null;
      using (var go = new GetObject())
      {
        go.SetCommandPrompt(prompt);
        go.AcceptNothing(acceptNothing);
        go.GeometryFilter = filter;
        if (go.GetMultiple(1, 0) != GetResult.Object)
          return go.Result() == GetResult.Nothing ? Result.Nothing : go.CommandResult();
        rhObjects = go.Objects();
        return Result.Success;
      }
    }

    /// <summary>
    /// A regular polygon parallel to the world XY plane: its centre (options NumSides and Inscribed), then a corner
    /// (inscribed) or an edge's midpoint (circumscribed) as a point, or the radius as a number (the first corner or
    /// midpoint then lies along the world x axis). The polyline is closed: its last point repeats the first.
    /// </summary>
    public static Result GetPolygon(ref int numberSides, ref bool inscribed, out Geometry.Polyline polyline)
    {
      polyline = null;
      var sides = new OptionInteger(numberSides, 3, int.MaxValue);
      var mode = new OptionToggle(inscribed, "Circumscribed", "Inscribed");
      using (var gp = new GetPoint())
      {
        GetResult got;
        while (true)
        {
          gp.SetCommandPrompt(mode.CurrentValue ? "Center of inscribed polygon" : "Center of circumscribed polygon");
          gp.ClearCommandOptions();
          gp.AddOptionInteger("NumSides", ref sides);
          gp.AddOptionToggle("Inscribed", ref mode);
          if ((got = gp.Get()) != GetResult.Option)
            break;
        }
        numberSides = sides.CurrentValue;
        inscribed = mode.CurrentValue;
        if (got != GetResult.Point)
          return gp.CommandResult();
        var center = gp.Point();
        gp.ClearCommandOptions();
        gp.SetCommandPrompt(inscribed ? "Corner of polygon (or radius)" : "Midpoint of edge (or radius)");
        gp.AcceptNumber(true, false);
        Geometry.Vector3d toFirst;
        while (true)
        {
          got = gp.Get();
          if (got == GetResult.Number && gp.Number() > 0)
            toFirst = new Geometry.Vector3d(gp.Number(), 0, 0);
          else if (got == GetResult.Point)
            toFirst = new Geometry.Vector3d(gp.Point().X - center.X, gp.Point().Y - center.Y, 0);
          else if (got == GetResult.Number)
            continue;
          else
            return gp.CommandResult();
          if (toFirst.Length > 0)
            break;
          RhinoApp.WriteLine("The polygon's radius must be above zero.");
        }
        var n = numberSides;
        if (!inscribed)
        {
          // The point given is an edge's midpoint: the corners lie half a step to either side, farther out.
          toFirst = Rotated(toFirst, -Math.PI / n) / Math.Cos(Math.PI / n);
        }
        polyline = new Geometry.Polyline();
        for (int i = 0; i <= n; i++)
          polyline.Add(center + Rotated(toFirst, 2 * Math.PI * (i % n) / n));
        return Result.Success;
      }
    }
  }
}
