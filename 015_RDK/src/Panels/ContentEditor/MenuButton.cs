/*
 * Shows a hamburger image button that, when the mouse is released over it, builds and pops up a
 * context menu of render content tasks for one content kind. Each click has GetTaskOriginFactory
 * make a factory tied to the view model's native controller, fills a MenuTaskCollection from that
 * factory's origin, and sorts the tasks into the main menu, a Thumbnails submenu and a Create New
 * submenu. Each menu item is a ContextMenuCommand that keeps only the task id. When it runs, it
 * rebuilds a fresh factory and collection and executes the task found by that id.
 */
namespace RDK.Panels.ContentEditor
{
  using Rhino.UI;
  using Rhino.UI.Controls;
  using Rhino.Resources;
  using System;
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino;
  using Rhino.Render;
  using Rhino.Render.UICommands;
  using RDK.DataSources;

  /// <summary>
  /// A control holding a menu command button used in RDK material,
  /// texture and environment UI panels.
  /// </summary>
  class MenuButton : Panel
  {
    /// <summary>
    /// Created in InitializeControls; its CppPointer is set as the controller on every task origin
    /// factory this button makes.
    /// </summary>
    private MenuButtonViewModel m_view_model;
    private readonly RenderContentKind m_kind;

    private ImageButton m_button;

    /// <summary>
    /// When not null, this is appended after a separator at the bottom of the Thumbnails submenu
    /// each time the menu is built.
    /// </summary>
    public Command ThumbSliderCommand { get; set; }

    public MenuButtonViewModel ViewModel
    {
      get { return m_view_model; }
    }

    /// <summary>
    /// Constructs menu button object with supplied content kind.
    /// </summary>
    /// <param name="kind"></param>
    public MenuButton(RenderContentKind kind)
    {
      m_kind = kind;

      InitializeControls();
      InitializeLayout();
    }

    public void HookViewModel()
    {
    }

    public void UnHookViewModel()
    {
    }

    private void InitializeControls()
    {
      m_view_model = new MenuButtonViewModel();

      // Kinds other than the three handled below keep the empty description.
      string strDescription = "";
      switch( m_kind)
      {
        case RenderContentKind.Material:
          strDescription = Localization.LocalizeString( "Material menu", 396);
          break;

        case RenderContentKind.Environment:
          strDescription = Localization.LocalizeString( "Environment menu", 431);
          break;

        case RenderContentKind.Texture:
          strDescription = Localization.LocalizeString( "Texture menu", 432);
          break;
      }

      m_button = new ImageButton( Rhino.Resources.ResourceIds.Svg_PanelsHamburgerSvg, strDescription);
      // The menu opens on mouse release, not on a click event.
      m_button.MouseUp += OnButtonClick;
    }

    private void InitializeLayout()
    {
      Content = m_button;
    }

    void OnButtonClick(object sender, EventArgs e)
    {
      SetContextMenu(true);
    }

    private void SetContextMenu(bool bOnItem)
    {
      // A fresh menu is built on every open, so task labels, enabled states and icons reflect the
      // state at that moment.
      ContextMenu = new ContextMenu();

      ButtonMenuItem submenu_menu_thumbnails = null;
      ButtonMenuItem submenu_createnew = null;

      // The factory is disposed at the end of this method, after the menu items have been built
      // from its origin.
      MenuTaskOriginFactory task_factory = GetTaskOriginFactory(true);
      MenuTaskCollection task_collection = new MenuTaskCollection();

      var origin = task_factory.Origin();
      task_collection.Build(origin, bOnItem);

      if (null == submenu_menu_thumbnails )
        submenu_menu_thumbnails = new ButtonMenuItem() { Text = Localization.LocalizeString( "Thumbnails", 1188) };

      if (null == submenu_createnew)
        submenu_createnew = new ButtonMenuItem() { Text = Localization.LocalizeString( "Create New", 1336) };

      // Create New is filled before the main loop, so it is complete when it is inserted into the
      // main menu.
      BuildCreateNewMenu(submenu_createnew, task_collection, origin, bOnItem);

      // Create New goes just before the main-menu task whose MenuOrder equals this value; if no
      // task matches, the submenu is not added.
      int order = UnsafeNativeMethods.Rdk_GetCreateNewMenuOrder();
      for (int i = 0; i < task_collection.Count(); i++)
      {
        var task = task_collection.Task(i);

        // Tasks whose Query fails for this origin are left out entirely, and tasks belonging to
        // submenus other than Thumbnails and Main are ignored.
        if (task.Query(origin, true))
        {
          var separator = task.MenuSeparators();
          var submenu = task.SubMenu();

          if (submenu == UICommandSubMenus.Thumbnails)
          {
            // Before adds a separator ahead of the item, After adds one behind it, and Surround
            // adds both.
            if ((separator == UICommandSeparator.Before) || (separator == UICommandSeparator.Surround) )
              submenu_menu_thumbnails.Items.AddSeparator();

            submenu_menu_thumbnails.Items.Add(new ContextMenuCommand(task, origin, m_kind, bOnItem, this));

            if ((separator == UICommandSeparator.After) || (separator == UICommandSeparator.Surround))
              submenu_menu_thumbnails.Items.AddSeparator();
          }
          else if (submenu == UICommandSubMenus.Main)
          {
            if ((separator == UICommandSeparator.Before) || (separator == UICommandSeparator.Surround))
              ContextMenu.Items.AddSeparator();

            if( task.MenuOrder( origin) == order)
              ContextMenu.Items.Add(submenu_createnew);

            ContextMenu.Items.Add(new ContextMenuCommand(task, origin, m_kind, bOnItem, this));

            if ((separator == UICommandSeparator.After) || (separator == UICommandSeparator.Surround))
              ContextMenu.Items.AddSeparator();
          }
        }
      }

      if (null != ThumbSliderCommand)
      {
        submenu_menu_thumbnails.Items.AddSeparator();
        submenu_menu_thumbnails.Items.Add( ThumbSliderCommand);
      }

      ContextMenu.Items.Add(submenu_menu_thumbnails);
      // Keeps the origin reachable until the factory is disposed, because the menu-building calls
      // above used it.
      GC.KeepAlive( origin);
      task_factory.Dispose();

      // The handler is detached again in OnContextMenuClosed.
      ContextMenu.Closed += OnContextMenuClosed;
      ContextMenu.Show(this);
    }

    private void BuildCreateNewMenu(

      ButtonMenuItem submenu_createnew,
      MenuTaskCollection taskCollection,
      UICommandOrigin origin,
      bool bOnItem)
    {
      // TaskTypeListBuilder fills ids with the task ids for this kind. An id with no matching task
      // becomes a separator unless it is the last id. For example, ids [A, X, B, Y] where X and Y
      // match nothing give A, separator, B.
      InstanceIdArray ids = new InstanceIdArray();
      TaskTypeListBuilder task_type_list_builder = new TaskTypeListBuilder(ids, m_kind);

      RenderContentCollection rccTest = new RenderContentCollection();

      task_type_list_builder.Build(rccTest);
      for (int i = 0; i < ids.Count(); i++)
      {
        var task = taskCollection.Find(ids.At(i));

        if (null != task)
        {
          submenu_createnew.Items.Add(new ContextMenuCommand(task, origin, m_kind, bOnItem, this));
        }
        else
        {
          if (i < ids.Count() - 1)
            submenu_createnew.Items.AddSeparator();
        }
      }

      // Once the list is built, the native side is told to set its flags for more types, using
      // phase 1.
      uint phase = 1;
      UnsafeNativeMethods.CRhRdkTask_RhRdkSetFlagsForMoreTypes(phase);
    }

    void OnContextMenuClosed(object sender, EventArgs e)
    {
      if (null != ContextMenu)
        ContextMenu.Closed -= OnContextMenuClosed;
    }

    RenderUICommandContext GetUserControl()
    {
      return RenderUICommandContext.MainWindow;
    }

    /// <summary>
    /// The factory allows only this button's kind. The caller owns the returned factory and
    /// disposes it, as SetContextMenu and OnExecuted do.
    /// </summary>
    public MenuTaskOriginFactory GetTaskOriginFactory(bool bOnItem)
    {
      RenderContentKindList kinds = new RenderContentKindList();
      kinds.Add(m_kind);

      var factory = new MenuTaskOriginFactory
      {
        UserControl = GetUserControl(),
        AllowedKinds = kinds,
        Ambivalent = true
      };
      factory.SetController(m_view_model.CppPointer);

      return factory;
    }

    /// <summary>
    /// Takes the label, the enabled state and the icon from the task once, when the item is built;
    /// only the task id is kept for execution.
    /// </summary>
    class ContextMenuCommand : Command
    {
      private Guid m_task_uuid;
      private readonly RenderContentKind m_kind;
      private readonly bool m_bOnItem;
      private readonly bool m_bIsSeparator = false;
      private readonly MenuButton m_menu_button;

      public bool IsSeparator
      {
        get { return m_bIsSeparator; }
      }

      /// <summary>
      /// Builds an item that reports IsSeparator; it carries no task.
      /// </summary>
      public ContextMenuCommand()
      {
        m_bIsSeparator = true;
      }

      public ContextMenuCommand( UICommand task, UICommandOrigin origin, RenderContentKind kind, bool bOnItem, MenuButton menu_button)
      {
        m_task_uuid = task.Id();
        m_kind = kind;
        m_bOnItem = bOnItem;
        m_menu_button = menu_button;

        MenuText = task.MenuString(origin, m_kind);

        // The task updates this object for the given origin. An icon is loaded only for enabled
        // items: the 32 by 32 IconIn when checked, and IconOut otherwise.
        var update = new UICommandUpdate(origin);
        task.Update(update);
        Enabled = update.IsEnabled();

        if (Enabled)
        {
          if (update.IsChecked())
          {
            System.Drawing.Bitmap image = task.IconIn(m_kind, 32, 32);
            if (null != image)
              Image = image.ToEto();
          }
          else
          {
            System.Drawing.Bitmap image = task.IconOut(m_kind, 32, 32);
            if (null != image)
              Image = image.ToEto();
          }
        }
      }

      protected override void OnExecuted(EventArgs e)
      {
        base.OnExecuted(e);

        // We need a new taskFactory because the taskFactory used to build
        // the menu has already been disposed.

        MenuTaskOriginFactory taskFactory = m_menu_button.GetTaskOriginFactory( m_bOnItem);
        MenuTaskCollection taskCollection = new MenuTaskCollection();

        var origin = taskFactory.Origin();
        taskCollection.Build(origin, m_bOnItem);

        // If the rebuilt collection no longer holds this id, nothing is executed.
        UICommand task = taskCollection.Find(m_task_uuid);

        if (null != task)
          task.UserExecute(origin);

        GC.KeepAlive(origin);
        taskFactory.Dispose();
      }
    }
  }
}
