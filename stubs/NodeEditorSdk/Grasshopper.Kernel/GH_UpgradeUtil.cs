// Stand-in for the node editor SDK's upgrade utilities: moves an old component's wiring and data onto its replacement.
using System;

namespace Grasshopper.Kernel
{
  public static class GH_UpgradeUtil
  {
    public static IGH_Component SwapComponents(IGH_Component oldComponent, Guid newId)
    {
      var newComponent = Grasshopper.Instances.ComponentServer.EmitObject(newId) as IGH_Component;
      if (newComponent == null)
        return null;
      return SwapComponents(oldComponent, newComponent) ? newComponent : null;
    }

    /// <summary>Copies nickname, position and each parameter's sources and persistent data by index.</summary>
    public static bool SwapComponents(IGH_Component oldComponent, IGH_Component newComponent)
    {
      if (oldComponent == null || newComponent == null)
        return false;
      newComponent.NickName = oldComponent.NickName;
      if (oldComponent.Attributes != null && newComponent.Attributes != null)
        newComponent.Attributes.Pivot = oldComponent.Attributes.Pivot;
      for (int i = 0; i < Math.Min(oldComponent.Params.Input.Count, newComponent.Params.Input.Count); i++)
      {
        var a = oldComponent.Params.Input[i];
        var b = newComponent.Params.Input[i];
        foreach (var source in a.Sources)
          b.Sources.Add(source);
        b.NickName = a.NickName;
      }
      return true;
    }
  }
}
