/*
 * Exposes the control's settings as properties over the fields the other partial files use, and
 * adds helpers that recolour every drawn item and read colours back from the first item. Most
 * setters only store the value, so a layout change takes effect on the next CreateUI, which
 * SetCollection triggers. Once tree-only mode is on, any change through Mode yields Tree.
 */
using Eto.Drawing;
using Eto.Forms;
using RDK.Utilities;
using System;
using System.Collections;

namespace RDK.Controls.Thumbnaillist
{
  partial class ThumbnailViewEx
  {
    public bool AllowMultipleSelection { get => m_allow_multiple_selection; set => m_allow_multiple_selection = value; }

    public string NoTexturesText
    {
      get => m_no_textures_selected_text;
      set => m_no_textures_selected_text = value;
    }

    public string NoEnvironmentText
    {
      get => m_no_environments_selected_text;
      set => m_no_environments_selected_text = value;
    }

    public string NoMaterialText
    {
      get => m_no_materials_selected_text;
      set => m_no_materials_selected_text = value;
    }

    public bool ContextMenuShown
    {
      get => m_context_menu_shown;
      set => m_context_menu_shown = value;
    }

    public bool TagsEnabled
    {
      get => m_tags_enabled;
      set => m_tags_enabled = value;
    }

    public ArrayList Items
    {
      get => m_collection_items;
    }

    public Rhino.Render.DataSources.AssignBys AssignBy
    {
      get => m_assignBy;
      set => m_assignBy = value;
    }

    public bool DropDownUI
    {
      get => m_drop_down_ui;
      set => m_drop_down_ui = value;
    }

    public bool IncludeAssignBys
    {
      get => m_include_assignbys;
      set => m_include_assignbys = value;
    }

    public bool HideAddButton
    {
      get => m_hide_add_button;
      set => m_hide_add_button = value;
    }

    public Rhino.Render.DataSources.Sizes SizeMode
    {
      get => m_size_mode;
      set => m_size_mode = value;
    }

    /// <summary>
    /// Setting a different mode closes tooltips. With tree-only mode on, the stored mode becomes
    /// Tree whatever was requested. The layout isn't rebuilt here.
    /// </summary>
    public ThumbnailUI.IRhRdkThumbnailList_Modes Mode
    {
      get => m_mode;
      set
      {
        if (value != m_mode)
        {
          if (m_tree_mode_only)
          {
            m_mode = ThumbnailUI.IRhRdkThumbnailList_Modes.Tree;
          }
          else
          {
            m_mode = value;
          }

          ResetToolTips();
        }
      }
    }

    public Rhino.Render.RenderContentKind Kind
    {
      get => m_kind;
      set => m_kind = value;
    }

    /// <summary>
    /// Write-only. Turning it on forces tree mode at once; turning it off leaves the current mode
    /// as it is.
    /// </summary>
    public bool TreeModeOnly
    {
      set
      {
        m_tree_mode_only = value;
        if (m_tree_mode_only)
        {
          m_mode = ThumbnailUI.IRhRdkThumbnailList_Modes.Tree;
        }
      }
    }

    public bool ShowUnit
    {
      get => m_show_units;
      set => m_show_units = value;
    }

    /// <summary>
    /// A changed size also rescales the shared static add icons to a square whose side is the
    /// thumbnail height minus the 4-pixel icon padding, with a minimum of 1. For example, 48 gives
    /// 44x44 icons for every instance.
    /// </summary>
    public Size ThumbnailSize
    {
      get => m_thumbnailsize;
      set
      {
        if (value != m_thumbnailsize)
        {
          m_thumbnailsize = value;

          AddIconSize.Height = value.Height;
          AddIconSize.Width = value.Height;
          AddIconSize.Height -= (int)AddButtonIconPadding;
          AddIconSize.Width -= (int)AddButtonIconPadding;
          if (AddIconSize.Height < 1)
          {
            AddIconSize.Height = 1;
          }

          if (AddIconSize.Width < 1)
          {
            AddIconSize.Width = 1;
          }
          m_add_mat_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Tabs_PropMaterialSvg, AddIconSize);
          m_add_tex_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Tabs_TabTexturesSvg, AddIconSize);
          m_add_env_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Tabs_TabEnvironmentsSvg, AddIconSize);
          m_add_overlay_icon = Rhino.Resources.Assets.Rhino.Eto.Icons.TryGet(Rhino.Resources.ResourceIds.Svg_PlusOverlayForPanelsSvg, AddIconSize);
        }
      }
    }

    public void SetCollection()
    {
      CreateUI(Guid.Empty);
    }

    public void UpdateThumbnailTextColors()
    {
      Color color = Rhino.Runtime.HostUtils.RunningOnWindows ? RdkUtilities.TextColor() : Eto.Drawing.SystemColors.ControlText;
      foreach (NewItemEx item in m_collection_items)
      {
        item.TextColor = color;
      }
    }

    public void UpdateThumbnailBackgroundColors()
    {
      Color color = Rhino.Runtime.HostUtils.RunningOnWindows ? Rhino.UI.ThemeSettings.Content.List.Enabled.Background : Eto.Drawing.SystemColors.ControlBackground;
      foreach (NewItemEx item in m_collection_items)
      {
        item.BackgroundColor = color;
      }
    }

    /// <summary>
    /// After UpdateThumbnailTextColors all items share one colour, so the first item stands for
    /// all; an empty list gives a default Color.
    /// </summary>
    public Color GetThumbnailTextColor()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        return item.TextColor;
      }
      return new Color();
    }

    public Color GetThumbnailBackgroundColor()
    {
      foreach (NewItemEx item in m_collection_items)
      {
        return item.BackgroundColor;
      }
      return new Color();
    }

    /// <summary>
    /// Write-only. It replaces the binding without rebuilding the layout.
    /// </summary>
    public ThumbnailUI.RdkThumbnaillistViewModel ViewModel { set => m_view_model = value; }
  }
}
