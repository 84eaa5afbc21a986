/*
 * Panel for the paint material, with a color button and a Matte-to-Gloss slider. The color is
 * handled by the ColorButton, bound to the "color" parameter in OnViewModelActivated and hooked
 * and unhooked together with the view model. Glossiness goes through the view model's Glossiness
 * on a 0 to 100 scale. The slider's PropertyChanged event carries both its value changes
 * ("Value1") and the start and end of a drag ("OnBeginChange", "OnEndChanged"), which open and
 * close one undo record. "Glossiness" changes from the view model are copied back to the slider
 * with its events detached.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Rhino.UI;
using Rhino.UI.Controls;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using RDK.Controls;
using Rhino.Runtime;


namespace RDK.RenderContent
{
  /// <summary>
  /// Paint material section
  /// Eto implementation
  /// </summary>
  [System.Runtime.InteropServices.GuidAttribute("B4C0B299-8F39-4A76-A615-363FF8A84D64")]
  class RdkPaintMaterialSection : PaintMaterialSection
  {
    #region Fields

    private ColorButton m_color_picker;
    private Label m_color_text;
    private Rhino.UI.Controls.Slider m_slider;

    /// <summary>
    /// Makes Dispose run once; later calls return before touching base or the picker.
    /// </summary>
    private bool bDisposed;

    #endregion

    /// <summary>
    /// Open from "OnBeginChange" until "OnEndChanged" or a failed write, so a whole drag becomes
    /// one undo step.
    /// </summary>
    private InternalRdkViewModel.NewUndoRecord m_glossiness_undo = null; // To set undos

    #region Properties

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Paint Material", Localization.LocalizeString("Paint Material", 154)); }
    }

    public override int SectionHeight
    {
      get
      {
        // Content height plus padding above and below.
        return Content.Height + 2 * m_table_padding_int_value;
      }
    }

    public override Guid ViewModelId
    {
      // Ties this section to the paint view model through its Guid attribute.
      get { return typeof(RdkPaintMaterialViewModel).GUID; }
    }

    #endregion

    /// <summary>
    /// constractor
    /// </summary>
    public RdkPaintMaterialSection()
    {
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;
      bDisposed = true;

      base.Dispose(disposing);
      if (m_color_picker != null)
      {
        m_color_picker.Dispose();
        // Cleared so the null-conditional calls in HookViewModel and UnHookViewModel skip a
        // disposed picker.
        m_color_picker = null;
      }
    }

    #region Eto laout and events

    private void InitializeComponents()
    {
      m_color_text = new Label() { Text = Localization.LocalizeString("Color", 822) + ": ", TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Wrap = WrapMode.None };
      m_color_text.LoadComplete += (sender, args) => { m_color_text.TextAlignment = TextAlignment.Left; };

      m_color_picker = new ColorButton()
      {
        AllowDrop = true
      };

      // Labelled Matte and Gloss; with Decimals 0 it shows whole numbers of the 0 to 100
      // glossiness scale.
      m_slider = new Rhino.UI.Controls.Slider("PaintMaterialSlider", null, true, Localization.LocalizeString("Matte", 824), Localization.LocalizeString("Gloss", 1294));
      m_slider.DrawTextOnTop = true;
      m_slider.DrawTextLabels = true;
      m_slider.Decimals = 0;
      m_slider.Padding = new Padding(1, 0, 0, 0);
      m_slider.NewUIStyle = true;
    }

    private void InitializeLayout()
    {
      TableLayout color_row = new TableLayout();
      // The color button's cell scales horizontally while the label keeps its width.
      color_row.Rows.Add(new TableRow(m_color_text, new TableCell(m_color_picker, true)));
      color_row.Rows.Add(null); //filler row

      var layout = new TableLayout()
      {
        Padding = m_table_padding,
        Spacing = new Eto.Drawing.Size(5, 5)
      };
      layout.Rows.Add(new TableRow(color_row));
      layout.Rows.Add(new TableRow(m_slider));
      layout.Rows.Add(null); //filler row
      Content = layout;
    }

    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }


    public override void HookViewModel()
    {
      base.HookViewModel();
      // The color button's listeners follow the section's view-model hooks.
      m_color_picker?.HookListeners();
    }

    public override void UnHookViewModel()
    {
      base.UnHookViewModel();
      m_color_picker?.UnHookListeners();
    }

    public override void RegisterControlEvents()
    {
      // The guard keeps PercentageValueChanged from being attached more than once.
      if (!m_control_hook)
      {
        m_slider.PropertyChanged += PercentageValueChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_slider.PropertyChanged -= PercentageValueChanged;
        m_control_hook = false;
      }
    }
    #endregion
    #region Overriden Section methods

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // Binds the button to the "color" parameter before base activation and DisplayData run.
      m_color_picker.SetController(this, "", "color", false);
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    void SetGlossiness()
    {
      UnRegisterControlEvents();
      // Events are detached so that setting Value1 is not handled as a user change and written
      // back to the view model.
      m_slider.Value1 = ViewModel.Glossiness;
      RegisterControlEvents();
    }
    void PercentageValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
        return;
      try
      {
        // Fire view port update.
        ViewPortUpdate(e);

        if (e.PropertyName.CompareTo("Value1") == 0)
        {
          // The write runs at continuous-update priority, and the previous priority is restored
          // afterwards.
          var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.ContinuousUpdate);

          ViewModel.Glossiness = m_slider.Value1;

          ViewModel.SetEventPriority(old_priority);
        }
      }
      catch
      {
        // To Make sure undo is set up correctly.
        if (m_glossiness_undo != null)
        {
          // A failed write closes any open undo record.
          m_glossiness_undo.Dispose();
          m_glossiness_undo = null;
        }
      }
      

      // Checked even after a failure; a new drag closes a leftover record before opening its own.
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        if (m_glossiness_undo != null)
        {
          m_glossiness_undo.Dispose();
          m_glossiness_undo = null;
        }
        m_glossiness_undo = new InternalRdkViewModel.NewUndoRecord(Localization.LocalizeString("Glass Material glossiness change", 1928), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_glossiness_undo != null)
        {
          m_glossiness_undo.Dispose();
          m_glossiness_undo = null;
        }
      }
    }
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Only "Glossiness" updates the slider; the color button refreshes through its own
      // listeners.
      if (e.PropertyName.CompareTo("Glossiness") == 0)
      {
        SetGlossiness();
      }
    }
    public override void CanVaries(bool can)
    {
      
    }

    public override void DisplayData()
    {
      ViewModel.DisplayData();
      // Reload order: view model values first, then the color button, then the slider.
      m_color_picker.DisplayData();
      SetGlossiness();
    }

    #endregion
  }
}
