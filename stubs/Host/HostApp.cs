// The host program: does the host application's part and no more. It loads the parts from its own folder,
// creates each plug-in once, calls its load hook, registers every command by English name and every file
// plug-in's types, then runs command lines read from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace Host
{
  public static class HostApp
  {
    static bool g_loaded;
    static readonly List<string> g_skipped = new List<string> { "HostSdk", "NodeEditorSdk", "EtoHeadless", "Eto", "Host" };
    static readonly string[] g_sdks = { "HostSdk", "NodeEditorSdk" };

    /// <summary>File import and export types by extension (lower case, no dot).</summary>
    internal static readonly Dictionary<string, (FileImportPlugIn PlugIn, int Index, string Description)> Importers = new Dictionary<string, (FileImportPlugIn, int, string)>();
    internal static readonly Dictionary<string, (FileExportPlugIn PlugIn, int Index, string Description)> Exporters = new Dictionary<string, (FileExportPlugIn, int, string)>();

    /// <summary>Set when the host exits: the threads that threw, held in the report of their exception, end it.</summary>
    static readonly System.Threading.ManualResetEvent g_exiting = new System.Threading.ManualResetEvent(false);
    static int g_threw;

    public static int Main(string[] args)
    {
      // A part's thread that throws is reported and the host goes on: the runtime ends the process once the report
      // returns, so the thread stays in it until the host exits (an exception of the command line's own thread ends it).
      var main = System.Threading.Thread.CurrentThread;
      AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
      {
        RhinoApp.WriteLine($"Unhandled exception in a thread: {e.ExceptionObject.GetType().FullName}: {(e.ExceptionObject as Exception)?.Message}");
        if (System.Threading.Thread.CurrentThread == main)
          return;
        System.Threading.Interlocked.Increment(ref g_threw);
        g_exiting.WaitOne();
        Environment.Exit(0);
      };
      Load(Console.Out);
      Run(Console.In, Console.Out);
      RhinoApp.OnClosing();
      // The host closes: each plug-in's shutdown hook, as the host calls them; an error is reported.
      foreach (var plugIn in PlugIn.Loaded)
      {
        try { plugIn.Shutdown(); }
        catch (Exception e)
        {
          RhinoApp.WriteLine($"{plugIn.Name} failed to shut down: {e.GetType().FullName}: {e.Message}");
          if (Environment.GetEnvironmentVariable("HOST_TRACE") != null)
            RhinoApp.WriteLine(e.ToString());
        }
      }
      g_exiting.Set();
      if (System.Threading.Volatile.Read(ref g_threw) > 0)
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
      return 0;
    }

    /// <summary>Loads every part assembly in the host's folder, once.</summary>
    public static void Load(TextWriter output)
    {
      RhinoApp.Out = output;
      if (g_loaded)
        return;
      g_loaded = true;
      EtoHeadless.HeadlessPlatform.Start();
      EtoHeadless.HeadlessPlatform.ModalLoop = HostDialogs.ModalLoop;
      // An Eto file or folder dialog reads its name on the command line (Cancel or an empty answer cancels it).
      EtoHeadless.HeadlessPlatform.AskFileName = title =>
      {
        var answer = RhinoApp.ReadAnswer(title);
        return answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase) ? null : answer.Trim('"');
      };
      EtoHeadless.HeadlessPlatform.ShowMessage = (caption, text) => RhinoApp.WriteLine(string.IsNullOrEmpty(caption) ? text : $"[{caption}] {text}");
      RhinoApp.Revision = typeof(HostApp).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "VersionControlRevision")?.Value ?? "";
      // The host's own panels.
      Rhino.UI.Panels.RegisterPanel(null, typeof(Rhino.UI.DialogPanels.TutorialsPanel), "Tutorials", null);
      Rhino.UI.Panels.Show = PanelsCommand.Show;
      RhinoDoc.ActiveDoc = new RhinoDoc();
      RhinoApp.Execute = Execute;
      var folder = AppDomain.CurrentDomain.BaseDirectory;
      var parts = new List<Assembly> { typeof(HostApp).Assembly };
      foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
      {
        var assembly = Assembly.LoadFrom(file);
        if (assembly.GetReferencedAssemblies().Any(a => g_sdks.Contains(a.Name)) && !g_skipped.Contains(assembly.GetName().Name))
          parts.Add(assembly);
      }
      foreach (var assembly in parts)
        LoadPart(assembly);
      HostLicense.Load(parts.SelectMany(LoadableTypes));
      RhinoApp.OnInitialized();
      WindowsForms.Start();
      NativeToolBars.Start();
    }

    /// <summary>The types of a part that load here.</summary>
    static Type[] LoadableTypes(Assembly assembly)
    {
      Type[] types;
      try { types = assembly.GetTypes(); }
      catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
      return types.Where(Loads).ToArray();
    }

    static void LoadPart(Assembly assembly)
    {
      var types = LoadableTypes(assembly);
      PlugIn plugIn = null;
      foreach (var type in types.Where(t => !t.IsAbstract && typeof(PlugIn).IsAssignableFrom(t)))
      {
        plugIn = (PlugIn)Activator.CreateInstance(type, true);
        var message = "";
        if (plugIn.Load(ref message) == LoadReturnCode.Success)
        {
          PlugIn.Loaded.Add(plugIn);
          RegisterFileTypes(plugIn);
        }
        else
          RhinoApp.WriteLine($"Unable to load {type.Name}: {message}");
      }
      foreach (var type in types.Where(t => !t.IsAbstract && typeof(Command).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
      {
        var command = (Command)Activator.CreateInstance(type);
        command.PlugIn = plugIn;
        Command.Registered[command.EnglishName] = command;
      }
      Grasshopper.Instances.ComponentServer.LoadLibrary(assembly, types, RhinoApp.WriteLine);
    }

    /// <summary>False for a type whose base or fields need an assembly this host lacks (WPF under Mono).</summary>
    static bool Loads(Type type)
    {
      try
      {
        typeof(PlugIn).IsAssignableFrom(type);
        return true;
      }
      catch (TypeLoadException)
      {
        return false;
      }
    }

    static void RegisterFileTypes(PlugIn plugIn)
    {
      var types = (plugIn as FileImportPlugIn)?.FileTypes(new Rhino.FileIO.FileReadOptions()) ?? (plugIn as FileExportPlugIn)?.FileTypes(new Rhino.FileIO.FileWriteOptions());
      if (types == null)
        return;
      for (int i = 0; i < types.Types.Count; i++)
        foreach (var extension in types.Types[i].Extensions)
        {
          var key = extension.TrimStart('.', '*').ToLowerInvariant();
          if (plugIn is FileImportPlugIn importer)
            Importers[key] = (importer, i, types.Types[i].Description);
          else
            Exporters[key] = ((FileExportPlugIn)plugIn, i, types.Types[i].Description);
        }
    }

    /// <summary>The command line thread's context, as a user interface thread has one: an event handler that awaits work
    /// (an async void method started on it) is one of its operations until it ends. Its continuations run as without one.</summary>
    class HandlerContext : System.Threading.SynchronizationContext
    {
      int m_operations;

      public override void OperationStarted() => System.Threading.Interlocked.Increment(ref m_operations);

      public override void OperationCompleted() => System.Threading.Interlocked.Decrement(ref m_operations);

      /// <summary>Waits (two seconds at most) for the handlers that await work to end and, after a click, for the work it
      /// started on the thread pool: the pool takes up its queue in order, so once it has taken up a mark queued now,
      /// that work runs while more of its threads work than before the click (work waiting on a timer holds no thread:
      /// RunClick lets a short timer elapse first). So a user sees their result before the next click.</summary>
      public void WaitForHandlers(int? busyBefore = null) => EtoHeadless.HeadlessPlatform.Wait(() =>
      {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        if (busyBefore != null)
        {
          var taken = new System.Threading.ManualResetEventSlim();
          System.Threading.ThreadPool.UnsafeQueueUserWorkItem(_ => taken.Set(), null);
          taken.Wait(2000);
        }
        while ((System.Threading.Volatile.Read(ref m_operations) > 0 || PoolThreadsWorking() > busyBefore) && clock.ElapsedMilliseconds < 2000)
          System.Threading.Thread.Sleep(10);
      });

      static int PoolThreadsWorking()
      {
        System.Threading.ThreadPool.GetMaxThreads(out var most, out _);
        System.Threading.ThreadPool.GetAvailableThreads(out var available, out _);
        return most - available;
      }

      /// <summary>Runs a click, then waits for what it started: a timer it started that is due within a second elapses first
      /// (a user takes a second for the next line, as the platform's timers have it), e.g. a search box's typing pause.</summary>
      public Result RunClick(Func<Result> click)
      {
        var busy = PoolThreadsWorking();
        var before = Timers();
        try { return click(); }
        finally
        {
          var started = Timers().Where(t => !before.ContainsKey(t.Key) && t.Value < System.Diagnostics.Stopwatch.GetTimestamp() + TimeSpan.TicksPerSecond).ToList();
          var clock = System.Diagnostics.Stopwatch.StartNew();
          EtoHeadless.HeadlessPlatform.Wait(() =>
          {
            while (started.Any(t => Timers().TryGetValue(t.Key, out var due) && due == t.Value) && clock.ElapsedMilliseconds < 2000)
              System.Threading.Thread.Sleep(10);
          });
          WaitForHandlers(busy);
        }
      }

      /// <summary>The timers not stopped (System.Threading's, which System.Timers' run on) with when each is next due, in the
      /// Stopwatch's 100 ns ticks: Mono's timer scheduler lists them (under its own lock).</summary>
      static Dictionary<System.Threading.Timer, long> Timers()
      {
        var field = BindingFlags.NonPublic | BindingFlags.Instance;
        var scheduler = typeof(System.Threading.Timer).GetNestedType("Scheduler", BindingFlags.NonPublic).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        lock (scheduler)
          return ((List<System.Threading.Timer>)scheduler.GetType().GetField("list", field).GetValue(scheduler))
            .Where(t => !(bool)typeof(System.Threading.Timer).GetField("disposed", field).GetValue(t))
            .ToDictionary(t => t, t => (long)typeof(System.Threading.Timer).GetField("next_run", field).GetValue(t));
      }
    }

    static readonly HandlerContext UserInterfaceContext = new HandlerContext();

    /// <summary>Reads command lines until the input ends or Exit runs.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
      var reader = new HostDialogs.LineReader(input);
      HostDialogs.CommandLineThread = System.Threading.Thread.CurrentThread;
      RhinoApp.In = reader;
      RhinoApp.Out = output;
      HostCommands.ExitRequested = false;
      System.Threading.SynchronizationContext.SetSynchronizationContext(UserInterfaceContext);
      EtoHeadless.HeadlessPlatform.EnterUserInterface();
      try
      {
        while (!HostCommands.ExitRequested)
        {
          UserInterfaceContext.WaitForHandlers();
          RhinoApp.OnIdle();
          output.Write("Command: ");
          var line = reader.ReadLine();
          if (line == null)
            break;
          output.WriteLine(line);
          Execute(line);
        }
      }
      finally { EtoHeadless.HeadlessPlatform.ExitUserInterface(); }
    }

    /// <summary>
    /// Runs one command line: its first word names the command (a leading '-' runs it scripted, a leading
    /// '_' is ignored); the other words answer the command's first prompts.
    /// </summary>
    public static bool Execute(string line)
    {
      var words = SplitWords(line);
      // A macro's "!" (cancel what runs; nothing runs between lines here) and "_NoEcho" only steer the command line.
      while (words.Count > 0 && (words[0] == "!" || words[0].TrimStart('_').Equals("NoEcho", StringComparison.OrdinalIgnoreCase)))
        words.RemoveAt(0);
      if (words.Count == 0)
        return true;
      var prefix = words[0].Length - words[0].TrimStart('!', '_', '-').Length;
      var mode = words[0].Substring(0, prefix).Contains("-") ? RunMode.Scripted : RunMode.Interactive;
      var name = words[0].Substring(prefix);
      if (!Command.Registered.TryGetValue(name, out var command))
      {
        RhinoApp.WriteLine($"Unknown command: {name}");
        return false;
      }
      // A line run inside a command (a click in its dialog, a file it reads) keeps the words its command's line still holds.
      var outer = RhinoApp.Pending.ToArray();
      RhinoApp.Pending.Clear();
      foreach (var word in words.Skip(1))
        RhinoApp.Pending.Enqueue(word);
      Result rc;
      try
      {
        // A click in a panel is no command: it runs off the command stack.
        rc = command is HostCommands.IUserAction ? UserInterfaceContext.RunClick(() => command.Run(RhinoDoc.ActiveDoc, mode)) : command.RunOnStack(RhinoDoc.ActiveDoc, mode);
      }
      catch (Exception e)
      {
        RhinoApp.WriteLine($"Command {command.EnglishName} failed: {e.GetType().FullName}: {e.Message}");
        if (Environment.GetEnvironmentVariable("HOST_TRACE") != null)
          RhinoApp.WriteLine(e.ToString());
        rc = Result.Failure;
      }
      finally
      {
        RhinoApp.Pending.Clear();
        foreach (var word in outer)
          RhinoApp.Pending.Enqueue(word);
      }
      if (rc != Result.Success && rc != Result.Nothing)
        RhinoApp.WriteLine($"{command.EnglishName}: {rc}");
      return rc == Result.Success || rc == Result.Nothing;
    }

    /// <summary>Splits on blanks; a word in double quotes may hold blanks.</summary>
    static List<string> SplitWords(string line)
    {
      var words = new List<string>();
      var parts = line.Split('"');
      for (int i = 0; i < parts.Length; i++)
      {
        if (i % 2 == 1)
          words.Add(parts[i]);
        else
          words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
      }
      return words;
    }
  }
}
