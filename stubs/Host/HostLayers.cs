// The host's layer command (as the host's -Layer): New adds a layer, Current makes one the current layer, On/Off show
// and hide one, Lock/Unlock lock and unlock one, Color gives one a colour (r,g,b), List prints the layers with their
// state. The current layer cannot be turned off or locked.
using System;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Host
{
  public class LayerCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Layer";

    static readonly string[] g_actions = { "New", "Current", "On", "Off", "Lock", "Unlock", "Color", "List" };

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var answer = RhinoApp.ReadAnswer($"Layer ( {string.Join(" ", g_actions)} )");
      var action = g_actions.FirstOrDefault(a => a.Equals(answer, StringComparison.OrdinalIgnoreCase));
      if (action == null)
        return Result.Cancel;
      if (action == "List")
      {
        foreach (var l in doc.Layers)
          RhinoApp.WriteLine($"{l.FullPath}{(l.Index == doc.Layers.CurrentLayerIndex ? " (current)" : "")}: {(l.IsVisible ? "on" : "off")}, {(l.IsLocked ? "locked" : "unlocked")}, {l.Color.R},{l.Color.G},{l.Color.B}");
        return Result.Success;
      }
      var name = RhinoApp.ReadAnswer("Name of layer");
      if (string.IsNullOrWhiteSpace(name) || name.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      var index = doc.Layers.FindByFullPath(name, -1);
      if (action == "New")
      {
        if (index >= 0 || !Layer.IsValidName(name))
        {
          RhinoApp.WriteLine(index >= 0 ? $"A layer \"{name}\" exists." : $"\"{name}\" is no valid layer name.");
          return Result.Failure;
        }
        doc.Layers.Add(new Layer { Name = name });
        return Result.Success;
      }
      var layer = doc.Layers.FindIndex(index);
      if (layer == null)
      {
        RhinoApp.WriteLine($"No layer \"{name}\".");
        return Result.Failure;
      }
      var current = index == doc.Layers.CurrentLayerIndex;
      if (current && (action == "Off" || action == "Lock"))
      {
        RhinoApp.WriteLine("The current layer cannot be turned off or locked.");
        return Result.Failure;
      }
      switch (action)
      {
        case "Current":
          layer.IsVisible = true;
          layer.IsLocked = false;
          doc.Layers.CurrentLayerIndex = index;
          break;
        case "On":
        case "Off":
          layer.IsVisible = action == "On";
          break;
        case "Lock":
        case "Unlock":
          layer.IsLocked = action == "Lock";
          break;
        case "Color":
          var rgb = (RhinoApp.ReadAnswer("Color (red,green,blue)") ?? "").Split(',').Select(p => int.TryParse(p.Trim(), out var v) && v >= 0 && v <= 255 ? v : -1).ToArray();
          if (rgb.Length != 3 || rgb.Any(v => v < 0))
          {
            RhinoApp.WriteLine("A colour is red,green,blue (0 to 255).");
            return Result.Failure;
          }
          layer.Color = Color.FromArgb(rgb[0], rgb[1], rgb[2]);
          break;
      }
      return Result.Success;
    }
  }
}
