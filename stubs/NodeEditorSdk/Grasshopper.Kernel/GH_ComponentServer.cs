// Stand-in for the node editor's component server: the libraries loaded and a proxy per component type.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
  public class GH_ComponentServer
  {
    readonly List<GH_AssemblyInfo> m_libraries = new List<GH_AssemblyInfo>();
    readonly List<IGH_ObjectProxy> m_proxies = new List<IGH_ObjectProxy>();

    public IList<GH_AssemblyInfo> Libraries => m_libraries.AsReadOnly();

    public List<IGH_ObjectProxy> ObjectProxies => m_proxies.ToList();

    readonly List<IGH_UpgradeObject> m_upgraders = new List<IGH_UpgradeObject>();

    /// <summary>The upgraders of the loaded libraries (each swaps an old object, by its guid, for a new one).</summary>
    public List<IGH_UpgradeObject> Upgraders => m_upgraders.ToList();

    /// <summary>
    /// Loads a component library: its assembly-info class (if any) and a proxy for each public, non-abstract
    /// document object type with a default constructor. A type whose constructor throws is reported and left
    /// out. False when the assembly holds neither.
    /// </summary>
    public bool LoadLibrary(Assembly assembly, IEnumerable<Type> types, Action<string> report)
    {
      if (m_libraries.Any(l => l.Assembly == assembly))
        return true;
      types = types.ToList();
      var infoType = types.FirstOrDefault(t => !t.IsAbstract && typeof(GH_AssemblyInfo).IsAssignableFrom(t));
      var objectTypes = types.Where(t => t.IsPublic && !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(IGH_DocumentObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null).ToList();
      if (infoType == null && objectTypes.Count == 0)
        return false;
      var info = infoType != null ? (GH_AssemblyInfo)Activator.CreateInstance(infoType) : new GH_AssemblyInfoStub();
      info.Assembly = assembly;
      m_libraries.Add(info);
      foreach (var type in types.Where(t => t.IsPublic && !t.IsAbstract && typeof(IGH_UpgradeObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
        m_upgraders.Add((IGH_UpgradeObject)Activator.CreateInstance(type));
      foreach (var type in objectTypes)
      {
        try
        {
          var prototype = (IGH_DocumentObject)Activator.CreateInstance(type);
          m_proxies.RemoveAll(p => p.Guid == prototype.ComponentGuid);
          m_proxies.Add(new GH_ObjectProxy(prototype, info));
        }
        catch (Exception e)
        {
          var inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
          report?.Invoke($"{type.FullName} could not be created: {inner.GetType().Name}: {inner.Message}");
        }
      }
      return true;
    }

    /// <summary>The proxy of a component by name or nickname (exact first, then ignoring case; a shown component before a hidden one of the same name), or by its id.</summary>
    public IGH_ObjectProxy FindObjectByName(string name) => FindObjectsByName(name).FirstOrDefault();

    /// <summary>Every proxy with this name or nickname: exact names, exact nicknames, then either ignoring case; shown objects before hidden ones. Failing that, the proxy whose id the text is.</summary>
    public List<IGH_ObjectProxy> FindObjectsByName(string name)
    {
      var ignoreCase = StringComparer.OrdinalIgnoreCase;
      var found = m_proxies.Where(p => ignoreCase.Equals(p.Name, name) || ignoreCase.Equals(p.NickName, name))
        .OrderBy(p => p.Name == name ? 0 : p.NickName == name ? 1 : 2)
        .ThenBy(p => p.Exposure == GH_Exposure.hidden)
        .ToList();
      if (found.Count == 0 && Guid.TryParse(name, out var id) && EmitObjectProxy(id) is IGH_ObjectProxy proxy)
        found.Add(proxy);
      return found;
    }

    public IGH_ObjectProxy EmitObjectProxy(Guid id) => m_proxies.FirstOrDefault(p => p.Guid == id);

    public IGH_DocumentObject EmitObject(Guid id) => EmitObjectProxy(id)?.CreateInstance();

    /// <summary>The icon of the object with that id; the editor's own objects' icons are not here: blank 24×24.</summary>
    public System.Drawing.Bitmap EmitObjectIcon(Guid id) => EmitObject(id)?.Icon_24x24 ?? new System.Drawing.Bitmap(24, 24);

    /// <summary>The library that holds the component type with this id; null when none does.</summary>
    public GH_AssemblyInfo FindAssemblyByObject(Guid id) => EmitObjectProxy(id)?.Library;
  }
}
