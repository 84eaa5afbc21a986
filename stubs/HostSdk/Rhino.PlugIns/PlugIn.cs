// Stand-in for the host SDK's plug-in base: the host creates each plug-in class once and calls its load hook.
using System;
using System.Collections.Generic;

namespace Rhino.PlugIns
{
  public abstract class PlugIn
  {
    internal static readonly List<PlugIn> Loaded = new List<PlugIn>();

    protected PlugIn() { }

    public Guid Id => GetType().GUID;

    public string Name => GetType().Assembly.GetName().Name;

    public PersistentSettings Settings { get; } = new PersistentSettings();

    protected virtual LoadReturnCode OnLoad(ref string errorMessage) => LoadReturnCode.Success;

    internal LoadReturnCode Load(ref string errorMessage) => OnLoad(ref errorMessage);

    protected virtual void OnShutdown() { }

    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;

    /// <summary>The object the plug-in offers to scripts; null when it offers none.</summary>
    public virtual object GetPlugInObject() => null;

    protected virtual void ResetMessageBoxes() { }

    internal void ResetMessages() => ResetMessageBoxes();
  }
}
