// The host's side of the parts' Eto dialogs: while a modal dialog shows, the command lines that are a user's clicks or
// typing (Press, ClosePanel and the other user actions) work in it, as in an open panel; the first other line leaves
// the dialog as a user who does not wait would (its code may still close it within two seconds) and is read next as
// usual. The end of input closes it.
using System;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Host
{
  static class EtoWindows
  {
    internal static void Start() => EtoHeadless.HeadlessPlatform.WorkInModal = WorkIn;

    static void WorkIn(Eto.Forms.Dialog dialog, Func<bool> closed)
    {
      var reader = RhinoApp.In as LineReader;
      var id = Guid.NewGuid();
      // The dialog is worked in as an open panel is: its buttons are pressed and it is closed by its title.
      Panels.Open.Add((id, RhinoDoc.ActiveDoc?.RuntimeSerialNumber ?? 0, dialog, dialog.Title ?? ""));
      RhinoApp.WriteLine($"Dialog \"{dialog.Title}\"");
      try
      {
        while (!closed() && Panels.Open.Any(p => p.Id == id))
        {
          var line = reader?.PeekLine();
          if (line == null || !IsUserAction(line))
          {
            for (int i = 0; i < 20 && !closed(); i++)
              System.Threading.Thread.Sleep(100);
            break;
          }
          reader.ReadLine();
          RhinoApp.WriteLine($"{dialog.Title}: {line}");
          HostApp.Execute(line);
        }
      }
      finally
      {
        Panels.Open.RemoveAll(p => p.Id == id);
      }
    }

    static bool IsUserAction(string line)
    {
      var name = line.Trim().Split(' ', '\t')[0].TrimStart('_', '-');
      return Command.Registered.TryGetValue(name, out var command) && command is HostCommands.IUserAction;
    }
  }

  /// <summary>The command line's input, which can look at its next line without taking it.</summary>
  class LineReader : TextReader
  {
    readonly TextReader m_input;
    string m_next;
    bool m_peeked;

    public LineReader(TextReader input) { m_input = input; }

    public string PeekLine()
    {
      if (!m_peeked)
      {
        m_next = m_input.ReadLine();
        m_peeked = true;
      }
      return m_next;
    }

    public override string ReadLine()
    {
      var line = PeekLine();
      m_peeked = false;
      return line;
    }
  }
}
