/*
 * Edits a double-sided material through two sub-node controls, one bound to the "front" child slot
 * and one to the "back" slot, placed in a two-row table. Listener state follows the holder's
 * visibility: when shown, the section view model and both sub nodes are hooked, and when hidden
 * they are unhooked. When the view model activates, each sub node first re-initializes its own
 * view model, and then DisplayData refreshes the section view model and both sub nodes in that
 * order. The reported height is taken from the table plus padding and is scaled to logical pixels
 * on Windows.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Rhino.UI.Controls;
using Rhino.Runtime;
using Rhino.Render;
using Rhino.UI;
using RDK.Controls;
using static Rhino.UI.Localization;

namespace RDK.RenderContent
{
  /// <summary>
  /// The Guid attribute sets the value that typeof(...).GUID returns, which is the same mechanism
  /// ViewModelId uses to name its view model.
  /// </summary>
  [Guid("AD2FCE43-BEA0-47CF-9C4F-5D50BB1ABFFC")]
  class RdkDoubleSidedMaterialSection : DoubleSidedMaterialSection
  {
    /// <summary>
    /// Both sub-node fields are created in InitializeComponents and are disposed and set to null in
    /// Dispose, so later hook calls reach them through the null-conditional operator.
    /// </summary>
    SubNodeCtrl m_front_subnode;
    SubNodeCtrl m_back_subnode;
    /// <summary>
    /// The table is kept in a field because SectionHeight reads its current Height.
    /// </summary>
    Eto.Forms.TableLayout m_table;

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Double Sided Material", LocalizeString("Double Sided Material", 1548)); }
    }

    public override int SectionHeight
    {
      get
      {
        //returning value in pixels. in case of windows, it is logical pixels
        if (HostUtils.RunningOnWindows)
        {
          // Without a parent window the scale is 1. For example, with a table height of 200, a
          // padding value of 10 and a LogicalPixelSize of 1.25, the result is (200 + 20) * 1.25 =
          // 275.
          float scale = null != ParentWindow ? ParentWindow.LogicalPixelSize : 1.0f;
          return (int)((m_table.Height + 2 * m_table_padding_int_value) * scale);         
        }
        return m_table.Height + 2 * m_table_padding_int_value;
      }
    }

    public override Guid ViewModelId
    {
      get { return typeof(RdkDoubleSidedMaterialViewModel).GUID; }
    }

    /// <summary>
    /// The controls must exist before InitializeLayout places them in table rows, so the two init
    /// calls run in this order.
    /// </summary>
    public RdkDoubleSidedMaterialSection()
      :base() 
    {

      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;

      RegisterControlEvents();
    }

    /// <summary>
    /// Set once Dispose has run, so a repeated Dispose call neither touches the sub nodes nor calls
    /// base.Dispose a second time.
    /// </summary>
    bool bDisposed;

    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      if (null != m_front_subnode)
      {
        m_front_subnode.Dispose();
        m_front_subnode = null;
      }

      if (null != m_back_subnode)
      {
        m_back_subnode.Dispose();
        m_back_subnode = null;
      }

      bDisposed = true;
      base.Dispose(disposing);
    }

    public override void HolderVisible(bool visible)
    {
      base.HolderVisible(visible);

      // The sub node listeners are hooked while the section is visible and
      // unhooked while it is hidden.

      if (visible)
      {
        HookViewModel();
        RegisterControlEvents();
      }
      else
      {
        UnHookViewModel();
        UnRegisterControlEvents();
      }
    }

    void InitializeComponents()
    {
      // The slot names "front" and "back" are the same child names the view model's
      // GetFrontContents and GetBackContents look up with FindChild.
      m_front_subnode = new SubNodeCtrl(string.Empty, ContentUuids.DoubleSidedMaterialType, this, "front", 
                                        show_preview_checkbox: false, 
                                        show_local_register_button: false,
                                        show_reset_button: false,
                                        show_community_integration_button: true,
                                        show_toggle_expanded_editor_button: false);
      m_back_subnode = new SubNodeCtrl(string.Empty, ContentUuids.DoubleSidedMaterialType, this, "back", 
                                       show_preview_checkbox: false, 
                                       show_local_register_button: false,
                                       show_reset_button: false,
                                       show_community_integration_button: true,
                                       show_toggle_expanded_editor_button: false);
      m_front_subnode.Kind = RenderContentKind.Material;
      m_back_subnode.Kind = RenderContentKind.Material;
    }

    void InitializeLayout()
    {
      var front_lbl = RhinoLayout.NewLabelSeparator(LocalizeString("Front:", 1549));
      var back_lbl  = RhinoLayout.NewLabelSeparator(LocalizeString("Back:", 1550));

      var table = new Eto.Forms.TableLayout
                  {
                    Padding = m_table_padding,
                    Spacing = new Eto.Drawing.Size(5, 5),
                    Rows =
                    {
                      new Eto.Forms.TableRow(front_lbl, m_front_subnode),
                      new Eto.Forms.TableRow(back_lbl,  m_back_subnode),
                      null // scale all controls to the top
                    }
                  };

      m_table = table;
      Content = m_table;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void HookViewModel()
    {
      base.HookViewModel();

      // The null-conditional calls cover the case where Dispose has already nulled the sub nodes.
      m_front_subnode?.HookListeners();
      m_back_subnode?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();

      m_front_subnode?.UnHookListeners();
      m_back_subnode?.UnHookListeners();
    }

    /// <summary>
    /// Only the m_control_hook flag is toggled here, which makes repeated calls from the
    /// constructor and from HolderVisible idempotent.
    /// </summary>
    public override void RegisterControlEvents()
    {
      if (!m_control_hook)
      {
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_control_hook = false;
      }
    }

    public override void CanVaries(bool can)
    {
      // Both sub nodes copy the section's CanVary property value.
      m_front_subnode.CanVary = CanVary;
      m_back_subnode.CanVary  = CanVary;
    }

    public override void DisplayData()
    {
      // The section's view model is refreshed first, then each sub node displays its own data.
      ViewModel.DisplayData();
      m_front_subnode.DisplayData();
      m_back_subnode.DisplayData();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // Re-initializing the sub node view models makes sure they are hooked up.

      m_front_subnode.InitializeViewModel();
      m_back_subnode.InitializeViewModel();

      // DisplayData runs last so that the sub nodes show data from the view models they have just
      // re-initialized.
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
    }
  }
}
