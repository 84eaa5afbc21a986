// Stand-in for the host SDK's command base; the host registers each command class by its English name.
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
  public abstract class Command
  {
    /// <summary>The commands the host registered, by English name.</summary>
    internal static readonly SortedDictionary<string, Command> Registered = new SortedDictionary<string, Command>(StringComparer.OrdinalIgnoreCase);

    protected Command() { }

    public abstract string EnglishName { get; }

    public virtual string LocalName => EnglishName;

    public Guid Id => GetType().GUID;

    public PlugIns.PlugIn PlugIn { get; internal set; }

    PersistentSettings m_settings;

    /// <summary>The command's settings, kept in its plug-in's settings.</summary>
    public PersistentSettings Settings => PlugIn?.Settings.Child(EnglishName) ?? (m_settings ?? (m_settings = new PersistentSettings()));

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    internal Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);

    public static bool IsCommand(string name) => Registered.ContainsKey(name);
  }
}
