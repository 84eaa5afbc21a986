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

    /// <summary>Whether the plug-in has data of its own to save with the document.</summary>
    protected virtual bool ShouldCallWriteDocument(FileIO.FileWriteOptions options) => false;

    protected virtual void WriteDocument(RhinoDoc doc, FileIO.BinaryArchiveWriter archive, FileIO.FileWriteOptions options) { }

    protected virtual void ReadDocument(RhinoDoc doc, FileIO.BinaryArchiveReader archive, FileIO.FileReadOptions options) { }

    internal bool CallShouldWriteDocument(FileIO.FileWriteOptions options) => ShouldCallWriteDocument(options);

    internal void CallWriteDocument(RhinoDoc doc, FileIO.BinaryArchiveWriter archive, FileIO.FileWriteOptions options) => WriteDocument(doc, archive, options);

    internal void CallReadDocument(RhinoDoc doc, FileIO.BinaryArchiveReader archive, FileIO.FileReadOptions options) => ReadDocument(doc, archive, options);
  }
}
