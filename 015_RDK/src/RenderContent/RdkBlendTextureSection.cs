/*
 * Eto panel for a blend texture's settings: a 0–1 factor slider with two decimals, a texture-on
 * checkbox and a sub-texture node control. User edits go from control handlers into
 * RdkBlendTextureViewModel properties. View-model changes come back through ViewModelChanged,
 * which refreshes the controls while their handlers are unhooked, so the refresh does not write
 * back. One drag of the slider gets a single undo record, opened at OnBeginChange and disposed at
 * OnEndChanged. Choosing a child slot in the sub-node turns texture-on for the parent contents the
 * event reports.
 */
using Rhino.UI;
using Rhino.Render;
using System;
using System.ComponentModel;
using Eto.Forms;
using Eto.Drawing;
using RDK.Controls;
using static Rhino.UI.Controls.InternalRdkViewModel;

namespace RDK.RenderContent
{
  #region Blend Texture Section
  [System.Runtime.InteropServices.Guid("2AAA733E-D026-40B6-AB2A-B91C4DB53661")]
  class RdkBlendTextureSection : BlendTextureSection
  {
    private RDK.Controls.Slider m_factor_ud;
    private Label m_factor_text;
    private SubNodeCtrl m_subnode;
    private CheckBox m_texture_on_cb;

    /// <summary>
    /// Set by the first Dispose call, so later calls return before disposing m_subnode or the base
    /// again.
    /// </summary>
    private bool bDisposed;  // To detect redundant calls

    /// <summary>
    /// Spans one slider drag, from the "OnBeginChange" notification to "OnEndChanged".
    /// </summary>
    private NewUndoRecord m_factor_undo;

    #region Overrides

    public override LocalizeStringPair Caption { get { return new LocalizeStringPair("Blend Texture Settings", Rhino.UI.Localization.LocalizeString("Blend Texture Settings", 78)); } }
    public override int SectionHeight { get { return 70; } }
    /// <summary>
    /// Ties the section to its view model through the Guid attribute on RdkBlendTextureViewModel.
    /// </summary>
    public override Guid ViewModelId { get { return (typeof(RdkBlendTextureViewModel)).GUID; } }

    #endregion

    #region Constructor

    public RdkBlendTextureSection()
    {
      // Controls must exist before InitializeLayout puts them into tables.
      InitializeComponents();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
    }
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;

      if (m_subnode != null)
      {
        m_subnode.Dispose(); m_subnode = null;
      }
      bDisposed = true;
      base.Dispose(disposing);
    }
    #endregion

    #region Private members

    private void InitializeComponents()
    {
      m_factor_text = new Label { Text = Rhino.UI.Localization.LocalizeString("Factor:", 343), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center };

      m_factor_ud = new RDK.Controls.Slider("BlendTextureFactorSlider")
      {
        UsePercentageSign = false,
        MinValue = 0.00,
        MaxValue = 1.00,
        Decimals = 2,
      };

      // ThreeState follows CanVary, so the checkbox can show a third, indeterminate state;
      // CanVaries re-applies it later.
      m_texture_on_cb = new CheckBox { ThreeState = CanVary };
      // The new EtoSubNode (sub-texture)
      m_subnode = new SubNodeCtrl(Rhino.UI.Localization.LocalizeString("Texture:", 344), ContentUuids.BlendTextureType, this, "blend-texture");
    }

    private void InitializeLayout()
    {
      TableLayout stack0 = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(new TableCell(m_factor_text), new TableCell(m_factor_ud, true) ),
          // Spacer Row at the end of table
          null,
        }
      };

      TableLayout stack1 = new TableLayout
      {
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
        {
          new TableRow(m_texture_on_cb, m_subnode),
          // Spacer Row at the end of table
          null
        }
      };

      // Stacks the factor row above the checkbox and sub-node row; the trailing null is a spacer
      // row.
      TableLayout stack99 = new TableLayout()
      {
        Padding = m_table_padding,
        Spacing = new Eto.Drawing.Size(10, 10),
        Rows = { stack0, stack1, null /* Spacer Row at the end of table */}
      };
      
      this.Content = stack99;
    }
    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    #endregion

    #region Override Event registering

    public override void RegisterControlEvents()
    {
      // m_control_hook keeps handlers from being attached twice when RegisterControlEvents runs
      // repeatedly.
      if (!m_control_hook)
      {
        m_factor_ud.PropertyChanged += OnFactorChanged;
        m_texture_on_cb.CheckedChanged += OnTextureOnChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_factor_ud.PropertyChanged -= OnFactorChanged;
        m_texture_on_cb.CheckedChanged -= OnTextureOnChanged;
        m_control_hook = false;
      }
    }

    private void OnTextureOnChanged(object sender, EventArgs e)
    {
      ViewModel.TextureOn = m_texture_on_cb.Checked;
    }

    /// <summary>
    /// Every slider notification is passed to ViewPortUpdate, but only "Value" changes are pushed
    /// into the view model.
    /// </summary>
    private void OnFactorChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo("Value") == 0)
      {
        // The previous priority is saved and restored, so only this one assignment runs at low
        // priority.
        var priority = ViewModel.SetEventPriority(EventPriority.Low);
        ViewModel.BlendFactor = m_factor_ud.Value;
        ViewModel.SetEventPriority(priority);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        // Gets disposed when Undo/Redo works in ViewModel.
        m_factor_undo = new NewUndoRecord(Rhino.UI.Localization.LocalizeString("Blend Texture factor changed", 80), ViewModel);
      }

      if (e.PropertyName.Equals("OnEndChanged"))
      {
        // If no OnBeginChange came first, the record is null and nothing is disposed.
        if (m_factor_undo != null)
        {
          m_factor_undo.Dispose();
        }
      }
    }

    #endregion

    #region Override DisplayData. CanVaries etc.

    public override void CanVaries(bool can)
    {
      m_texture_on_cb.ThreeState = CanVary;
    }

    /// <summary>
    /// The view model loads values from the contents first, so the control setters below read fresh
    /// values.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();

      SetBlendFactor();
      SetTextureOn();

      m_subnode.DisplayData();
    }
    public override void HookViewModel()
    {
      base.HookViewModel();
      m_subnode?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_subnode?.UnHookListeners();
    }
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      m_subnode.InitializeViewModel();
      m_subnode.OnChildSlotHandler += PropertyChanged;

      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>
    /// The sub-node reports a child-slot change; texture-on is then set to true on the parent
    /// contents listed in the event.
    /// </summary>
    private void PropertyChanged(object sender, ChildSlotEventArgs e)
    {
      if (ViewModel != null)
      {
        ViewModel.SetTextureOn(true, e.Parents);
      }
    }

    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.Equals("BlendFactor"))
      {
        SetBlendFactor();
      }
      if (e.PropertyName.Equals("TextureOn"))
      {
        SetTextureOn();
      }
    }

    #endregion

    #region more private members (Helpers)

    /// <summary>
    /// A null factor puts the slider into its Varies state; otherwise the value is shown as a
    /// float. Handlers are unhooked meanwhile, so setting the slider does not fire OnFactorChanged.
    /// </summary>
    private void SetBlendFactor()
    {
      UnRegisterControlEvents();
      if (ViewModel.BlendFactor == null)
      {
        m_factor_ud.Varies = true;
      }
      else
      {
        m_factor_ud.Varies = false;
        m_factor_ud.Value = (float)ViewModel.BlendFactor;
      }
      RegisterControlEvents();
    }

    /// <summary>
    /// Unhooked the same way, so setting Checked does not call OnTextureOnChanged and push the
    /// value back.
    /// </summary>
    private void SetTextureOn()
    {
      UnRegisterControlEvents();
      m_texture_on_cb.Checked = ViewModel.TextureOn;
      RegisterControlEvents();
    }
    #endregion
  }
  #endregion
}
