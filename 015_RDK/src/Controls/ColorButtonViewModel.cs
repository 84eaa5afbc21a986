/*
 * Connects a color-swatch control to data sources owned by a controller or by a panel section.
 * Each constructor registers a color data source, plus child-slot and drag-drop sources when it is
 * given a slot name. The properties read or write these sources through GetData, and every write
 * is followed by a Commit on the same provider. Once HookListeners is called, data-changed and
 * undo/redo events run DisplayData, which finds the child content in the current selection, or
 * raise PropertyChanged for the bound view. Edit, remove and change actions run RDK tasks on the
 * child slot, and Dispose unhooks the events and deletes the sources the constructors created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Rhino.Render;
using Rhino.Runtime.InteropWrappers;
using RDK.DataSources;
using RDK.DragDrop;
using RDK.Utilities;
using Rhino.Render.DataSources;
using Rhino.Render.UICommands;
using Rhino.UI;
using Rhino.UI.Controls;
using ColorData = RDK.DataSources.ColorData;

namespace RDK.Controls
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// The view model for a color button that displays and edits a color and an optional child texture.
  /// </summary>
  class ColorButtonViewModel : GenericController, INotifyPropertyChanged
  {
    #region member variable fields
    /// <summary>
    /// Name of the child slot whose texture this button shows. An empty string means the button
    /// shows a color only, and both the constructors and DisplayData branch on that.
    /// </summary>
    private readonly string m_childslot_name;
    /// <summary>
    /// Child content found in the selection by DisplayData, which resets it to null at the start of
    /// each lookup.
    /// </summary>
    private RenderContent m_render_content;

    /// <summary>
    /// Its pointer is handed to the color data source registration in every constructor, and it is
    /// disposed in Dispose.
    /// </summary>
    readonly ColorData m_color_data;
    /// <summary>
    /// Set only by the render-settings constructor and left at its default by the others. When it
    /// is not None, RhinoSettings changes run CheckIfRenderSettingsColorsChanged.
    /// </summary>
    private readonly ColorButtonRenderSettingsColor m_rendersettings_color_type;
    /// <summary>
    /// When true, DisplayData raises a Color change every time it refreshes.
    /// </summary>
    private readonly bool m_bNoTexture;

    /// <summary>
    /// Keeps the event handlers from being added or removed twice.
    /// </summary>
    private bool m_hook;
    /// <summary>
    /// The last value computed by the Color getter, which CheckIfRenderSettingsColorsChanged
    /// compares against to detect a change.
    /// </summary>
    private Eto.Drawing.Color? m_color;
    /// <summary>
    /// Passed to every Eto color conversion to keep or drop alpha, and set through SetUseAlpha.
    /// </summary>
    private bool m_use_alpha;
    private bool _disposed;
    #endregion
    #region properties
    /// <summary>
    /// Reader and writer accessors differ only in the two flags passed to GetData. Every writer use
    /// in this class is followed by a Commit of the same provider id.
    /// </summary>
    public RDK.DataSources.ColorData ColorDataReader
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ColorData, false, false) as RDK.DataSources.ColorData; }
    }
    public RDK.DataSources.ColorData ColorDataWriter
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ColorData, true, true) as RDK.DataSources.ColorData; }
    }
    public RdkContentChildSlot ContentChildSlotReader
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentChildSlot, false, false) as RdkContentChildSlot; }
    }
    public RdkContentChildSlot ContentChildSlotWriter
    {
      get { return GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentChildSlot, true, true) as RdkContentChildSlot; }
    }
    /// <summary>
    /// Yields null when no drag-drop source is available for the provider.
    /// </summary>
    public RDK.DragDrop.DragDropDataCollection DragDropColorDataCollection
    {
      get
      {
        var dd = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropColor, false, true) as RDK.DragDrop.DragDrop;
        return null != dd ? dd.GetDragDataCollection() : null;
      }
    }
    public RDK.DragDrop.DragDropDataCollection DragDropDataCollection
    {
      get
      {
        var dd = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropSubNode, false, true) as RDK.DragDrop.DragDrop;
        return null != dd ? dd.GetDragDataCollection() : null;
      }
    }
    #endregion

    #region public interface
    /// <summary>
    /// The getter returns null only when the source has no single color, and it returns the default
    /// Eto color when no source exists at all. The setter ignores null and copies the R, G, B and A
    /// channels into a Color4f before committing.
    /// </summary>
    public Eto.Drawing.Color? Color
    {
      get
      {
        ColorData cd = ColorDataReader;
        // Reset first so that m_color reflects this read even when no data source exists.
        m_color = default(Eto.Drawing.Color);
        if (null != cd)
        {
          Rhino.Display.Color4f? c = cd.GetColor();
          if (!c.HasValue)
            return null;
          m_color = RdkUtilities.ConvertToEtoColor(c?.AsSystemColor(), m_use_alpha);
        }
        return m_color;
      }
      set
      {
        m_color = value;
        if (m_color.HasValue)
        {
          var cd = ColorDataWriter;

          if (null != cd)
          {
            var color = m_color.Value;
            var c4F = new Rhino.Display.Color4f(color.R, color.G, color.B, color.A);
            cd.SetColor(c4F);

            Commit(Rhino.UI.Controls.DataSource.ProviderIds.ColorData);
          }
        }
      }
    }

    /// <summary>
    /// The getter returns null when the source yields no list and an empty list when there is no
    /// source. The setter converts each Eto color to a Color4f and commits the whole list at once.
    /// </summary>
    public List<Eto.Drawing.Color>? Colors
    {
      get
      {
        var cd = ColorDataReader;
        var colors = new List<Eto.Drawing.Color>();
        if (null != cd)
        {
          var clrs = cd.GetColors();
          if (null == clrs) return null;
          foreach (var c in clrs)
            colors.Add(c.AsSystemColor().ConvertToEtoColor(m_use_alpha));
          return colors;
        }
        return [];
      }
      set
      {
        var cd = ColorDataWriter;
        List<Rhino.Display.Color4f> colors = [];
        foreach (var c in value)
          colors.Add(new Rhino.Display.Color4f(c.R, c.G, c.B, c.A));
        cd.SetColors(colors);
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ColorData);
      }
    }

    /// <summary>
    /// Gets or sets the RenderContent associated with this. This value may be null.
    /// </summary>
    public RenderContent RenderContent
    {
      get => m_render_content;

      set
      {
        // Plain assignment with no change event; DisplayData announces RenderContent itself.
        if (value != m_render_content)
        {
          m_render_content = value;
        }
      }
    }
    #endregion

    /// <summary>
    /// Data sources created by the constructors and deleted in Dispose. The child-slot pointers
    /// stay IntPtr.Zero when the slot name is empty.
    /// </summary>
    private IntPtr m_pdDragDropDataDource = IntPtr.Zero;
    private IntPtr m_pdChildSlotDataDource = IntPtr.Zero;
    private IntPtr m_pDragDropChildSlotDataSource = IntPtr.Zero;

    /// <summary>
    /// Public constructor for user interface controllers.
    /// </summary>
    public ColorButtonViewModel(IntPtr pController, string childslot_name,
                                bool bNoTexture, string param_name = "")
      : base(pController)
    {
      m_childslot_name = childslot_name;
      m_bNoTexture = bNoTexture;
      m_color_data = new RDK.DataSources.ColorData(param_name, "");
      m_color_data.CopyDataSourcesFromController(pController);
      // With an empty name, only the color source and the color drag-drop source are registered.
      // Otherwise the slot name is also used to create the child-slot source and the sub-node
      // drag-drop source.
      if (m_childslot_name.Equals(""))
      {
        UnsafeNativeMethods.RdkColorDatasourceFromController(pController, CppPointer, m_color_data.CppPointer);
        m_pdDragDropDataDource = UnsafeNativeMethods.RdkColorDragDropDatasource(CppPointer);
      }
      else
      {
        // The wrapper's pointer is valid only inside this using block, so every call that needs
        // the slot name is made here.
        using (var csname = new StringWrapper(m_childslot_name))
        {
          var pcsname_source = csname.ConstPointer;
          UnsafeNativeMethods.RdkColorDatasourceFromController(pController, CppPointer, m_color_data.CppPointer);
          m_pdDragDropDataDource = UnsafeNativeMethods.RdkColorDragDropDatasource(CppPointer);
          m_pdChildSlotDataDource = UnsafeNativeMethods.RdkColorChildSlotDatasource(CppPointer, pcsname_source);
          m_pDragDropChildSlotDataSource =
            UnsafeNativeMethods.RdkSubNodeDragDropDatasource(CppPointer, pcsname_source);
        }
      }
    }

    /// <summary>
    /// Public constructor for Panels.
    /// </summary>
    public ColorButtonViewModel(Rhino.UI.Controls.EtoCollapsibleSection parent_section, string childslot_name, bool bNoTexture, bool bColorChildSlot = false,
                                string param_name= "", bool no_content_with_param=false)
    {
      m_childslot_name = childslot_name;
      m_bNoTexture = bNoTexture;
      // The slot name given to ColorData depends on the flags. It is childslot_name when
      // bColorChildSlot is set, null when no_content_with_param is set, and an empty string
      // otherwise.
      if (bColorChildSlot)
        m_color_data = new RDK.DataSources.ColorData(param_name,childslot_name);
      else if (no_content_with_param)
        m_color_data = new RDK.DataSources.ColorData(param_name, null);
      else
        m_color_data = new RDK.DataSources.ColorData(param_name,"");

      m_color_data.CopyDataSourcesFromSection(parent_section.CppPointer);
      // A null slot name does not take this branch and goes to the child-slot branch instead.
      if (null != m_childslot_name &&  m_childslot_name.Equals(""))
      {
        UnsafeNativeMethods.RdkColorDatasourceFromSection(parent_section.CppPointer, CppPointer, m_color_data.CppPointer);
        m_pdDragDropDataDource = UnsafeNativeMethods.RdkColorDragDropDatasource(CppPointer);
      }
      else
      {
        if (m_color_data != null)
        {
          using (var csname = new StringWrapper(m_childslot_name))
          {
            var pcsname_source = csname.ConstPointer;
            UnsafeNativeMethods.RdkColorDatasourceFromSection(parent_section.CppPointer, CppPointer, m_color_data.CppPointer);
            m_pdDragDropDataDource = UnsafeNativeMethods.RdkColorDragDropDatasource(CppPointer);
            m_pdChildSlotDataDource = UnsafeNativeMethods.RdkColorChildSlotDatasource(CppPointer, pcsname_source);
            m_pDragDropChildSlotDataSource =
              UnsafeNativeMethods.RdkSubNodeDragDropDatasource(CppPointer, pcsname_source);
          }
        }
      }
    }
    /// <summary>
    /// Public constructor for Panels.
    /// </summary>
    public ColorButtonViewModel(Rhino.UI.Controls.EtoCollapsibleSection parent_section, ColorButtonRenderSettingsColor type, bool bNoTexture)
    {
      // Render-settings buttons register only the color source, so Dispose finds no pointers of
      // its own to delete. Because their slot name stays null, DisplayData returns early for them.
      m_rendersettings_color_type = type;
      m_bNoTexture = bNoTexture;
      m_color_data = new RDK.DataSources.ColorData(type);
      m_color_data.CopyDataSourcesFromSection(parent_section.CppPointer);
      UnsafeNativeMethods.RdkColorDatasourceFromSection(parent_section.CppPointer, CppPointer, m_color_data.CppPointer);
    }

    /// <summary>
    /// Changes only the conversions made after this call, so it should be called before Color is
    /// read.
    /// </summary>
    public void SetUseAlpha(bool bAlpha)
    {
      m_use_alpha = bAlpha;
    }

    /// <summary>
    /// StartUndo and EndUndo bracket a series of edits on the color source, and both do nothing
    /// when no source is available.
    /// </summary>
    public void StartUndo()
    {
      var cd = ColorDataReader;
      if (null != cd)
        cd.StartUndo();
    }
    public void EndUndo()
    {
      var cd = ColorDataReader;
      if (null != cd)
        cd.EndUndo();
    }
    /// <summary>
    /// Color drops and content drops go through separate providers, DragDropColor and
    /// DragDropSubNode. Each is committed after the notification.
    /// </summary>
    public void NotifyDropCompleted(RDK.DragDrop.DragDrop.DragOperation operation)
    {
      RDK.DragDrop.DragDrop? dd = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropColor, true, true) as RDK.DragDrop.DragDrop;
      if (null != dd)
      {
        dd.NotifyDropCompleted(operation);
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.DragDropColor);
      }
    }
    public void NotifyDropCompletedContent(RDK.DragDrop.DragDrop.DragOperation operation)
    {
      RDK.DragDrop.DragDrop? dd = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropSubNode, true, true) as RDK.DragDrop.DragDrop;
      if (null != dd)
      {
        dd.NotifyDropCompleted(operation);
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.DragDropSubNode);
      }
    }

    /// <summary>
    /// Returns what SetDragDataCollection reports, or false when no sub-node drag-drop source
    /// exists.
    /// </summary>
    public bool DropContents(RDK.DragDrop.DragDropDataCollection collection, RDK.DragDrop.DragDrop.DragOperation op)
    {
      bool rc = false;
      RDK.DragDrop.DragDrop? dd = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropSubNode, true, true) as RDK.DragDrop.DragDrop;
      if (null != dd)
      {
        rc = dd.SetDragDataCollection(collection, IntPtr.Zero, op);
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.DragDropSubNode);
      }
      return rc;
    }

    public bool DropColor(RDK.DragDrop.DragDropDataCollection collection)
    {
      bool rc = false;

      // The whole drop is recorded as one undo step. Color is announced afterwards so the view
      // rereads the dropped color.
      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Content dropped", 782)))
      {
        RDK.DragDrop.DragDrop? dd = GetData(Rhino.UI.Controls.DataSource.ProviderIds.DragDropColor, true, true) as RDK.DragDrop.DragDrop;
        if (null != dd)
        {
          rc = dd.SetDragDataCollection(collection, IntPtr.Zero, RDK.DragDrop.DragDrop.DragOperation.Copy);
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.DragDropColor);
          OnPropertyChanged(nameof(Color));
        }
      }
      return rc;
    }

    /// <summary>
    /// Calling this more than once adds the listeners only once, because RegisterControlEvents
    /// checks m_hook.
    /// </summary>
    public void HookListeners()
    {
      RegisterControlEvents();
    }

    public void UnHookListeners()
    {
      UnRegisterControlEvents();
    }

    private void RegisterControlEvents()
    {
      if (!m_hook)
      {
        UndoRedo.UndoRedoEndedChanged += UndoRedoChanged;
        DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    private void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        UndoRedo.UndoRedoEndedChanged -= UndoRedoChanged;
        DataChanged -= OnDataChanged;
        m_hook = false;
      }
    }

    /// <summary>
    /// Checks to see if the child slot for this control is locked.
    /// </summary>
    public bool IsChildLocked()
    {
      // When there is no child-slot source, the slot counts as unlocked.
      RdkContentChildSlot? cs = ContentChildSlotReader;
      if (null == cs) return false;
      return cs.IsChildLocked();
    }

    /// <summary>
    /// Checks to see if the child slot has any listed child textures. This does not tell you anything
    /// about whether or not this child texture is usable.
    /// </summary>
    public bool IsTextureAssigned()
    {
      RdkContentChildSlot? cs = ContentChildSlotReader;
      if (null == cs) return false;
      return cs.AtLeastOneGoodChild();
    }

    /// <summary>
    /// Handler for undo/redo.
    /// </summary>
    private void UndoRedoChanged(object sender, RenderPropertyChangedEvent e)
    {
      // Refreshes only when already on the UI thread; an event raised on another thread causes no
      // refresh.
      if (!Rhino.RhinoApp.InvokeRequired)
        DisplayData();
    }

    /// <summary>
    /// Dispatches on the provider id of the change. Child-slot, selection and undo changes refresh
    /// the child content. Parameter changes refresh only when the assigned content is this button's
    /// child or is in the selection. Color data changes announce Color again.
    /// </summary>
    private void OnDataChanged(object? sender, Rhino.UI.Controls.DataSource.EventInfoArgs args)
    {
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentChildSlot)
        DisplayData();
      
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentParam)
      {
        using (var info = new ContentParamEventInfo(args.EventInfoPtr))
        {
          if (null == info)
          {
            DisplayData();
            return;
          }
          var new_value_content = info.Content();
          // Don't bother if it's not an assigned property type.
          if (info.Type() == ContentParamEventInfo.Types.Assigned && null != new_value_content)
          {
            if (null != RenderContent)
            {
              if (new_value_content.Id.Equals(RenderContent.Id))
              {
                DisplayData();
              }
            }
            var getdata_selected = GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection, false, false);
            if (getdata_selected is RenderContentCollection selected)
            {
              foreach (var c in selected)
              {
                if (c.Id.Equals(new_value_content.Id))
                {
                  DisplayData();
                  break;
                }
              }
            }
          }
        }
      }
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection)
        DisplayData();
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.Undo)
        DisplayData();
      if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.ColorData)
      {
        OnPropertyChanged(nameof(Color));
      }
      // Only render-settings buttons react to RhinoSettings changes.
      if(m_rendersettings_color_type != ColorButtonRenderSettingsColor.None)
      {
        if (args.DataType == Rhino.UI.Controls.DataSource.ProviderIds.RhinoSettings)
          CheckIfRenderSettingsColorsChanged();
      }
    }

    /// <summary>
    /// The handlers are removed while the color is read, so events raised during the read do not
    /// re-enter this class. The finally block adds them back even if the read throws, which leaves
    /// them hooked afterwards.
    /// </summary>
    public void CheckIfRenderSettingsColorsChanged()
    {
      UnRegisterControlEvents();
      try
      {
        var cd = ColorDataReader;
        if (null != cd)
        {
          var color = cd.GetColor();
          if(color.HasValue)
          {
            var value = color.Value;
            var eto_color = value.AsSystemColor().ConvertToEtoColor(m_use_alpha);
            // Compares with the color cached by the last Color read, so an unchanged color raises
            // nothing.
            if (!m_color.Equals(eto_color))
              OnPropertyChanged(nameof(Color));
          }
        }
      }
      catch { }
      finally { RegisterControlEvents(); }
    }

    /// <summary>
    /// Updates the local child RenderContent using the content selection.
    /// </summary>
    public void DisplayData()
    {
      // Cleared first so that a failed or empty search leaves no stale child behind.
      RenderContent = null;

      if(m_bNoTexture)
      {
        OnPropertyChanged(nameof(Color));
      }

      // Both returns come before the try block, so no RenderContent notification is raised when
      // there is no slot name.
      if (null == m_childslot_name) return;
      if (m_childslot_name.Equals("")) return;


      try
      {
        var getdata_selected = GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelection, false, false);
        if (getdata_selected is RenderContentCollection selected)
        {
          var iter = selected.Iterator();
          if (null != iter)
          {
            // The first selected content that has a child in the slot wins. For example, with
            // selection A then B where only B has such a child, RenderContent becomes B's child.
            var content = iter.First();
            while (null != content)
            {
              var found_child = content.FindChild(m_childslot_name);
              if (null != found_child)
              {
                RenderContent = found_child;
                break;
              }
              content = iter.Next();
            }
            iter?.Dispose();
          }
        }
      }
      catch { }
      finally
      {
        // Raised after every search, including one that threw and was swallowed by the empty
        // catch.
        OnPropertyChanged(nameof(RenderContent));
      }
    }

    /// <summary>
    /// Edits the child RenderContent
    /// </summary>
    public void EditContent()
    {
      // Does nothing when there is no child, or when the edit task or its origin cannot be
      // obtained.
      if (null != RenderContent)
      {
        var tm = new TaskManager();
        using (var cmd = tm.Find(RdkUUIDs.uuidTaskSubNodeCtrlEdit))
        {
          if (null == cmd) return;

          // Collects the id of every child listed in the slot, not only the child held in
          // RenderContent.
          var ida = new InstanceIdArray();
          var cs = ContentChildSlotReader;
          var list = cs.GetChildList();
          for (var i = 0; i < list.Count(); i++)
          {
            var childc = list.ContentAt(i);
            ida.Append(childc.Id);
          }

          // The origin tells the task where it was invoked: this controller, the slot name, the
          // lock state and the child ids.
          using (MenuTaskOriginFactory factory = new MenuTaskOriginFactory
          {
            UserControl = RenderUICommandContext.BitmapEditor
          })
          {
            factory.SetController(CppPointer);
            factory.ChildSlotName = m_childslot_name;
            factory.Locked = IsChildLocked();
            factory.SetInstanceIdArray(ida);
            using (var origin = factory.Origin())
            {
              if (null == origin) return;
              cmd.UserExecute(origin);
            }
          }
        }
      }
    }
    /// <summary>
    /// Removes the child RenderContent.
    /// </summary>
    public void RemoveContent()
    {
      // Same setup as EditContent, except that it looks up and runs the remove task.
      if (null != RenderContent)
      {
        var tm = new TaskManager();
        using (var cmd = tm.Find(RdkUUIDs.uuidTaskSubNodeCtrlRemove))
        {
          if (null == cmd) return;

          var ida = new InstanceIdArray();
          var cs = ContentChildSlotReader;
          var list = cs.GetChildList();
          for (var i = 0; i < list.Count(); i++)
          {
            var childc = list.ContentAt(i);
            ida.Append(childc.Id);
          }

          using (MenuTaskOriginFactory factory = new MenuTaskOriginFactory
          {
            UserControl = RenderUICommandContext.BitmapEditor
          })
          {
            factory.SetController(CppPointer);
            factory.ChildSlotName = m_childslot_name;
            factory.Locked = IsChildLocked();
            factory.SetInstanceIdArray(ida);
            using (var origin = factory.Origin())
            {
              if (null != origin)
              {
                cmd.UserExecute(origin);
              }
              return;
            }
          }
        }
      }
    }

    /// <summary>
    /// Runs as one undo step. It takes the first content selected for setting parameters, runs the
    /// child slot's change task and commits it. Then, if a content lookup exists and finds that
    /// content, it turns the content's child slot on and commits the lookup.
    /// </summary>
    public void ExecuteChangeTask()
    {
      using (NewUndoHelper(Rhino.UI.Localization.LocalizeString("Childslot texture changed", 1046)))
      {
        var param_content_iter = (GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentSelectionForSetParams, false, false) as RenderContentCollection).Iterator();
        var param_content_target = param_content_iter.First();
        List<Guid> param_content_ids = new List<Guid>();
        if (null != param_content_target)
          param_content_ids.Add(param_content_target.Id);

        var item = ContentChildSlotWriter;

        item.ExecuteChangeTask();
        Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentChildSlot);

        var lookup = GetData(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup, true, true) as RdkContentLookup;
        if (null != lookup)
        {
          foreach (var u in param_content_ids)
          {
            var main_param_user = lookup.LookUpContent(u);
            if (null != main_param_user)
            {
              param_content_target.SetChildSlotOn(m_childslot_name, true, RenderContent.ChangeContexts.Program);;
            }
          }
          Commit(Rhino.UI.Controls.DataSource.ProviderIds.ContentLookup);
        }

        param_content_iter?.Dispose();
      }
    }

    #region notify
    /// <summary>
    /// CallerMemberName supplies the caller's name when none is passed, but every call in this
    /// class passes nameof explicitly.
    /// </summary>
    private void OnPropertyChanged([CallerMemberName] string? memberName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
    }
    public event PropertyChangedEventHandler? PropertyChanged;
    #endregion

    #region IDisposable
    /// <summary>
    /// Runs only once. Event handlers are removed before the sources are deleted, each pointer is
    /// zeroed after deletion, and the base class is disposed last.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (_disposed) return;

      UnRegisterControlEvents();
      m_color_data.Dispose();

      if (IntPtr.Zero != m_pdChildSlotDataDource)
      {
        UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pdChildSlotDataDource);
        m_pdChildSlotDataDource = IntPtr.Zero;
      }
      if (IntPtr.Zero != m_pDragDropChildSlotDataSource)
      {
        UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pDragDropChildSlotDataSource);
        m_pDragDropChildSlotDataSource = IntPtr.Zero;
      }
      if(IntPtr.Zero!=m_pdDragDropDataDource)
      {
        UnsafeNativeMethods.IRhinoUiDataSource_DeleteThis(m_pdDragDropDataDource);
        m_pdDragDropDataDource = IntPtr.Zero;
      }

      _disposed = true;
      base.Dispose(disposing);
    }
    #endregion
  }
}
