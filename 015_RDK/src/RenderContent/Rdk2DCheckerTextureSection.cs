/*
 * Shows one checkbox that controls whether textures are remapped to tile size, and keeps it in
 * step with the view model in both directions. The constructor builds the checkbox and layout,
 * then subscribes to CheckedChanged, so user clicks are written to
 * ViewModel.RemapTextureToTileSize. Activation and RemapTextureToTileSize property changes flow
 * back through SetRemapTextureToTileSize. The checkbox's ThreeState setting follows base.CanVary.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino.Commands;
using Rhino.UI.Controls;
using Rhino.Render;

namespace RDK.RenderContent
{

  [System.Runtime.InteropServices.Guid("8D0DF554-951A-4E65-B61C-43B276FA2D5A")]
  class Rdk2DCheckerTextureSection : TwoDCheckerTextureSection
  {
    CheckBox m_remap_texture_cb;

    public override Rhino.UI.LocalizeStringPair Caption { get { return new Rhino.UI.LocalizeStringPair("Checker Texture Settings", Rhino.UI.Localization.LocalizeString("Checker Texture Settings", 72)); } }
    public override int SectionHeight
    {
      get
      {
        // A fixed height for the single checkbox row, not a value measured from Content.
        return 36;
      }
    }
    /// <summary>
    /// typeof(T).GUID returns the type's Guid attribute value, so this pairs the section with the
    /// view model class by that identifier.
    /// </summary>
    public override Guid ViewModelId { get { return typeof(Rdk2DCheckerTextureViewModel).GUID; } }

    public Rdk2DCheckerTextureSection()
    {
      InitializeComponents();
      InitializeLayout();
      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;
      RegisterControlEvents();
    }

    void InitializeComponents()
    {
      // ThreeState follows base.CanVary, so the box can show a third, undetermined state when the
      // edited values can differ.
      m_remap_texture_cb = new CheckBox() { ThreeState = base.CanVary, Text = Rhino.UI.Localization.LocalizeString("Remap textures to tile size", 73) };
    }

    void InitializeLayout()
    {
      // The trailing null row takes up the spare height, which keeps the checkbox at the top.
      TableLayout layout = new TableLayout()
      {
        Padding = m_table_padding,
        Spacing = new Eto.Drawing.Size(5, 5),
        Rows = { 
          new TableRow(new TableCell(){Control = m_remap_texture_cb}),
          null
        }
      };
      this.Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }

    public override void RegisterControlEvents()
    {
      // m_control_hook guards against subscribing twice. UnRegisterControlEvents clears it, so the
      // two calls must stay paired.
      if (!m_control_hook)
      {
        m_remap_texture_cb.CheckedChanged += OnCheckedChanged;
        m_control_hook = true;
      }
    }

    public override void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        m_remap_texture_cb.CheckedChanged -= OnCheckedChanged;
        m_control_hook = false;
      }
    }

    void OnCheckedChanged(object sender, EventArgs e)
    {
      ViewModel.RemapTextureToTileSize = m_remap_texture_cb.Checked;
    }

    public override void CanVaries(bool can)
    {
      // Reads base.CanVary again rather than using the argument.
      m_remap_texture_cb.ThreeState = base.CanVary;
    }

    public override void DisplayData()
    {
      // The view model refreshes its data first, so the checkbox reads current values.
      ViewModel.DisplayData();
      SetRemapTextureToTileSize();
    }

    public override void OnViewModelActivated(object sender, EventArgs e)
    {
      base.OnViewModelActivated(sender, e);
      DisplayData();
    }

    public override void ViewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      base.ViewModelChanged(sender, e);
      // Only this property touches the checkbox. Every other property is left to the base handler.
      if (e.PropertyName.Equals("RemapTextureToTileSize"))
      {
        SetRemapTextureToTileSize();
        return;
      }

      return;
    }

    void SetRemapTextureToTileSize()
    {
      m_remap_texture_cb.Checked = ViewModel.RemapTextureToTileSize;
    }
    
  }
}
