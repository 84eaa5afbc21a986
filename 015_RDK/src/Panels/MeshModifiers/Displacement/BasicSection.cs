/*
 * Collapsible panel section that shows and edits one set of displacement parameters: an on switch,
 * a texture picker, the mapping channel, the black and white points, and mesh detail settings. The
 * constructor builds the controls and hooks their handlers. DisplayData then fills them from a
 * DisplacementParameters object, building the layout the first time and again whenever the
 * document changes. Each change handler writes one value back into those parameters, inside the
 * page's ModifyPage when a page is present, and then redraws the document views. DisplayData must
 * run before DisableTop, DisableAll or the view-model hooks, because the texture control, tables
 * and option items only exist after layout.
 */
#pragma warning disable 1591

using System;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Controls;
using Rhino.Render;
using RDK.Controls.NewContentControl;
using RDK.Controls.ThumbnailUI;

namespace RDK.Panels.MeshModifiers.Displacement
{
  using RenderContent = Rhino.Render.RenderContent;
  /// <summary>
  /// Mixed values across several objects show as "Varies": alternate text on the steppers, an
  /// indeterminate switch, a null three-state checkbox or no dropdown selection.
  /// </summary>
  class BasicSection : EtoCollapsibleSection
  {
    /// <summary>
    /// Texture picker, created in InitializeLayout with the current document, so it stays null
    /// until DisplayData first runs.
    /// </summary>
    NewContentCtrl m_ncc;
    ToggleSwitch m_is_on_cb;
    Label m_is_on_lb;
    TableLayout m_is_on_table;
    Label m_texture_title;

    /// <summary>
    /// Set only by DisplayData; a change of runtime serial number here triggers a rebuild of the
    /// layout.
    /// </summary>
    public RhinoDoc m_doc;
    /// <summary>
    /// Target of every change handler; null until the first DisplayData call.
    /// </summary>
    DisplacementParameters m_parameters;

    NumericUpDownWithUnitParsing m_mapping_channel_stepper;
    NumericUpDownWithUnitParsing m_white_point_stepper;
    NumericUpDownWithUnitParsing m_black_point_stepper;
    DropDown m_initial_quality_dd;
    CheckBox m_max_faces_cb;
    NumericUpDownWithUnitParsing m_max_faces_stepper;
    CheckBox m_fairing_cb;
    NumericUpDownWithUnitParsing m_fairing_stepper;
    /// <summary>
    /// Guards RegisterControls and UnRegisterControls so handlers are never subscribed twice or
    /// removed when absent.
    /// </summary>
    bool m_hook;
    /// <summary>
    /// Tracks whether the texture control's view model is hooked; cleared only when an existing
    /// control is unhooked.
    /// </summary>
    bool m_ncc_hook;
    DisplacementPropertiesPage m_page;
    /// <summary>
    /// Set in Dispose so a second dispose call does nothing.
    /// </summary>
    bool m_section_disposed;

    /// <summary>
    /// Rows of the options list, kept so DisableTop and DisableAll can toggle their controls; items
    /// 2 of the top group and 1 of the bottom group are section headings and are never toggled.
    /// </summary>
    IOptionsListItem top_item1, top_item2, top_item3, top_item4;
    IOptionsListItem bottom_item1, bottom_item2, bottom_item3, bottom_item4;

    /// <summary>
    /// Wrappers around the texture heading and picker, kept so they can be enabled or disabled as
    /// one block.
    /// </summary>
    TableLayout texture_table;
    TableLayout texture_title_table;
    
    public override Rhino.UI.LocalizeStringPair Caption
    {
      // The pair carries the English caption and its localized form.
      get { return new LocalizeStringPair("Basic settings", Localization.LocalizeString("Basic settings", 3)); }
    }
    
    public override int SectionHeight { get { return 200; } }
    
    public BasicSection(DisplacementPropertiesPage page)
    {
      // The page may be null; every handler then applies its change directly instead of through
      // ModifyPage.
      m_page = page;

      // Controls must exist before RegisterControls subscribes to them. The texture control is
      // still null at this point, so its ContentChanged hook is skipped until DisplayData
      // registers again.
      InitializeControls();      
      RegisterControls();
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);

      // Steppers showing "Varies" keep their current mode; the others switch to the mode given by
      // the cast value until the mouse re-enters.
      if (!m_mapping_channel_stepper.IsAlternateTextVisible)
      {
        m_mapping_channel_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
      }
      if (!m_white_point_stepper.IsAlternateTextVisible)
      {
        m_white_point_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
      }
      if (!m_black_point_stepper.IsAlternateTextVisible)
      {
        m_black_point_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
      }
      if (!m_max_faces_stepper.IsAlternateTextVisible)
      {
        m_max_faces_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
      }
      if (!m_fairing_stepper.IsAlternateTextVisible)
      {
        m_fairing_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
      }
    }

    protected override void OnMouseEnter(MouseEventArgs e)
    {
      base.OnMouseEnter(e);

      // Restores live updates on every stepper, including those left untouched on leave.
      m_mapping_channel_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      m_white_point_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      m_black_point_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      m_max_faces_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      m_fairing_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
    }

    void InitializeControls()
    {
      m_is_on_cb = new ToggleSwitch();
      m_is_on_lb = new Label { Text = Localization.LocalizeString("On", 276), VerticalAlignment = VerticalAlignment.Center };
      m_is_on_table = new TableLayout
      {
        Spacing = new Size(5, 0),
        Rows = 
        {
          new TableRow(new TableCell(m_is_on_cb, false), new TableCell(m_is_on_lb, false), null)
        }
      };

      m_texture_title = RhinoLayout.NewLabelSeparator(Localization.LocalizeString("Texture:", 277));
      // Integer channel from 1 to 99999999; MappingChannelChanged casts the value to int.
      m_mapping_channel_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, DecimalPlaces = 0, Increment = 1, MinValue = 1, MaxValue = 99999999, AlternateText = Localization.LocalizeString("Varies", 281), ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged, TextAlignment = TextAlignment.Left, EscKeyDeletesValue = false };
      // Black and white points use three decimals with a 0.1 step and no explicit bounds.
      m_black_point_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1f, AlternateText = Localization.LocalizeString("Varies", 283), ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged, TextAlignment = TextAlignment.Left, EscKeyDeletesValue = false };
      m_white_point_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, DecimalPlaces = 3, Increment = 0.1f, AlternateText = Localization.LocalizeString("Varies", 285), ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged, TextAlignment = TextAlignment.Left, EscKeyDeletesValue = false };

      m_initial_quality_dd = new DropDown();
      // The key string of each item is what InitialQualityChanged converts to an int and what
      // DisplayData selects by, so keys must parse as integers.
      m_initial_quality_dd.Items.Add(Localization.LocalizeString("Low", 287), "4000");
      m_initial_quality_dd.Items.Add(Localization.LocalizeString("Medium", 288), "1000");
      m_initial_quality_dd.Items.Add(Localization.LocalizeString("High", 289), "300");
      m_initial_quality_dd.Items.Add(Localization.LocalizeString("Very high", 290), "100");
      m_initial_quality_dd.Items.Add(Localization.LocalizeString("Extremely high", 291), "25");
      m_initial_quality_dd.Width = 100;

      m_fairing_cb = new CheckBox();
      // Integer fairing count limited to 0..50.
      m_fairing_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, DecimalPlaces = 0, Increment = 1, MinValue = 0, MaxValue = 50, AlternateText = Localization.LocalizeString("Varies", 293), ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged, TextAlignment = TextAlignment.Left, EscKeyDeletesValue = false };

      m_max_faces_cb = new CheckBox();
      // No update mode is set here; OnMouseEnter and DisplayData assign ValueChanged later.
      m_max_faces_stepper = new NumericUpDownWithUnitParsing(true) { HideAlternateTextWhenValueChanges = true, DecimalPlaces = 0, Increment = 1, MinValue = 1, MaxValue = 999999, AlternateText = Localization.LocalizeString("Varies", 295), TextAlignment = TextAlignment.Left, EscKeyDeletesValue = false };
    }

    /// <summary>
    /// Turns the on switch, texture block, mapping channel and black and white points on or off,
    /// while the mesh detail rows are forced enabled whatever the argument is. For example,
    /// DisableTop(true) greys the upper part but leaves quality, max faces and fairing editable.
    /// </summary>
    public void DisableTop(bool disable)
    {
      texture_title_table.Enabled = !disable;
      texture_table.Enabled = !disable;
      m_is_on_table.Enabled = !disable;
      m_ncc.Enabled = !disable;
      top_item1.Control.Enabled = !disable;
      top_item3.Control.Enabled = !disable;
      top_item4.Control.Enabled = !disable;

      bottom_item2.Control.Enabled = true;
      bottom_item3.Control.Enabled = true;
      bottom_item4.Control.Enabled = true;
    }

    /// <summary>
    /// Applies the same state to every toggled row, the upper controls and the mesh detail rows
    /// alike.
    /// </summary>
    public void DisableAll(bool disable)
    {
      top_item1.Control.Enabled = !disable;
      top_item3.Control.Enabled = !disable;
      top_item4.Control.Enabled = !disable;
      bottom_item2.Control.Enabled = !disable;
      bottom_item3.Control.Enabled = !disable;
      bottom_item4.Control.Enabled = !disable;
      texture_title_table.Enabled = !disable;
      texture_table.Enabled = !disable;
      m_is_on_table.Enabled = !disable;
      m_ncc.Enabled = !disable;
    }

    /// <summary>
    /// Does nothing before DisplayData has set a document.
    /// </summary>
    public void ReDraw()
    {
      if (m_doc != null)
      {
        if (m_doc.Views != null)
        {
          m_doc.Views.Redraw();
        }
      }
    }

    void MappingChannelChanged(object sender, EventArgs e)
    {
      if (m_page != null)
      {
        // The lambda ignores its argument and reads the stepper when ModifyPage runs it. Each
        // handler below follows this pattern, with a direct write and redraw when there is no
        // page.
        m_page.ModifyPage(args => 
        {
          m_parameters.SetMappingChannel((int)m_mapping_channel_stepper.Value);
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetMappingChannel((int)m_mapping_channel_stepper.Value);
        ReDraw();
      }
    }

    void BlackPointChanged(object sender, EventArgs e)
    {
      if (m_page != null)
      {
        m_page.ModifyPage(args => 
        {
          m_parameters.SetBlackPoint(m_black_point_stepper.Value);
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetBlackPoint(m_black_point_stepper.Value);
        ReDraw();
      }
    }

    void WhitePointChanged(object sender, EventArgs e)
    {
      if (m_page != null)
      {
        m_page.ModifyPage(args => 
        {
          m_parameters.SetWhitePoint(m_white_point_stepper.Value);
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetWhitePoint(m_white_point_stepper.Value);
        ReDraw();
      }
    }

    void InitialQualityChanged(object sender, EventArgs e)
    {
      if (m_page != null)
      {
        m_page.ModifyPage(args => 
        {
          // The selected key string becomes the stored value; choosing "Medium" yields key "1000"
          // and SetInitialQuality(1000).
          m_parameters.SetInitialQuality(Convert.ToInt32(m_initial_quality_dd.SelectedKey));
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetInitialQuality(Convert.ToInt32(m_initial_quality_dd.SelectedKey));
        ReDraw();
      }
    }

    void MaxFacesOnChanged(object sender, EventArgs e)
    {
      // A null state comes from the three-state "Varies" display. The box drops to two states and
      // is set to false. If that assignment raises CheckedChanged again, the second pass takes the
      // else branch and stores false.
      if (m_max_faces_cb.Checked == null)
      {
        m_max_faces_cb.ThreeState = false;
        m_max_faces_cb.Checked = false;
      }
      else
      {
        if (m_page != null)
        {
          m_page.ModifyPage(args => 
          {
            // Checked is known non-null here because the null case was handled above.
            m_parameters.SetMaxFacesOn(m_max_faces_cb.Checked.Value);
            ReDraw();
          });
        }
        else
        {
          m_parameters.SetMaxFacesOn(m_max_faces_cb.Checked.Value);
          ReDraw();
        }
      }
    }

    void FairingOnChanged(object sender, EventArgs e)
    {
      // Same three-state reset as the max faces box, leaving fairing off after a click on the
      // mixed state.
      if (m_fairing_cb.Checked == null)
      {
        m_fairing_cb.ThreeState = false;
        m_fairing_cb.Checked = false;
      }
      else
      {
        if (m_page != null)
        {
          m_page.ModifyPage(args => 
          {
            m_parameters.SetFairingOn(m_fairing_cb.Checked.Value);
            ReDraw();
          });
        }
        else
        {
          m_parameters.SetFairingOn(m_fairing_cb.Checked.Value);
          ReDraw();
        }
      }
    }

    void MaxFacesChanged(object sender, EventArgs e)
    {
      if (m_page != null)
      {
        m_page.ModifyPage(args => 
        {
          // The decimal stepper value is truncated to int; DecimalPlaces is 0, so normally no
          // fraction is lost.
          m_parameters.SetMaxFaces((int)m_max_faces_stepper.Value);
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetMaxFaces((int)m_max_faces_stepper.Value);
        ReDraw();
      }
    }

    void FairingChanged(object sender, EventArgs e)
    {
      if (m_page != null)
      {
        m_page.ModifyPage(args => 
        {
          m_parameters.SetFairing((int)m_fairing_stepper.Value);
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetFairing((int)m_fairing_stepper.Value);
        ReDraw();
      }
    }

    // Method that gets a pointer to a content if this has changed, if the content is different from the current
    // content in the displacement modifier. Perform an update on the modifier if this is the case
    void OnTextureChanged()
    {
      // An empty selection leaves the parameters unchanged.
      if (m_ncc.Collection.Count > 0)
      {
        RenderContent content;
        InternalThumbData d = m_ncc.Collection[0];
        content = d.Content;

        if (m_parameters != null)
        {
          // Writing only when the id differs avoids a modification and redraw when the picker
          // reports the texture already stored.
          if (content.Id != m_parameters.GetTextureId())
          {
            if (m_page != null)
            {
              m_page.ModifyPage(args => 
              {
                m_parameters.SetTextureId(content.Id);
                ReDraw();
              });
            }
            else
            {
              m_parameters.SetTextureId(content.Id);
              ReDraw();
            }
          }
        }
      }
    }

    void OnDisplacementOnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // The switch raises PropertyChanged for several properties; only IsOn carries the user's
      // choice.
      if (e.PropertyName != "IsOn")
        return;

      if (m_parameters == null)
        return;

      if (m_page != null)
      {
        // The switch state is captured now, so the lambda stores the value seen when the event
        // fired rather than reading the control later.
        var isOn = m_is_on_cb.IsOn;
        m_page.ModifyPage(args => 
        {
          m_parameters.SetOn(isOn);
          ReDraw();
        });
      }
      else
      {
        m_parameters.SetOn(m_is_on_cb.IsOn);
        ReDraw();
      }
    }

    void ContentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      // Only the texture control's "ContentChanged" notification leads to a texture update; other
      // property names are ignored.
      if (e.PropertyName.Equals("ContentChanged"))
        OnTextureChanged();
    }

    void InitializeLayout()
    {
      // The computed height is not used further in this method.
      int preview_height = InternalThumbData.GetPreviewHeigth(Rhino.Render.DataSources.Sizes.Larger, Rhino.Render.DataSources.Shapes.Square, 100);
      // Needs m_doc, which is why layout is deferred from the constructor to DisplayData.
      m_ncc = new NewContentCtrl(Rhino.Render.RenderContentKind.Texture, m_doc, 50, 50, false);
      m_ncc.ShowEditButton = true;

      var table = new TableLayout
      {
        Spacing = new Size(10, 5)
      };

      texture_title_table = new TableLayout
      {
        Spacing = new Size(5, 0),
        Rows = 
        {
          new TableRow(m_texture_title),
        }
      };

      texture_table = new TableLayout
      {
        Padding = new Padding(10, 0, 0, 0),
        Spacing = new Size(5, 10),
        Rows = 
        {
          new TableRow(m_ncc),
          null
        }
      };

      // The checkbox turns the limit on and the stepper sets it, so both share one options row.
      TableLayout max_faces_table = new TableLayout
      {
        Padding = new Padding(10, 0, 0, 0),
        Spacing = new Size(5, 10),
        Rows = {
          new TableRow(m_max_faces_cb, m_max_faces_stepper)
        }
      };

      TableLayout fairing_table = new TableLayout
      {
        Padding = new Padding(10, 0, 0, 0),
        Spacing = new Size(5, 10),
        Rows = {
          new TableRow(m_fairing_cb, m_fairing_stepper)
        }
      };

      // Rows are added in display order: mapping channel, the displacement heading, black and
      // white points, then the mesh detail heading and its three rows.
      OptionsList options_list = new OptionsList(true, 0, false);

      top_item1 = options_list.AddSectionItem(Localization.LocalizeString("Mapping channel:", 280), m_mapping_channel_stepper, 2);
      top_item2 = options_list.AddSection(Localization.LocalizeString("Displacement:", 278), 0);
      top_item3 = options_list.AddSectionItem(Localization.LocalizeString("Black point:", 282), m_black_point_stepper, 2);
      top_item4 = options_list.AddSectionItem(Localization.LocalizeString("White point:", 284), m_white_point_stepper, 2);

      bottom_item1 = options_list.AddSection(Localization.LocalizeString("Mesh detail settings:", 279), 0);
      bottom_item2 = options_list.AddSectionItem(Localization.LocalizeString("Initial quality:", 286), m_initial_quality_dd, 2);
      bottom_item3 = options_list.AddSectionItem(Localization.LocalizeString("Max faces:", 294), max_faces_table, 2);
      bottom_item4 = options_list.AddSectionItem(Localization.LocalizeString("Fairing:", 292), fairing_table, 2);

      table.Rows.Add(m_is_on_table);
      table.Rows.Add(texture_title_table);
      table.Rows.Add(texture_table);
      table.Rows.Add(options_list);

      // Replacing Content on a later call discards the previous layout and texture control, whose
      // handler UnRegisterControls has already removed.
      this.Content = table;
    }

    void RegisterControls()
    {
      // Texture control is hooked only if it exists; this runs in the constructor before layout
      // and again at the end of DisplayData.
      if (!m_hook)
      {
        m_is_on_cb.PropertyChanged += OnDisplacementOnChanged;
        if (m_ncc != null)
          m_ncc.PropertyChanged += ContentChanged;
        m_mapping_channel_stepper.ValueChanged += MappingChannelChanged;
        m_black_point_stepper.PropertyChanged += BlackPointChanged;
        m_white_point_stepper.ValueChanged += WhitePointChanged;
        m_initial_quality_dd.SelectedKeyChanged += InitialQualityChanged;
        m_max_faces_cb.CheckedChanged += MaxFacesOnChanged;
        m_fairing_cb.CheckedChanged += FairingOnChanged;
        m_max_faces_stepper.ValueChanged += MaxFacesChanged;
        m_fairing_stepper.ValueChanged += FairingChanged;

        m_hook = true;
      }
    }

    void UnRegisterControls()
    {
      // Runs at the start of DisplayData so that setting control values there does not echo back
      // into the parameters.
      if (m_hook)
      {
        m_is_on_cb.PropertyChanged -= OnDisplacementOnChanged;

        if (m_ncc != null)
          m_ncc.PropertyChanged -= ContentChanged;

        m_mapping_channel_stepper.ValueChanged -= MappingChannelChanged;
        m_black_point_stepper.PropertyChanged -= BlackPointChanged;
        m_white_point_stepper.ValueChanged -= WhitePointChanged;
        m_initial_quality_dd.SelectedKeyChanged -= InitialQualityChanged;
        m_max_faces_cb.CheckedChanged -= MaxFacesOnChanged;
        m_fairing_cb.CheckedChanged -= FairingOnChanged;
        m_max_faces_stepper.ValueChanged -= MaxFacesChanged;
        m_fairing_stepper.ValueChanged -= FairingChanged;

        m_hook = false;
      }
    }

    public void HookViewModel()
    {
      // Does nothing while the texture control is null, leaving the flag false so a later call can
      // still hook.
      if (!m_ncc_hook)
      {
        if (m_ncc != null)
        {
          m_ncc.HookViewModel();
          m_ncc_hook = true;
        }
      }
    }

    public void UnHookViewModel()
    {
      if (m_ncc_hook)
      {
        if (m_ncc != null)
        {
          m_ncc.UnHookViewModel();
          m_ncc_hook = false;
        }
      }
    }

    /// <summary>
    /// Handlers are unhooked first and rehooked last, so every assignment in between only updates
    /// the display. The layout is built on the first call and rebuilt when a document with another
    /// runtime serial number arrives.
    /// </summary>
    public void DisplayData(DisplacementParameters parameters, RhinoDoc doc)
    {
      UnRegisterControls();

      if (m_doc == null)
      {
        m_doc = doc;
        InitializeLayout();
      }
      else
      {
        if (m_doc.RuntimeSerialNumber != doc.RuntimeSerialNumber)
        {
          m_doc = doc;
          InitializeLayout();
        }
      }

      m_parameters = parameters;

      // A mixed on state shows as indeterminate; otherwise the stored boolean is applied.
      if (m_parameters.IsVariesOn())
      {
        m_is_on_cb.Indeterminate = true;
      }
      else
      {
        m_is_on_cb.Indeterminate = false;
        m_is_on_cb.IsOn = m_parameters.GetOn();
      }

      if (m_parameters.IsVariesTexture())
      {
        m_ncc.Varies = true;
      }
      else
      {
        Guid g = m_parameters.GetTextureId();
        // A texture id with no matching content gives an empty collection, so the picker shows no
        // texture.
        RenderContent c = RenderContent.FromId(m_doc, g);

        RenderContentCollection rcc = new RenderContentCollection();

        if (c != null)
          rcc.Append(c);

        m_ncc.Varies = false;
        m_ncc.SelectContents(rcc);
      }

      if (m_parameters.IsVariesMappingChannel())
      {
        m_mapping_channel_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_mapping_channel_stepper.IsAlternateTextVisible = false;
        m_mapping_channel_stepper.Value = m_parameters.GetMappingChannel();
        // Switching to the cast mode and back to ValueChanged right after setting the value, as
        // also done for the other steppers below.
        m_mapping_channel_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
        m_mapping_channel_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      // Enabled state comes from the parameters independently of whether the value varies.
      m_mapping_channel_stepper.Enabled = m_parameters.IsEnabledMappingChannel();

      if (m_parameters.IsVariesBlackPoint())
      {
        m_black_point_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_black_point_stepper.IsAlternateTextVisible = false;
        double value = m_parameters.GetBlackPoint();
        m_black_point_stepper.Value = value;
        m_black_point_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
        m_black_point_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      m_black_point_stepper.Enabled = m_parameters.IsEnabledBlackPoint();

      if (m_parameters.IsVariesWhitePoint())
      {
        m_white_point_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_white_point_stepper.IsAlternateTextVisible = false;
        m_white_point_stepper.Value = m_parameters.GetWhitePoint();
        m_white_point_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
        m_white_point_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      m_white_point_stepper.Enabled = m_parameters.IsEnabledWhitePoint();

      // Get data from the parameters
      int initial_quality = m_parameters.GetInitialQuality();
      if (m_parameters.IsVariesInitialQuality())
      {
        // An index of -1 leaves no item selected, which stands for mixed values.
        m_initial_quality_dd.SelectedIndex = -1;
      }
      else
      {
        // The int is matched against the item keys, so 300 selects "High"; a value equal to no key
        // matches no item.
        m_initial_quality_dd.SelectedKey = Convert.ToString( initial_quality );
      }
      m_initial_quality_dd.Enabled = m_parameters.IsEnabledInitialQuality();

      if (m_parameters.IsVariesMaxFacesOn())
      {
        // Three-state mode lets the null value show the mixed state; it is switched off again by
        // MaxFacesOnChanged once the user clicks.
        m_max_faces_cb.ThreeState = true;
        m_max_faces_cb.Checked = null;
      }
      else
      {
        m_max_faces_cb.ThreeState = false;
        m_max_faces_cb.Checked = m_parameters.GetMaxFacesOn();
      }
      m_max_faces_cb.Enabled = m_parameters.IsEnabledMaxFacesOn();

      if (m_parameters.IsVariesFairingOn())
      {
        m_fairing_cb.ThreeState = true;
        m_fairing_cb.Checked = null;
      }
      else
      {
        m_fairing_cb.ThreeState = false;
        m_fairing_cb.Checked = m_parameters.GetFairingOn();
      }
      m_fairing_cb.Enabled = m_parameters.IsEnabledFairingOn();

      if (m_parameters.IsVariesMaxFaces())
      {
        m_max_faces_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_max_faces_stepper.IsAlternateTextVisible = false;
        m_max_faces_stepper.Value = m_parameters.GetMaxFaces();
        m_max_faces_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
        m_max_faces_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      m_max_faces_stepper.Enabled = m_parameters.IsEnabledMaxFaces();

      if (m_parameters.IsVariesFairing())
      {
        m_fairing_stepper.IsAlternateTextVisible = true;
      }
      else
      {
        m_fairing_stepper.IsAlternateTextVisible = false;
        m_fairing_stepper.Value = m_parameters.GetFairing();
        m_fairing_stepper.ValueUpdateMode = ((NumericUpDownWithUnitParsingUpdateMode)(-1));
        m_fairing_stepper.ValueUpdateMode = NumericUpDownWithUnitParsingUpdateMode.ValueChanged;
      }
      m_fairing_stepper.Enabled = m_parameters.IsEnabledFairing();

      // Handlers are hooked only after all values are in place, including the texture control
      // built above when layout was rebuilt.
      RegisterControls();
    }

    // Dispose handler
    override protected void Dispose(Boolean disposing)
    {
      // Only managed disposal does work here; a call with disposing false leaves the flag and the
      // texture control unchanged.
      if (!m_section_disposed)
      {
        if (disposing)
        {
          m_section_disposed = disposing;          
          base.Dispose(disposing);          

          if (disposing)
          {
            if (m_ncc != null)
            {
              // Nulling the field lets CleanUp and the view-model methods skip a disposed control.
              m_ncc.Dispose();
              m_ncc = null;
            }
          }
        }
      }
    }

    /// <summary>
    /// Disposes only the texture control, not the section; a later Dispose finds the field null and
    /// skips it.
    /// </summary>
    public void CleanUp()
    {
      if (m_ncc != null)
      {
        m_ncc.Dispose();
        m_ncc = null;
      }
    }
  }
}
