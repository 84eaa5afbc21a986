/*
 * Provides a Rhino options page for plug-ins, plus a command-line flow (RunScript) that loads
 * plug-ins and reports on installed ones. Reports are built as plain strings: per-plug-in command
 * lists, file-type lists, or a full loaded/unloaded listing. Each report is routed to one of four
 * destinations: the command history, a text file, the clipboard, or a modal dialog. The dialog
 * keeps its text in m_display_text so its Copy and Save buttons act on that text. The options
 * panel is created lazily, and OnApply only forwards to it once it exists.
 */
#pragma warning disable 1591

using System;
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using System.Text;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using SaveFileDialog = Eto.Forms.SaveFileDialog;


namespace Commands.UI
{
  public class PluginManagerPage : OptionsDialogPage
  {
    /// <summary>
    /// The base receives the English page name; the localized title shown to users comes from
    /// LocalPageTitle.
    /// </summary>
    public PluginManagerPage() : base("Plug-ins") { }

    /// <summary>
    /// Stays null until PageControl is first read, and OnApply relies on that null to tell whether
    /// the page was ever shown.
    /// </summary>
    private PluginManagerPanel m_page_control;
    private System.Drawing.Image m_page_image;
    public override System.Drawing.Image PageImage
    {
      // The image is loaded on the first read and cached, so later reads reuse the same instance.
      get { return m_page_image ?? (m_page_image = CommandsPlugIn.GetImage("rhp_file@16x.png")); }
    }

    public override string LocalPageTitle
    {
      get { return Localization.LocalizeString(@"Plug-ins", typeof(PluginManagerPage).Assembly, 1286); }
    }

    public override object PageControl
    {
      get { return m_page_control ?? (m_page_control = new PluginManagerPanel()); }
    }

    public override void OnHelp()
    {
      RhinoHelp.Show("options/plug-ins.htm");
    }

    public override bool OnApply()
    {
      // If the page was never displayed there is nothing to apply, so this reports success;
      // otherwise the panel's own apply result decides.
      return m_page_control == null || m_page_control.OnApply();
    }


    /// <summary>
    /// Keeps prompting until the user gives anything other than an option; that is the only way
    /// out, so the command always ends with Cancel. After each sub-action finishes, the same option
    /// prompt is shown again.
    /// </summary>
    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      var opt = new GetOption();
      opt.SetCommandPrompt(Localization.LocalizeString(@"Choose plug-in option", 1017));
      opt.AddOption(Localization.LocalizeString(@"Load", 1025));
      opt.AddOption(Localization.LocalizeString(@"Commands", 1026));
      opt.AddOption(Localization.LocalizeString(@"FileTypes", 1027));
      opt.AddOption(Localization.LocalizeString(@"ShowList", 1028));
      // Option indices are 1-based in the order AddOption was called above, so these constants
      // must be kept in step with that order.
      const int idxLoad = 1, idxCommands = 2, idxFileTypes = 3, idxList = 4;
      while (true)
      {
        opt.Get();
        if (opt.Result() != GetResult.Option)
          return Result.Cancel;
        var idx = opt.OptionIndex();
        if (idx == idxLoad)
        {
          LoadPlugins();
          continue;
        }

        if (idx == idxCommands)
        {
          GeneratePluginInfo(false);
          continue;
        }

        if (idx == idxFileTypes)
        {
          GeneratePluginInfo(true);
          continue;
        }

        // An index matching none of the four options just shows the prompt again.
        if (idx != idxList)
          continue;

        ShowList();
      }
    }

    /// <summary>
    /// Holds the text of the most recent popup dialog, because the Copy and Save button handlers
    /// read this field instead of the text box.
    /// </summary>
    private string m_display_text = string.Empty;

    private void ShowPopupDialog(string displayText)
    {
      // Stored before the dialog is built so the button handlers see this text while the modal
      // dialog is open.
      m_display_text = displayText;
      var textbox = new TextArea() { ReadOnly = true };
      textbox.Text = displayText;
      textbox.Wrap = false;
      var btn_copy = new Button { Text = Localization.LocalizeString(@"Copy All", 1406) };
      var btn_save = new Button { Text = Localization.LocalizeString(@"Save As...", 1407) };
      var btn_close = new Button { Text = Localization.LocalizeString(@"Close", 1408) };
      btn_copy.Click += Btn_copy_Click;
      btn_save.Click += Btn_save_Click;
      btn_close.Click += Btn_close_Click;

      var vert_layout = new TableLayout()
      {
        Spacing = new Size(10, 10),
        Rows =
        {
          new TableRow(textbox) { ScaleHeight = true },
          new StackLayout
          {
            Orientation = Orientation.Horizontal,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Spacing = 5,
            Items = { null, btn_copy, btn_save, btn_close }
          }
        }
      };

      var dialog = new Dialog
      {
        Title = Localization.LocalizeString("Plug-in Manager", 1409),
        MinimumSize = new Size(500, 500),
        Padding = new Padding(10, 10),
        Resizable = true,
        Content = vert_layout

      };
      // ShowModal blocks until the dialog closes, so the caller resumes only after the user
      // dismisses it.
      dialog.ShowModal(RhinoEtoApp.MainWindow);
    }

    private static void Btn_close_Click(object sender, EventArgs e)
    {
      var btn = sender as Button;
      if (btn == null) return;
      // Climbs from the button to its StackLayout, then to the TableLayout, then to the Dialog,
      // matching the nesting built in ShowPopupDialog. If that layout changes, the cast yields
      // null and the button does nothing.
      var dialogBox = btn.Parent.Parent.Parent as Dialog;
      if (dialogBox != null) dialogBox.Close();
    }

    private void Btn_save_Click(object sender, EventArgs e)
    {
      // Saves the stored text, which equals what the read-only text box shows.
      BrowseSaveToDisk(m_display_text);
    }

    private void Btn_copy_Click(object sender, EventArgs e)
    {
      // Setting Text on an Eto Clipboard places the string on the system clipboard.
      var clip = new Clipboard { Text = m_display_text };
    }

    /// <summary>
    /// Builds the full loaded/unloaded report before asking where to send it, then writes it to the
    /// chosen destination.
    /// </summary>
    private void ShowList()
    {
      var commands = GetGeneralPluginInfo();

      var gs = new GetOption();
      gs.SetCommandPrompt(Localization.LocalizeString(@"Text destination", 1410));
      gs.SetDefaultString(Localization.LocalizeString(@"HistoryWindow", 1411));
      const int idxWnd = 1;
      const int idxFile = 2;
      const int idxClip = 3;
      const int idxDlg = 4;
      gs.AddOption(Localization.LocalizeString(@"HistoryWindow", 1412));
      gs.AddOption(Localization.LocalizeString(@"File", 1413));
      gs.AddOption(Localization.LocalizeString(@"Clipboard", 1414));
      gs.AddOption(Localization.LocalizeString(@"Dialog", 1415));
      // With AcceptNothing, pressing Enter yields no option, so OptionIndex returns -1; the code
      // below maps that to the history window, which matches the default string.
      gs.AcceptNothing(true);
      gs.Get();
      // Only Cancel aborts here; every other result falls through to the index checks.
      if (gs.Result() == GetResult.Cancel)
        return;

      var idx = gs.OptionIndex();
      if (gs.OptionIndex() == -1)
        idx = idxWnd;
      if (idx == idxWnd)
        RhinoApp.WriteLine(commands);
      if (idx == idxFile)
      {
        var gf = new GetString();
        gf.SetCommandPrompt(Localization.LocalizeString(@"Save file name", 1416));
        gf.AddOption(Localization.LocalizeString(@"Browse", 1417));
        gf.Get();
        // Anything other than a typed name or the Browse option ends without writing.
        if (gf.Result() != GetResult.String && gf.Result() != GetResult.Option)
          return;

        if (gf.Result() == GetResult.Option)
        {
          BrowseSaveToDisk(commands);
          return;
        }

        // Path.GetDirectoryName of a bare name such as "list.txt" is an empty string, and
        // Directory.Exists of that is false. The typed name must therefore include an existing
        // folder, e.g. "C:\Temp\list.txt" works only when C:\Temp exists.
        if (!Directory.Exists(Path.GetDirectoryName(gf.StringResult())))
        {
          var str_dirname = gf.StringResult();
          RhinoApp.WriteLine(Localization.LocalizeString("Directory \"" + str_dirname + "\" does not exist", 1418));
          return;
        }

        WritePluginInfoToDisk(commands, gf.StringResult());
      }
      if (idx == idxClip)
      {
        var clip = new Clipboard { Text = commands };
      }
      if (idx == idxDlg)
      {
        ShowPopupDialog(commands);
      }
    }

    /// <summary>
    /// Maps the plug-in type enum to a localized label; any value not listed, including combined or
    /// new types, becomes "Unknown".
    /// </summary>
    private string PluginTypeString(PlugInType pluginType)
    {
      switch (pluginType)
      {
        case PlugInType.Digitizer:
          {
            return Localization.LocalizeString(@"Digitizer", 1419);
          }
        case PlugInType.DisplayEngine:
          {
            return Localization.LocalizeString(@"Display Engine", 1420);
          }
        case PlugInType.DisplayPipeline:
          {
            return Localization.LocalizeString(@"Display Pipeline", 1421);
          }
        case PlugInType.FileExport:
          {
            return Localization.LocalizeString(@"File Export", 1422);
          }
        case PlugInType.FileImport:
          {
            return Localization.LocalizeString(@"File Import", 1423);
          }
        case PlugInType.Render:
          {
            return Localization.LocalizeString(@"Render", 1424);
          }
        case PlugInType.Utility:
          {
            return Localization.LocalizeString(@"Utility", 1425);
          }
      }
      return Localization.LocalizeString(@"Unknown", 1426);
    }

    /// <summary>
    /// Walks the installed plug-ins twice, printing loaded ones in the first pass and unloaded ones
    /// in the second. Each plug-in therefore appears in exactly one section, and both sections keep
    /// the dictionary's enumeration order.
    /// </summary>
    private string GetGeneralPluginInfo()
    {
      var sb = new StringBuilder();
      sb.AppendLine("--------------------------------------------------------------------------");
      sb.AppendLine(Localization.LocalizeString(@"Currently loaded plug-ins", 1427));
      sb.AppendLine("--------------------------------------------------------------------------");
      var dict_plugins = PlugIn.GetInstalledPlugIns();

      foreach (var plug in dict_plugins)
      {
        var info = PlugIn.GetPlugInInfo(plug.Key);
        if (info.IsLoaded)
        {
          var str_type = PluginTypeString(info.PlugInType);
          sb.AppendLine(Localization.LocalizeString(@"Plug-in: " + info.Name, 1428));
          sb.AppendLine(Localization.LocalizeString(@"Plug-in Type: " + str_type, 1429));
          sb.AppendLine(Localization.LocalizeString(@"File: " + info.FileName, 1430));
          // Vendor and contact details are tab-indented beneath the plug-in's name, type and file
          // lines.
          sb.AppendLine("	" + info.Organization);
          sb.AppendLine("	" + info.Address);
          sb.AppendLine("	" + Localization.LocalizeString("Country: " + info.Country, 1431));
          sb.AppendLine("	" + Localization.LocalizeString("Phone: " + info.Phone, 1432));
          sb.AppendLine("	" + Localization.LocalizeString("Fax: " + info.Fax, 1433));
          sb.AppendLine("	" + Localization.LocalizeString("On the web: " + info.WebSite, 1434));
          sb.AppendLine("	" + Localization.LocalizeString("Email: " + info.Email, 1435));
        }
      }
      sb.AppendLine("--------------------------------------------------------------------------");
      sb.AppendLine(Localization.LocalizeString(@"Registered, unloaded plug-ins", 1436));
      sb.AppendLine("--------------------------------------------------------------------------");
      foreach (var plug in dict_plugins)
      {
        var info = PlugIn.GetPlugInInfo(plug.Key);
        if (!info.IsLoaded)
        {
          var str_type = PluginTypeString(info.PlugInType);
          sb.AppendLine(Localization.LocalizeString(@"Plug-in: " + info.Name, 1437));
          sb.AppendLine(Localization.LocalizeString(@"Plug-in Type: " + str_type, 1438));
          sb.AppendLine(Localization.LocalizeString(@"File: " + info.FileName, 1439));
          sb.AppendLine("	" + info.Organization);
          sb.AppendLine("	" + info.Address);
          sb.AppendLine("	" + Localization.LocalizeString("Country: " + info.Country, 1440));
          sb.AppendLine("	" + Localization.LocalizeString("Phone: " + info.Phone, 1441));
          sb.AppendLine("	" + Localization.LocalizeString("Fax: " + info.Fax, 1442));
          sb.AppendLine("	" + Localization.LocalizeString("On the web: " + info.WebSite, 1443));
          sb.AppendLine("	" + Localization.LocalizeString("Email: " + info.Email, 1444));
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// The filetypes flag selects which report builder runs: file-type lists when true, command
    /// lists when false. Each of the four destination branches returns, so the loop repeats only
    /// when the destination index matches none of them.
    /// </summary>
    private void GeneratePluginInfo(bool filetypes)
    {
      var gs1 = new GetString();
      gs1.SetCommandPrompt(Localization.LocalizeString("Plug-in name or ID. Press Enter for all:", 1445));
      // Accepting nothing lets Enter produce an empty string, which the report builders treat as
      // "all installed plug-ins".
      gs1.AcceptNothing(true);
      while (true)
      {
        gs1.Get();
        if (gs1.Result() == GetResult.Cancel)
          return;

        var gs2 = new GetOption();
        gs2.SetCommandPrompt(Localization.LocalizeString(@"Text destination", 1446));
        gs2.SetDefaultString(Localization.LocalizeString(@"HistoryWindow", 1447));
        const int idxWnd = 1;
        const int idxFile = 2;
        const int idxClip = 3;
        const int idxDlg = 4;
        gs2.AddOption(Localization.LocalizeString(@"HistoryWindow", 1448));
        gs2.AddOption(Localization.LocalizeString(@"File", 1449));
        gs2.AddOption(Localization.LocalizeString(@"Clipboard", 1450));
        gs2.AddOption(Localization.LocalizeString(@"Dialog", 1451));
        gs2.AcceptNothing(true);
        gs2.Get();

        if (gs2.Result() == GetResult.Cancel)
          return;

        var idx = gs2.OptionIndex();
        // The literal 1 is the same index as idxWnd, so Enter sends the report to the command
        // history.
        if (gs2.OptionIndex() == -1)
          idx = 1;
        if (idx == idxWnd)
        {
          // Unlike ShowList, the report is built only after a destination is chosen, from the name
          // or ID typed at the first prompt.
          RhinoApp.WriteLine(!filetypes
            ? GetPluginInfoAsString(gs1.StringResult())
            : GetPluginInfoFileTypesAsString(gs1.StringResult()));
          return;
        }

        if (idx == idxFile)
        {
          var gf = new GetString();
          gf.SetCommandPrompt(Localization.LocalizeString(@"Save file name", 1452));
          gf.AddOption(Localization.LocalizeString(@"Browse", 1453));
          gf.Get();
          if (gf.Result() != GetResult.String && gf.Result() != GetResult.Option)
            return;

          if (gf.Result() == GetResult.Option)
          {
            BrowseSaveToDisk(!filetypes
              ? GetPluginInfoAsString(gs1.StringResult())
              : GetPluginInfoFileTypesAsString(gs1.StringResult()));
            return;
          }

          // The same folder-existence rule as in ShowList applies: a bare file name with no folder
          // is rejected.
          if (!Directory.Exists(Path.GetDirectoryName(gf.StringResult())))
          {
            var str_dirname = gf.StringResult();
            RhinoApp.WriteLine(Localization.LocalizeString("Directory \"" + str_dirname + "\" does not exist", 1454));
            return;
          }
          WritePluginInfoToDisk(!filetypes
            ? GetPluginInfoAsString(gs1.StringResult())
            : GetPluginInfoFileTypesAsString(gs1.StringResult()), gf.StringResult());
          return;
        }
        if (idx == idxClip)
        {
          if (!filetypes)
          {
            var clip = new Clipboard { Text = GetPluginInfoAsString(gs1.StringResult()) };
            return;
          }
          var clip1 = new Clipboard { Text = GetPluginInfoFileTypesAsString(gs1.StringResult()) };
          return;
        }
        if (idx == idxDlg)
        {
          ShowPopupDialog(!filetypes
            ? GetPluginInfoAsString(gs1.StringResult())
            : GetPluginInfoFileTypesAsString(gs1.StringResult()));
          return;
        }

        if (gs1.Result() == GetResult.Cancel)
          break;
      }
    }

    /// <summary>
    /// Offers a .txt filter and writes to whatever file the user picks; cancelling or closing the
    /// dialog writes nothing.
    /// </summary>
    private void BrowseSaveToDisk(string displayText)
    {
      var fdlg = new SaveFileDialog();
      fdlg.Filters.Add(new FileFilter(Localization.LocalizeString(@"Text files (*.txt)", 1455), Localization.LocalizeString(@".txt", 1456)));
      fdlg.Title = Localization.LocalizeString(@"Save Text File", 1457);
      var result = fdlg.ShowDialog(RhinoEtoApp.MainWindow);
      if (result != DialogResult.Ok)
        return;

      WritePluginInfoToDisk(displayText, fdlg.FileName);
    }

    /// <summary>
    /// Resolves the input in order: empty means every installed plug-in, text that parses as a GUID
    /// must match a key exactly, and any other text is matched against names ignoring case. An
    /// unknown GUID or name returns an empty string, so the chosen destination receives empty text.
    /// </summary>
    private string GetPluginInfoFileTypesAsString(string userinput)
    {
      var pluginIds = new List<Guid>();
      var messages = string.Empty;
      var plugins = PlugIn.GetInstalledPlugIns();
      if (string.IsNullOrEmpty(userinput))
      {
        foreach (var pair in plugins)
          pluginIds.Add(pair.Key);
        messages = CreatePluginInfoFileTypesStrings(pluginIds);
      }
      else
      {
        Guid id;
        if (Guid.TryParse(userinput, out id))
        {
          var plugin = plugins.FirstOrDefault(p => p.Key == id);
          // FirstOrDefault over the dictionary's pairs returns a default pair, whose key is
          // Guid.Empty, when nothing matches; that empty key is the not-found signal.
          if (plugin.Key == Guid.Empty)
            return messages;
          pluginIds.Add(plugin.Key);
          messages = CreatePluginInfoFileTypesStrings(pluginIds);
        }

        else
        {
          var pluginnames = PlugIn.GetInstalledPlugInNames().ToList();
          // Finds the first installed name that matches ignoring case, e.g. typing "SAMPLE" finds
          // "Sample". The exact stored name is then used to look up its ID.
          var idx = pluginnames.FindIndex(c => c.Equals(userinput, StringComparison.OrdinalIgnoreCase));
          if (idx == -1)
            return messages;
          var plugin = plugins.FirstOrDefault(p => p.Value == pluginnames[idx]);
          pluginIds.Add(plugin.Key);
          messages = CreatePluginInfoFileTypesStrings(pluginIds);
        }
      }
      return messages;
    }

    /// <summary>
    /// Uses the same input resolution as GetPluginInfoFileTypesAsString, but feeds the resolved IDs
    /// to the command-list builder.
    /// </summary>
    private static string GetPluginInfoAsString(string userinput)
    {
      var pluginIds = new List<Guid>();
      var messages = string.Empty;
      var plugins = PlugIn.GetInstalledPlugIns();
      if (string.IsNullOrEmpty(userinput))
      {
        pluginIds.AddRange(plugins.Select(p => p.Key));
        messages = CreatePluginInfoStrings(pluginIds);
      }
      else
      {
        Guid id;
        if (Guid.TryParse(userinput, out id))
        {
          var plugin = plugins.FirstOrDefault(p => p.Key == id);
          if (plugin.Key == Guid.Empty)
            return messages;
          pluginIds.Add(plugin.Key);
          messages = CreatePluginInfoStrings(pluginIds);
        }
        else
        {
          var pluginnames = PlugIn.GetInstalledPlugInNames().ToList();
          var idx = pluginnames.FindIndex(c => c.Equals(userinput, StringComparison.OrdinalIgnoreCase));
          if (idx == -1)
            return messages;
          var plugin = plugins.FirstOrDefault(p => p.Value == pluginnames[idx]);
          pluginIds.Add(plugin.Key);
          messages = CreatePluginInfoStrings(pluginIds);
        }
      }

      return messages;
    }

    /// <summary>
    /// For each ID, prints name, file and load state. Import/export plug-ins then get their file
    /// type descriptions, each indented two tabs; other types get a one-line note. An import/export
    /// plug-in with an empty description list is reported as having no file types.
    /// </summary>
    private static string CreatePluginInfoFileTypesStrings(IEnumerable<Guid> pluginIds)
    {
      var sb = new StringBuilder();
      sb.AppendLine(
        "--------------------------------------------------------------------------");
      sb.AppendLine(Localization.LocalizeString(@"Plug-in file type list", 1458));
      sb.AppendLine(
        "--------------------------------------------------------------------------");
      foreach (var id in pluginIds)
      {
        var info = PlugIn.GetPlugInInfo(id);
        sb.AppendLine(Localization.LocalizeString(@"Plug-in name: " + info.Name, 1459));
        sb.AppendLine(Localization.LocalizeString(@"File: " + info.FileName, 1460));
        sb.AppendLine(Localization.LocalizeString($@"Loaded: {info.IsLoaded}", 1461));
        if (info.PlugInType != PlugInType.FileImport && info.PlugInType != PlugInType.FileExport)
        {
          sb.AppendLine(Localization.LocalizeString(@"Plug-in is not a file import/export plug-in", 1462));
        }
        else
        {
          if (!info.FileTypeDescriptions.Any())
          {
            sb.AppendLine(Localization.LocalizeString(@"No file types defined", 1463));
          }
          else
          {
            sb.AppendLine(Localization.LocalizeString(@"	Extensions:", 1464));
            foreach (var fileTypeDescription in info.FileTypeDescriptions)
              sb.AppendLine("		" + fileTypeDescription);
          }
        }
      }
      return sb.ToString();
    }

    /// <summary>
    /// Lists each plug-in's header lines followed by its command names, one per line and indented
    /// by a tab.
    /// </summary>
    private static string CreatePluginInfoStrings(IEnumerable<Guid> pluginIds)
    {
      var sb = new StringBuilder();
      sb.AppendLine(
        "--------------------------------------------------------------------------");
      sb.AppendLine(Localization.LocalizeString(@"Plug-in command list", 1465));
      sb.AppendLine(
        "--------------------------------------------------------------------------");
      foreach (var id in pluginIds)
      {
        var info = PlugIn.GetPlugInInfo(id);
        sb.AppendLine(Localization.LocalizeString(@"Plug-in name: " + info.Name, 1466));
        sb.AppendLine(Localization.LocalizeString(@"File: " + info.FileName, 1467));
        sb.AppendLine(Localization.LocalizeString($@"Loaded: {info.IsLoaded}", 1468));
        foreach (var commandName in info.CommandNames)
          sb.AppendLine("	" + commandName);
      }
      return sb.ToString();
    }

    /// <summary>
    /// File.CreateText creates the file or overwrites an existing one. Any failure, such as a bad
    /// path or denied access, is printed to the command history instead of thrown, so callers
    /// continue normally.
    /// </summary>
    private static void WritePluginInfoToDisk(string plugininfo, string filename)
    {
      try
      {
        using (var sw = File.CreateText(filename))
        {
          sw.Write(plugininfo);
        }
      }
      catch (Exception e)
      {
        RhinoApp.WriteLine(e.Message);
      }
    }

    /// <summary>
    /// A typed string loads a plug-in by name and re-prompts. The FileName option asks for a path,
    /// which can be typed (then the loop re-prompts) or browsed for. Cancelling the browse dialog,
    /// or any other result at either prompt, ends the whole load loop.
    /// </summary>
    private void LoadPlugins()
    {
      var gs = new GetString();
      gs.SetCommandPrompt(Localization.LocalizeString(@"Plug-in name or ID", 1469));
      gs.AddOption(Localization.LocalizeString(@"FileName", 1470));
      while (true)
      {
        gs.Get();

        if (gs.Result() != GetResult.String && gs.Result() != GetResult.Option)
          return;

        if (gs.Result() == GetResult.String)
          LoadPluginByName(gs.StringResult());

        if (gs.Result() == GetResult.Option)
        {
          var get_fname = new GetString();
          get_fname.SetCommandPrompt(Localization.LocalizeString(@"Plug-in file name", 1471));
          get_fname.AddOption(Localization.LocalizeString(@"Browse", 1472));
          get_fname.Get();
          if (get_fname.Result() != GetResult.Option && get_fname.Result() != GetResult.String)
            return;
          if (get_fname.Result() == GetResult.String)
            LoadPluginByPath(get_fname.StringResult());
          // A typed path has already been handled above, so only the Browse option continues past
          // this line.
          if (get_fname.Result() != GetResult.Option) continue;
          var filename = BrowseForPlugin();
          if (filename == null)
            return;
          LoadPluginByPath(filename);
        }
      }
    }

    /// <summary>
    /// An empty path is ignored silently, and a missing file is reported together with its path. A
    /// successful load prints nothing, while every non-Success result gets the same generic error
    /// message.
    /// </summary>
    private static void LoadPluginByPath(string path)
    {
      var notfound = Localization.LocalizeString(@"not found, unable to open", 1473);
      if (path == string.Empty)
        return;
      var loadfailed = Localization.LocalizeString(@"Error loading plug-in", 1474);
      if (!File.Exists(path))
      {
        RhinoApp.WriteLine(path + " " + notfound);
        return;
      }
      // The ID of the loaded plug-in is discarded because nothing here uses it.
      var result = PlugIn.LoadPlugIn(path, out Guid _);
      if (result == LoadPlugInResult.Success)
        return;
      RhinoApp.WriteLine(loadfailed);
    }

    /// <summary>
    /// Matches the name exactly and case-sensitively through ContainsValue, unlike the report
    /// lookups, which ignore case. Already-loaded plug-ins are skipped silently, and only a failed
    /// load prints an error.
    /// </summary>
    private static void LoadPluginByName(string name)
    {
      if (name == string.Empty)
        return;
      var error = Localization.LocalizeString(@"Error loading plug-in", 1475);
      var plugList = PlugIn.GetInstalledPlugIns();
      if (!plugList.ContainsValue(name))
      {
        RhinoApp.WriteLine(Localization.LocalizeString(@"Invalid plug-in or ID", 1476));
        return;
      }
      var guid = plugList.FirstOrDefault(x => x.Value == name).Key;
      var plugInInfo = PlugIn.GetPlugInInfo(guid);
      if (plugInInfo.IsLoaded)
        return;
      // The out value from IsLoadProtected is forwarded as the protection argument of LoadPlugIn.
      plugInInfo.IsLoadProtected(out var protect);
      var ok = PlugIn.LoadPlugIn(guid, protect, true);
      if (ok)
        return;
      RhinoApp.WriteLine(error);
    }

    /// <summary>
    /// Collapses both a cancelled dialog and an empty selection to null, so LoadPlugins needs only
    /// one check before loading.
    /// </summary>
    private static string BrowseForPlugin()
    {
      var file = RhinoGet.GetFileName(GetFileNameMode.LoadPlugIn, string.Empty, Localization.LocalizeString(@"Load Plug-in", 1375),
        RhinoEtoApp.MainWindow);
      if (!string.IsNullOrEmpty(file))
        return file;
      return null;
    }
  }
}

#pragma warning restore 1591
