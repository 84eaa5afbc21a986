// The host's options dialog: the plug-ins' option pages, found by title. Interactive, a page shows in a dialog with
// OK (each page of the dialog applies; a page that refuses keeps it open), Cancel and, where the page has them,
// Defaults (an Eto page: in the dialog Pages shows it in); scripted (-OptionsPage), the page runs its script.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;

namespace Host
{
  public class OptionsPageCommand : Command
  {
    public override string EnglishName => "OptionsPage";

    static IEnumerable<OptionsDialogPage> WithChildren(OptionsDialogPage page) => new[] { page }.Concat(page.Children.SelectMany(WithChildren));

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // A macro's "_" before the title asks for the English title.
      var title = (RhinoApp.ReadAnswer("Options page") ?? "").TrimStart('_');
      var pages = new List<OptionsDialogPage>();
      foreach (var plugIn in PlugIn.Loaded)
        plugIn.AddOptionsDialogPages(pages);
      var page = pages.SelectMany(WithChildren).FirstOrDefault(p => title.Equals(p.EnglishPageTitle, StringComparison.OrdinalIgnoreCase) || title.Equals(p.LocalPageTitle, StringComparison.OrdinalIgnoreCase));
      if (page == null)
      {
        RhinoApp.WriteLine($"No options page \"{title}\".");
        return Result.Failure;
      }
      if (mode == RunMode.Scripted)
        return page.RunScript(doc, mode);
      // An Eto page shows in the Eto dialog of the properties and options pages (Pages).
      return PagesCommand.Show("Options", page);
    }

    /// <summary>Shows a page whose control is a Windows Forms control (and, on OK, applies the pages beneath it too).</summary>
    internal static Result Show(string kind, OptionsDialogPage page)
    {
      if (!(page.PageControl is Control control))
      {
        RhinoApp.WriteLine($"The \"{page.LocalPageTitle}\" page has no window to show here.");
        return Result.Failure;
      }
      using (var dialog = new Form { Text = $"{kind} - {page.LocalPageTitle}", ClientSize = new Size(Math.Max(control.Width, 300), control.Height + 40) })
      {
        var ok = new Button { Text = "OK", Top = control.Height + 8, Left = 10 };
        var cancel = new Button { Text = "Cancel", Top = control.Height + 8, Left = 95, DialogResult = DialogResult.Cancel };
        ok.Click += (sender, e) =>
        {
          if (WithChildren(page).All(p => p.OnApply()))
            dialog.DialogResult = DialogResult.OK;
        };
        dialog.Controls.AddRange(new Control[] { control, ok, cancel });
        if (page.ShowDefaultsButton)
        {
          var defaults = new Button { Text = "Defaults", Top = control.Height + 8, Left = 180 };
          defaults.Click += (sender, e) => page.OnDefaults();
          dialog.Controls.Add(defaults);
        }
        var rc = dialog.ShowDialog();
        dialog.Controls.Remove(control);
        if (rc != DialogResult.OK)
        {
          foreach (var p in WithChildren(page))
            p.OnCancel();
          return Result.Cancel;
        }
        return Result.Success;
      }
    }
  }
}
