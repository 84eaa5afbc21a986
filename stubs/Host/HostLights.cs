// The host's other light commands the Lights panel's Add menu runs (PointLight is with the host's commands): each asks
// where the light stands, then where it shines (spot, directional) or its edges (linear, rectangular), and adds it to
// the document's light table.
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;

namespace Host
{
  public abstract class LightCommand : Command
  {
    protected abstract LightStyle Style { get; }

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var location = HostCommands.AskPoint("Light location");
      if (location == null)
        return Result.Cancel;
      var light = new Light { LightStyle = Style, Location = location.Value };
      if (Style == LightStyle.WorldSpot || Style == LightStyle.WorldDirectional)
      {
        var target = HostCommands.AskPoint("Light target");
        if (target == null)
          return Result.Cancel;
        light.Direction = target.Value - location.Value;
      }
      else
      {
        var end = HostCommands.AskPoint(Style == LightStyle.WorldLinear ? "End of light" : "Length corner of light");
        if (end == null)
          return Result.Cancel;
        light.Length = end.Value - location.Value;
        if (Style == LightStyle.WorldRectangular)
        {
          var corner = HostCommands.AskPoint("Width corner of light");
          if (corner == null)
            return Result.Cancel;
          light.Width = corner.Value - location.Value;
          light.Direction = Vector3d.CrossProduct(light.Length, light.Width);
        }
        else
          light.Direction = light.Length;
      }
      if (light.Direction.IsZero)
      {
        RhinoApp.WriteLine("The light shines nowhere: its target is where it stands.");
        return Result.Failure;
      }
      return doc.Lights.Add(light) < 0 ? Result.Failure : Result.Success;
    }
  }

  public class SpotLightCommand : LightCommand
  {
    public override string EnglishName => "SpotLight";
    protected override LightStyle Style => LightStyle.WorldSpot;
  }

  public class DirectionalLightCommand : LightCommand
  {
    public override string EnglishName => "DirectionalLight";
    protected override LightStyle Style => LightStyle.WorldDirectional;
  }

  public class LinearLightCommand : LightCommand
  {
    public override string EnglishName => "LinearLight";
    protected override LightStyle Style => LightStyle.WorldLinear;
  }

  public class RectangularLightCommand : LightCommand
  {
    public override string EnglishName => "RectangularLight";
    protected override LightStyle Style => LightStyle.WorldRectangular;
  }
}
