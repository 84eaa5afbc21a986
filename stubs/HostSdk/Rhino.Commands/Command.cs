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

    public virtual Guid Id => GetType().GUID;

    public PlugIns.PlugIn PlugIn { get; internal set; }

    PersistentSettings m_settings;

    /// <summary>The command's settings, kept in its plug-in's settings.</summary>
    public PersistentSettings Settings => PlugIn?.Settings.Child(EnglishName) ?? (m_settings ?? (m_settings = new PersistentSettings()));

    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);

    /// <summary>Updates what a history record made when its input changed; this host replays no history.</summary>
    protected virtual bool ReplayHistory(DocObjects.ReplayHistoryData replayData) => false;

    internal virtual Result Run(RhinoDoc doc, RunMode mode) => RunCommand(doc, mode);

    public static bool IsCommand(string name) => Registered.ContainsKey(name);

    /// <summary>Shows the command's help; this host has no help to show.</summary>
    public static void DisplayHelp(Guid commandId) { }

    /// <summary>The id of the last command that ran; empty before any has.</summary>
    public static Guid LastCommandId { get; private set; }

    /// <summary>The English name of the registered command with that id; null when there is none.</summary>
    public static string LookupCommandName(Guid commandId, bool englishName) =>
      System.Linq.Enumerable.FirstOrDefault(Registered.Values, c => c.Id == commandId)?.EnglishName;

    /// <summary>A name the command line can run: a letter, then letters, digits or underscores.</summary>
    public static bool IsValidCommandName(string name) =>
      !string.IsNullOrEmpty(name) && char.IsLetter(name[0]) && System.Linq.Enumerable.All(name, c => char.IsLetterOrDigit(c) || c == '_');

    /// <summary>The ids of the running commands, the first started first.</summary>
    internal static readonly List<Guid> Stack = new List<Guid>();

    public static Guid[] GetCommandStack() => Stack.ToArray();

    public static bool InCommand() => Stack.Count > 0;

    public static event EventHandler<CommandEventArgs> BeginCommand;
    public static event EventHandler<CommandEventArgs> EndCommand;
    public static event EventHandler<UndoRedoEventArgs> UndoRedo;

    /// <summary>Runs the command as the host does: on the command stack, between its begin and end events.</summary>
    internal Result RunOnStack(RhinoDoc doc, RunMode mode)
    {
      // The outermost command keeps an undo record of what it changes, unless its style says it is not undoable.
      var style = (CommandStyleAttribute)Attribute.GetCustomAttribute(GetType(), typeof(CommandStyleAttribute));
      var undo = Stack.Count == 0 && doc != null && (style == null || (style.Styles & Style.NotUndoable) == 0) ? doc.BeginUndoRecord(EnglishName) : 0;
      Stack.Add(Id);
      var result = Result.Failure;
      try
      {
        BeginCommand?.Invoke(this, new CommandEventArgs(this, doc, result));
        result = Run(doc, mode);
      }
      finally
      {
        EndCommand?.Invoke(this, new CommandEventArgs(this, doc, result));
        Stack.RemoveAt(Stack.Count - 1);
        LastCommandId = Id;
        doc?.EndUndoRecord(undo);
      }
      return result;
    }

    internal static void OnUndoRedo(UndoRedoEventArgs e) => UndoRedo?.Invoke(null, e);
  }
}
