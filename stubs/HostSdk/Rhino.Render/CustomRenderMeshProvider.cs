// Stand-in for the host SDK's custom render mesh providers: registration records the provider classes an
// assembly declares; this host renders nothing, so none is ever asked for meshes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Rhino.Render
{
  public abstract class CustomRenderMeshProvider
  {
    internal static readonly List<(Type Type, Guid PlugInId)> Registered = new List<(Type, Guid)>();

    /// <summary>Registers the non-abstract provider classes of assembly for the plug-in pluginId.</summary>
    public static void RegisterProviders(Assembly assembly, Guid pluginId)
    {
      Type[] types;
      try { types = assembly.GetTypes(); }
      catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
      foreach (var type in types.Where(t => !t.IsAbstract && typeof(CustomRenderMeshProvider).IsAssignableFrom(t)))
        Registered.Add((type, pluginId));
    }
  }
}
