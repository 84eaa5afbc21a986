// The host's view commands, named views and render window. Zoom Extents fits the active view to the visible objects.
// Layout adds a layout (a page view) of a name and page size and makes it the active view; Layouts opens the layouts
// panel a plug-in registered; Views lists the document's views and layouts, the active one marked. SetDisplayMode sets
// the active viewport's display mode by its name.
// NamedView saves the active view's projection under a name, or restores a
// saved one into the active view. Render draws the active view (as the host draws it: wireframe, on white) at its size
// into the render window, which SaveRenderWindowAs writes to an image file (its type from the extension) and
// CloseRenderWindow closes; the window's side pane holds the tabs plug-ins registered.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Host
{
  public class ZoomCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Zoom";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var how = RhinoApp.ReadAnswer("Zoom ( Extents )");
      if (!"Extents".Equals(how, StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      if (doc.Views.ActiveView.ActiveViewport.ZoomExtents())
        return Result.Success;
      RhinoApp.WriteLine("There is nothing to zoom to.");
      return Result.Nothing;
    }
  }

  public class LayoutCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Layout";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var name = RhinoApp.ReadAnswer($"Layout name <Page {doc.Views.GetPageViews().Length + 1}>");
      if (name == null || name.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      double width = 297, height = 210;
      foreach (var (prompt, set) in new (string, Action<double>)[] { ("Page width", v => width = v), ("Page height", v => height = v) })
      {
        var answer = RhinoApp.ReadAnswer($"{prompt} <{(prompt == "Page width" ? width : height)}>");
        if (answer == null || answer.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
          return Result.Cancel;
        if (answer.Length == 0)
          continue;
        if (!double.TryParse(answer, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var value) || value <= 0)
        {
          RhinoApp.WriteLine($"\"{answer}\" is no page size.");
          return Result.Failure;
        }
        set(value);
      }
      var page = doc.Views.AddPageView(name, width, height);
      RhinoApp.WriteLine($"Layout \"{page.PageName}\" ({width} x {height}) added.");
      return Result.Success;
    }
  }

  public class ViewsCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Views";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      foreach (var view in doc.Views)
        RhinoApp.WriteLine($"{view.Title}{(view is Rhino.Display.RhinoPageView ? " (layout)" : "")}{(view == doc.Views.ActiveView ? " (active)" : "")}");
      return Result.Success;
    }
  }

  public class SetDisplayModeCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "SetDisplayMode";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var modes = Rhino.Display.DisplayModeDescription.All;
      var name = RhinoApp.ReadAnswer($"Display mode ( {string.Join(" ", modes.Select(m => m.EnglishName))} )")?.Trim().Trim('"').TrimStart('_');
      if (string.IsNullOrEmpty(name) || name.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      var found = modes.FirstOrDefault(m => m.EnglishName.Equals(name, StringComparison.OrdinalIgnoreCase));
      if (found == null)
      {
        RhinoApp.WriteLine($"No display mode \"{name}\".");
        return Result.Failure;
      }
      doc.Views.ActiveView.ActiveViewport.DisplayMode = found;
      return Result.Success;
    }
  }

  public class LayoutsCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Layouts";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var id = Rhino.UI.Panels.RegisteredPanelId("Layouts");
      if (id == Guid.Empty)
      {
        RhinoApp.WriteLine("No plug-in registered a layouts panel.");
        return Result.Failure;
      }
      return Rhino.UI.Panels.OpenPanel(id) ? Result.Success : Result.Failure;
    }
  }

  public class NamedViewCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "NamedView";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // A macro's "_" before the option asks for the English one.
      var action = RhinoApp.ReadAnswer("Named view ( Save Restore )")?.TrimStart('_');
      var save = "Save".Equals(action, StringComparison.OrdinalIgnoreCase);
      if (!save && !"Restore".Equals(action, StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      var name = RhinoApp.ReadAnswer(save ? "Name of view to save" : "Name of view to restore");
      if (string.IsNullOrWhiteSpace(name) || name.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      var view = doc.Views.ActiveView;
      if (save)
      {
        doc.NamedViews.Add(name, new ViewportInfo(view.ActiveViewport));
        RhinoApp.WriteLine($"Named view \"{name}\" saved.");
        return Result.Success;
      }
      var index = doc.NamedViews.FindByName(name);
      if (index < 0)
      {
        RhinoApp.WriteLine($"No named view \"{name}\".");
        return Result.Failure;
      }
      return view.ActiveViewport.SetProjection(doc.NamedViews[index].Viewport) ? Result.Success : Result.Failure;
    }
  }

  /// <summary>The render window's image, while it is open, and its side pane: a tab for each tab a plug-in registered
  /// (RenderTabs), built for the render session when the window opens, as the host's native render window builds them.</summary>
  static class RenderWindow
  {
    internal static Bitmap Image;
    static Eto.Forms.Form s_window;
    static Guid s_session;

    internal static void Open(RhinoDoc doc, string title)
    {
      Close();
      s_session = Guid.NewGuid();
      var tabs = new Eto.Forms.TabControl();
      // The session's controller holds its rendering's data sources (its post effects, progress, side pane).
      var controller = new Rhino.UI.Controls.InternalRdkViewModel();
      UnsafeNativeMethods.RdkInitializeRenderingBackEnd(doc.RuntimeSerialNumber, IntPtr.Zero, controller.CppPointer);
      foreach (var tab in Rhino.Render.RenderTabs.Registered)
      {
        // A tab is made for the document and handed the session's controller, as the native side does.
        var type = tab.Type;
        if (!(Rhino.Render.RenderTabs.NewTabControl(type, doc.RuntimeSerialNumber, controller.CppPointer) is Eto.Forms.Control control))
          continue;
        Rhino.Render.RenderTabs.Controls[(s_session, type.GUID)] = control;
        tabs.Pages.Add(new Eto.Forms.TabPage { Text = tab.Caption, Content = control });
      }
      // The tab picked is told it shows (1), the others that they don't (0).
      EventHandler<EventArgs> activate = (sender, e) =>
      {
        foreach (var page in tabs.Pages)
          Rhino.Render.RenderTabs.Activate(s_session, page.Content.GetType().GUID, page == tabs.SelectedPage);
      };
      tabs.SelectedIndexChanged += activate;
      activate(tabs, EventArgs.Empty);
      s_window = new Eto.Forms.Form { Title = $"Render window - {title}", Content = tabs };
      s_window.Show();
    }

    internal static void Close()
    {
      if (s_window == null)
        return;
      s_window.Close();
      foreach (var key in Rhino.Render.RenderTabs.Controls.Keys.Where(k => k.Item1 == s_session).ToList())
      {
        (Rhino.Render.RenderTabs.Controls[key] as IDisposable)?.Dispose();
        Rhino.Render.RenderTabs.Controls.Remove(key);
      }
      s_window = null;
    }
  }

  public class RenderCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "Render";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var view = doc.Views.ActiveView;
      var image = view?.CaptureToBitmap(view.ActiveViewport.Size);
      if (image == null)
        return Result.Failure;
      RenderWindow.Image?.Dispose();
      RenderWindow.Image = image;
      RenderWindow.Open(doc, view.Title);
      RhinoApp.WriteLine($"Rendered the {view.Title} view: {image.Width} x {image.Height}.");
      return Result.Success;
    }
  }

  public class SaveRenderWindowAsCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "SaveRenderWindowAs";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var name = RhinoApp.ReadAnswer("Save render window as");
      if (string.IsNullOrWhiteSpace(name) || name.Equals("Cancel", StringComparison.OrdinalIgnoreCase))
        return Result.Cancel;
      if (RenderWindow.Image == null)
      {
        RhinoApp.WriteLine("No render window is open.");
        return Result.Failure;
      }
      ImageFormat format;
      switch (Path.GetExtension(name).ToLowerInvariant())
      {
        case ".jpg":
        case ".jpeg": format = ImageFormat.Jpeg; break;
        case ".bmp": format = ImageFormat.Bmp; break;
        case ".tif":
        case ".tiff": format = ImageFormat.Tiff; break;
        default: format = ImageFormat.Png; break;
      }
      try
      {
        RenderWindow.Image.Save(name, format);
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Runtime.InteropServices.ExternalException)
      {
        RhinoApp.WriteLine($"Unable to save \"{name}\": {e.Message}");
        return Result.Failure;
      }
      RhinoApp.WriteLine($"Render window saved as {name}");
      return Result.Success;
    }
  }

  public class CloseRenderWindowCommand : Rhino.Commands.Command
  {
    public override string EnglishName => "CloseRenderWindow";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      if (RenderWindow.Image == null)
        return Result.Nothing;
      RenderWindow.Image.Dispose();
      RenderWindow.Image = null;
      RenderWindow.Close();
      return Result.Success;
    }
  }
}
