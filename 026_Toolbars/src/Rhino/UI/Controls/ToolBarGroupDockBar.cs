using System;
using System.Collections.Generic;
using System.Drawing;
using RhinoWindows;
using RhinoWindows.Controls;

namespace Rhino.UI.Controls
{
  /// <summary>
  /// Rhino specific container for embedding ToolBarGroupControl controls into a floating, dockable or sidebar container.
  /// </summary>
  public sealed class ToolBarGroupDockBar : DockBar
  {
    /// <summary>
    /// Ownership: the control must be attached to this dock bar before m_dock_bar_control is set,
    /// and Hose later disposes it. Sidebars lay out immediately while other groups delay
    /// recalculation.
    /// </summary>
    internal ToolBarGroupDockBar(ToolBarGroupDockBarControl control, Guid id, string sDockBarName, bool bSidebar) : base(Toolbars.ToolbarsPlugIn.ThePlugIn, id, sDockBarName)
    {
      SetContentControl(control);
      m_is_sidebar = bSidebar;
      control.InitializeDockBar(this);
      m_dock_bar_control = control;
      GroupControl.DelayRecalc = !bSidebar;
      GroupControl.ToolBarControl.AllowDrop = true; // enable mouse drop into our controls

      // initialize sizes
      Size sizeFloating = Size.Empty;
      Size sizeHorz;
      Size sizeVert = Size.Empty;
      // Fallback button count for sidebars; otherwise CalcControlBarMinSizes overwrites it and it
      // feeds the floater width estimate.
      int buttons = 24;
      if (IsSidebar)
      {
        // Sidebar floater: three button rows high plus caption, padding and sizing border, and
        // five buttons wide plus horizontal decorations.
        sizeFloating.Height = ToolBarGroupDockBarControl.FloatingVerticalAllDecorations + System.Windows.Forms.SystemInformation.SizingBorderWidth + RuiSettings.ToolBarButtonSize(true).Height * 3;
        sizeFloating.Width = ToolBarGroupDockBarControl.FloatingHorizontalAllDecorations + RuiSettings.ToolBarButtonSize(true).Width * 5;
        sizeHorz = DefaultSideBar1DockedSize;
        // Sidebar sizes are only defined for left/right docking, so the top/bottom size is the
        // same rectangle transposed.
        sizeVert.Height = sizeHorz.Width;
        sizeVert.Width = sizeHorz.Height;
      }
      else
      {
        GroupControl.CalcControlBarMinSizes(out sizeFloating, out sizeHorz, out sizeVert, out buttons);
        // Minimum sizes hold one row or column; tripling gives a docked default three buttons
        // thick.
        sizeVert.Height *= 3; sizeHorz.Width *= 3;
      }
      // init to prefs if we have any
      Toolbars.ToolBarGroupPlacement placement = null;
      var embedded_tool_bar_group = control.GroupControl.EmbeddedToolBarGroup;
      if (embedded_tool_bar_group!=null)
        placement = embedded_tool_bar_group.Placement;
      if (placement!=null)
      {
        // A saved left/right placement restores the left/right size only. Top/bottom sizes keep
        // their computed defaults.
        if (placement.DockLocation == Toolbars.ToolBarGroup.DockLocation.left || placement.DockLocation == Toolbars.ToolBarGroup.DockLocation.right)
        {
          // An empty MRU rectangle, or placement info never set (both MRU fields zero), keeps the
          // computed default.
          if (!placement.MruDockPos.IsEmpty && PlacementDockInfoInitialized(placement))
            sizeHorz = placement.MruDockPos.Size;
        }
        if (placement.DockLocation == Toolbars.ToolBarGroup.DockLocation.top || placement.DockLocation == Toolbars.ToolBarGroup.DockLocation.bottom)
        {
          if (!placement.MruDockPos.IsEmpty && PlacementDockInfoInitialized(placement))
            sizeVert = placement.MruDockPos.Size;
        }
        if (!placement.m_size_floating.IsEmpty)
          sizeFloating = placement.m_size_floating;
      }
      if (!sizeFloating.IsEmpty)
      {
        // Without saved prefs the floater is sized to the toolbar's content plus frame. The
        // arithmetic estimate is used only when there is no toolbar control.
        if (!IsSidebar && placement == null)
        {
          // cook up a floater size
          sizeFloating.Width = (sizeFloating.Height - buttons) * 5 + 4;
          sizeFloating.Height += 4;
          if (null != GroupControl.ToolBarControl)
          {
            Size sizeToolbar = GroupControl.ToolBarControl.CalculateSizeToContent(false, -1);
            sizeFloating.Width = (sizeToolbar.Width + ToolBarGroupDockBarControl.FloatingHorizontalAllDecorations + System.Windows.Forms.SystemInformation.SizingBorderWidth);
            sizeFloating.Height = sizeToolbar.Height + ToolBarGroupDockBarControl.FloatingVerticalAllDecorations + System.Windows.Forms.SystemInformation.CaptionHeight;
          }
        }
        InitialSizes.Floating = sizeFloating;
      }
      // Empty sizes are left out so the base class keeps its own initial values.
      if (!sizeHorz.IsEmpty)
        InitialSizes.DockedRightOrLeft = sizeHorz;
      if (!sizeVert.IsEmpty)
        InitialSizes.DockedTopOrButtom = sizeVert;
      // Handlers are attached last so that no handler runs before the sizes and control are in
      // place.
      DockBarLocationChanged += OnDockBarLocationChanged;
      EndToggleDocking += OnEndToggleDocking;
      BeginDrag += OnBeginDrag;
      EndDrag += OnEndDrag;
      EndStretchDocked += OnEndStretchDocked;
    }

    bool PlacementDockInfoInitialized(Toolbars.ToolBarGroupPlacement placement)
    {
      // Treated as initialized when either MRU field is nonzero; null counts as uninitialized.
      return null != placement && (placement.MruDockId | placement.MruFloatStyle) != 0;
    }

    /// <summary>
    /// Specifies the default sizing of sidebar 1. DockedTopOrBoottom is unspecified.
    /// </summary>
    public Size DefaultSideBar1DockedSize
    {
      get
      {
        // Width is two 16-pixel-style buttons plus 8 for gripper and border. For example, 24-pixel
        // buttons give 56 x 400.
        Size fudgeSize = new Size(4 * 2, 0);
        Size button16Size = new Size(RuiSettings.ToolBarButtonSize(true).Width * 2, 400) + fudgeSize;// fudge for gripper and non-client border
        return button16Size;
      }
    }

    /// <summary>
    /// finalizer, in principle, should never run since the dispose should have called 'dispose' (with a boolean true)
    /// </summary>
    ~ToolBarGroupDockBar()
    {
      // Runs only if Hose was never called; Hose is idempotent because it nulls the control.
      Hose();
    }

    public bool IsSidebar
    {
      get
      {
        return m_is_sidebar;
      }
    }

    /// <summary>
    /// Call this to set the min sizes from the content control and update the caption button flags.
    /// </summary>
    internal void InitialValues()
    {
      ForwardMouseWheelToCursorWindow = true;
      BorderSize = 1;
      ShowNameWhenDockedAtLeftOrRight = false;
      if (GroupControl != null)
      {
        Size sizeFloating, sizeHorizontal, sizeVertical;
        int extra;
        GroupControl.CalcControlBarMinSizes(out sizeFloating,out sizeHorizontal,out sizeVertical,out extra);
        MinimumSizes.Floating = sizeFloating;
        MinimumSizes.DockedRightOrLeft = sizeHorizontal;
        MinimumSizes.DockedTopOrButtom = sizeVertical;
      }
      // Caption button visibility is reapplied every time because the base class flags can be
      // inconsistent.
      StateChangedSetDockBarFlags();
    }

    /// <summary>
    /// Set the flags for visible/inactive close and pin buttons
    /// </summary>
    void StateChangedSetDockBarFlags()
    {
      // Consistency flags aren't always maintained so we hide/show buttons explicitly
      if(IsSidebar)
        HideCaptionButton(DockBarCaptionButton.Pushpin);
      else if( RuiSettings.HideFloatingFrame )
        HideCaptionButton(DockBarCaptionButton.Pushpin);
      else
      {
        if (IsFloating)
          ShowCaptionButton(DockBarCaptionButton.Pushpin);
        else
          HideCaptionButton(DockBarCaptionButton.Pushpin);
      }
    }

    /// <summary>
    /// Detaches the embedded tool bar group and disposes of the content control
    /// </summary>
    public void Hose()
    {
      if (m_dock_bar_control != null)
      {
        if (GroupControl != null)
        {
          // The group is detached before disposal so it no longer refers to a disposed control.
          GroupControl.EmbeddedToolBarGroup = null;
        }
        m_dock_bar_control.Dispose();
        m_dock_bar_control = null;
      }
    }

    /// <summary>
    /// Min size when floating
    /// </summary>
    public Size MinFloat
    {
      get
      {
        return MinimumSizes.Floating;
      }
      set
      {
        MinimumSizes.Floating = value;
      }
    }

    // wrap accessors to provide us flexibility - we might need to change GroupControl on dock bar location changed in the future
    public override bool FitsEntirelyInArea(bool dockedHorizontally, Size size)
    {
      // Fitting and extra-space questions go to the group control when present, because it knows
      // its tab layout.
      if (null != GroupControl)
        return GroupControl.FitsEntirelyInArea(dockedHorizontally, size);
      return base.FitsEntirelyInArea(dockedHorizontally, size);
    }
    public override Size AvailableExtraSpace(bool dockedHorizontally, Size size)
    {
      if( null != GroupControl )
        return GroupControl.AvailableExtraSpace(dockedHorizontally, size);
      return base.AvailableExtraSpace(dockedHorizontally,size);
    }
    public override System.Drawing.Rectangle DockingTrackingRectangle(bool bHorz, System.Drawing.Rectangle rTracking)
    {
      if (null != GroupControl)
        return GroupControl.DockingTrackingRectangle( bHorz, rTracking);
      return base.DockingTrackingRectangle(bHorz,rTracking);
    }

    /// <summary>
    /// On dock bar location changed event
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    void OnDockBarLocationChanged(object sender, DockBarDockLocationEventArgs e)
    {
      OnDockBarLocationChanged(e.DockLocation);
    }

    /// <summary>
    /// On dock bar location changed
    /// </summary>
    /// <param name="newLocation"></param>
    void OnDockBarLocationChanged(DockBarDockLocation newLocation)
    {
      if (GroupControl == null)
        return;

      // Sidebars do not record their dock location in the embedded group.
      if( !IsSidebar && GroupControl.EmbeddedToolBarGroup != null )
        GroupControl.EmbeddedToolBarGroup.DockBarDockLocation = newLocation;

      // Only left/right docking puts tabs on that side; top, bottom and floating all use top tabs.
      switch (newLocation)
      {
      case DockBarDockLocation.Left:
        GroupControl.TabLocation = Toolbars.TabLocationKey.Left;
        break;
      case DockBarDockLocation.Right:
        GroupControl.TabLocation = Toolbars.TabLocationKey.Right;
        break;
      default:
        GroupControl.TabLocation = Toolbars.TabLocationKey.Top;
        break;
      }
    }

    /// <summary>
    /// Throws away tab stop info since user may have dragged the whole tab control
    /// </summary>
    void RecalcAfterDragOrToggle()
    {
      // Force recalc of the tab stop info, which is lost when user drags the whole tab control
      DockBarControl.Width--;
      // A one-pixel shrink and regrow fires SizeChanged twice, forcing relayout without a net size
      // change.
      DockBarControl.Width++;
    }

    /// <summary>
    /// On end toggle docking
    /// </summary>
    /// <param name="sender">The event source</param>
    /// <param name="e">unused</param>
    void OnEndToggleDocking(object sender, EventArgs e)
    {
      if (GroupControl == null)
        return;

      // Save the floating state change immediately in case we crash before updating prefs
      if( !IsSidebar && GroupControl.EmbeddedToolBarGroup != null )
        GroupControl.EmbeddedToolBarGroup.IsFloating = IsFloating;

      // The floating state is translated into a location so the tab placement follows the new dock
      // state.
      if (IsFloating)
        OnDockBarLocationChanged(DockBarDockLocation.FloatingOnly);
      else if (IsDockedLeft)
        OnDockBarLocationChanged(DockBarDockLocation.Left);
      else if (IsDockedRight)
        OnDockBarLocationChanged(DockBarDockLocation.Right);
      else if (IsDockedTop)
        OnDockBarLocationChanged(DockBarDockLocation.Top);
      else if (IsDockedBottom)
        OnDockBarLocationChanged(DockBarDockLocation.Bottom);
      if (IsDocked)
        RecalcAfterDragOrToggle();
      StateChangedSetDockBarFlags();
    }

    /// <summary>
    /// On begin drag
    /// Change the cursor to the move cursor while dragging
    /// </summary>
    /// <param name="sender">The event source</param>
    /// <param name="e">unused</param>
    void OnBeginDrag(object sender, System.ComponentModel.CancelEventArgs e)
    {
      if (GroupControl != null)
        System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeAll;
    }

    /// <summary>
    /// Dock bar end drag
    /// </summary>
    /// <param name="sender">The event source</param>
    /// <param name="e">unused</param>
    void OnEndDrag(object sender, EventArgs e)
    {
      if (GroupControl == null)
        return;

      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      Rhino.UI.Controls.Internal.Utilities.SetFocusToActiveView();
      RecalcAfterDragOrToggle();
    }

    /// <summary>
    /// On end stretch dock
    /// </summary>
    /// <param name="sender">The event source</param>
    /// <param name="e">unused</param>
    void OnEndStretchDocked(object sender, EventArgs e)
    {
      // A docked stretch changes the saved size, so the prefs are marked dirty for saving.
      SetModifiedFlag();
      StateChangedSetDockBarFlags();
    }

    /// <summary>
    /// Set the default docked and floating sizes for sidebar 1
    /// </summary>
    public void SetSidebar1Default()
    {
      // Force the width to a specific size
      Sizes.DockedRightOrLeft = DefaultSideBar1DockedSize;
      // Floater one minimum height tall and five times that wide.
      Sizes.Floating = new Size(MinimumSizes.Floating.Height * 5, MinimumSizes.Floating.Height);
    }

    public override System.Drawing.Size CalcDynamicLayout(int nLength, uint nMode)
    {
      // ToolBarGroupControl needs to do CalcFixedLayout BEFORE floating resize so it can
      // do consistency checks, since WM_ messages are disabled during the whole toggle process.
      OnCalcLayout();

      System.Drawing.Size calcSize = base.CalcDynamicLayout(nLength, nMode);

      // Bits 8 and 16 mark the horizontal/vertical docking trial passes. Only other calls may
      // store a floating size.
      bool bRealCall = 0 == (nMode & 8u) && 0 == (nMode & 16u);// horizontal/vertical dock flags are set before calling DockContext.AlignCandidateRect

      System.Drawing.Size minSize = MinimumSizes.Floating;
      // When below the minimum, the size is rebuilt from content plus frame, then raised to the
      // minimum per axis.
      if ((calcSize.Width < minSize.Width || calcSize.Height < minSize.Height) && null != GroupControl && bRealCall)
      {
        // return values above minimum
        calcSize = GroupControl.CalculateSizeToContent(false) + CalculateNonClientBorderSize(DockBarDockLocation.FloatingOnly, true);
        calcSize.Width = Math.Max(minSize.Width, calcSize.Width);
        calcSize.Height = Math.Max(minSize.Height, calcSize.Height);
        Sizes.Floating = calcSize;
      }

      // Every result is clamped so a floater cannot exceed the virtual screen.
      return Toolbars.ToolBarGroupPlacement.ClampToVirtualScreenSize(calcSize);
    }

    public override Size CalcFixedLayout(bool bStretch, bool bHorz)
    {
      // ToolBarGroupControl needs to do layout BEFORE floating resize so it can
      // do consistency checks, since WM_ messages are disabled during the
      // whole toggle process.
      OnCalcLayout();
      return base.CalcFixedLayout(bStretch, bHorz);
    }

    void OnCalcLayout()
    {
      // ToolBarGroupControl needs to do layout BEFORE floating resize so it can
      // do consistency checks, since WM_ messages are disabled during the
      // whole toggle process.
      if (null != GroupControl)
      {
        // to fill dock bar adjust to consistent values, accounting for the EdgeSize
        int gripperSize = GripperSize;
        int edgeSize = EdgeSize;
        Size sizeFloating, sizeHorizontal, sizeVertical;
        int extra;
        GroupControl.CalcControlBarMinSizes(out sizeFloating,out sizeHorizontal,out sizeVertical,out extra);
        sizeFloating += CalculateNonClientBorderSize(DockBarDockLocation.FloatingOnly, true);// need a frame when floating
        // The extra pixel lets the floater paint its lower edge.
        sizeFloating.Height += 1;// so that floating dockbar will paint lower edge
        sizeHorizontal.Width += edgeSize;
        sizeHorizontal.Height += gripperSize + edgeSize;
        sizeVertical.Height += edgeSize;
        if (IsDockedBottom)
          sizeVertical.Height += 1;// pulls Bottom dockbar off of status bar
        // see if we want to increase the size of the dock bar - only if we have
        // one more tab control and the width of floating is less than the max width
        Toolbars.ToolBarControl tbc = GroupControl.ToolBarControl;
        if (tbc != null)
        {
          Toolbars.ToolBar tb = tbc.EmbeddedToolBar;
          // Only a toolbar with more than one item can end up in a single row that needs a
          // chevron.
          if (tb != null && tb.Count > 1)
          {
            // The floater size is converted to toolbar space by removing the group chrome around
            // the toolbar control.
            Size newSize = Sizes.Floating - (GroupControl.ClientRectangle.Size - tbc.Size);
            Rectangle bounds = new Rectangle(0, 0, newSize.Width, newSize.Height);
            List<Rectangle> itemRectangles = tbc.CalculateItemRectanglesFlowLayout(bounds);
            // A null or single-row layout means everything fits on one line, so room is reserved
            // for the chevron. Its measured width is used, or the bitmap width when the chevron
            // has no size yet.
            if (null == itemRectangles || 1 == itemRectangles.Count)
            {
              int chevron=tbc.ChevronRectangle.Width;
              sizeFloating.Width += (chevron < 1) ? Toolbars.RhUiBitmaps.ChevronButtonWidth : chevron;
              // The floating size only grows here, never shrinks.
              Sizes.Floating = new Size(Math.Max(sizeFloating.Width, Sizes.Floating.Width), Math.Max(sizeFloating.Height, Sizes.Floating.Height));
            }
          }
        }
        MinimumSizes.Floating = sizeFloating;
        MinimumSizes.DockedRightOrLeft = sizeHorizontal;
        MinimumSizes.DockedTopOrButtom = sizeVertical;
        // Make sure that we don't repaint sidebars when they are collapsed to the edge of the editing frame (can cause infinite loop).
        GroupControl.DelayRecalc = IsSidebar && !IsVisible;
        SetModifiedFlag();
      }
      StateChangedSetDockBarFlags();
    }
    
    /* #region SizeFloating, SizeHorizontal, SizeVertical, MinimumSizeFloating, MinimumSizeHorizontal, MinimumSizeVertical */
    public System.Drawing.Size SizeFloating
    {
      get
      {
        return Sizes.Floating;
      }
    }
    public System.Drawing.Size SizeHorizontal
    {
      get
      {
        // SizeHorizontal maps to the top/bottom size and SizeVertical to left/right: "horizontal"
        // means docked along a horizontal edge.
        return Sizes.DockedTopOrButtom;
      }
    }
    public System.Drawing.Size SizeVertical
    {
      get
      {
        return Sizes.DockedRightOrLeft;
      }
    }
    public System.Drawing.Size MinimumSizeFloating
    {
      get
      {
        return MinimumSizes.Floating;
      }
    }
    public System.Drawing.Size MinimumSizeHorizontal
    {
      get
      {
        return MinimumSizes.DockedTopOrButtom;
      }
    }
    public System.Drawing.Size MinimumSizeVertical
    {
      get
      {
        return MinimumSizes.DockedRightOrLeft;
      }
    }
    /* #endregion */

    /// <summary>
    /// Shrink to minimum, accouning for inconsistent layout flags
    /// </summary>
    public void SizeToMinimum()
    {
      // get the minimum size in your preferred orientation
      System.Drawing.Size sizeMin = IsFloating ? MinimumSizeFloating : IsDockedVertically ? MinimumSizeVertical : MinimumSizeHorizontal;
      // a sanity check
      if (sizeMin.Width <= 15 || sizeMin.Height <= 15)
        return;
      // accomodate a weird state configuration where window flags are inconsistent
      if (IsFloating)
      {
        // this will cause layout to fire and will clamp to virtual screen size
        ResizeFloating(sizeMin);
        return;
      }
      // In sizeMin? (within 3 pixels)
      int iCompareSize = IsDockedVertically ? SizeVertical.Width - MinimumSizeVertical.Width : SizeHorizontal.Height - MinimumSizeHorizontal.Height;
      // A docked bar within 0 to 3 pixels of its minimum thickness counts as already minimal.
      if (iCompareSize >= 0 && iCompareSize <= 3)
        return;
      // if we get here resize to sizeMin
      if (IsDockedHorizontally)
        Sizes.DockedTopOrButtom = new System.Drawing.Size(SizeHorizontal.Width, MinimumSizeHorizontal.Height);
      else
        Sizes.DockedRightOrLeft = new System.Drawing.Size(MinimumSizeVertical.Width, SizeVertical.Height);
      // often the above will have no effect and we need to post the message
      RecalcRhinoLayout();
    }

    void SetModifiedFlag()
    {
      // Modifies our prefs so we get saved on exit
      var control = GroupControl;
      if (null != control && null != control.EmbeddedToolBarGroup)
        control.EmbeddedToolBarGroup.IsModified = true;
    }

    /// <summary>
    /// Returns the group control associated to this dock bar
    /// </summary>
    internal Toolbars.ToolBarGroupControl GroupControl
    {
      get
      {
        if (null == DockBarControl)
          return null;
        // Null-checks the control first so a hosed dock bar returns null instead of throwing.
        return m_dock_bar_control.GroupControl;
      }
    }

    /// <summary>
    /// Returns the control associated to this dock bar
    /// </summary>
    internal ToolBarGroupDockBarControl DockBarControl
    {
      get
      {
        return m_dock_bar_control;
      }
    }

    readonly bool m_is_sidebar;
    ToolBarGroupDockBarControl m_dock_bar_control;
  }
}
