/*
 * Keeps a notifications panel's icon matched to the highest severity among the current
 * notifications, and opens that panel when a notification above Info severity is present. The
 * instance constructor registers the panel with an icon for the current maximum severity. The
 * static constructor records its thread as the main thread and subscribes to the notification
 * collection's change event. That handler recomputes the maximum, swaps the icon and, if the panel
 * is hidden, opens it in the first of three known dock bars or as a floating panel. The
 * Notifications command opens the panel, or in scripted mode offers Hide, Show or Toggle, and a
 * hidden test command alternates the panel icon on each run.
 */
using Commands.UI;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using static Rhino.Resources.Assets;
using Rhino.Runtime.Notifications;
using Rhino.UI;
using System;
using System.Linq;
using System.Threading;

namespace Commands.Commands
{
  [CommandStyle(Style.Hidden)]
  public class TestNotificationsChangePanelIconCommand : Command
  {
    public override string EnglishName => "TestNotificationsChangePanelIcon";

    /// <summary>
    /// Starts false, so the first run of the test command applies the warning icon.
    /// </summary>
    private bool UseDefaultIcon { get; set; }

    /// <summary>
    /// Picks the serious icon when useDefault is true and the warning icon when it is false.
    /// </summary>
    private string IconPath(bool useDefault) => useDefault ? Rhino.Resources.ResourceIds.NotificationsSeriousPanelIco : Rhino.Resources.ResourceIds.NotificationsWarningPanelIco;

    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      // The icon comes from the flag before it is flipped, so runs alternate warning, serious,
      // warning and so on.
      Panels.ChangePanelIcon(typeof(NotificationsPanel), Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(IconPath(UseDefaultIcon)));
      UseDefaultIcon = !UseDefaultIcon;
      return Result.Success;
    }
  }

  public class NotificationsCommand : Command
  {
    public NotificationsCommand()
    {
      // REGISTERED - the panel is registered when the command constructor is run.
      // This line is all that is necessary to register your custom panel.
      Panels.RegisterPanel(PlugIn, typeof(NotificationsPanel), Rhino.UI.Localization.LocalizeString("Notifications", 1295), IconFromNotificationSeverity(_GetMaxSeverity()));
      // Instance returns the most recently constructed command and is null until the constructor
      // has run.
      _instance = this;
    }

    private static NotificationsCommand _instance;
    public static NotificationsCommand Instance => _instance;

    public override string EnglishName => LOC.COMMANDNAME("Notifications");

    /// <summary>
    /// Linear scan that relies on the enum's ordering; an empty collection yields Default, and Info
    /// plus Warning yields Warning.
    /// </summary>
    static Notification.Severity _GetMaxSeverity()
    {
      var max = Notification.Severity.Default;
      foreach (var notification in NotificationCenter.Notifications)
      {
        if (notification.SeverityLevel > max)
          max = notification.SeverityLevel;
      }
      return max;
    }

    /// <summary>
    /// Off Windows the default icon is always used; on Windows, Error and Severe share the serious
    /// icon and any unlisted value falls back to the default.
    /// </summary>
    static System.Drawing.Icon IconFromNotificationSeverity(Notification.Severity maxSeverity)
    {
      var iconPath = Rhino.Resources.ResourceIds.NotificationsDefaultPanelIco;
      if (Rhino.Runtime.HostUtils.RunningOnWindows)
      {
        switch (maxSeverity)
        {
          case Notification.Severity.Default:
            iconPath = Rhino.Resources.ResourceIds.NotificationsDefaultPanelIco;
            break;
          case Notification.Severity.Info:
            iconPath = Rhino.Resources.ResourceIds.NotificationsInfoPanelIco;
            break;
          case Notification.Severity.Warning:
            iconPath = Rhino.Resources.ResourceIds.NotificationsWarningPanelIco;
            break;
          case Notification.Severity.Error:
          case Notification.Severity.Severe:
            iconPath = Rhino.Resources.ResourceIds.NotificationsSeriousPanelIco;
            break;
          default:
            iconPath = Rhino.Resources.ResourceIds.NotificationsDefaultPanelIco;
            break;
        }
      }
      return Rhino.Resources.Assets.Rhino.SystemDrawing.Icons.TryGet(iconPath);
    }

    /// <summary>
    /// As a static field initializer, this is created before the static constructor body runs.
    /// </summary>
    static ModalQueueWatcher _modalWatcher = new ModalQueueWatcher(NotificationCenter.Notifications);
    private static int _mainThreadId;
    /// <summary>
    /// Runs once, on first use of the type; whatever thread that is becomes the only thread the
    /// change handler accepts.
    /// </summary>
    static NotificationsCommand()
    {
      _mainThreadId = Thread.CurrentThread.ManagedThreadId;
      NotificationCenter.Notifications.CollectionChanged += (sender, e) =>
      {
        var currentThreadId = Thread.CurrentThread.ManagedThreadId;
        // A change raised on any other thread throws before the icon or panels are touched.
        if (currentThreadId != _mainThreadId)
          throw new InvalidOperationException($"Notifications must be accessed from the main thread. It was accessed from thread id {currentThreadId}");

        var maxSeverity = _GetMaxSeverity();
        Panels.ChangePanelIcon(typeof(NotificationsPanel), IconFromNotificationSeverity(maxSeverity));

        // Auto open notification panel if not visible and a notification above info severity is present
        if (maxSeverity > Notification.Severity.Info && !Panels.IsPanelVisible(NotificationsPanel.PanelId, false))
        {
          // The three panel ids are tried in order; a Guid.Empty dock bar result counts as that
          // panel not being docked, and the next one is tried.
          var focusedViewportPanelId = new Guid("{ 0xf8fb4f9,  0xc213, 0x4a6e, { 0x8e, 0x79, 0xb, 0xec, 0xe0, 0x2d, 0xf8, 0x2a  } }");
          var sidePanelId = new Guid("{ 0x34ffb674, 0xc504, 0x49d9, { 0x9f, 0xcd, 0x99, 0xcc, 0x81, 0x1d, 0xcd, 0xa2 } }");
          var layoutsPanelId = new Guid("{ 0x3610bf83, 0x47d,  0x4f7f, { 0x93, 0xfd, 0x16, 0x3e, 0xa3, 0x5, 0xb4, 0x93  } }");

          var openPanels = Panels.GetOpenPanelIds();

          //show in focused viewport's dockbar
          if (Panels.PanelDockBar(focusedViewportPanelId) != Guid.Empty)
            Panels.OpenPanel(Panels.PanelDockBar(focusedViewportPanelId), NotificationsPanel.PanelId, false);
          //show in side panel container
          else if (Panels.PanelDockBar(sidePanelId) != Guid.Empty)
            Panels.OpenPanel(Panels.PanelDockBar(sidePanelId), NotificationsPanel.PanelId, false);
          //show in layouts panel
          else if (Panels.PanelDockBar(layoutsPanelId) != Guid.Empty)
            Panels.OpenPanel(Panels.PanelDockBar(layoutsPanelId), NotificationsPanel.PanelId, false);
          else
            //show a floating panel...
            Panels.OpenPanel(NotificationsPanel.PanelId, false);
        }
      };
    }

    /// <summary>
    /// Scripted runs get a three-way option prompt, while interactive runs always open the panel.
    /// </summary>
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      var panelId = NotificationsPanel.PanelId;
      if (mode == RunMode.Scripted)
      {
        // Visibility is read once before prompting, and the chosen action is decided from that
        // reading.
        var isPanelVisible = Panels.IsPanelVisible(panelId, true);
        var getString = new Rhino.Input.Custom.GetOption();
        getString.SetCommandPrompt(Rhino.UI.Localization.LocalizeString("Choose notifications visibility", 1377));
        var closeOption = getString.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Hide", 1948));
        var openOption = getString.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Show", 2174));
        var toggleOption = getString.AddOption(Rhino.UI.Localization.LocalizeCommandOptionName("Toggle", 2175));
        getString.Get();
        // Cancellation or any other non-success result from the prompt becomes the command's
        // result.
        if (getString.CommandResult() != Result.Success)
          return getString.CommandResult();

        var option = getString.Option();
        if (option == null)
          return Result.Failure;

        // The chosen index is matched against the indices returned by AddOption; Hide and Show do
        // nothing when the panel is already in the requested state.
        var i = option.Index;
        if (i == closeOption)
        {
          if (isPanelVisible)
            Panels.ClosePanel(panelId);
        }
        else if (i == openOption)
        {
          if (!isPanelVisible)
            Panels.OpenPanel(panelId);
        }
        else if (i == toggleOption)
        {
          if (isPanelVisible)
            Panels.ClosePanel(panelId);
          else
            Panels.OpenPanel(panelId);
        }
      }
      else
      {
        Panels.OpenPanel(panelId);
      }
      return Result.Success;
    }
  }
}
