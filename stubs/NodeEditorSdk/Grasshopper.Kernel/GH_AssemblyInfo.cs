// Stand-in for the node editor's component library description; a library without one is described by its
// assembly's own name and version.
using System;
using System.Drawing;
using System.Reflection;

namespace Grasshopper.Kernel
{
  public abstract class GH_AssemblyInfo
  {
    public virtual string Name => Assembly?.GetName().Name ?? GetType().Assembly.GetName().Name;
    public virtual Bitmap Icon => null;
    public virtual string Description => string.Empty;
    public virtual Guid Id => (Assembly ?? GetType().Assembly).ManifestModule.ModuleVersionId;
    public virtual string AuthorName => string.Empty;
    public virtual string AuthorContact => string.Empty;
    public virtual GH_LibraryLicense License => GH_LibraryLicense.unset;
    public virtual string Version => (Assembly ?? GetType().Assembly).GetName().Version?.ToString() ?? string.Empty;
    public virtual string AssemblyVersion => (Assembly ?? GetType().Assembly).GetName().Version?.ToString() ?? string.Empty;

    /// <summary>The library's assembly (set by the component server when it loads the library).</summary>
    public Assembly Assembly { get; internal set; }

    public string Location => Assembly?.Location ?? GetType().Assembly.Location;

    /// <summary>Whether the library ships with the editor itself (the stand-in's own parameters).</summary>
    public bool IsCoreLibrary => Assembly == typeof(GH_AssemblyInfo).Assembly;
  }
}
