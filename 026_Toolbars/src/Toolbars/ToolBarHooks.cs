/*
 * Connects native toolbar and menu callbacks to the managed RUI file collection, so native code
 * can query, edit and drive toolbar files through numeric command ids. SetHooks hands static
 * delegate instances to three native registration calls, and after that each On* method runs when
 * the native side invokes it. Most callbacks look up a file by id or index, then a group, macro or
 * toolbar inside it, and answer with a count, an id, a 1/0 flag or a string written through a
 * native string pointer. OnRhinoUiFileRegisterModified stores a native callback and subscribes to
 * collection and macro events, so later file and macro changes are forwarded as (file id, item id,
 * event id) triples. Unknown command ids fall through to a zero, empty or no-op default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Rhino;
using Rhino.Runtime;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.UI.Controls.Internal;
using Rhino.UI.Generic;
using RhinoWindows.Forms.WindowsInterop;

namespace Toolbars
{
  internal static class ToolBarHooks
  {
    /// <summary>
    /// Signatures the native side calls back through. One delegate type serves many operations,
    /// chosen by commandId, so the meaning of uuid1, uuid2, the string pointer and the integer
    /// argument depends on that id.
    /// </summary>
    internal delegate int RhinoUiFileIntCallback(int commandId, Guid uuid1, Guid uuid2, IntPtr stringPointer, int i);
    internal delegate bool RhinoUiFileBoolCallback(int commandId);
    internal delegate Guid RhinoUiFileGuidCallback(int commandId, IntPtr stringPointer, Guid uuid1, Guid uuid2, Guid uuid3, int i);
    internal delegate void RhinoUiFileVoidCallback(int commandId, int i1, int i2);
    internal delegate void RhinoUiFileModifiedCallback(Guid fileId, Guid itemId, Guid eventId);
    internal delegate void RhinoUiFileRegisterModifiedCallback(RhinoUiFileModifiedCallback callback);
    internal delegate IntPtr RhinoUiFileGetBitmapHandleCallback(Guid fileId, Guid bitmapId, int menuBitmap);
    internal delegate int RhinoUiFileSizeCallback(int commandId, int mode, ref Rhino.Geometry.Point2d size);
    internal delegate IntPtr RhinoUiFileBitmapSizesCallback(ref int count);
    internal delegate void RhinoUiPopUpToolBarCallback(IntPtr sToolbar);
    internal delegate void RhinoUiLoadRuiFilesCallback();
    internal delegate void RhinoUiOnLoadPlugInCallback(Guid plugInId, IntPtr plugInFileNamePointer);
    internal delegate void RhinoUiConvertToolBarFilesCallback(IntPtr fileList, bool loaded);

    /// <summary>
    /// Native prompt for a block-export name clash; mode and doForAllConflicts are ref outputs that
    /// the handler writes only when the user confirms.
    /// </summary>
    internal delegate bool ExportBlockOverwriteWarningCallback(
      [In] IntPtr hWndParent,
      uint documentId,
      Guid blockId,
      IntPtr blockNameString,
      IntPtr exportFileNameString,
      ref int mode,
      ref int doForAllConflicts
    );

    /// <summary>
    /// Read-only enumerable view over a native string array reached through a pointer. It never
    /// frees the pointer, and its Count is re-read from native code on every access, so it reflects
    /// the array as it stands at each step.
    /// </summary>
    private class StringArray : IEnumerable<string>
    {
      private readonly IntPtr m_pointer;

      public StringArray(IntPtr pointer)
      {
        m_pointer = pointer;
      }

      /// <summary>
      /// Out-of-range indexes give null rather than throwing. Each read copies one element into a
      /// temporary StringHolder that is disposed before the string is returned.
      /// </summary>
      private string this[int index]
      {
        get
        {
          if (index < 0 || index >= Count)
            return null;

          using (var stringHolder = new StringHolder())
          {
            var pString = stringHolder.NonConstPointer();
            UnsafeNativeMethods.ON_StringArray_Get(m_pointer, index, pString);
            return stringHolder.ToString();
          }
        }
      }

      private int Count
      {
        get
        {
          return UnsafeNativeMethods.ON_StringArray_Count(m_pointer);
        }
      }

      public IEnumerator<string> GetEnumerator()
      {
        return new StringArrayEnumerator(this);
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }

      /// <summary>
      /// Starts at -1, so the first MoveNext moves to index 0. Reading Current before MoveNext goes
      /// to index -1, which the indexer turns into null.
      /// </summary>
      private class StringArrayEnumerator : IEnumerator<string>
      {
        private readonly StringArray m_string_array;
        private int m_index = -1;

        public StringArrayEnumerator(StringArray stringArray)
        {
          m_string_array = stringArray;
        }

        /// <summary>
        /// Nothing is owned by the enumerator, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// The bound is checked against the live native count on every step, so a zero-length array
        /// ends the loop on the first call.
        /// </summary>
        public bool MoveNext()
        {
          m_index++;
          return m_index < m_string_array.Count;
        }

        public void Reset()
        {
          m_index = -1;
        }

        public string Current => m_string_array[m_index];

        object System.Collections.IEnumerator.Current => Current;
      }
    }

    /// <summary>
    /// Each handler is also kept in a static field when it is subscribed. The modified callback
    /// stays null until the native side registers it, and CallModifiedHook tests for that.
    /// </summary>
    private static EventHandler<RuiFileCollectionEventArgs> g_file_collection_added;
    private static EventHandler<RuiFileCollectionEventArgs> g_file_collection_removed;
    private static RhinoUiFileModifiedCallback g_rui_file_modified_callback;
    private static Collection<Macro>.ModifyItemHandler g_macros_item_modified;
    private static Collection<Macro>.ItemEventHandler g_macros_item_added;
    private static Collection<Macro>.ItemEventHandler g_macros_item_deleted;

    /// <summary>
    /// Delegates given to native code are held in static readonly fields so the garbage collector
    /// cannot reclaim them while native code still holds the function pointers made from them.
    /// </summary>
    private static readonly OnMenuWmCommandCallback g_menu_wm_command = OnMenuWmCommand;
    internal delegate void OnMenuWmCommandCallback(Guid fileId, Guid menuId, Guid menuItemId, ulong wParam);

    internal delegate void GetMenuItemMessageCallback(Guid fileId, Guid menuId, Guid menuItemId, ulong id, IntPtr outputOnWString);
    private static readonly GetMenuItemMessageCallback g_get_menu_item_message = OnGetMenuItemMessage;

    internal delegate void WmInitMenuPopUpCallback(IntPtr hMenu, Guid fileId, Guid menuId, Guid menuItemId, ulong wParam, ulong lParam);
    private static readonly WmInitMenuPopUpCallback g_wm_init_menu_pop_up = OnWmInitMenuPopUp;

    internal delegate Guid PlugInFromMenuItemCallback(Guid fileId, Guid menuId, Guid menuItemId);
    private static readonly PlugInFromMenuItemCallback g_plug_in_from_menu_item = OnPlugInFromMenuItem;

    private static readonly ExportBlockOverwriteWarningCallback g_export_block_overwrite_warning = OnExportBlockOverwriteWarning;

    private static readonly RhinoUiFileBoolCallback g_rhino_ui_file_bool = OnRhinoUiFileBool;

    private static readonly RhinoUiFileIntCallback g_rhino_ui_file_int = OnRhinoUiFileInt;

    private static readonly RhinoUiFileRegisterModifiedCallback g_rhino_ui_file_register_modified = OnRhinoUiFileRegisterModified;

    private static readonly RhinoUiFileGetBitmapHandleCallback g_rhino_ui_file_get_bitmap_handle = OnRhinoUiFileGetBitmapHandle;

    private static readonly RhinoUiFileGuidCallback g_rhino_ui_file_guid = OnRhinoUiFileGuid;

    private static readonly RhinoUiFileVoidCallback g_rhino_ui_file_void = OnRhinoUiFileVoid;

    private static readonly RhinoUiFileSizeCallback g_rhino_ui_file_size = OnRhinoUiFileSize;

    private static readonly RhinoUiFileBitmapSizesCallback g_rhino_ui_file_bitmap_sizes = OnRhinoUiFileBitmapSizes;

    private static readonly RhinoUiPopUpToolBarCallback g_rhino_ui_pop_up_tool_bar = OnRhinoUiPopUpToolBar;

    private static readonly RhinoUiLoadRuiFilesCallback g_rhino_ui_load_rui_files = OnRhinoUiLoadRuiFiles;

    private static readonly RhinoUiOnLoadPlugInCallback g_rhino_ui_on_load_plug_in = OnRhinoUiOnLoadPlugIn;

    private static readonly RhinoUiConvertToolBarFilesCallback g_rhino_ui_convert_tool_bar_files = OnRhinoUiConvertToolBarFiles;

    /// <summary>
    /// Must run before the native side invokes any callback, because nothing reaches the managed
    /// methods until these three registrations hand over the delegates.
    /// </summary>
    internal static void SetHooks()
    {
      // set a few hooks call to get the toolbars to run with in librhinocomon
      UnsafeNativeMethods.CRhCmnToolBarsCallbacks_SetHooks(g_export_block_overwrite_warning);
      UnsafeNativeMethods.CRhCmnToolBarsCallbacks_SetMenuHooks(g_menu_wm_command, g_get_menu_item_message, g_wm_init_menu_pop_up, g_plug_in_from_menu_item);
      UnsafeNativeMethods.CRhCmnToolBarsCallbacks_SetRhinoUiFileHooks(g_rhino_ui_file_int, g_rhino_ui_file_bool, g_rhino_ui_file_guid, g_rhino_ui_file_void, g_rhino_ui_file_size, g_rhino_ui_file_bitmap_sizes, g_rhino_ui_pop_up_tool_bar, g_rhino_ui_load_rui_files, g_rhino_ui_on_load_plug_in, g_rhino_ui_convert_tool_bar_files, g_rhino_ui_file_get_bitmap_handle, g_rhino_ui_file_register_modified);
    }

    /// <summary>
    /// Resolves the clicked menu item to its macro and runs it; wParam is not used, and an item
    /// with no macro does nothing.
    /// </summary>
    private static void OnMenuWmCommand(Guid fileId, Guid menuId, Guid menuItemId, ulong wParam)
    {
      var item = RhinoXmlUiRuiManager.MacroFromMenuItem(fileId, menuId, menuItemId);
      if (item != null)
      {
        Utilities.RunScript(null, item, true);
      }
    }
    /// <summary>
    /// Writes the macro's help text into the native output string. When no macro matches, the
    /// output is left untouched, and id is not used.
    /// </summary>
    private static void OnGetMenuItemMessage(Guid fileId, Guid menuId, Guid menuItemId, ulong id, IntPtr outputOnWString)
    {
      var macro = RhinoXmlUiRuiManager.MacroFromMenuItem(fileId, menuId, menuItemId);
      if (macro != null)
      {
        StringWrapper.SetStringOnPointer(outputOnWString, macro.HelpTextString);
      }
    }
    /// <summary>
    /// Registered as the pop-up initialization hook but leaves the menu unchanged.
    /// </summary>
    private static void OnWmInitMenuPopUp(IntPtr hMenu, Guid fileId, Guid menuId, Guid menuItemId, ulong wParam, ulong lParam)
    {

    }
    /// <summary>
    /// Returns the owning file's plug-in id only for items flagged IsDemandLoadUpdatePlugIn that
    /// belong to a file; any other case gives Guid.Empty.
    /// </summary>
    private static Guid OnPlugInFromMenuItem(Guid fileId, Guid menuId, Guid menuItemId)
    {
      var item = RuiEnvironment.FileCollection.MenuItemFromId(fileId, menuId, menuItemId);
      if (item != null &&
          item.File != null &&
          item.IsDemandLoadUpdatePlugIn)
      {
        return item.File.PlugInId;
      }
      return Guid.Empty;
    }

    private static bool OnExportBlockOverwriteWarning(
      [In] IntPtr hWndParent,
      uint documentId,
      Guid blockId,
      IntPtr blockNameString,
      IntPtr exportFileNameString,
      ref int mode,
      ref int doForAllConflicts
      )
    {
      // An unknown document serial number returns false without showing the dialog, leaving mode
      // and doForAllConflicts as passed in.
      Rhino.RhinoDoc doc = Rhino.RhinoDoc.FromRuntimeSerialNumber(documentId);
      if (null == doc)
        return false;

      var rc = false;

      try
      {
        using (var dlg = new ExportBlockOverwriteWarning())
        {
          dlg.Source = StringHolder.GetString(blockNameString);
          dlg.Destination = StringHolder.GetString(exportFileNameString);
          dlg.SetInstanceDefinition(documentId, blockId);
          // The native window handle is wrapped so the dialog can be modal to a window that
          // WinForms does not own.
          rc = DialogResult.OK == dlg.ShowDialog(new ProxyParentWindow(hWndParent));
          if (rc)
          {
            // The outputs are written only on OK; on cancel the caller's values are left as they
            // were.
            mode = (int)dlg.OverwriteMode;
            doForAllConflicts = dlg.DoForAllConfilicts ? 1 : 0;
          }
        }
      }
      catch (Exception ex)
      {
        // Exceptions are reported instead of thrown, because they must not cross back into native
        // code; rc then keeps its false value unless OK had already been recorded.
        HostUtils.ExceptionReport(ex);
      }

      return rc;
    }

    /// <summary>
    /// Only command 50 is handled; every other id returns false.
    /// </summary>
    private static bool OnRhinoUiFileBool(int commandId)
    {
      switch (commandId)
      {
        case 50: // bool NvidiaLogFileHasMessage();
          return RhinoXmlUiRuiManager.UpdateNvidiaDriverMessage();
      }

      return false;
    }

    /// <summary>
    /// Integer-result commands. Most return 1 when the file and item lookup succeeds and the action
    /// ran, and 0 otherwise. Count commands return the count itself, and a missing file gives 0.
    /// </summary>
    private static int OnRhinoUiFileInt(int commandId, Guid uuid1, Guid uuid2, IntPtr stringPointer, int i)
    {
      switch (commandId)
      {
        case 0:
          return RuiEnvironment.FileCollection.Count;

        case 3: // GetString, which = file name
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (file != null)
              StringWrapper.SetStringOnPointer(stringPointer, file.FileName);
            return file != null ? 1 : 0;
          }

        case 4: // GetString, which = file alias
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (file != null)
              StringWrapper.SetStringOnPointer(stringPointer, file.FileAlias);
            return file != null ? 1 : 0;
          }

        // Closing looks the file up by id, then closes it by its current index in the collection;
        // a failed close returns 0.
        case 6: // CloseFile
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            if (!RuiEnvironment.FileCollection.CloseFile(RuiEnvironment.FileCollection.FileIndex(file.ID), true, true, true))
              return 0;
            return 1;
          }

        case 7: // GetFile
          {
            var fileString = StringHolder.GetString(stringPointer);
            RuiFile file;
            // A nonzero i treats the string as an alias and goes through the alias index; zero
            // treats it as a file name. Case 2 of OnRhinoUiFileGuid follows the same rule.
            if (0 != i)
              file = RuiEnvironment.FileCollection.File(RuiEnvironment.FileCollection.FileAliasIndex(fileString));
            else
              file = RuiEnvironment.FileCollection.File(fileString);

            if (null == file)
              return 0;
            return 1;
          }

        case 8: // SaveFile
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            if (!file.SaveFile(true))
              return 0;
            return 1;
          }

        case 9: // SaveFileAs
          {
            var fileString = StringHolder.GetString(stringPointer);
            // SaveFileAs returns 0 when the target name already belongs to a loaded file, before
            // the source file is even looked up.
            var duplicate = RuiEnvironment.FileCollection.File(fileString);
            if (null != duplicate)
              return 0;
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            if (!file.SaveFile(fileString, true))
              return 0;
            return 1;
          }

        case 10:
          return RuiEnvironment.FileCollection.File(uuid1)?.ToolBarGroups.Count ?? 0;

        case 23:
          return RuiEnvironment.FileCollection.File(uuid1)?.Macros.Count ?? 0;

        case 33:
          // Counts bitmap ids in the medium-size collection only; a missing file or a missing
          // collection gives 0.
          return RuiEnvironment.FileCollection.File(uuid1)?.Bitmaps.GetBitmapCollection(BitmapCollections.CollectionImageSize.Medium)?.IdCount ?? 0;

        case 13: // ToolBarGroup Text
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;

            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null != group)
              StringWrapper.SetStringOnPointer(stringPointer, group.Text.LocaleText(i, true));
            return null != group ? 1 : 0;
          }

        case 26: // Macro Text
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
              StringWrapper.SetStringOnPointer(stringPointer, macro.Text.LocaleText(i, true));
            return null != macro ? 1 : 0;
          }

        case 27: // MacroHelpStringMessage
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
              StringWrapper.SetStringOnPointer(stringPointer, macro.HelpText.LocaleText(i, true));
            return null != macro ? 1 : 0;
          }

        case 28: // MacroToolTipMessage
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
              StringWrapper.SetStringOnPointer(stringPointer, macro.ToolTip.LocaleText(i, true));
            return null != macro ? 1 : 0;
          }

        case 30: // MacroMenuText
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
              StringWrapper.SetStringOnPointer(stringPointer, macro.MenuText.LocaleText(i, true));
            return null != macro ? 1 : 0;
          }

        case 29: // MacroButtonText
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
              StringWrapper.SetStringOnPointer(stringPointer, macro.ButtonText.LocaleText(i, true));
            return null != macro ? 1 : 0;
          }

        case 31: // RunMacro
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
            {
              // The run flag is true only when i is exactly 1; for example, i = 2 runs the macro
              // with false.
              Utilities.RunScript(null, macro, (1 == i));
            }
            return null != macro ? 1 : 0;
          }

        case 32: // MacroStringCommand
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var macro = file.Macros.ItemFrom(uuid2);
            if (null != macro)
              StringWrapper.SetStringOnPointer(stringPointer, macro.Script);
            return null != macro ? 1 : 0;
          }

        case 14: // ToolBarGroupIsVisible
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null != group)
              return group.Visible ? 1 : 0;
            return 0;
          }
        case 15: // SetToolBarGroupVisible
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null == group)
              return 0;
            // Returns the visibility before the change, so the caller can restore it later; any
            // nonzero i makes the group visible.
            var rc = group.Visible ? 1 : 0;
            group.Visible = (0 != i);
            return rc;
          }

        case 16: // ToolBarGroupIsDocked
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            // Docked is reported as the inverse of IsFloating, so a group that exists is either
            // docked or floating and never both.
            if (null != group)
              return group.IsFloating ? 0 : 1;
            return 0;
          }
        case 17: // ToolBarGroupIsFloating
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null != group)
              return group.IsFloating ? 1 : 0;
            return 0;
          }

        case 20: // ToolBarGroupCount
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null != group)
              return group.Count;
            return 0;
          }

        case 36: // ToolBarCount
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            return file?.ToolBars.Count ?? 0;
          }

        case 38: // GetToolBarAlias
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return 0;
            var toolBar = file.ToolBars.ItemFrom(uuid2);
            if (null != toolBar)
              StringWrapper.SetStringOnPointer(stringPointer, toolBar.Text.LocaleText(i, true));
            return null != toolBar ? 1 : 0;
          }

        case 43: // IsSidebarVisibleByIndex
          {
            // i equal to 1 selects the MRU sidebar, and any other value selects Sidebar1; a
            // missing panel counts as hidden.
            var panel = (1 == i) ? RhinoXmlUiRuiManager.SidebarMRU : RhinoXmlUiRuiManager.Sidebar1;
            if (null != panel && panel.IsVisible)
              return 1;
            return 0;
          }

        case 46: // ShowToolBar
          {
            var toolBarName = StringHolder.GetString(stringPointer);
            // The first argument false means the toolbar is looked up by name alone, with
            // Guid.Empty; case 47 passes true together with uuid1.
            if (!RhinoXmlUiRuiManager.ShowToolBar(false, Guid.Empty, toolBarName, (0 != i)))
              return 0;
            return 1;
          }
        case 47: // ShowToolBarId 
          {
            var toolBarName = StringHolder.GetString(stringPointer);
            if (!RhinoXmlUiRuiManager.ShowToolBar(true, uuid1, toolBarName, (0 != i)))
              return 0;
            return 1;
          }
        default:
          return 0;
      }
    }
    /// <summary>
    /// Subscribes to file add and remove events, stores the native callback, then hooks the macro
    /// collections of files already loaded, so both existing and future files report changes.
    /// </summary>
    private static void OnRhinoUiFileRegisterModified(RhinoUiFileModifiedCallback callback)
    {
      RuiEnvironment.FileCollection.Added += g_file_collection_added = FileCollectionAdded;
      RuiEnvironment.FileCollection.Removed += g_file_collection_removed = FileCollectionRemoved;

      g_rui_file_modified_callback = callback;

      for (var i = 0; i < RuiEnvironment.FileCollection.Count; i++)
      {
        HookFile(RuiEnvironment.FileCollection.File(i));
      }
    }

    private static void HookFile(RuiFile file)
    {
      if (file == null)
        return;

      // Each file's macro collection gets the same three static handlers; the fields are
      // overwritten with the same method group on every call.
      file.Macros.ItemModified += g_macros_item_modified = MacrosItemModified;
      file.Macros.ItemAdded += g_macros_item_added = MacrosItemAdded;
      file.Macros.ItemDeleted += g_macros_item_deleted = MacrosItemDeleted;
    }

    /// <summary>
    /// A newly added file is hooked first, so its later macro changes are forwarded, and then it is
    /// reported as opened with an empty item id.
    /// </summary>
    private static void FileCollectionAdded(object sender, RuiFileCollectionEventArgs e)
    {
      HookFile(e.File);
      CallModifiedHook(e.FileId, Guid.Empty, UnsafeNativeMethods.CRhToolbarHooks_FileOpenEventId());
    }
    /// <summary>
    /// Only a file-closed event is sent; the file's macro handlers are not removed here.
    /// </summary>
    private static void FileCollectionRemoved(object sender, RuiFileCollectionEventArgs e)
    {
      CallModifiedHook(e.FileId, Guid.Empty, UnsafeNativeMethods.CRhToolbarHooks_FileClosedEventId());
    }
    /// <summary>
    /// The event uses the new macro's file and id; oldItem is not used.
    /// </summary>
    private static void MacrosItemModified(Collection<Macro> sender, Macro oldItem, Macro newItem)
    {
      CallModifiedHook(newItem.File.ID, newItem.ID, UnsafeNativeMethods.CRhToolbarHooks_MacroModifiedEventId());
    }
    private static void MacrosItemAdded(Collection<Macro> sender, int index, Macro item)
    {
      CallModifiedHook(item.File.ID, item.ID, UnsafeNativeMethods.CRhToolbarHooks_MacroNewEventId());
    }
    private static void MacrosItemDeleted(Collection<Macro> sender, int index, Macro item)
    {
      CallModifiedHook(item.File.ID, item.ID, UnsafeNativeMethods.CRhToolbarHooks_MacroDeleteEventId());
    }

    /// <summary>
    /// Does nothing while no native callback is registered, so events raised before registration
    /// are dropped.
    /// </summary>
    private static void CallModifiedHook(Guid fileId, Guid itemId, Guid actionId)
    {
      g_rui_file_modified_callback?.Invoke(fileId, itemId, actionId);
    }

    /// <summary>
    /// menuBitmap 0 picks the toolbar bitmap size and any other value picks the tab size. A missing
    /// file or bitmap returns IntPtr.Zero.
    /// </summary>
    private static IntPtr OnRhinoUiFileGetBitmapHandle(Guid fileId, Guid bitmapId, int menuBitmap)
    {
      var file = RuiEnvironment.FileCollection.File(fileId);
      if (file == null)
        return IntPtr.Zero;

      var size = (0 == menuBitmap) ? RuiSettings.ToolBarBitmapSize(true) : RuiSettings.TabBitmapSize(true);

      var bitmap = file.Bitmaps.GetBitmap(bitmapId, size);
      if (bitmap == null)
        return IntPtr.Zero;
      // GetHbitmap creates a new GDI bitmap on every call, so each call hands the native side a
      // fresh handle.
      return bitmap.GetHbitmap();
    }

    /// <summary>
    /// Guid-result commands. Depending on the command, i is an index (cases 1, 11, 12, 21, 24, 37)
    /// or an alias flag (case 2). Every failed lookup and every unknown id gives Guid.Empty.
    /// </summary>
    private static Guid OnRhinoUiFileGuid(int commandId, IntPtr stringPointer, Guid uuid1, Guid uuid2, Guid uuid3, int i)
    {
      switch (commandId)
      {
        case 1: // FileId
          {
            var file = RuiEnvironment.FileCollection.File(i);
            if (file != null)
              return file.ID;
            return Guid.Empty;
          }

        case 2: // FileIdFinder
          {
            var fileString = StringHolder.GetString(stringPointer);
            RuiFile file;
            if (0 != i)
              file = RuiEnvironment.FileCollection.File(RuiEnvironment.FileCollection.FileAliasIndex(fileString));
            else
              file = RuiEnvironment.FileCollection.File(fileString);

            if (file != null)
              return file.ID;
            return Guid.Empty;
          }

        case 5: // LoadFile
          {
            var filePath = StringHolder.GetString(stringPointer);
            // LoadFile returns an index, which is turned back into a file to read its id; a failed
            // load returns Guid.Empty.
            var file = RuiEnvironment.FileCollection.File(RuiEnvironment.FileCollection.LoadFile(filePath, true, true, false));
            if (file != null)
              return file.ID;
            return Guid.Empty;
          }

        case 11: // ToolBarGroupId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var toolBarGroup = file.ToolBarGroups.ItemFrom(i);
            if (null != toolBarGroup)
              return toolBarGroup.ID;
            return Guid.Empty;
          }

        case 24: // MacroId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var macro = file.Macros.ItemFrom(i);
            return null != macro ? macro.ID : Guid.Empty;
          }

        case 25: // MacroBitmapId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var macro = file.Macros.ItemFrom(uuid2);
            return null != macro ? macro.BitmapId : Guid.Empty;
          }

        case 12: // ToolBarGroupDockBarID
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            // Unlike cases 18 to 22, the group is taken by index i here, and a group without a
            // dock bar gives Guid.Empty.
            var group = file.ToolBarGroups.ItemFrom(i);
            if (null != group && null != group.DockBar)
              return group.DockBar.Id;
            return Guid.Empty;
          }
        case 18: // GetActiveGroupId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null != group)
              return group.ActiveGroupItem;
            return Guid.Empty;
          }
        case 19: // SetActiveGroupItemId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null == group)
              return Guid.Empty;
            // uuid3 must name an item of the group before it becomes active; otherwise nothing
            // changes and Guid.Empty is returned. On success the previously active id is returned.
            var item = group.ItemFrom(uuid3);
            if (item == null)
              return Guid.Empty;
            var old = group.ActiveGroupItem;
            group.ActiveGroupItem = uuid3;
            return old;
          }

        case 21: // ToolBarGroupButtonId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null == group)
              return Guid.Empty;
            var item = group.ItemFrom(i);
            if (null != item)
              return item.ID;
            return Guid.Empty;
          }

        case 22: // ToolBarGroupToolBarID
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var group = file.ToolBarGroups.ItemFrom(uuid2);
            if (null == group)
              return Guid.Empty;
            var item = group.ItemFrom(uuid3);
            if (null != item)
              return item.ToolBarID;
            return Guid.Empty;
          }

        case 37: // ToolBarId
          {
            var file = RuiEnvironment.FileCollection.File(uuid1);
            if (null == file)
              return Guid.Empty;
            var toolBar = file.ToolBars.ItemFrom(i);
            if (null != toolBar)
              return toolBar.ID;
            return Guid.Empty;
          }

        default:
          return Guid.Empty;
      }
    }

    /// <summary>
    /// Commands with no result; unknown ids are ignored.
    /// </summary>
    private static void OnRhinoUiFileVoid(int commandId, int i1, int i2)
    {
      switch (commandId)
      {
        case 42: // _ShowRhinoPanel
          {
            // i1 equal to 1 targets the MRU sidebar, otherwise Sidebar1; a nonzero i2 shows it and
            // zero hides it.
            var panelId = (1 == i1) ? RhinoXmlUiRuiManager.SidebarMRUID : RhinoXmlUiRuiManager.Sidebar1Id;
            if (0 != i2)
              RhinoWindows.Controls.DockBar.Show(panelId);
            else
              RhinoWindows.Controls.DockBar.Hide(panelId);
            break;
          }

        case 48: // PostLoadToolBarsAndRestoreDockBarPositionAndStates
          {
            RhinoXmlUiRuiManager.PostLoadToolBarsAndRestoreDockBarPositionAndStates();
            break;
          }
      }
    }
    /// <summary>
    /// Size commands pass their result in point, or read their input from it for case 52. They
    /// return 1 when handled and 0 when not.
    /// </summary>
    private static int OnRhinoUiFileSize(int commandId, int mode, ref Rhino.Geometry.Point2d point)
    {
      switch (commandId)
      {
        case 39: // TabSizeRUI
          point.X = RuiSettings.TabBitmapSize(false).Width;
          point.Y = RuiSettings.TabBitmapSize(false).Height;
          return 1;
        case 54: // TabRoundCornerSizeRUI
          point.X = ToolBarGroupControl.RoundCornerRadius;
          point.Y = ToolBarGroupControl.RoundCornerDiagonal;
          return 1;
        case 53: // TabSizesRUI
          // Bit 1 of mode sets v, and bits 1 and 2 together set h. For example, mode 3 gives
          // HighWide, mode 1 gives HighNarrow, and mode 0 or mode 2 gives WideShort.
          var h = (0 != (1 & mode)) && (0 != (2 & mode));
          var v = (0 != (1 & mode));
          ToolBarGroupControl.TabStyle tabStyle = (h && v) ? ToolBarGroupControl.TabStyle.HighWide : v ? ToolBarGroupControl.TabStyle.HighNarrow : ToolBarGroupControl.TabStyle.WideShort;
          // The TabStyle value is cast to ItemDisplayStyle by its underlying number.
          point.Y = ToolBarGroupControl.TabHeight((RuiSettings.ItemDisplayStyle)tabStyle);
          point.X = ToolBarGroupControl.TabWidthFromBitmapTabHeight();
          return 1;
        case 51: // ToolBarSizeRUI
          point.X = RuiSettings.ToolBarBitmapSize(false).Width;
          point.Y = RuiSettings.ToolBarBitmapSize(false).Height;
          return 1;
        case 52: // SetToolbarSizeRUI
          {
            // The incoming doubles are truncated to integers, for example 24.9 becomes 24, and the
            // result must match a collection size exactly.
            var size = new Size((int)point.X, (int)point.Y);
            // Sizes are tried as small, medium, then large; with no exact match the setting stays
            // unchanged and 0 is returned.
            if (size.Equals(BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Small)))
            {
              RuiSettings.ToolBar = BitmapCollections.CollectionImageSize.Small;
            }
            else if (size.Equals(BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Medium)))
            {
              RuiSettings.ToolBar = BitmapCollections.CollectionImageSize.Medium;
            }
            else if (size.Equals(BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Large)))
            {
              RuiSettings.ToolBar = BitmapCollections.CollectionImageSize.Large;
            }
            else
              return 0;
            return 1;
          }
        default:
          {
            return 0;
          }
      }
    }

    private static Rhino.Geometry.Point2d[] g_rui_file_sizes;
    private static GCHandle g_rui_file_sizes_handle;
    /// <summary>
    /// Returns a pointer into the managed array, which stays pinned once built so the address
    /// remains valid. The array is built once, small, medium and large in that order,
    /// and reused on every call; count always comes back as 3.
    /// </summary>
    private static IntPtr OnRhinoUiFileBitmapSizes(ref int count)
    {
      // Built lazily on the first call; later calls reuse the same array and handle.
      if (g_rui_file_sizes == null)
      {
        g_rui_file_sizes = new Rhino.Geometry.Point2d[3];
        var size = BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Small);
        g_rui_file_sizes[0].X = size.Width;
        g_rui_file_sizes[0].Y = size.Height;
        size = BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Medium);
        g_rui_file_sizes[1].X = size.Width;
        g_rui_file_sizes[1].Y = size.Height;
        size = BitmapCollections.BitmapSize(BitmapCollections.CollectionImageSize.Large);
        g_rui_file_sizes[2].X = size.Width;
        g_rui_file_sizes[2].Y = size.Height;
        // The pinned handle lives in a static field, so the address handed to native code stays
        // fixed across calls.
        g_rui_file_sizes_handle = GCHandle.Alloc(g_rui_file_sizes, GCHandleType.Pinned);
      }
      count = g_rui_file_sizes.Length;
      return g_rui_file_sizes_handle.AddrOfPinnedObject();
    }
    /// <summary>
    /// The toolbar pops up at the mouse position read when the callback runs, not at a position
    /// passed in by the caller.
    /// </summary>
    private static void OnRhinoUiPopUpToolBar(IntPtr stringPointer)
    {
      var locaton = Cursor.Position;
      var toolBarName = StringHolder.GetString(stringPointer);
      RhinoXmlUiRuiManager.PopUpToolBar(locaton, toolBarName);
    }
    private static void OnRhinoUiLoadRuiFiles()
    {
      RhinoXmlUiRuiManager.LoadToolBarFiles();
    }
    private static void OnRhinoUiOnLoadPlugIn(Guid plugInId, IntPtr plugInFileNamePointer)
    {
      // A null pointer becomes an empty path; otherwise the pointer is read as a null-terminated
      // UTF-16 string.
      var path = (plugInFileNamePointer != IntPtr.Zero) ? Marshal.PtrToStringUni(plugInFileNamePointer) : string.Empty;
      RhinoXmlUiRuiManager.OnLoadPLugIn(plugInId, path);
    }
    private static void OnRhinoUiConvertToolBarFiles(IntPtr fileList, bool loaded)
    {
      // The wrapper reads the native list lazily, so the pointer must stay valid while
      // ConvertToolBars enumerates it.
      RhinoXmlUiRuiManager.ConvertToolBars(new StringArray(fileList), loaded);
    }
  }
}
