/*
 * Hidden test command and docked panel for exercising persistent settings. Running the command
 * registers and opens the panel, increments a counter stored in the plugin settings, prints the
 * latest messages, and then waits at a prompt. The command and every panel share one lazily
 * created static view model, which subscribes once to the plugin's SettingsSaved event and can
 * hook RhinoApp.Idle, pushing text into bound read-only areas. The multiple-counters flag is kept
 * in the command's own settings, while the counters live in the plugin settings.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Threading;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.PlugIns;
using Rhino.UI;
using Rhino.UI.Controls;
using Command = Rhino.Commands.Command;

namespace Commands.Commands.TestCommands
{
  [CommandStyle(Style.Hidden)]
  public class TestChangeSettingsFile : Command
  {
    public TestChangeSettingsFile()
    {
      // The view model reaches this command's settings and name through Instance, so a command
      // object must be constructed before the view model is used.
      Instance = this;
    }

    static bool g_panel_registered;
    static void RegisterPanel()
    {
      // Static guard so the panel type is registered at most once per session, however many times
      // the command runs.
      if (g_panel_registered)
        return;
      g_panel_registered = true;
      Panels.RegisterPanel(CommandsPlugIn.Instance, typeof(SettingsPanel), "Test Settings System", CommandsPlugIn.GetIcon("ico_gear_hot.ico"), PanelType.System);
    }

    public static TestChangeSettingsFile Instance { get; private set; }

    public override string EnglishName => "TestChangeSettingsFile";

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      RegisterPanel();

      // Opens the panel by the GUID from its Guid attribute, which is why SettingsPanel declares
      // one.
      Panels.OpenPanel(typeof(SettingsPanel).GUID);
      // If no panel has been built yet, this first access creates the shared view model.
      SettingsPanel.PanelViewModel.IncrementCounter();
      RhinoApp.WriteLine(SettingsPanel.PanelViewModel.SettingsChangedMessage ?? "");
      RhinoApp.WriteLine($"Settings counter: {SettingsPanel.PanelViewModel.Counter}");

      string dummy = string.Empty;
      // Blocks until the user presses Enter or cancels; the result and the entered text are
      // ignored.
      RhinoGet.GetString("Settings file will write when command ends, press enter to continue", true, ref dummy);

      return Result.Success;
    }
  }

  [Guid("986d3bfc-e674-44be-843b-9373c9d35913")]
  public class SettingsPanel : Panel
  {
    internal class SettingsPanelViewModel : ViewModel
    {
      /// <summary>
      /// Static state is shared by every view model instance; the handlers are stored so later
      /// calls can test whether they are attached and detach them.
      /// </summary>
      static long g_idle_counter;
      static EventHandler g_idle_handler;
      static EventHandler<PersistentSettingsSavedEventArgs> g_settings_saved_handler;
      static int g_saved_count;

      public SettingsPanelViewModel()
      {
        // Because the handler field is static, the SettingsSaved subscription happens once no
        // matter how many view models are created.
        if (g_settings_saved_handler == null)
        {
          g_settings_saved_handler = OnSettingsSaved;
          CommandsPlugIn.Instance.SettingsSaved += g_settings_saved_handler;
        }         
        // Caches the stored flag so the setter can tell whether a write actually changed it.
        m_use_multiple_counters = UseMultipleCounters ?? false;
        UpdateCounterMessage();
      }

      /// <summary>
      /// Each call flips between attached and detached, and the tick count restarts at zero either
      /// way.
      /// </summary>
      public void ToggleOnIdle()
      {
        if (null == g_idle_handler)
        {
          g_idle_handler = OnIdle;
          RhinoApp.Idle += g_idle_handler;
        }
        else
        {
          RhinoApp.Idle -= g_idle_handler;
          g_idle_handler = null;
          IdleMessage = "OnIdle hook disabled";
        }
        g_idle_counter = 0;
      }

      static void OnIdle(object sender, EventArgs e)
      {
        // The static handlers write to the shared PanelViewModel rather than to a particular
        // instance.
        PanelViewModel.IdleMessage = $"OnIdle {++g_idle_counter}";
      }

      static void OnSettingsSaved(object sender, PersistentSettingsSavedEventArgs e)
      {
        PanelViewModel.SettingsChangedMessage = $"SettingsSaved {++g_saved_count}";
        PanelViewModel.UpdateCounterMessage();
        // Raising the change makes the bound checkbox re-read the flag from settings after a save.
        PanelViewModel.RaisePropertyChanged(nameof(PanelViewModel.UseMultipleCounters));
      }

      public void UpdateCounterMessage()
      {
        Message = $"Counter set to {Counter}, save count {g_saved_count}";
      }

      public void Refresh()
      {
        UpdateCounterMessage();
      }

      string m_message;
      public string Message
      {
        get => (m_message ?? string.Empty);
        set => SetProperty(value, ref m_message);
      }

      string m_settings_changed_message;
      public string SettingsChangedMessage
      {
        get => (m_settings_changed_message ?? string.Empty);
        set => SetProperty(value, ref m_settings_changed_message);
      }

      string m_idle_message = "OnIdle hook disabled";
      public string IdleMessage
      {
        get => (m_idle_message ?? string.Empty);
        set => SetProperty(value, ref m_idle_message);
      }

      bool m_use_multiple_counters;
      public bool? UseMultipleCounters
      {
        // Reads the command's own settings and never returns null, even though the type is
        // nullable.
        get => TestChangeSettingsFile.Instance.Settings.GetBool(nameof(UseMultipleCounters), false);
        set
        {
          // A null value is stored as false, and the cache is refreshed by reading the stored
          // value back. Change notification fires only when that stored value differs, so writing
          // null while false is stored raises nothing.
          var old_value = m_use_multiple_counters;
          TestChangeSettingsFile.Instance.Settings.SetBool(nameof(UseMultipleCounters), value ?? false);
          m_use_multiple_counters = UseMultipleCounters ?? false;
          if (m_use_multiple_counters != old_value)
            RaisePropertyChanged(nameof(UseMultipleCounters));
        }
      }

      public void IncrementCounter()
      {
        Counter = Counter + 1;
      }

      public PersistentSettings Settings => CommandsPlugIn.Instance.Settings;

      /// <summary>
      /// Gives "TestChangeSettingsFile.Counter"; indexed keys append the number, so index 3 gives
      /// "TestChangeSettingsFile.Counter3".
      /// </summary>
      string Key => TestChangeSettingsFile.Instance.EnglishName + ".Counter";

      /// <summary>
      /// Reads and writes the plugin settings directly without raising a change, so Message updates
      /// only when UpdateCounterMessage runs.
      /// </summary>
      public int Counter
      {
        get => Settings.GetInteger(Key, 0);
        set => Settings.SetInteger(Key, value);
      }

      public void IncrementCounter(int index)
      {
        int counter = GetCounter(index);
        SetCounter(index, counter + 1);
      }

      public string GetKey(int index) => $"{Key}{index}";

      public int GetCounter(int index)
      {
        return Settings.GetInteger(GetKey(index), 0);
      }

      public void SetCounter(int index, int value)
      {
        Settings.SetInteger(GetKey(index), value);
      }
    }

    static SettingsPanelViewModel g_pane_view_model;

    /// <summary>
    /// Created on first access and then shared by the command and every panel instance.
    /// </summary>
    internal static SettingsPanelViewModel PanelViewModel => g_pane_view_model ?? (g_pane_view_model = new SettingsPanelViewModel());

    public SettingsPanel()
    {
      DataContext = PanelViewModel;
      var inc = new Button
      {
        Text = "Change Settings Counter",
      };

      inc.Click += (sender, args) =>
      {
        // Each click runs 20 passes with a 100 ms sleep each, blocking the UI for about two
        // seconds. With multiple counters on, indexed counters 0 to 19 each rise by one per click.
        if (!(DataContext is SettingsPanelViewModel vm))
          return;

        for (int i = 0; i < 20; i++)
        {
          vm.IncrementCounter();
          if (vm.UseMultipleCounters == true)
            vm.IncrementCounter(i);
          Thread.Sleep(100);
        }

        vm.UpdateCounterMessage();
      };

      var reset = new Button
      {
        Text = "Reset Counter"
      };
      reset.Click += (sender, e) =>
      {
        // Resets only the main counter; the indexed counters and Message are left as they are.
        PanelViewModel.Counter = 0;
      };

      var refresh = new Button
      {
        Text = "Refresh"
      };
      refresh.Click += (sender, e) =>
      {
        (DataContext as SettingsPanelViewModel)?.Refresh();
      };

      var toggle_idle = new Button
      {
        Text = "Toggle OnIdle Hook"
      };
      toggle_idle.Click += (sender, e) =>
      {
        (DataContext as SettingsPanelViewModel)?.ToggleOnIdle();
      };

      var use_multiple_counters_checkbox = new CheckBox { Text = "Use multiple counters" };
      // The checkbox's state is bool?, matching the nullable property, and the setter turns an
      // indeterminate null into false.
      use_multiple_counters_checkbox.CheckedBinding.BindDataContext((SettingsPanelViewModel m) => m.UseMultipleCounters);

      var tablelayout = new RhinoPanelTableLayout();

      var box = new TextArea
      {
        ReadOnly = true
      };
      box.TextBinding.BindDataContext((SettingsPanelViewModel m) => m.Message);

      var settings_changed_box = new TextArea
      {
        ReadOnly = true
      };
      settings_changed_box.TextBinding.BindDataContext((SettingsPanelViewModel m) => m.SettingsChangedMessage);

      var idle_box = new TextArea
      {
        ReadOnly = true
      };
      idle_box.TextBinding.BindDataContext((SettingsPanelViewModel m) => m.IdleMessage);

      tablelayout.Rows.Add(new Label { Text = "Settings test panel" });
      tablelayout.Rows.Add(inc);
      tablelayout.Rows.Add(reset);
      tablelayout.Rows.Add(refresh);
      tablelayout.Rows.Add(use_multiple_counters_checkbox);
      // Rows marked ScaleHeight share the panel's spare vertical space.
      tablelayout.Rows.Add(new TableRow(box) { ScaleHeight = true });
      tablelayout.Rows.Add(new TableRow(settings_changed_box) { ScaleHeight = true });
      tablelayout.Rows.Add(toggle_idle);
      tablelayout.Rows.Add(new TableRow(idle_box) { ScaleHeight = true });

      Content = tablelayout;
    }
  }
}
