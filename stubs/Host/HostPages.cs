// The host's options, document properties and object properties dialogs: the pages the loaded plug-ins hand it
// (options pages, the active document's properties pages, and the object properties pages shown for its selected
// objects), listed and opened by title. "Pages" with an empty answer lists them; with a title it opens that page (a
// page beneath another too) in a modal dialog with OK, Cancel and, where the page has them, Defaults and Apply: OK
// applies each page of the family (a page that refuses keeps the dialog open), Cancel cancels them. A page's own
// buttons are then pressed with Press while the dialog is open. Scripted ("-Pages"), an options or document properties
// page runs its script instead. An object properties page shows for the selected objects (and is updated with them);
// with nothing selected, as the host's properties panel shows the active view's properties, the view and display
// pages that show for the view are offered.
// A page whose control is a Windows Forms control shows in the Windows Forms dialog OptionsPage shows it in.
using System;
using System.Collections.Generic;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.UI;

namespace Host
{
  public class PagesCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Pages";

    static IEnumerable<(OptionsDialogPage Page, int Depth)> WithChildren(OptionsDialogPage page, int depth) =>
      new[] { (page, depth) }.Concat(page.Children.ToList().SelectMany(child => WithChildren(child, depth + 1)));

    static bool Named(string title, string english, string local) =>
      title.Equals(english, StringComparison.OrdinalIgnoreCase) || title.Equals(local, StringComparison.OrdinalIgnoreCase);

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var options = new List<OptionsDialogPage>();
      var properties = new List<OptionsDialogPage>();
      var collection = new ObjectPropertiesPageCollection();
      foreach (var plugIn in PlugIn.Loaded.ToList())
      {
        plugIn.AddOptionsDialogPages(options);
        plugIn.AddDocumentPropertiesDialogPages(doc, properties);
        plugIn.AddObjectPropertiesPages(collection);
      }
      var selection = new ObjectPropertiesPageEventArgs(doc, doc.Objects.GetSelectedObjects(false, false).ToArray());
      // With nothing selected the properties show the active view: its pages (view and display pages) are the ones asked; with objects selected, the objects' pages.
      Func<ObjectPropertiesPage, bool> offered = p => (selection.Objects.Length > 0 != (p.PageType == PropertyPageType.View || p.PageType == PropertyPageType.Display)) && p.ShouldDisplay(selection);

      var answer = RhinoApp.ReadAnswer("Page title (Enter lists the pages)");
      if (answer == null || answer.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      // A macro's "_" before the title asks for the English title.
      var title = answer.Trim().Trim('"').TrimStart('_');
      if (title.Length == 0)
      {
        List("Options", options);
        List("Document Properties", properties);
        RhinoApp.WriteLine(selection.Objects.Length == 0 ? "Object Properties (nothing selected: the active view's):" : $"Object Properties ({selection.Objects.Length} selected):");
        foreach (var page in collection.Pages.Where(offered))
          RhinoApp.WriteLine($"  {page.LocalPageTitle}");
        return Result.Success;
      }

      var found = options.SelectMany(p => WithChildren(p, 0)).Select(p => (Kind: "Options", p.Page))
        .Concat(properties.SelectMany(p => WithChildren(p, 0)).Select(p => (Kind: "Document Properties", p.Page)))
        .FirstOrDefault(p => Named(title, p.Page.EnglishPageTitle, p.Page.LocalPageTitle));
      if (found.Page != null)
        return mode == RunMode.Scripted ? found.Page.RunScript(doc, mode) : Show(found.Kind, found.Page);

      var objectPage = collection.Pages.FirstOrDefault(p => Named(title, p.EnglishPageTitle, p.LocalPageTitle));
      if (objectPage == null)
      {
        RhinoApp.WriteLine($"No page \"{title}\".");
        return Result.Failure;
      }
      if (!offered(objectPage))
      {
        RhinoApp.WriteLine(selection.Objects.Length == 0 ? $"The \"{objectPage.LocalPageTitle}\" page is not shown for the active view (nothing is selected)." :
          $"The \"{objectPage.LocalPageTitle}\" page is not shown for the selected objects.");
        return Result.Nothing;
      }
      return Show(objectPage, selection);
    }

    static void List(string kind, List<OptionsDialogPage> pages)
    {
      RhinoApp.WriteLine($"{kind}:");
      foreach (var (page, depth) in pages.SelectMany(p => WithChildren(p, 0)))
        RhinoApp.WriteLine($"  {new string(' ', 2 * depth)}{page.LocalPageTitle}{(page.NavigationTextIsBold ? " (current)" : "")}{(page.Modified ? " *" : "")}");
    }

    /// <summary>A page's control, or a note when it has none to show in an Eto dialog.</summary>
    static Control ControlOf(object pageControl, string title)
    {
      if (pageControl is Control control)
        return control;
      RhinoApp.WriteLine($"The \"{title}\" page has no window to show here.");
      return null;
    }

    /// <summary>Shows an options or document properties page (and its family's pages, as they are made active) until OK or Cancel.</summary>
    internal static Result Show(string kind, OptionsDialogPage page)
    {
      // A Windows Forms page shows in a Windows Forms dialog (as the OptionsPage command shows it).
      if (page.PageControl is System.Windows.Forms.Control)
        return OptionsPageCommand.Show(kind, page);
      var root = page;
      while (root.Parent != null)
        root = root.Parent;
      var control = ControlOf(page.PageControl, page.LocalPageTitle);
      if (control == null)
        return Result.Failure;
      var shown = page;
      var holder = new Panel { Content = control };
      var dialog = new Dialog<bool> { Title = $"{kind} - {page.LocalPageTitle}", Content = null };
      var ok = new Button { Text = "OK" };
      var cancel = new Button { Text = "Cancel" };
      ok.Click += (sender, e) =>
      {
        if (WithChildren(root, 0).All(p => p.Page.OnApply()))
          dialog.Close(true);
      };
      cancel.Click += (sender, e) =>
      {
        foreach (var (p, _) in WithChildren(root, 0))
          p.OnCancel();
        dialog.Close(false);
      };
      var buttons = new List<Control> { ok, cancel };
      if (page.ShowDefaultsButton)
      {
        var defaults = new Button { Text = "Defaults" };
        defaults.Click += (sender, e) => shown.OnDefaults();
        buttons.Add(defaults);
      }
      if (page.ShowApplyButton)
      {
        var apply = new Button { Text = "Apply" };
        apply.Click += (sender, e) => shown.OnApply();
        buttons.Add(apply);
      }
      var row = new TableLayout(new TableRow(buttons.Select(b => new TableCell(b)).ToArray()));
      dialog.Content = new TableLayout { Rows = { new TableRow(holder) { ScaleHeight = true }, row } };
      dialog.DefaultButton = ok;
      dialog.AbortButton = cancel;

      // A page of the family made active takes the dialog's place (the one shown is left first).
      EventHandler turn = (sender, e) =>
      {
        if (!(sender is OptionsDialogPage next) || next == shown || !WithChildren(root, 0).Any(p => p.Page == next))
          return;
        var nextControl = ControlOf(next.PageControl, next.LocalPageTitle);
        if (nextControl == null || !shown.OnActivate(false))
          return;
        shown.HostWindow = null;
        shown = next;
        shown.HostWindow = dialog;
        holder.Content = nextControl;
        dialog.Title = $"{kind} - {shown.LocalPageTitle}";
        shown.OnActivate(true);
      };
      OptionsDialogPage.ActivePageRequested += turn;
      try
      {
        shown.HostWindow = dialog;
        if (!shown.OnActivate(true))
          return Result.Failure;
        var applied = dialog.ShowModal();
        shown.OnActivate(false);
        return applied ? Result.Success : Result.Cancel;
      }
      finally
      {
        OptionsDialogPage.ActivePageRequested -= turn;
        shown.HostWindow = null;
        // The page's control is kept by the page and shown again next time: it leaves this dialog.
        holder.Content = null;
      }
    }

    /// <summary>Shows an object properties page updated with the selected objects, until OK (its changes are made as they are edited).</summary>
    static Result Show(ObjectPropertiesPage page, ObjectPropertiesPageEventArgs selection)
    {
      var control = ControlOf(page.PageControl, page.LocalPageTitle);
      if (control == null)
        return Result.Failure;
      page.Current = selection;
      page.UpdatePage(selection);
      var holder = new Panel { Content = control };
      // The host's properties panel shows the page: it has a panel's size (as the host's panel container gives its panels).
      var dialog = new Dialog<bool> { Title = $"Properties - {page.LocalPageTitle}", Width = 300, Height = 600 };
      var ok = new Button { Text = "OK" };
      ok.Click += (sender, e) => dialog.Close(true);
      dialog.Content = new TableLayout { Rows = { new TableRow(holder) { ScaleHeight = true }, new TableRow(ok) } };
      dialog.DefaultButton = ok;
      try
      {
        dialog.ShowModal();
        return Result.Success;
      }
      finally
      {
        holder.Content = null;
      }
    }
  }
}
