// Stand-in for the host SDK's stock dialogs: a message box prints on the command line and its answer is the next line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.UI
{
  public static class Dialogs
  {
    static readonly Dictionary<ShowMessageButton, string[]> g_choices = new Dictionary<ShowMessageButton, string[]>
    {
      { ShowMessageButton.OK, new[] { "OK" } },
      { ShowMessageButton.OKCancel, new[] { "OK", "Cancel" } },
      { ShowMessageButton.AbortRetryIgnore, new[] { "Abort", "Retry", "Ignore" } },
      { ShowMessageButton.YesNoCancel, new[] { "Yes", "No", "Cancel" } },
      { ShowMessageButton.YesNo, new[] { "Yes", "No" } },
      { ShowMessageButton.RetryCancel, new[] { "Retry", "Cancel" } },
    };

    /// <summary>The colour dialog: reads a colour typed as r,g,b (0 to 255); false when the answer is empty, Cancel or no colour.</summary>
    public static bool ShowColorDialog(object parent, ref Display.Color4f color, bool allowAlpha)
    {
      var current = color.AsSystemColor();
      var answer = RhinoApp.ReadAnswer($"Color <{current.R},{current.G},{current.B}>");
      var parts = (answer ?? "").Split(',');
      if (parts.Length != 3 || !parts.All(p => byte.TryParse(p.Trim(), out _)))
        return false;
      color = new Display.Color4f(System.Drawing.Color.FromArgb(current.A, byte.Parse(parts[0].Trim()), byte.Parse(parts[1].Trim()), byte.Parse(parts[2].Trim())));
      return true;
    }

    /// <summary>A text dialog: prints its title and text.</summary>
    public static void ShowTextDialog(string message, string title)
    {
      RhinoApp.WriteLine($"[{title}]");
      RhinoApp.WriteLine(message);
    }

    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons, ShowMessageIcon icon,
      ShowMessageDefaultButton defaultButton, ShowMessageOptions options, ShowMessageMode mode) => ShowMessage(message, title, buttons, icon);

    public static ShowMessageResult ShowMessage(object parent, string message, string title) => ShowMessage(message, title, ShowMessageButton.OK, ShowMessageIcon.None);

    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons) => ShowMessage(message, title, buttons, ShowMessageIcon.None);

    public static ShowMessageResult ShowMessage(object parent, string message, string title, ShowMessageButton buttons, ShowMessageIcon icon) => ShowMessage(message, title, buttons, icon);

    /// <summary>The about dialog, the host's own (true) or its SDK's (false): prints its title and the version.</summary>
    public static void ShowAboutDialog(bool useRhinoStyle)
    {
      var sdk = typeof(Dialogs).Assembly.GetName();
      ShowTextDialog(useRhinoStyle ? $"Version {RhinoApp.Version}, {(RhinoApp.BuildDate == DateTime.MinValue ? "developer build" : RhinoApp.BuildDate.ToString("d"))}"
        : $"{sdk.Name} {sdk.Version}, .NET runtime {Environment.Version}", useRhinoStyle ? "About" : "About the SDK");
    }

    /// <summary>An edit box: prints its title and message, reads the text from the next line (an empty line keeps the given text); Cancel or the end of input cancels.</summary>
    public static bool ShowEditBox(string title, string message, string defaultText, bool multiline, out string text)
    {
      RhinoApp.WriteLine($"[{title}] {message}");
      var answer = RhinoApp.ReadAnswer(string.IsNullOrEmpty(defaultText) ? "Text" : $"Text <{defaultText}>");
      text = string.IsNullOrEmpty(answer) ? defaultText : answer;
      return answer != null && !answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The colour dialog: reads the colour from the next line as red,green,blue (0 to 255, with alpha first
    /// as alpha,red,green,blue when allowed); an empty line keeps the colour; Cancel or the end of input cancels.</summary>
    public static bool ShowColorDialog(ref Display.Color4f color, bool allowAlpha)
    {
      while (true)
      {
        var current = $"{(int)System.Math.Round(color.R * 255)},{(int)System.Math.Round(color.G * 255)},{(int)System.Math.Round(color.B * 255)}";
        var answer = RhinoApp.ReadAnswer($"[Select Color] {(allowAlpha ? "Alpha,red,green,blue or red,green,blue" : "Red,green,blue")} <{current}>");
        if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
          return false;
        if (answer.Length == 0)
          return true;
        var parts = answer.Split(',').Select(p => int.TryParse(p.Trim(), out var v) && v >= 0 && v <= 255 ? v : -1).ToArray();
        if ((parts.Length == 3 || (parts.Length == 4 && allowAlpha)) && parts.All(v => v >= 0))
        {
          var argb = parts.Length == 4 ? parts : new[] { (int)System.Math.Round(color.A * 255) }.Concat(parts).ToArray();
          color = new Display.Color4f(argb[1] / 255f, argb[2] / 255f, argb[3] / 255f, argb[0] / 255f);
          return true;
        }
        RhinoApp.WriteLine($"\"{answer}\" is not a colour.");
      }
    }

    /// <summary>
    /// A check list: prints the title, message and items (numbered, checked or not) and reads the numbers of the items to
    /// check (an empty answer keeps them as they are; Cancel answers null). One check state per item.
    /// </summary>
    public static bool[] ShowCheckListBox(string title, string message, System.Collections.IList items, IList<bool> checkState)
    {
      RhinoApp.WriteLine($"[{title}] {message}");
      for (int i = 0; i < items.Count; i++)
        RhinoApp.WriteLine($"  {i}: [{(checkState[i] ? "x" : " ")}] {items[i]}");
      var answer = RhinoApp.ReadAnswer("Items to check (numbers, Enter keeps them)");
      if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return null;
      if (answer.Length == 0)
        return checkState.ToArray();
      var picked = answer.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(w => int.TryParse(w, out var n) ? n : -1).ToList();
      return Enumerable.Range(0, items.Count).Select(picked.Contains).ToArray();
    }

    /// <summary>There is no splash screen here.</summary>
    public static void KillSplash() { }

    public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
    {
      RhinoApp.WriteLine($"[{title}] {message}");
      var choices = g_choices[buttons];
      if (choices.Length == 1)
        return ShowMessageResult.OK;
      var answer = RhinoApp.ReadAnswer(string.Join("/", choices));
      var picked = choices.FirstOrDefault(c => c.Equals(answer, StringComparison.OrdinalIgnoreCase));
      return picked == null ? ShowMessageResult.Cancel : (ShowMessageResult)Enum.Parse(typeof(ShowMessageResult), picked);
    }

    /// <summary>
    /// A list to pick from: prints the title, message and items (numbered) and reads the number or the text of one; the
    /// item picked, or null for Cancel or no such item.
    /// </summary>
    public static object ShowListBox(string title, string message, System.Collections.IList items)
    {
      RhinoApp.WriteLine($"[{title}] {message}");
      for (int i = 0; i < items.Count; i++)
        RhinoApp.WriteLine($"  {i}: {items[i]}");
      var answer = RhinoApp.ReadAnswer("Item (number or name)");
      if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return null;
      if (int.TryParse(answer, out var index))
        return index >= 0 && index < items.Count ? items[index] : null;
      return items.Cast<object>().FirstOrDefault(item => string.Equals(item?.ToString(), answer, StringComparison.OrdinalIgnoreCase));
    }
  }
}
