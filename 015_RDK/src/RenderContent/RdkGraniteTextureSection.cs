/*
 * Builds the Eto panel that edits three granite texture parameters (size, spot size and blending)
 * with labelled sliders, and keeps those sliders in step with RdkGraniteTextureViewModel, whose
 * class GUID it returns as ViewModelId. When a slider changes, its PropertyChanged handler writes
 * the value into the view model. Each handler also opens an undo record on OnBeginChange and
 * disposes it on OnEndChanged. In the other direction, view model property changes and DisplayData
 * refresh the sliders while control events are unhooked, so a refresh never writes back into the
 * view model.
 */
using System;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.UI.Controls;
using RDK.Controls;
using Slider = RDK.Controls.Slider;

namespace RDK.RenderContent
{
  [System.Runtime.InteropServices.Guid("E0DC64CD-319C-46CE-B0EB-8A044377143D")]
  class RdkGraniteTextureSection : GraniteTextureSection
  {
    Label m_size_text;
    Label m_spot_size_text;
    Label m_blending_text;
    Slider m_size_ud;
    Slider m_spot_size_ud;
    Slider m_blending_ud;
    /// <summary>
    /// Undo record for the size slider, created on its OnBeginChange notification and disposed on
    /// OnEndChanged; the two fields below do the same for spot size and blending.
    /// </summary>
    InternalRdkViewModel.NewUndoRecord m_size_undo;
    InternalRdkViewModel.NewUndoRecord m_spot_size_undo;
    InternalRdkViewModel.NewUndoRecord m_blending_undo;

    public override LocalizeStringPair Caption
    {
      // Pairs the English caption with its localized form, looked up by string id 93.
      get { return new LocalizeStringPair("Granite Texture Settings", Localization.LocalizeString("Granite Texture Settings", 93)); }
    }
    
    public override int SectionHeight
    {
      // Fixed height this section reports to its host, whatever the platform layout.
      get { return 87; }
    }

    public override Guid ViewModelId
    {
      // Ties this section to its view model through the Guid attribute on
      // RdkGraniteTextureViewModel.
      get { return typeof(RdkGraniteTextureViewModel).GUID; }
    }

    public RdkGraniteTextureSection()
    {  
      // The labels and sliders must exist before InitializeLayout places them in table rows.
      InitializeComponents();
      InitializeLayout();
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    private void InitializeComponents()
    {
      m_size_text = new Label
      {
        Text = Localization.LocalizeString("Size", 377),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None,
      };

      m_spot_size_text = new Label
      {
        Text = Localization.LocalizeString("Spot size", 378),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None,
      };

      m_blending_text = new Label
      {
        Text = Localization.LocalizeString("Blending", 379),
        TextAlignment = TextAlignment.Left,
        VerticalAlignment = VerticalAlignment.Center,
        Wrap = WrapMode.None,
      };

      // Only macOS labels get a trailing colon; Windows labels keep the bare localized text.
      if (HostUtils.RunningOnOSX)
      {
        m_size_text.Text += ":";
        m_spot_size_text.Text += ":";
        m_blending_text.Text += ":";
      }

      // Size accepts 0.01 up to 2 with two decimals, and MaxValue2 is set separately to 1000000;
      // spot size and blending both span 0 to 1 with one decimal.
      m_size_ud = new Slider("GraniteTextureSizeSlider");
      m_size_ud.UsePercentageSign = false;
      m_size_ud.MinValue = 0.01f;
      m_size_ud.MaxValue = 2;
      m_size_ud.MaxValue2 = 1000000;
      m_size_ud.Decimals = 2;

      m_spot_size_ud = new Slider("GraniteTextureSpotSlider");
      m_spot_size_ud.UsePercentageSign = false;
      m_spot_size_ud.MinValue = 0;
      m_spot_size_ud.MaxValue = 1;
      m_spot_size_ud.Decimals = 1;

      m_blending_ud = new Slider("GraniteTextureBlendingSlider");
      m_blending_ud.UsePercentageSign = false;
      m_blending_ud.MinValue = 0;
      m_blending_ud.MaxValue = 1;
      m_blending_ud.Decimals = 1;
    }

    private void InitializeLayout()
    {
      if (HostUtils.RunningOnOSX)
      {
        // Labels sit in non-scaling cells so the sliders take all spare width, and the final null
        // row soaks up leftover height so the rows stay at the top.
        var mac_mainLayout = new TableLayout
        {
          Padding = m_table_padding,
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow(new TableCell(m_size_text, false), new TableCell(m_size_ud, true)),
            new TableRow(new TableCell(m_spot_size_text, false), new TableCell(m_spot_size_ud, true)),
            new TableRow(new TableCell(m_blending_text, false), new TableCell(m_blending_ud, true)),
            null
          }
        };
        Content = mac_mainLayout;
      }

      if (HostUtils.RunningOnWindows)
      {
        // Unlike macOS, Windows uses a fixed padding of 10 and rows built straight from the
        // controls, with no explicit cell scaling.
        var win_mainLayout = new TableLayout
        {
          Padding = new Padding(10),
          Spacing = new Size(5, 5),
          Rows =
          {
            new TableRow(m_size_text, m_size_ud),
            new TableRow(m_spot_size_text, m_spot_size_ud),
            new TableRow(m_blending_text, m_blending_ud),
            null
          }
        };
        Content = win_mainLayout;
      }   
    }
    
    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void RegisterControlEvents()
    {
      // The m_control_hook flag makes repeated calls harmless, so handlers are never attached
      // twice; UnRegisterControlEvents clears it the same way.
      if (!m_control_hook)
      {
        m_size_ud.PropertyChanged += SizeValueChanged;
        m_spot_size_ud.PropertyChanged += SpotSizeChanged;
        m_blending_ud.PropertyChanged += BlendingChanged;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_size_ud.PropertyChanged -= SizeValueChanged;
        m_spot_size_ud.PropertyChanged -= SpotSizeChanged;
        m_blending_ud.PropertyChanged -= BlendingChanged;

        m_control_hook = false;
      }
    }
    
    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      // Each time the view model is activated, all three sliders are reloaded from it.
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    private void SizeValueChanged(object sender, PropertyChangedEventArgs e)
    {
      // Slider events that arrive before a view model is attached are ignored.
      if (ViewModel == null)
      {
        return;
      }

      ViewPortUpdate(e);

      // For a Value notification, the event priority is set to UPDATE_ONLY only for this one write
      // and the earlier priority is then restored, so later view model changes run under their
      // usual priority.
      if (e.PropertyName.CompareTo(@"Value") == 0) 
      {
        var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.UPDATE_ONLY);
        ViewModel.Size = (double?)m_size_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }
      // A single PropertyChanged handler sees begin, value and end notifications, so each property
      // name is tested on its own rather than in an else chain.
      if (e.PropertyName.Equals(@"OnBeginChange"))
      {
        m_size_undo = new InternalRdkViewModel.NewUndoRecord(
          Localization.LocalizeString("Granite Texture size value changed", 1978), ViewModel);
      }
      if (e.PropertyName.Equals(@"OnEndChanged"))
      {
        if (m_size_undo != null)
        {
          m_size_undo.Dispose();
        }  
      }
    }

    private void SpotSizeChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
      {
        return;
      }

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo(@"Value") == 0)
      {
        var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.UPDATE_ONLY);
        ViewModel.SpotSize = (double?)m_spot_size_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }
      if (e.PropertyName.Equals(@"OnBeginChange"))
      {
        m_spot_size_undo = new InternalRdkViewModel.NewUndoRecord(
          Localization.LocalizeString("Granite Texture spot size value changed", 1979), ViewModel);
      }
      if (e.PropertyName.Equals(@"OnEndChanged"))
      {
        if (m_spot_size_undo != null)
        {
          m_spot_size_undo.Dispose();
        }
      }
    }

    private void BlendingChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel == null)
      {
        return;
      }

      ViewPortUpdate(e);

      if (e.PropertyName.CompareTo(@"Value") == 0)
      {
        var old_priority = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.UPDATE_ONLY);
        ViewModel.Blending = (double?)m_blending_ud.Value;
        ViewModel.SetEventPriority(old_priority);
      }
      if (e.PropertyName.Equals(@"OnBeginChange"))
      {
        m_blending_undo = new InternalRdkViewModel.NewUndoRecord(
          Localization.LocalizeString("Granite Texture blending value changed", 1980), ViewModel);
      }
      if (e.PropertyName.Equals(@"OnEndChanged"))
      {
        if (m_blending_undo != null)
        {
          m_blending_undo.Dispose();
        }
      }
    }

    /// <summary>
    /// Handlers are detached before Value is assigned so this refresh does not reach
    /// SizeValueChanged and get written back; a null Size puts the slider in its Varies state and
    /// leaves its value as it was.
    /// </summary>
    private void SetSize()
    {
      // Turn off control events.
      UnRegisterControlEvents();

      if (ViewModel.Size == null)
      {
        m_size_ud.Varies = true;
      }
      else
      {
        m_size_ud.Varies = false;
        m_size_ud.Value = (float)ViewModel.Size;        
      }

      RegisterControlEvents();
    }

    private void SetSpotSize()
    {
      // Turn off control events.
      UnRegisterControlEvents();

      if (ViewModel.SpotSize == null)
      {
        m_spot_size_ud.Varies = true;
      }
      else
      {
        m_spot_size_ud.Varies = false;
        m_spot_size_ud.Value = (float)ViewModel.SpotSize;
      }

      RegisterControlEvents();
    }

    private void SetBlending()
    {
      // Turn off control events.
      UnRegisterControlEvents();

      if (ViewModel.Blending == null)
      {
        m_blending_ud.Varies = true;
      }
      else
      {
        m_blending_ud.Varies = false;
        m_blending_ud.Value = (float)ViewModel.Blending;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Only the slider named by the property is refreshed; for example, a "SpotSize" change calls
    /// SetSpotSize alone.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.CompareTo(@"Size") == 0)
      { 
        SetSize();
      }

      if (e.PropertyName.CompareTo(@"SpotSize") == 0)
      {
        SetSpotSize();
      }

      if (e.PropertyName.CompareTo(@"Blending") == 0)
      {
        SetBlending();
      }
    }

    /// <summary>
    /// The section ignores CanVaries requests.
    /// </summary>
    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// The view model reloads first, which can raise ViewModelChanged for values that differ, and
    /// then all three setters run anyway, so the sliders match even when nothing changed.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();
      SetSize();
      SetSpotSize();
      SetBlending();
    }
  }
}
