/*
 * Dialog for choosing how a decal is applied. The user picks either texture-only content or a full
 * material from a list of material types, then a mapping style, a projection direction and whether
 * to map to the inside. Each choice is stored in a field that callers read through Mapping,
 * Projection, MapToInside, Kind and ContentType after the dialog closes with true (OK/Apply) or
 * false (Cancel). The radio buttons share no controller, so each CheckedChanged handler unhooks
 * all events, unchecks its siblings by hand, rehooks, and then calls EnableDisableControls.
 * Handlers stay attached only while the dialog is loaded, tracked by m_hook.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Eto.Forms;
using Eto.Drawing;
using Rhino.Render;
using Rhino.Runtime;
using RDK.Utilities;

namespace RDK.Panels.DecalsPropertiesPage
{
  public class DecalsMappingStyleDialog : RdkDialog
  {
    /// <summary>
    /// The value is -1 until a mapping handler runs; the handlers then set 0 for planar, 3 for UV,
    /// 1 for cylindrical and 2 for spherical.
    /// </summary>
    int m_mapping = -1;
    RadioButton m_planar_rb;
    RadioButton m_uv_rb;
    RadioButton m_cylindrical_rb;
    RadioButton m_spherical_rb;

    CheckBox m_map_to_inside_cb;

    RadioButton m_forward_rb;
    RadioButton m_backwards_rb;
    RadioButton m_both_rb;

    Panel m_direction_panel;

    /// <summary>
    /// The handlers set 0 for forward, 1 for backwards and 2 for both; the field's default of 0
    /// matches forward, which the constructor checks while events are unhooked.
    /// </summary>
    int m_projection;

    /// <summary>
    /// The value is 1 while the map-to-inside box is checked and 0 otherwise, updated only through
    /// OnMapToInsideChanged.
    /// </summary>
    int m_map_to_inside;

    /// <summary>
    /// The constructor uses this default type to preselect an entry in the material drop-down, and
    /// it is replaced whenever the drop-down selection changes.
    /// </summary>
    Guid m_content_type = ContentUuids.PhysicallyBasedMaterialType;

    /// <summary>
    /// This list runs parallel to m_material_dd.Items: entry i holds the type id of drop-down item
    /// i, so both must be appended together.
    /// </summary>
    private List<Guid> m_uuid_list = new List<Guid>();

    /// <summary>
    /// True while the handlers are attached; it stops RegisterControlEvents from subscribing twice
    /// and UnRegisterControlEvents from removing handlers that are not attached.
    /// </summary>
    bool m_hook;

    /// <summary>
    /// Set by the content radio handlers: the integer value of RenderContentKind.Material for a
    /// full material, or 3 for texture only.
    /// </summary>
    int m_kind;
    RadioButton m_texture_rb;
    RadioButton m_material_rb;
    DropDown m_material_dd;

    public int Mapping => m_mapping;
    public int Projection => m_projection;
    public int MapToInside => m_map_to_inside;
    public int Kind => m_kind;

    public Guid ContentType
    {
      get => m_content_type;
      set => m_content_type = value;
    }

    public string ContentText
    {
      set { }
    }

    /// <summary>
    /// InitializeComponents must run first, because InitializeLayout and RegisterControlEvents use
    /// the controls and the DefaultButton and AbortButton it creates.
    /// </summary>
    public DecalsMappingStyleDialog()
    {
      InitializeComponents();
      InitializeLayout();

      // InitializeLayout has already unhooked the events, so setting these does not run
      // OnForwardChanged; m_projection keeps its default of 0, which matches forward.
      m_forward_rb.Checked = true;
      m_backwards_rb.Checked = false;
      m_both_rb.Checked = false;

      // The drop-down must be filled before selecting from it, since the selection index is looked
      // up in m_uuid_list.
      FillDropDown();
      SelectContentTypeFromDropDown(m_content_type);

      // Handlers are attached when the dialog finishes loading and detached on unload, so nothing
      // fires while the dialog is not shown.
      LoadComplete += OnLoadComplete;
      UnLoad += OnUnLoad;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
      RegisterControlEvents();
    }

    void OnUnLoad(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
      base.OnClosing(e);
    }

    void InitializeComponents()
    {
      WindowState = WindowState.Normal;
      Title = Rhino.UI.Localization.LocalizeString("Decal Mapping Style", 434); ;
      Resizable = true;
      Result = false;
      MinimumSize = new Eto.Drawing.Size(230, 380);

      var default_button = new Button();
      // On Windows the default button reads OK and elsewhere Apply; either way it closes the
      // dialog with true through OnOkClick.
      default_button.Text = HostUtils.RunningOnWindows ? Rhino.UI.Localization.LocalizeString("OK", 222) : Rhino.UI.Localization.LocalizeString("Apply", 223);
      DefaultButton = default_button;

      var abort_button = new Button();
      abort_button.Text = Rhino.UI.Localization.LocalizeString("Cancel", 224);
      AbortButton = abort_button;

      m_planar_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Planar", 244) };
      m_uv_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("UV", 697) };
      m_cylindrical_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Cylindrical", 698) };
      m_spherical_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Spherical", 699) };
      // ThreeState is false so that Checked stays true or false, which OnMapToInsideChanged relies
      // on when it reads Checked.Value.
      m_map_to_inside_cb = new CheckBox { Text = Rhino.UI.Localization.LocalizeString("Map to inside", 700), ThreeState = false };
      m_forward_rb = new RadioButton {Text = Rhino.UI.Localization.LocalizeString("Forward", 701) };
      m_backwards_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Backwards", 702) };
      m_both_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Both", 703) };
      m_material_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Full material", 2202) };
      m_texture_rb = new RadioButton { Text = Rhino.UI.Localization.LocalizeString("Texture only", 2203) };
      m_material_dd = new DropDown();
    }

    void InitializeLayout()
    {
      // The leading two-space cell indents the map-to-inside check box beneath the mapping radio
      // buttons.
      var combine_button_table = new TableLayout
      {
        Rows =
        {
          new TableRow("  ", new TableCell(m_map_to_inside_cb, false)),
          null
        },
        Spacing = new Size(0, 3)
      };
      var mapping_table = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(m_planar_rb, false)),
          new TableRow(new TableCell(m_uv_rb, false)),
          new TableRow(new TableCell(m_cylindrical_rb, false)),
          new TableRow(new TableCell(m_spherical_rb, false)),
          new TableRow(new TableCell(combine_button_table, false)),
          null
        },
        Spacing = new Size(0, 3)
      };
      var kind_table = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(m_texture_rb, false)),
          new TableRow(new TableCell(m_material_rb, false)),
          new TableRow(m_material_dd),
          null
        },
        Spacing = new Size(0, 3)
      };
      var direction_table = new TableLayout
      {
        Rows =
        {
          new TableRow(new TableCell(m_forward_rb, false)),
          new TableRow(new TableCell(m_backwards_rb, false)),
          new TableRow(new TableCell(m_both_rb, false)),
          null
        },
        Spacing = new Size(0, 3)
      };
      // The direction section is wrapped in a panel so that EnableDisableControls can disable the
      // separator and the buttons together.
      m_direction_panel = new Panel
      {
        Content = new TableLayout
        {
          Rows =
          {
            new TableRow(Rhino.UI.Controls.RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Direction", 705))),
            new TableRow(direction_table)
          },
          Spacing = new Size(0, 3)
        }
      };

      var button_table = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(5, 5)
      };

      // The button order follows the platform: default then cancel on Windows, cancel then default
      // elsewhere.
      if (HostUtils.RunningOnWindows)
        button_table.Rows.Add(new TableRow(
               new TableCell(null, true),
               DefaultButton,
               AbortButton
               ));
      else
        button_table.Rows.Add(new TableRow(
               new TableCell(null, true),
               AbortButton,
               DefaultButton
               ));

      // This row scales its height, so it takes up extra vertical space and keeps the sections
      // packed at the top when the dialog is resized.
      var results_row = new TableRow { ScaleHeight = true };

      var table = new TableLayout
      {
        Padding = new Padding(5),
        Spacing = new Size(0, 6),
        Rows =
        {
          new TableRow(Rhino.UI.Controls.RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Content", 2201))),
          new TableRow(kind_table),
          new TableRow(Rhino.UI.Controls.RhinoLayout.NewLabelSeparator(Rhino.UI.Localization.LocalizeString("Mapping style", 704))),
          new TableRow(mapping_table),
          new TableRow(m_direction_panel),
          results_row
        }
      };

      var main_layout = new TableLayout
      {
        Rows =
        {
          new TableRow(table) {ScaleHeight = true},
          new TableRow(button_table) {ScaleHeight = false},
        }
      };

      // Handlers are attached around the default choices so that, if CheckedChanged fires on these
      // assignments, OnPlanarChanged sets m_mapping to 0; m_kind and the drop-down visibility are
      // also set directly.
      RegisterControlEvents();

      m_planar_rb.Checked = true;

      m_texture_rb.Checked = true;
      m_kind = 3;
      m_material_dd.Visible = false;

      // The events are unhooked again so that the constructor's later assignments run without
      // handlers; OnLoadComplete attaches them again.
      UnRegisterControlEvents();

      // With planar checked, this enables the direction panel and disables map-to-inside.
      EnableDisableControls();

      Content = main_layout;
    }

    void RegisterControlEvents()
    {
      if (false == m_hook)
      {
        m_planar_rb.CheckedChanged += OnPlanarChanged;
        m_uv_rb.CheckedChanged += OnUVChanged;
        m_cylindrical_rb.CheckedChanged += OnCylindricalChanged;
        m_spherical_rb.CheckedChanged += OnSphericalChanged;

        m_map_to_inside_cb.CheckedChanged += OnMapToInsideChanged;

        m_forward_rb.CheckedChanged += OnForwardChanged;
        m_backwards_rb.CheckedChanged += OnBackwardsChanged;
        m_both_rb.CheckedChanged += OnBothChanged;

        AbortButton.Click += OnCancelClick;
        DefaultButton.Click += OnOkClick;

        m_material_rb.CheckedChanged += OnMaterialChanged;
        m_texture_rb.CheckedChanged += OnTextureChanged;

        m_material_dd.SelectedIndexChanged += OnSelectedMaterialChanged;

        m_hook = true;
      }
    }

    void UnRegisterControlEvents()
    {
      if (m_hook)
      {
        m_planar_rb.CheckedChanged -= OnPlanarChanged;
        m_uv_rb.CheckedChanged -= OnUVChanged;
        m_cylindrical_rb.CheckedChanged -= OnCylindricalChanged;
        m_spherical_rb.CheckedChanged -= OnSphericalChanged;

        m_map_to_inside_cb.CheckedChanged -= OnMapToInsideChanged;

        m_forward_rb.CheckedChanged -= OnForwardChanged;
        m_backwards_rb.CheckedChanged -= OnBackwardsChanged;
        m_both_rb.CheckedChanged -= OnBothChanged;

        AbortButton.Click -= OnCancelClick;
        DefaultButton.Click -= OnOkClick;

        m_material_rb.CheckedChanged -= OnMaterialChanged;
        m_texture_rb.CheckedChanged -= OnTextureChanged;

        m_material_dd.SelectedIndexChanged -= OnSelectedMaterialChanged;

        m_hook = false;
      }
    }

    /// <summary>
    /// The list is rebuilt from all available content types, keeping only public materials that
    /// report a texture child slot name, and adds a drop-down item with a matching id in
    /// m_uuid_list for each one kept.
    /// </summary>
    private void FillDropDown()
    {
      var types = RenderContentType.GetAllAvailableTypes();

      m_uuid_list.Clear();

      foreach (var type in types)
      {
        var item = new ImageListItem();

        // Each type is instantiated only to inspect it; the using block disposes the instance,
        // including when continue skips a private one.
        using (var content = type.NewRenderContent())
        {
          if (content.Private)
            continue;

          if (content is RenderMaterial)
          {
            var material = (RenderMaterial)content;

            // The first slot is queried, and the second slot is used only if the first returns
            // null or empty; a material without a name from either slot is left out.
            var tex = material.TextureChildSlotName((RenderMaterial.StandardChildSlots)100);

            if (tex == null || tex.Equals(string.Empty))
              tex = material.TextureChildSlotName((RenderMaterial.StandardChildSlots)124);

            if (tex != null && !tex.Equals(string.Empty))
            {
              item.Text = content.TypeName;
              item.Image = RdkUtilities.ContentIcon(content, 16);

              m_material_dd.Items.Add(item);

              m_uuid_list.Add(type.Id);
            }
          }
        }
      }
    }

    /// <summary>
    /// A linear search over m_uuid_list finds the position of the type, and that position is used
    /// as the drop-down index.
    /// </summary>
    private void SelectContentTypeFromDropDown(Guid type)
    {
      int i = 0;

      for (i = 0; i < m_uuid_list.Count; i++)
      {
        if (m_uuid_list[i] == type)
          break;
      }

      // set it!
      m_material_dd.SelectedIndex = i;
    }

    /// <summary>
    /// The selected index is mapped back to a type id through the parallel m_uuid_list.
    /// </summary>
    void OnSelectedMaterialChanged(object sender, EventArgs e)
    {
      var idx = m_material_dd.SelectedIndex;
      ContentType = m_uuid_list[idx];
    }

    void OnOkClick(object sender, EventArgs e)
    {
      Close(true);
    }

    void OnCancelClick(object sender, EventArgs e)
    {
      Close(false);
    }

    /// <summary>
    /// Events are unhooked while the sibling buttons are unchecked, so their handlers do not run
    /// again in a cascade; an uncheck notification leaves m_mapping alone and only refreshes
    /// enabled states.
    /// </summary>
    void OnPlanarChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_planar_rb.Checked)
      {
        m_mapping = 0;
        m_uv_rb.Checked = false;
        m_cylindrical_rb.Checked = false;
        m_spherical_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    void OnUVChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_uv_rb.Checked)
      {
        m_mapping = 3;
        m_planar_rb.Checked = false;
        m_cylindrical_rb.Checked = false;
        m_spherical_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    void OnCylindricalChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_cylindrical_rb.Checked)
      {
        m_mapping = 1;
        m_planar_rb.Checked = false;
        m_uv_rb.Checked = false;
        m_spherical_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    void OnSphericalChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_spherical_rb.Checked)
      {
        m_mapping = 2;
        m_planar_rb.Checked = false;
        m_uv_rb.Checked = false;
        m_cylindrical_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    void OnMapToInsideChanged(object sender, EventArgs e)
    {
      // Checked.Value is safe to read here only because ThreeState is false on this box.
      m_map_to_inside = m_map_to_inside_cb.Checked.Value ? 1 : 0;
    }

    /// <summary>
    /// The direction handlers follow the same pattern as the mapping handlers, writing m_projection
    /// instead of m_mapping.
    /// </summary>
    void OnForwardChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_forward_rb.Checked)
      {
        m_projection = 0;
        m_backwards_rb.Checked = false;
        m_both_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    void OnBackwardsChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_backwards_rb.Checked)
      {
        m_projection = 1;
        m_forward_rb.Checked = false;
        m_both_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    void OnBothChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_both_rb.Checked)
      {
        m_projection = 2;
        m_forward_rb.Checked = false;
        m_backwards_rb.Checked = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    /// <summary>
    /// Choosing a full material shows the material type drop-down; ContentType then comes from the
    /// selection in that drop-down.
    /// </summary>
    void OnMaterialChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_material_rb.Checked)
      {
        m_texture_rb.Checked = false;
        m_kind = (int)RenderContentKind.Material;
        m_material_dd.Visible = true;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    /// <summary>
    /// Choosing texture only hides the drop-down and sets m_kind to 3, but ContentType keeps its
    /// last value.
    /// </summary>
    void OnTextureChanged(object sender, EventArgs e)
    {
      UnRegisterControlEvents();
      if (m_texture_rb.Checked)
      {
        m_material_rb.Checked = false;
        m_kind = 3;
        m_material_dd.Visible = false;
      }
      RegisterControlEvents();

      EnableDisableControls();
    }

    /// <summary>
    /// Direction applies only to planar mapping, and map-to-inside only to cylindrical or spherical
    /// mapping. For example, with UV checked both are disabled, and with spherical checked only the
    /// check box is enabled.
    /// </summary>
    void EnableDisableControls()
    {
      // direction
      var ena = m_planar_rb.Checked;
      m_direction_panel.Enabled = ena;
      m_forward_rb.Enabled = ena;
      m_backwards_rb.Enabled = ena;
      m_both_rb.Enabled = ena;

      ena = m_cylindrical_rb.Checked || m_spherical_rb.Checked;
      m_map_to_inside_cb.Enabled = ena;
    }
  }
}
