/*
 * Runs a diagnostic command that opens a modal Eto dialog. The dialog shows a plain-text report of
 * every screen's geometry and scale, followed by the window position settings stored by the
 * plug-in that owns the "Commands" assembly. GatherScreenInfo builds the whole report once, before
 * the dialog opens. It delegates the settings part to ExtractWindowPositions, which walks the
 * children produced by GetWindowPositions. The Copy and Save buttons act on whatever the text area
 * holds, and Close ends the modal loop.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.UI;
using Command = Rhino.Commands.Command;
using SaveFileDialog = Eto.Forms.SaveFileDialog;

namespace Commands.Commands;

[CommandStyle(Style.ScriptRunner)]
public class TestSystemScreenInfoCommand : Command
{
    public override string EnglishName => "TestSystemScreenInfo";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
        var dlg = new Dialog
            {
                Title = "Rhino Screen Information",
                Resizable = true,
            };

        // The utility window style is applied only when running on Windows.
        if (HostUtils.RunningOnWindows)
        {
            dlg.WindowStyle = WindowStyle.Utility;
        }

        // The report is generated once here; it is not refreshed while the dialog stays open.
        var area = new TextArea
            {
                ReadOnly = true,
                Size = new Size(400, 400),
                Wrap = false,
                Text = GatherScreenInfo(),
            };

        var copy = new Button
            {
                Text = "Copy &All",
            };
        // Copies the text area's current contents to the system clipboard.
        copy.Click += (sender, e) =>
            {
                var clipboard = new Clipboard();
                clipboard.Text = area.Text;
            };

        var save = new Button
            {
                Text = "Save As...",
            };
        save.Click += (sender, e) =>
            {
                const string filename = "RhinoSystemScreenInfo.txt";

                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filters.Add(new FileFilter("Text Files", ".txt"));
                sfd.FileName = filename;
                // The file is written only when the user confirms, replacing any existing file
                // with that name.
                if (sfd.ShowDialog(dlg) == DialogResult.Ok)
                {
                    File.WriteAllText(sfd.FileName, area.Text);
                }
            };

        var close = new Button
            {
                Text = HostUtils.RunningOnOSX ? "Done" : "Close",
            };
        close.Click += (sender, e) => dlg.Close();

        var layout = new DynamicLayout
            {
                DefaultSpacing = new Size(5, 5),
                Padding = new Padding(10),
            };

        layout.Add(area);

        // The leading null acts as a spacer, pushing the three buttons to the right edge of their
        // row.
        layout.AddSeparateRow(null, copy, save, close);

        // Making Close the abort button lets Escape dismiss the dialog through the same button.
        dlg.AbortButton = close;
        dlg.Content = layout;

        // Blocks until the dialog closes; the command then returns Success whatever the user did.
        dlg.ShowModal(RhinoEtoApp.MainWindow);

        return Result.Success;
    }

    private string GatherScreenInfo()
    {
        var sb = new StringBuilder();
        sb.AppendLine("Screen Information:");
        var screens = Screen.Screens.ToArray();
        // Screens are numbered in the order Eto enumerates them.
        for (int i = 0; i < screens.Length; i++)
        {
            var screen = screens[i];
            sb.AppendLine($"\tScreen {i}");
            sb.AppendLine($"\t\tIsPrimary: {screen.IsPrimary}");
            sb.AppendLine($"\t\tBounds: {screen.Bounds}");
            sb.AppendLine($"\t\tWorkingArea: {screen.WorkingArea}");
            sb.AppendLine($"\t\tLogicalPixelSize: {screen.LogicalPixelSize}");
            sb.AppendLine($"\t\tScale: {screen.Scale}");
            sb.AppendLine();
        }

        // Add window positions for this plugin
        ExtractWindowPositions(sb, Assembly.Load(new AssemblyName("Commands")));

        return sb.ToString();
    }

    private void ExtractWindowPositions(StringBuilder sb, Assembly assembly)
    {
        sb.AppendLine();
        sb.AppendLine("Window Positions (" + assembly.GetName().Name + "):");

        var window_positions = GetWindowPositions(assembly);
        foreach (var window_pos in window_positions)
        {
            sb.AppendLine("\t" + window_pos.Key + ":");

            var setting = window_pos.Settings;
            foreach (var key in setting.Keys)
            {
                // Keys whose setting type cannot be determined are skipped entirely; a value that
                // cannot be read as a string is shown as "<unknown>".
                if (setting.TryGetSettingType(key, out var value_type))
                {
                    sb.Append("\t\t" + key + ": ");
                    if (setting.TryGetString(key, out var str))
                    {
                        sb.Append(str);
                    }
                    else
                    {
                        sb.Append("<unknown>");
                    }

                    sb.AppendLine();
                }
            }
        }
    }

    /// <summary>
    /// Pairs one child key under the window-positions node with that child's settings.
    /// </summary>
    private struct WindowPositionInfo
    {
        public string Key;
        public PersistentSettings Settings;
    }

    /// <summary>
    /// Yields lazily, one entry per child key. It yields nothing when the assembly has no loaded
    /// plug-in or the plug-in has no window-positions child.
    /// </summary>
    private IEnumerable<WindowPositionInfo> GetWindowPositions(Assembly assembly)
    {

        var plugin = PlugIn.Find(assembly);
        if (plugin == null) yield break;

        const string WINDOW_POSITIONS = "window-positions";
        if (!plugin.WindowPositionSettings.TryGetChild(WINDOW_POSITIONS, out var window_pos)) yield break;

        var window_keys = window_pos.ChildKeys;
        foreach (var window_key in window_keys)
        {
            yield return new WindowPositionInfo
            {
                Key = window_key,
                Settings = window_pos.GetChild(window_key),
            };
        }
    }
}
