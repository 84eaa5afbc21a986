/*
 * Holds the toolbar, tab, dock bar, sidebar and bitmap editor preferences as static properties,
 * most of which read and write the Toolbars plug-in's PersistentSettings under fixed string keys
 * and clamp numeric values on write. Several settings pair a public property with a private
 * ...Get(PersistentSettings) helper, so the same default can be applied to the live plug-in
 * settings or to the settings carried by a save event. OnPlugInSettingsSaved compares the two and,
 * when something differs or the save came from this Rhino, refreshes the layout on the UI thread
 * by raising TabDisplayStyleChanged and recalculating the Rhino layout, the sidebars and each
 * toolbar group's dock bar. SidebarSaveSettings records which file and group a sidebar shows and
 * whether it is visible, under a hidden "Sidebars" child keyed by the sidebar id.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using static Rhino.UI.Controls.Internal.Utilities;
using Toolbars;
using Rhino;
using RhinoWindows.Controls;
using Rhino.Geometry;
using Rhino.PlugIns;
using Rhino.Runtime;
using Rhino.ApplicationSettings;
using Rhino.UI.Controls;
using Rhino.UI.XML;

namespace Rhino.UI.Controls
{
  internal sealed class RuiSettings
  {
    /// <summary>
    /// -1 means not read yet; the getter copies the application language once and then returns the
    /// cached value for the rest of the process, never re-reading it.
    /// </summary>
    private static int g_language_identifier = -1;
    public static int LanguageIdentifier
    {
      get
      {
        if (g_language_identifier < 0 )
        {
          g_language_identifier = ApplicationSettings.AppearanceSettings.LanguageIdentifier;
        }
        return g_language_identifier;
      }
    }

    #region TOOLBAR
    // Toolbar bitmap size is bitmaps + borders.
    public static Size ToolBarButtonSize(bool scaledDpi)
    {
      Size borders = ToolBarButtonBorders(scaledDpi);
      // Borders are added twice, once for each side: with a 24x24 bitmap and the default 2x2
      // borders the button is 28x28.
      return ToolBarBitmapSize(scaledDpi) + borders + borders; // Toolbar bitmap size is bitmaps + borders.
    }

    // Toolbar bitmap size.
    public static Size ToolBarBitmapSize(bool scaledDpi)
    {
      Size size = BitmapCollections.BitmapSize(ToolBar);
      // With scaledDpi the logical size is scaled for the display DPI; otherwise the unscaled size
      // is returned.
      return scaledDpi ? RhInteropServices.ScaleSizeForDpi(size): size;
    }

    private const string TOOL_BAR_BITMAP = "ToolBarBitmap";
    /// <summary>
    /// Size convention for toolbar button bitmaps, stored as an enum under ToolBarBitmap; reads
    /// fall back to Medium.
    /// </summary>
    internal static BitmapCollections.CollectionImageSize ToolBar
    {
      get { return ToolBarBitmapGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set
      {
        ToolbarsPlugIn.ThePlugIn.Settings.SetEnumValue<BitmapCollections.CollectionImageSize>(TOOL_BAR_BITMAP, value);
      }
    }

    /// <summary>
    /// Takes the settings as a parameter so OnPlugInSettingsSaved can read the same key from the
    /// saved settings; null settings or a missing key give Medium.
    /// </summary>
    private static BitmapCollections.CollectionImageSize ToolBarBitmapGet(PersistentSettings settings)
    {
      if (null == settings)
        return BitmapCollections.CollectionImageSize.Medium;
      return settings.GetEnumValue<BitmapCollections.CollectionImageSize>(TOOL_BAR_BITMAP, BitmapCollections.CollectionImageSize.Medium);
    }

    // Tool bar tool tip delay time.
    private static int m_delay_time = 500;
    /// <summary>
    /// Unlike its neighbours, this value lives only in a static field, so it is not persisted and
    /// starts at 500 every session.
    /// </summary>
    public static int ToolTipDelay
    {
      get { return m_delay_time; }
      set { m_delay_time = value; }
    }

    // Tool bar tool tip duration time.
    public static int ToolTipDuration
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetInteger("ToolTipDuration", 3000); }
      // Defaults to 3000 when absent; negative values are stored as 0.
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetInteger("ToolTipDuration", Math.Max(0, value)); }
    }

    // Tool bar cascade delay time.
    public static int CascadeDelay
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetInteger("CascadeDelay", 400); }
      // Defaults to 400 when absent; negative values are stored as 0.
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetInteger("CascadeDelay", Math.Max(0, value)); }
    }

    // Setting for the cascade lists in the toolbar.
    // If true, a list is showed like a menu else like the original cascade list.
    public static bool CascadeToolBarAsMenu
    {
      get
      {
        // Off unless stored.
        return ToolbarsPlugIn.ThePlugIn.Settings.GetBool("CascadeToolBarAsMenu", false);
      }
      set
      {
        ToolbarsPlugIn.ThePlugIn.Settings.SetBool("CascadeToolBarAsMenu", value);
      }
    }
    #endregion
    #region DOCKBAR
    // Dock bar opacity value when dragging groups.
    // Value is from 0.01 to 1
    // A value of 1 disables dock bar drag opacity.
    public static double DragOpacity
    {
      get
      {
        return ToolbarsPlugIn.ThePlugIn.Settings.GetDouble("DragOpacity", 0.5);
      }
      // Clamped into [0.01, 1] before storing: 0 is saved as 0.01 and 1.5 as 1.
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetDouble("DragOpacity", Math.Max(0.01, Math.Min(1, value))); }
    }

    #endregion
    #region TAB

    /// <summary>
    /// None lies outside the three XML names: the reader never produces it, and the writer emits it
    /// as "control_only".
    /// </summary>
    internal enum ItemDisplayStyle { Bitmap, Text, BitmapAndText, None = -1 }

    /// <summary>
    /// Returns true and sets outStyle only when the node exists, the attribute is non-empty and
    /// matches one of three names ignoring case; "TEXT_ONLY" gives Text, while "icons" returns
    /// false and leaves outStyle unchanged.
    /// </summary>
    internal static bool ItemDisplayStyleFromNodeAttribute(XmlNode node, string sAttributeName, ref ItemDisplayStyle outStyle)
    {
      bool rc = null != node;
      if (rc)
      {
        string value = string.Empty;
        rc = StringParse.GetNodeAttributeString(node, sAttributeName, ref value) && !string.IsNullOrEmpty(value);
        if (rc)
        {
          if (0 == string.Compare("control_only", value, StringComparison.InvariantCultureIgnoreCase))
            outStyle = ItemDisplayStyle.Bitmap;
          else if (0 == string.Compare("text_only", value, StringComparison.InvariantCultureIgnoreCase))
            outStyle = ItemDisplayStyle.Text;
          else if (0 == string.Compare("control_and_text", value, StringComparison.InvariantCultureIgnoreCase))
            outStyle = ItemDisplayStyle.BitmapAndText;
          else
            rc = false;
        }
      }
      return rc;
    }

    internal static void WriteNodeAttributeItemDisplayStyleAttribute(XmlWriter writer, string sAttributeName, ItemDisplayStyle displayStyle)
    {
      // Bitmap and None both fall through to "control_only", so None written and read back becomes
      // Bitmap.
      string value = "control_only";
      if (ItemDisplayStyle.Text == displayStyle)
        value = "text_only";
      else if (ItemDisplayStyle.BitmapAndText == displayStyle)
        value = "control_and_text";
      writer.WriteAttributeString(sAttributeName, value);
    }

    private const string FLOATING_TAB_DISPLAY_STYLE = "FloatingTabDisplayStyle";
    internal static ItemDisplayStyle FloatingTabDisplayStyle
    {
      get { return FloatingTabDisplayStyleGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetEnumValue<ItemDisplayStyle>(FLOATING_TAB_DISPLAY_STYLE, value); }
    }

    /// <summary>
    /// Null settings or a missing key give BitmapAndText.
    /// </summary>
    private static ItemDisplayStyle FloatingTabDisplayStyleGet(PersistentSettings settings)
    {
      if (null == settings)
        return ItemDisplayStyle.BitmapAndText;
      return settings.GetEnumValue<ItemDisplayStyle>(FLOATING_TAB_DISPLAY_STYLE, ItemDisplayStyle.BitmapAndText);
    }

    private const string VERTICAL_TAB_DISPLAY_STYLE = "VerticalTabDisplayStyle";
    internal static ItemDisplayStyle VerticalTabDisplayStyle
    {
      get { return VerticalTabDisplayStyleGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetEnumValue<ItemDisplayStyle>(VERTICAL_TAB_DISPLAY_STYLE, value); }
    }

    /// <summary>
    /// Default is Bitmap; this helper expects a non-null settings object.
    /// </summary>
    private static ItemDisplayStyle VerticalTabDisplayStyleGet(PersistentSettings settings)
    {
      return settings.GetEnumValue<ItemDisplayStyle>(VERTICAL_TAB_DISPLAY_STYLE, ItemDisplayStyle.Bitmap);
    }

    private const string HORIZONTAL_TAB_DISPLAY_STYLE = "HorizontalTabDisplayStyle";
    internal static ItemDisplayStyle HorizontalTabDisplayStyle
    {
      get { return HorizontalTabDisplayStyleGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetEnumValue<ItemDisplayStyle>(HORIZONTAL_TAB_DISPLAY_STYLE, value); }
    }

    private static ItemDisplayStyle HorizontalTabDisplayStyleGet(PersistentSettings settings)
    {
      // Null settings or a missing key give Text.
      if (null == settings)
        return ItemDisplayStyle.Text;
      return settings.GetEnumValue<ItemDisplayStyle>(HORIZONTAL_TAB_DISPLAY_STYLE, ItemDisplayStyle.Text);
    }

    // Tab bitmap size.
    public static Size TabBitmapSize(bool scaledDpi)
    {
      // Tab is fixed at Small, so this is the small bitmap size, DPI-scaled on request.
      Size size = BitmapCollections.BitmapSize(Tab);
      return scaledDpi ? RhInteropServices.ScaleSizeForDpi(size) : size;
    }

    /// <summary>
    /// Reads the stored padding only when the plug-in and its settings exist; Math.Max keeps any
    /// stored negative at -1, for example -5 becomes -1. OnPlugInSettingsSaved compares this cached
    /// value with the live one to detect a padding change.
    /// </summary>
    private static int g_tab_height_padding = Math.Max(-1, ToolbarsPlugIn.ThePlugIn?.Settings?.GetInteger("TabHeightPadding", 0) ?? -1); // -1 is a "haven't been initialized from the settings file." value.
    /// <summary>
    /// Raised with a null sender from CallFromOnToolBarBitmapOrTabSizeChanged on the UI thread,
    /// before any layout is recalculated.
    /// </summary>
    public static event EventHandler TabDisplayStyleChanged;
    internal static int TabHeightPadding
    {
      get
      {
        // Always reads the live value, floored at 0. The cache is filled only while it is still
        // -1, so afterwards it keeps the last value acknowledged by OnPlugInSettingsSaved.
        int height = Math.Max(0, ToolbarsPlugIn.ThePlugIn?.Settings?.GetInteger("TabHeightPadding", 0, 0, true) ?? 0);
        if (g_tab_height_padding < 0)
          g_tab_height_padding = height; // cache it.
        
        return height;
      }
      set
      {
        int height = Math.Max(0, value);
        // Negative input is floored to 0 first, so setting -3 when the current value is 0 writes
        // nothing.
        if (height == TabHeightPadding)
          return;

        ToolbarsPlugIn.ThePlugIn?.Settings?.SetInteger("TabHeightPadding", height);
      }
    }

    /// <summary>
    /// Always Small, whatever is stored under TabBitmap; there is no setter.
    /// </summary>
    internal static BitmapCollections.CollectionImageSize Tab
    {
      get { return BitmapCollections.CollectionImageSize.Small; }
    }

    private const string TAB_BITMAP = "TabBitmap";
    /// <summary>
    /// Reads the stored TabBitmap key (default Small); used only by OnPlugInSettingsSaved to
    /// compare against the fixed Tab value.
    /// </summary>
    private static BitmapCollections.CollectionImageSize TabBitmapGet(PersistentSettings settings)
    {
      if (null == settings)
        return BitmapCollections.CollectionImageSize.Small;
      return settings.GetEnumValue<BitmapCollections.CollectionImageSize>(TAB_BITMAP, BitmapCollections.CollectionImageSize.Small);
    }

    private const string HIDE_SINGLE_TAB = "HideSingleTab";
    public static bool HideSingleTab
    {
      get { return HideSingleTabGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetBool(HIDE_SINGLE_TAB, value); }
    }

    private static bool HideSingleTabGet(PersistentSettings settings)
    {
      // Null settings count as true, and a missing key also gives true.
      return null == settings || settings.GetBool(HIDE_SINGLE_TAB, true);
    }

    public static int ToolBarGroupControlTopTabEdge
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetInteger("ToolBarGroupControlTopTabEdge", 1); }
      // Defaults to 1; stored values are clamped into 0..10.
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetInteger("ToolBarGroupControlTopTabEdge", Math.Max(0, Math.Min(10, value))); }
    }

    #endregion
    #region TOOLBARGROUPDOCKBAR and TOOLBARGROUPITEM

    public static int ToolBarGroupDragTol
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetInteger("ToolBarGroupDragTol", 4); }
      // Defaults to 4; stored values are clamped into 0..50.
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetInteger("ToolBarGroupDragTol", Math.Min(50, Math.Max(0, value))); }
    }

    public static bool DisplayShowToolBarListInsteadOfContextMenu
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetBool("DisplayShowToolBarListInsteadOfContextMenu", true); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetBool("DisplayShowToolBarListInsteadOfContextMenu", value); }
    }

    #endregion
    #region TOOLBARGROUPMENUHEADER

    private const string HIDE_FLOATING_FRAME = "HideFloatingFrame";
    public static bool HideFloatingFrame
    {
      get { return HideFloatingFrameGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetBool(HIDE_FLOATING_FRAME, value); }
    }

    private static bool HideFloatingFrameGet(PersistentSettings settings)
    {
      // Null settings or a missing key both give true.
      return null == settings || settings.GetBool(HIDE_FLOATING_FRAME, true);
    }

    #endregion
    #region SIDEBAR

    private const string HIDE_SINGLE_SIDEBAR_TAB = "HideSingleSidebarTab";
    public static bool HideSingleSidebarTab
    {
      get { return HideSingleSidebarTabGet(ToolbarsPlugIn.ThePlugIn.Settings); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetBool(HIDE_SINGLE_SIDEBAR_TAB, value); }
    }

    private static bool HideSingleSidebarTabGet(PersistentSettings settings)
    {
      return null == settings || settings.GetBool(HIDE_SINGLE_SIDEBAR_TAB, true);
    }

    #endregion
    #region settings that get passed up to RhinoCore

    /// <summary>
    /// Snapshots are taken before comparing: old_tab_bm_convention is the fixed Small,
    /// old_tool_bm_convention is TabBitmap from the saved settings, and old_tab_height_padding is
    /// the live padding.
    /// </summary>
    public static void OnPlugInSettingsSaved(object sender, PersistentSettingsSavedEventArgs e)
    {
      BitmapCollections.CollectionImageSize old_tab_bm_convention = Tab;
      BitmapCollections.CollectionImageSize old_tool_bm_convention = TabBitmapGet(e.PlugInSettings);

      int old_tab_height_padding = TabHeightPadding;

      // Each ...Get call reads e.PlugInSettings while the matching property reads the plug-in's
      // current settings; a save by this Rhino, or any single difference, triggers the refresh.
      if (e.SavedByThisRhino ||
        (ToolBarBitmapGet(e.PlugInSettings) != ToolBar ||
        FloatingTabDisplayStyleGet(e.PlugInSettings) != FloatingTabDisplayStyle ||
        VerticalTabDisplayStyleGet(e.PlugInSettings) != VerticalTabDisplayStyle ||
        HorizontalTabDisplayStyleGet(e.PlugInSettings) != HorizontalTabDisplayStyle ||
        old_tool_bm_convention != old_tab_bm_convention ||
        HideSingleTabGet(e.PlugInSettings) != HideSingleTab ||
        HideFloatingFrameGet(e.PlugInSettings) != HideFloatingFrame ||
        HideSingleSidebarTabGet(e.PlugInSettings) != HideSingleSidebarTab ||
        UseOldToolBarButtonRectCalcGet(e.PlugInSettings) != UseOldToolBarButtonRectCalc ||
        g_tab_height_padding != old_tab_height_padding))
        OnToolBarBitmapOrTabSizeChanged();

      // Example: cached padding 0 and stored padding 3 makes this true, the cache becomes 3 and
      // the core is told the tab size; a later save with padding still 3 skips this block unless
      // the bitmap conventions differ.
      if (old_tab_bm_convention != old_tool_bm_convention || g_tab_height_padding != old_tab_height_padding)
      {
        Size sz = TabBitmapSize(false);
        // Updating the cache only after both comparisons makes each padding change trigger a
        // single refresh and notification.
        g_tab_height_padding = old_tab_height_padding;
        // The unscaled tab bitmap size is passed to the core as a Point2d.
        UnsafeNativeMethods.CRhToolbarHooks_RuiTabBitmapSizeChanged(new Point2d(sz.Width, sz.Height));
      }
    }

    private static void OnToolBarBitmapOrTabSizeChanged()
    {
      // Save events can arrive off the UI thread, and the layout work touches controls, so it is
      // marshalled to the UI thread when needed.
      if (RhinoApp.InvokeRequired)
      {
        RhinoApp.InvokeOnUiThread(new VoidDelegate(CallFromOnToolBarBitmapOrTabSizeChanged));
      }
      else
      {
        CallFromOnToolBarBitmapOrTabSizeChanged();
      }
    }

    private static void CallFromOnToolBarBitmapOrTabSizeChanged()
    {
      // Any exception is passed to HostUtils.ExceptionReport and not rethrown, so it never reaches
      // the settings-saved caller.
      try
      {
        if (TabDisplayStyleChanged != null)
          TabDisplayStyleChanged(null, EventArgs.Empty);

        // The overall Rhino layout is recalculated first, then each sidebar, then the dock bar of
        // every toolbar group in every loaded RUI file.
        DockBar.RecalcRhinoLayout();
        ToolBarGroupDockBar[] sidebars = RhinoXmlUiRuiManager.Sidebars;
        if (sidebars != null)
          foreach (ToolBarGroupDockBar sidebar in sidebars)
            UpdateToolBarGroupDockBar(sidebar);

        // Go through the ToolBarGroups and recalc visible DockBars.
        for (int fi = 0, fcount = RuiEnvironment.FileCollection.Count; fi < fcount; fi++)
        {
          // Null files and null groups are skipped.
          RuiFile file = RuiEnvironment.FileCollection.File(fi);
          if (null != file)
          {
            for (int gi = 0, gcount = file.ToolBarGroups.Count; gi < gcount; gi++)
            {
              ToolBarGroup grp = file.ToolBarGroups.Item(gi);
              if (null != grp)
                UpdateToolBarGroupDockBar(grp.DockBar);
            }
          }
        }
      }
      catch (System.Exception ex)
      {
        HostUtils.ExceptionReport(ex);
      }
    }

    /// <summary>
    /// Null or hidden dock bars are skipped; a floating bar recalculates its own frame before its
    /// group control and that control's toolbar are recalculated.
    /// </summary>
    private static void UpdateToolBarGroupDockBar(ToolBarGroupDockBar dockBar)
    {
      if (null == dockBar || !dockBar.IsVisible)
        return;

      if (dockBar.IsFloating)
        dockBar.RecalcLayout();

      if (null != dockBar.GroupControl)
      {
        dockBar.GroupControl.RecalcLayout(true, false);
        if (null != dockBar.GroupControl.ToolBarControl)
          dockBar.GroupControl.ToolBarControl.RecalcLayout(true);
      }
    }

    #endregion
    #region settings saved in RhinoUISettings.xml

    public static View WorkspaceEditorDefaultToolBarListVew
    {
      // The stored integer is mapped back through ViewFromInt, so unknown values become List.
      get { return ViewFromInt(ToolbarsPlugIn.ThePlugIn.Settings.GetInteger("WorkspaceEditorDefaultToolBarListVew", (int)View.List)); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetInteger("WorkspaceEditorDefaultToolBarListVew", (int)value); }
    }

    /// <summary>
    /// Recognises only Tile, SmallIcon, LargeIcon and Details; any other integer, including a
    /// stored 99, yields List.
    /// </summary>
    private static View ViewFromInt(int i)
    {
      if ((int)View.Tile == i)
        return View.Tile;

      if ((int)View.SmallIcon == i)
        return View.SmallIcon;

      if ((int)View.LargeIcon == i)
        return View.LargeIcon;

      if ((int)View.Details == i)
        return View.Details;

      return View.List;
    }

    public static string BitmapEditor
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetString("BitmapEditor", ""); }
      set
      {
        // Blank or whitespace input clears the editor path; a path to a file that does not exist
        // is ignored, leaving the previous value in place.
        if (string.IsNullOrWhiteSpace(value))
          ToolbarsPlugIn.ThePlugIn.Settings.SetString("BitmapEditor", "");
        else if(File.Exists(value))
          ToolbarsPlugIn.ThePlugIn.Settings.SetString("BitmapEditor", value);
      }
    }

    public static bool BitmapEditorAntialias
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetBool("BitmapEditorAntialias", true); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetBool("BitmapEditorAntialias", value); }
    }

    /// <summary>
    /// Stored as an enum under BitmapEditorFillMode, defaulting to Outline.
    /// </summary>
    internal enum RectangleEllipseFillMode
    {
      Outline,
      Filled,
      FilledWithOutline,
    }

    public static RectangleEllipseFillMode BitmapEditorFillMode
    {
      get { return ToolbarsPlugIn.ThePlugIn.Settings.GetEnumValue<RectangleEllipseFillMode>("BitmapEditorFillMode", RectangleEllipseFillMode.Outline); }
      set { ToolbarsPlugIn.ThePlugIn.Settings.SetEnumValue<RectangleEllipseFillMode>("BitmapEditorFillMode", value); }
    }

    // Toolbar button borders.
    public static Size ToolBarButtonBorders(bool scaledDpi)
    {
      // Defaults to 2x2; ToolBarButtonSize counts this once for each side.
      Size size = ToolbarsPlugIn.ThePlugIn.Settings.GetSize("ToolBarButtonBorders", new Size(2, 2));
      return scaledDpi ? RhInteropServices.ScaleSizeForDpi(size) : size;
    }

    #endregion
    #region settings saved in RhinoUISettings.xml

    /// <summary>
    /// OnPlugInSettingsSaved compares this flag, so changing it triggers a layout refresh. Defaults
    /// to false.
    /// </summary>
    public static bool UseOldToolBarButtonRectCalc
    {
      get
      {
        return UseOldToolBarButtonRectCalcGet(ToolbarsPlugIn.ThePlugIn.Settings);
      }
      set
      {
        ToolbarsPlugIn.ThePlugIn.Settings.SetBool(USE_OLD_TOOL_BAR_BUTTON_RECT_CALC, value);
      }
    }

    private static bool UseOldToolBarButtonRectCalcGet(Rhino.PersistentSettings settings)
    {
      if (null == settings)
        return false;
      return settings.GetBool(USE_OLD_TOOL_BAR_BUTTON_RECT_CALC, false);
    }

    private const string USE_OLD_TOOL_BAR_BUTTON_RECT_CALC = "UseOldToolBarButtonRectCalc";

    /// <summary>
    /// Deletes every child section and then every top-level item of the plug-in settings, so later
    /// reads of the persisted properties return their coded defaults.
    /// </summary>
    internal static void Defaults(bool clearSettingsDictionary)
    {
      Rhino.PersistentSettings settings = ToolbarsPlugIn.ThePlugIn.Settings;
      ICollection<string> childKeys = settings.ChildKeys;
      if (null != childKeys)
      {
        foreach (string childKey in childKeys)
          settings.DeleteChild(childKey);
      }
      var keys = settings.Keys;
      if (null != keys)
      {
        foreach (string key in keys)
          settings.DeleteItem(key);
      }
    }

    #endregion

    public static Color BitmapEditCustomColor(int index)
    {
      Color color;
      // The key is the prefix plus the index, so index 3 reads "BitmapEditCustomColor-3"; a
      // missing entry gives Color.Empty.
      return false == ToolbarsPlugIn.ThePlugIn.Settings.TryGetColor(BitmapEditCustomColorKey + index, out color) ? Color.Empty : color;
    }

    private static string BitmapEditCustomColorKey
    {
      get { return "BitmapEditCustomColor-"; }
    }

    public static void SetBitmapEditCustomColor(int index, Color color)
    {
      // Negative indexes are ignored and nothing is written.
      if (index >= 0)
        ToolbarsPlugIn.ThePlugIn.Settings.SetColor(BitmapEditCustomColorKey + index, color);
    }

    /// <summary>
    /// Read lazily once; g_side_bar1_read stops a missing entry, which gives null, from being
    /// looked up again. The setter replaces only the cached object and does not write settings.
    /// </summary>
    public static SidebarSaveSettings SideBar1
    {
      get
      {
        if (null == g_side_bar1 && !g_side_bar1_read)
        {
          g_side_bar1_read = true;
          g_side_bar1 = SidebarSaveSettings.ReadSettings(RhinoXmlUiRuiManager.Sidebar1Id);
        }
        return g_side_bar1;
      }
      set
      {
        g_side_bar1 = value;
      }
    }

    private static bool g_side_bar1_read = false;

    private static SidebarSaveSettings g_side_bar1 = null;

    public static string Section
    {
      get { return "Workspace"; }
    }

    /// <summary>
    /// Captures the current state of Sidebar1 and writes it through SidebarSaveSettings.
    /// </summary>
    internal static void SaveSettings()
    {
      var side_bar_1_save_settings = new SidebarSaveSettings(RhinoXmlUiRuiManager.Sidebar1);
      side_bar_1_save_settings.SaveSettings();
    }
  }

  /// <summary>
  /// Fields default to a hidden sidebar with empty ids until a constructor fills them.
  /// </summary>
  internal class SidebarSaveSettings
  {
    public bool Visible = false;
    public Guid GuidSideBar = Guid.Empty;
    public Guid GuidFile = Guid.Empty;
    public Guid GuidGroup = Guid.Empty;

    public SidebarSaveSettings(ToolBarGroupDockBar db)
    {
      if (null != db)
      {
        this.Visible = db.IsVisible;
        this.GuidSideBar = db.Id;

        // With no group control or embedded group, both ids stay Empty; a group without a file
        // keeps its group id and gets an Empty file id.
        ToolBarGroup group = null != db.GroupControl && null != db.GroupControl.EmbeddedToolBarGroup ? db.GroupControl.EmbeddedToolBarGroup : null;
        this.GuidFile = null == group || null == group.File ? Guid.Empty : group.File.ID;
        this.GuidGroup = null == group ? Guid.Empty : group.ID;
      }
    }

    public SidebarSaveSettings(Guid guidSideBar, Guid guidFile, Guid guidGroup, bool visible)
    {
      this.GuidSideBar = guidSideBar;
      this.GuidFile = guidFile;
      this.GuidGroup = guidGroup;
      this.Visible = visible;
    }

    private static string SettingsKey
    {
      get { return "Sidebars"; }
    }

    public void SaveSettings()
    {
      // recreate the settings node
      ToolbarsPlugIn.ThePlugIn.Settings.DeleteChild(SettingsKey);
      // Because the whole "Sidebars" child is deleted first, only this instance's entries remain
      // afterwards.
      PersistentSettings settings = ToolbarsPlugIn.ThePlugIn.Settings.AddChild(SettingsKey);
      settings.HiddenFromUserInterface = true;

      // Each value is keyed by the sidebar id string plus a suffix: "_file", "_group" and
      // "_visible".
      string key = this.GuidSideBar.ToString();
      settings.SetGuid(key + "_file", this.GuidFile);
      settings.SetGuid(key + "_group", this.GuidGroup);
      settings.SetBool(key + "_visible", this.Visible);
    }

    /// <summary>
    /// Returns null when the "Sidebars" child or either id is missing; a missing visibility flag
    /// reads as true.
    /// </summary>
    public static SidebarSaveSettings ReadSettings(Guid guidSB)
    {
      PersistentSettings settings;
      ToolbarsPlugIn.ThePlugIn.Settings.TryGetChild(SettingsKey, out settings);
      if (null == settings)
        return null;
      string key = guidSB.ToString();
      Guid guidFile, guidGroup;
      if(false == settings.TryGetGuid(key + "_file", out guidFile) || false == settings.TryGetGuid(key + "_group", out guidGroup))
        return null;
      bool visible = settings.GetBool(key + "_visible", true);
      return new SidebarSaveSettings(guidSB, guidFile, guidGroup, visible);
    }
  }
}
