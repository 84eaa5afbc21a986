// Stand-in for the host SDK's application object: the command line, read from and written to by the host program.
using System;
using System.Collections.Generic;
using System.IO;

namespace Rhino
{
  public static class RhinoApp
  {
    /// <summary>Where the command line reads its next line; the host program sets it.</summary>
    internal static TextReader In = TextReader.Null;
    internal static TextWriter Out = Console.Out;
    /// <summary>Words a script gave ahead of the prompts that read them.</summary>
    internal static readonly Queue<string> Pending = new Queue<string>();
    /// <summary>Runs one command line; the host program sets it.</summary>
    internal static Func<string, bool> Execute;

    /// <summary>Prints a prompt and reads the answer: a scripted word first (`_Pause` leaves the prompt to the user, `_Enter`
    /// answers it empty, but for a prompt that asks for a key), else the next line; null at the end of input.</summary>
    internal static string ReadAnswer(string prompt, bool key = false)
    {
      Out.Write(prompt + ": ");
      string line = Pending.Count > 0 ? Pending.Dequeue() : In.ReadLine();
      if (IsScriptWord(line, "Pause"))
        line = In.ReadLine();
      else if (!key && IsScriptWord(line, "Enter"))
        line = "";
      Out.WriteLine(line ?? "");
      return line?.Trim();
    }

    internal static bool IsScriptWord(string word, string name) => word != null && word.Trim().TrimStart('_').Equals(name, StringComparison.OrdinalIgnoreCase);

    public static void WriteLine(string message) => Out.WriteLine(message);

    public static void WriteLine() => Out.WriteLine();

    public static void WriteLine(string format, params object[] args) => Out.WriteLine(format, args);

    public static void Write(string message) => Out.Write(message);

    public static void Write(string format, params object[] args) => Out.Write(format, args);

    public static IntPtr MainWindowHandle() => IntPtr.Zero;

    /// <summary>The prompt shown while no command runs; empty gives the plain "Command".</summary>
    internal static string CommandPrompt = "";

    public static void SetCommandPrompt(string prompt) => CommandPrompt = prompt ?? "";

    public static void SetCommandPromptMessage(string prompt) => SetCommandPrompt(prompt);

    /// <summary>There is no main window to focus here.</summary>
    public static void SetFocusToMainWindow() { }

    /// <summary>Raised by the host when it waits for the next command line.</summary>
    public static event EventHandler Idle;

    /// <summary>Raised when the application's settings change; this host's settings are kept as set and it raises none.</summary>
    public static event EventHandler AppSettingsChanged;

    internal static void OnIdle() => Idle?.Invoke(null, EventArgs.Empty);

    public static Version Version => typeof(RhinoApp).Assembly.GetName().Version;

    /// <summary>False: this host has a command line a user types into.</summary>
    public static bool IsRunningHeadless => false;

    public static bool IsClosing => false;

    /// <summary>The host's own product id.</summary>
    public static Guid CurrentRhinoId { get; } = new Guid("4F3D2A61-7C15-4E0B-9B8A-2D6E51C0A7F3");

    /// <summary>Raised once the host has loaded its parts, before it reads the first command line.</summary>
    public static event EventHandler Initialized;

    /// <summary>Raised when the host closes (Exit, or the end of input).</summary>
    public static event EventHandler Closing;

    internal static void OnInitialized() => Initialized?.Invoke(null, EventArgs.Empty);

    internal static void OnClosing() => Closing?.Invoke(null, EventArgs.Empty);

    /// <summary>Asks for the host's licence again; the host program sets it.</summary>
    internal static Func<bool> RefreshLicense;

    /// <summary>Lets the user choose the host's licence; the host program sets it.</summary>
    internal static Func<bool> AskForLicense;

    public static bool RefreshRhinoLicense() => RefreshLicense?.Invoke() ?? false;

    public static bool AskUserForRhinoLicense(bool standalone, object parent) => AskForLicense?.Invoke() ?? false;

    /// <summary>This host has no signed-in account of its own.</summary>
    public static string LoggedInUserName => "";

    /// <summary>No build date: a developer build.</summary>
    public static DateTime BuildDate => DateTime.MinValue;

    public static int ExeServiceRelease => 0;

    /// <summary>One thread runs everything here: the action runs at once.</summary>
    public static void InvokeOnUiThread(Delegate method, params object[] args) => method.DynamicInvoke(args);

    /// <summary>False when the administrator's policy value DisableInternetAccess under HKEY_LOCAL_MACHINE\Software\TelteRa is not 0.</summary>
    public static bool IsInternetAccessAllowed => !(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\TelteRa")?.GetValue("DisableInternetAccess") is object value && Convert.ToInt32(value) != 0);

    /// <summary>The commit the host was built from; the host program sets it (empty when its build knew none).</summary>
    internal static string Revision = "";

    public static string VersionControlRevision => Revision;

    /// <summary>No licence: no user name, no organization.</summary>
    public static string LicenseUserName => "";

    public static string LicenseUserOrganization => "";

    /// <summary>The host has no escape key: a prompt's escape is the answer `Cancel`. Never raised.</summary>
    public static event EventHandler EscapeKeyPressed;

    /// <summary>Typed keys answer the next prompt (an empty string with a return accepts it).</summary>
    public static void SendKeystrokes(string characters, bool appendReturn) => Pending.Enqueue(characters);

    /// <summary>Closes the host: runs its Exit command.</summary>
    public static void Exit() => Execute?.Invoke("Exit");

    /// <summary>Closes the host; this host has no unsaved documents to ask about.</summary>
    public static void Exit(bool allowCancel) => Exit();

    /// <summary>There is no message queue to pump here.</summary>
    public static void Wait() { }

    /// <summary>The host runs on one thread: its own.</summary>
    public static bool InvokeRequired => false;

    /// <summary>False: a user types this host's command lines.</summary>
    public static bool IsRunningAutomated => false;

    /// <summary>Raised for the keys a user presses in the host's windows; this host has none, so it is never raised.</summary>
    public static event KeyboardHookEvent KeyboardEvent;

    /// <summary>Raised when the current renderer changes (this host has only its own).</summary>
    public static event EventHandler RendererChanged;

    /// <summary>Raised when the rendering kit's global settings change.</summary>
    public static event EventHandler RdkGlobalSettingsChanged;

    /// <summary>A menu item's macro runs as a script.</summary>
    public static bool RunMenuScript(string script) => RunScript(script, true);

    public static bool RunScript(string script, bool echo)
    {
      if (Execute == null)
        return false;
      var ok = true;
      foreach (var line in script.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
        ok &= Execute(line);
      return ok;
    }

    /// <summary>
    /// Runs the command named ('_' before it ignored, '-' runs it scripted) in the document, its prompts read from the command
    /// line, and answers its result; Failure for another document than the active one or a name that is no command.
    /// </summary>
    public static Commands.Result ExecuteCommand(RhinoDoc document, string commandName)
    {
      var name = commandName?.TrimStart('_', '-') ?? "";
      if (document == null || document != RhinoDoc.ActiveDoc || !Commands.Command.Registered.TryGetValue(name, out var command))
        return Commands.Result.Failure;
      var mode = commandName.Substring(0, commandName.Length - name.Length).Contains("-") ? Commands.RunMode.Scripted : Commands.RunMode.Interactive;
      return command.RunOnStack(document, mode);
    }

    /// <summary>Runs the script in the document of that serial number (the host has the one active document); false for another.</summary>
    public static bool RunScript(uint documentSerialNumber, string script, bool echo) =>
      RhinoDoc.ActiveDoc?.RuntimeSerialNumber == documentSerialNumber && RunScript(script, echo);

    /// <summary>
    /// The text with each field %&lt;…&gt;% evaluated for the object: UserText("object" or "", key) and UserText("block", key)
    /// give the object's user string under the key, ObjectName() its name; a field this host cannot evaluate gives ####.
    /// </summary>
    public static string ParseTextField(string formula, DocObjects.RhinoObject obj, DocObjects.RhinoObject topParentObject)
    {
      if (formula == null)
        return null;
      return System.Text.RegularExpressions.Regex.Replace(formula, "%<\\s*(?<name>\\w+)\\s*\\((?<args>[^)]*)\\)\\s*>%", m =>
      {
        var args = new System.Collections.Generic.List<string>();
        foreach (System.Text.RegularExpressions.Match a in System.Text.RegularExpressions.Regex.Matches(m.Groups["args"].Value, "\"([^\"]*)\""))
          args.Add(a.Groups[1].Value);
        var owner = topParentObject ?? obj;
        switch (m.Groups["name"].Value)
        {
          case "UserText" when args.Count >= 2 && (args[0] == "" || args[0] == "object" || args[0] == "block"):
            return owner?.Attributes.GetUserString(args[1]) ?? (args.Count > 3 ? args[3] : "");
          case "ObjectName":
            return owner?.Attributes.Name ?? "";
          default:
            return "####";
        }
      });
    }
  }
}
