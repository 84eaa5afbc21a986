/*
 * Builds a panel of four labelled sliders for a marble texture's size, vein width, blur and noise,
 * and keeps them in step with RdkMarbleTextureViewModel. Values reach the sliders through
 * DisplayData and ViewModelChanged: their Set methods unhook slider events, show either the value
 * or a varies state, then hook the events again. Slider changes come back through four handlers
 * that write into the view model under NoEvents priority and open and close an undo record around
 * each begin and end of change. The m_control_hook flag keeps each handler subscribed at most
 * once.
 */
using Rhino.UI.Controls;
using Rhino.UI;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Eto.Forms;
using Rhino.Runtime;
using RDK.Controls;
using Rhino.FileIO;
using Slider = RDK.Controls.Slider;

namespace RDK.RenderContent
{
  [Guid("0DF605C2-5B5C-4E1D-95AE-B96BD94EB210")]
  class RdkMarbleTextureSection : MarbleTextureSection
  {
    Eto.Forms.Label m_size_text;
    Eto.Forms.Label m_vein_width_text;
    Eto.Forms.Label m_blur_text;
    Eto.Forms.Label m_noise_text;

    Slider m_size_ud;
    Slider m_vein_width_ud;
    Slider m_blur_ud;
    Slider m_noise_ud;

    /// <summary>
    /// All four sliders share one undo record. Each OnBeginChange replaces it, and the matching
    /// OnEndChanged disposes it.
    /// </summary>
    InternalRdkViewModel.NewUndoRecord m_marble_undo;

    /// <summary>
    /// The first string is the plain caption and the second is its localized form.
    /// </summary>
    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Marble Texture Settings", LocalizeString("Marble Texture Settings")); }
    }

    public override int SectionHeight
    {
      get { return 110; }
    }

    /// <summary>
    /// InitializeComponents runs first because the layout places controls that must already exist.
    /// </summary>
    public RdkMarbleTextureSection() : base()
    {
      InitializeComponents();
      InitializeLayout();

      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    public override Guid ViewModelId => typeof(RdkMarbleTextureViewModel).GUID;

    private void InitializeComponents()
    {
      m_size_text = new Label() { Text = LocalizeString("Size"), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Width = 60 };
      m_vein_width_text = new Label() { Text = LocalizeString("Vein width"), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Width = 60 };
      m_blur_text = new Label() { Text = LocalizeString("Blur"), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Width = 60 };
      m_noise_text = new Label() { Text = LocalizeString("Noise"), TextAlignment = TextAlignment.Left, VerticalAlignment = VerticalAlignment.Center, Width = 60 };

      // On macOS each label gets a trailing colon, appended after localization.
      if (HostUtils.RunningOnOSX)
      {
        m_size_text.Text += ":";
        m_vein_width_text.Text += ":";
        m_blur_text.Text += ":";
        m_noise_text.Text += ":";
      }

      // Size has a floor of 0.01 and two decimals, while the other sliders start at zero and show
      // one decimal. AllowValuesToCrossRange and MaxValue2 are set only on the size slider.
      m_size_ud = new Slider("MarbleTextureSizeSlider");
      m_size_ud.AllowValuesToCrossRange = true;
      m_size_ud.UsePercentageSign = false;
      m_size_ud.MinValue = 0.01f;
      m_size_ud.MaxValue = 2.0;
      m_size_ud.MaxValue2 = 1000000;
      m_size_ud.Decimals = 2;

      m_vein_width_ud = new Slider("MarbleTextureVeinSlider");
      m_vein_width_ud.UsePercentageSign = false;
      m_vein_width_ud.MinValue = 0.0;
      m_vein_width_ud.MaxValue = 1.0;
      m_vein_width_ud.Decimals = 1;

      m_blur_ud = new Slider("MarbleTextureBlurSlider");
      m_blur_ud.UsePercentageSign = false;
      m_blur_ud.MinValue = 0.0;
      m_blur_ud.MaxValue = 1.0;
      m_blur_ud.Decimals = 1;

      m_noise_ud = new Slider("MarbleTextureNoiseSlider");
      m_noise_ud.UsePercentageSign = false;
      m_noise_ud.MinValue = 0.0;
      m_noise_ud.MaxValue = 20.0;
      m_noise_ud.Decimals = 1;
    }

    private void InitializeLayout()
    {
      // The trailing null row takes up any spare height, so the four slider rows stay packed at
      // the top.
      var layout = new TableLayout
      {
        Padding = new Eto.Drawing.Padding(2),
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows =
      {
      new TableRow(m_size_text, m_size_ud),
      new TableRow(m_vein_width_text, m_vein_width_ud),
      new TableRow(m_blur_text, m_blur_ud),
      new TableRow(m_noise_text, m_noise_ud),
      null
      }
      };
      Content = layout;
    }


    private void OnLoadComplete(object sender, EventArgs e)
    {
    }

    private void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void RegisterControlEvents()
    {
      // The flag makes repeated registration harmless. Without it, a second call would subscribe
      // each handler twice and every slider change would be handled twice.
      if (false == m_control_hook)
      {
        m_size_ud.PropertyChanged += SizeValueChanged;
        m_vein_width_ud.PropertyChanged += VeinWidthChanged;
        m_blur_ud.PropertyChanged += BlurChanged;
        m_noise_ud.PropertyChanged += NoiseChanged;

        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_size_ud.PropertyChanged -= SizeValueChanged;
        m_vein_width_ud.PropertyChanged -= VeinWidthChanged;
        m_blur_ud.PropertyChanged -= BlurChanged;
        m_noise_ud.PropertyChanged -= NoiseChanged;

        m_control_hook = false;
      }
    }

    public override void CanVaries(bool can)
    {
    }

    /// <summary>
    /// The view model reloads from the contents first, so the four Set methods read fresh values.
    /// </summary>
    public override void DisplayData()
    {
      ViewModel.DisplayData();

      SetSize();
      SetVeinWidth();
      SetBlur();
      SetNoise();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    /// <summary>
    /// Every slider event goes to ViewPortUpdate first. A Value change is written to ViewModel.Size
    /// under NoEvents priority, and the previous priority is restored right after.
    /// </summary>
    void SizeValueChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel is null)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var p = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.NoEvents);
        ViewModel.Size = m_size_ud.Value;
        ViewModel.SetEventPriority(p);
      }

      // OnBeginChange starts an undo record and OnEndChanged disposes it, bracketing the Value
      // changes made between the two events.
      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_marble_undo = new InternalRdkViewModel.NewUndoRecord(LocalizeString("Marble Texture size value changed"), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_marble_undo != null)
        {
          m_marble_undo.Dispose();
        }
      }
    }

    /// <summary>
    /// Follows the same pattern as SizeValueChanged, for vein width.
    /// </summary>
    void VeinWidthChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel is null)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var p = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.NoEvents);
        ViewModel.VeinWidth = m_vein_width_ud.Value;
        ViewModel.SetEventPriority(p);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_marble_undo = new InternalRdkViewModel.NewUndoRecord(LocalizeString("Marble Texture vein width value changed"), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_marble_undo != null)
        {
          m_marble_undo.Dispose();
        }
      }
    }

    /// <summary>
    /// Follows the same pattern as SizeValueChanged, for blur.
    /// </summary>
    void BlurChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel is null)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var p = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.NoEvents);
        ViewModel.Blur = m_blur_ud.Value;
        ViewModel.SetEventPriority(p);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_marble_undo = new InternalRdkViewModel.NewUndoRecord(LocalizeString("Marble Texture blur value changed"), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_marble_undo != null)
        {
          m_marble_undo.Dispose();
        }
      }
    }

    /// <summary>
    /// Follows the same pattern as SizeValueChanged, for noise.
    /// </summary>
    void NoiseChanged(object sender, PropertyChangedEventArgs e)
    {
      if (ViewModel is null)
        return;

      ViewPortUpdate(e);
      if (e.PropertyName.CompareTo("Value") == 0)
      {
        var p = ViewModel.SetEventPriority(InternalRdkViewModel.EventPriority.NoEvents);
        ViewModel.Noise = m_noise_ud.Value;
        ViewModel.SetEventPriority(p);
      }

      if (e.PropertyName.Equals("OnBeginChange"))
      {
        m_marble_undo = new InternalRdkViewModel.NewUndoRecord(LocalizeString("Marble Texture noise value changed"), ViewModel);
      }
      if (e.PropertyName.Equals("OnEndChanged"))
      {
        if (m_marble_undo != null)
        {
          m_marble_undo.Dispose();
        }
      }
    }

    /// <summary>
    /// Events are unhooked while the slider is set, so any PropertyChanged the slider raises is not
    /// handled and written back to the view model. A null size marks the slider as varying and
    /// leaves its old value in place. Otherwise the value is shown, with the cast running only
    /// after HasValue is confirmed.
    /// </summary>
    void SetSize()
    {
      UnRegisterControlEvents();

      if (ViewModel.Size.HasValue == false)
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

    /// <summary>
    /// Uses the same unhook, show, rehook steps as SetSize, for vein width.
    /// </summary>
    void SetVeinWidth()
    {

      UnRegisterControlEvents();

      if (ViewModel.VeinWidth.HasValue == false)
      {
        m_vein_width_ud.Varies = true;
      }
      else
      {
        m_vein_width_ud.Varies = false;
        m_vein_width_ud.Value = (float)ViewModel.VeinWidth;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Uses the same unhook, show, rehook steps as SetSize, for blur.
    /// </summary>
    void SetBlur()
    {

      UnRegisterControlEvents();

      if (ViewModel.Blur.HasValue == false)
      {
        m_blur_ud.Varies = true;
      }
      else
      {
        m_blur_ud.Varies = false;
        m_blur_ud.Value = (float)ViewModel.Blur;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// Uses the same unhook, show, rehook steps as SetSize, for noise.
    /// </summary>
    void SetNoise()
    {

      UnRegisterControlEvents();

      if (ViewModel.Noise.HasValue == false)
      {
        m_noise_ud.Varies = true;
      }
      else
      {
        m_noise_ud.Varies = false;
        m_noise_ud.Value = (float)ViewModel.Noise;
      }

      RegisterControlEvents();
    }

    /// <summary>
    /// The base handling runs first. Then only the slider whose view model property changed is
    /// refreshed, chosen by comparing the property name.
    /// </summary>
    public override void ViewModelChanged(object sender, PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);

      if (e.PropertyName.CompareTo(nameof(RdkMarbleTextureViewModel.Size)) == 0)
      {
        SetSize();
      }

      if (e.PropertyName.CompareTo(nameof(RdkMarbleTextureViewModel.VeinWidth)) == 0)
      {
        SetVeinWidth();
      }

      if (e.PropertyName.CompareTo(nameof(RdkMarbleTextureViewModel.Blur)) == 0)
      {
        SetBlur();
      }

      if (e.PropertyName.CompareTo(nameof(RdkMarbleTextureViewModel.Noise)) == 0)
      {
        SetNoise();
      }
    }
  }
}
