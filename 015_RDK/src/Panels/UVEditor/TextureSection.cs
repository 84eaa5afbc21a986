/*
 * Lets the user choose which texture the UV mapping-mesh editor draws: either one of the
 * material's textures from a drop-down or a custom texture picked in a new-content control, plus a
 * repeat option. Control changes are written to the MappingMeshEditorUtility and followed by a
 * view redraw, while DisplayData copies the utility's current values back into the controls. Each
 * programmatic control update is wrapped in UnRegisterControlEvents and RegisterControlEvents so
 * it does not echo back into the utility. The content control is built only by
 * InitializeNewContentControl, so code that touches m_ncc must allow for it being null before that
 * call.
 */
using Eto.Forms;
using Eto.Drawing;
using Rhino;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Collections;
using RDK;
using RDK.Controls.NewContentControl;
using System;
using System.ComponentModel;
using Rhino.UI.Controls;

namespace RDK.Panels.UVEditor
{
  using RenderContent = Rhino.Render.RenderContent;
  class TextureSection : EtoCollapsibleSection
  {
    /// <summary>
    /// True while the handlers are attached; it keeps repeated register or unregister calls from
    /// adding or removing handlers twice.
    /// </summary>
    private bool m_control_hook;
    private RhinoDoc m_doc;
    private MappingMeshEditorUtility m_util;
    private CheckBox m_repeat_texture_cb;
    private RadioButton m_use_material_rb;
    private RadioButton m_use_texture_rb;
    private NewContentCtrl m_ncc;
    private DropDown m_material_texture_list;

    public override LocalizeStringPair Caption
    {
      get { return new LocalizeStringPair("Texture", Localization.LocalizeString("Texture", 2009)); }
    }

    public override int SectionHeight { get { return 1; } }

    public TextureSection(MappingMeshEditorUtility util, RhinoDoc doc)
    {
      m_util = util;
      m_doc = doc;

      InitializeComponents();
      InitializeLayout();

      this.LoadComplete += OnLoadComplete;
      this.UnLoad += OnUnLoad;

      RegisterControlEvents();
    }

    /// <summary>
    /// Dispose releases the content control before the base section, and clears the field so a
    /// second pass does not dispose it again.
    /// </summary>
    bool bDisposed = false;
    protected override void Dispose(bool disposing)
    {
      if (bDisposed)
        return;
      if (null != m_ncc)
      {
        m_ncc.Dispose();
        m_ncc = null;
      }
      base.Dispose(disposing);
    }

    private void InitializeComponents()
    {
      m_repeat_texture_cb = new CheckBox { Text = Localization.LocalizeString("Repeat texture", 2017), ThreeState = false };
      m_use_material_rb = new RadioButton { Text = Localization.LocalizeString("Use material", 881) };
      m_use_texture_rb = new RadioButton { Text = Localization.LocalizeString("Use texture", 882)};
      m_material_texture_list = new DropDown();
    }

    public void InitializeLayout()
    {
      // The rows stack from top to bottom: the material option with its texture list, the
      // custom-texture option with the content control, then the repeat box. A trailing null row
      // takes up the spare height.
      var layout = new TableLayout
      {
        Padding = new Padding(0, 0, 0, 10),
        Spacing = new Size(5, 5),
        Rows =
        {
          new TableRow(m_use_material_rb),
          new TableRow(m_material_texture_list),
          new TableRow(m_use_texture_rb),
          new TableRow(m_ncc),
          new TableRow(m_repeat_texture_cb),
          null
        }
      };

      Content = layout;
    }

    void OnLoadComplete(object sender, EventArgs e)
    {
    }

    void OnUnLoad(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Tracks whether the content control's view model is hooked, so hook and unhook calls stay
    /// paired.
    /// </summary>
    private bool m_hook = false;
    public void HookViewModel()
    {
      if (!m_hook)
      {
        m_ncc.HookViewModel();
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_ncc.UnHookViewModel();
        m_hook = false;
      }
    }

    /// <summary>
    /// The native pointer is passed straight to the content control. The control is limited to
    /// texture content at 40 by 40 and shows an edit button.
    /// </summary>
    public void InitializeNewContentControl(IntPtr p)
    {
      m_ncc = new RDK.Controls.NewContentControl.NewContentCtrl(p,
                                                   RenderContentKind.Texture,
                                                   RDK.Controls.NewContentControl.Usage.kAny,
                                                   40, 40, false);
      m_ncc.ShowEditButton = true;
      m_ncc.HookViewModel();
    }

    public void RegisterControlEvents()
    {
      // Because m_ncc is null when the constructor registers, ContentChanged is attached only on a
      // later unregister and register cycle, such as the one DisplayData runs.
      if (!m_control_hook)
      {
        if (null != m_ncc)
          m_ncc.PropertyChanged += ContentChanged;
        m_repeat_texture_cb.CheckedChanged += OnRepeatTextureChanged;
        m_use_material_rb.CheckedChanged += OnUseMaterialChanged;
        m_use_texture_rb.CheckedChanged += OnUseTextureChanged;
        m_material_texture_list.SelectedKeyChanged += OnMaterialTextureChanged;

        m_control_hook = true;
      }
    }

    public void UnRegisterControlEvents()
    {
      if (m_control_hook)
      {
        if (null != m_ncc)
          m_ncc.PropertyChanged -= ContentChanged;
        m_repeat_texture_cb.CheckedChanged -= OnRepeatTextureChanged;
        m_use_material_rb.CheckedChanged -= OnUseMaterialChanged;
        m_use_texture_rb.CheckedChanged -= OnUseTextureChanged;
        m_material_texture_list.SelectedKeyChanged -= OnMaterialTextureChanged;

        m_control_hook = false;
      }
    }

    /// <summary>
    /// Only the "ContentChanged" notification is handled; other property changes from the content
    /// control are ignored.
    /// </summary>
    private void ContentChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName.Equals("ContentChanged"))
        OnTextureChanged();
    }

    private void OnTextureChanged()
    {
      if (m_util == null)
        return;

      // Only the first entry of the control's collection counts. The id is written only when it
      // differs from the stored one, so reselecting the same texture does not set it again.
      var collection = m_ncc.Collection;
      if (null != collection)
      {
        if (collection.Count > 0)
        {
          var thumb_data = collection[0];
          var content = thumb_data.Content;
          if (null != content)
          {
            if (content.Id != m_util.CustomTextureUuid())
              m_util.SetCustomTextureUuid(content.Id);
          }
        }
      }

      if (m_doc != null && m_doc.Views != null)
          m_doc.Views.Redraw();
    }

    private void OnRepeatTextureChanged(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null)
        return;

      // Checked has a value here because the box was created with ThreeState off.
      m_util.SetRepeatTexture(m_repeat_texture_cb.Checked.Value);
      m_doc.Views.Redraw();

      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }

    private void OnUseMaterialChanged(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null || m_ncc == null)
        return;

      // The two radio buttons are not grouped, so this handler clears the other button itself.
      // Handlers are detached first so that clearing it does not run OnUseTextureChanged. When
      // this button becomes unchecked, only the redraw runs.
      if (m_use_material_rb.Checked == true)
      {
        UnRegisterControlEvents();

        // If Material is true then Texture is false.
        m_use_texture_rb.Checked = false;
        m_ncc.Visible = false;
        m_material_texture_list.Visible = true;

        RegisterControlEvents();

        m_util.SetUseCustomTexture(false);
      }      

      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }

    private void OnUseTextureChanged(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null || m_ncc == null)
        return;

      // This mirrors OnUseMaterialChanged. It shows the content control instead of the list and
      // turns custom texture on.
      if (m_use_texture_rb.Checked == true)
      {
        UnRegisterControlEvents();

        // If Texture is true then Material is false.
        m_use_material_rb.Checked = false;
        m_ncc.Visible = true;
        m_material_texture_list.Visible = false;

        RegisterControlEvents();

        m_util.SetUseCustomTexture(true);
      }

      if (m_doc != null && m_doc.Views != null)
        m_doc.Views.Redraw();
    }

    private void OnMaterialTextureChanged(object sender, EventArgs e)
    {
      if (m_util == null || m_doc == null || m_ncc == null)
        return;

      Guid temp;
      // Each list key is a Guid string. The "No texture" entry uses Guid.Empty, which parses, so
      // choosing it stores an empty id. A null or unparsable key changes nothing and skips the
      // redraw.
      if (Guid.TryParse(m_material_texture_list.SelectedKey, out temp))
      {
        m_util.SetSelectedMaterialTextureUuid(temp);

        if (m_doc != null && m_doc.Views != null)
          m_doc.Views.Redraw();
      }
    }

    /// <summary>
    /// The repeat flag, the custom texture, the texture mode and the material texture list are each
    /// refreshed from the utility in that order.
    /// </summary>
    public void DisplayData()
    {
      SetRepeatTexture();
      SetCustomTexture();
      SetUseCustomTexture();
      UpdateMaterialTextureList();
    }

    private void SetRepeatTexture()
    {
      if (m_util == null)
        return;

      UnRegisterControlEvents();

      m_repeat_texture_cb.Checked = m_util.RepeatTexture();

      RegisterControlEvents();
    }

    private void SetUseCustomTexture()  // bUseCustomTexture
    {
      if (m_util == null || m_ncc == null)
        return;

      UnRegisterControlEvents();

      // This sets both buttons and both visibilities explicitly, because the unlinked radio
      // buttons cannot be relied on to clear each other.
      if (m_util.UseCustomTexture())
      {
        m_use_material_rb.Checked = false;
        m_use_texture_rb.Checked = true;
        m_ncc.Visible = true;
        m_material_texture_list.Visible = false;
      }
      else
      {
        m_use_material_rb.Checked = true;
        m_use_texture_rb.Checked = false;
        m_ncc.Visible = false;
        m_material_texture_list.Visible = true;
      }

      RegisterControlEvents();
    }

    private void SetCustomTexture()  // customTextureUuid
    {
      if (m_util == null || m_doc == null)
        return;

      UnRegisterControlEvents();

      Guid temp = m_util.CustomTextureUuid();
      // If no content with the stored id exists in the document, the content control keeps
      // whatever it showed before.
      RenderContent content = RenderContent.FromId(m_doc, temp);

      if (null != content)
      {
        var collection = new Rhino.Render.RenderContentCollection();
        collection.Append(content);
        m_ncc.SetAssignBy(AssignBys.All); // FromId bypasses NCC assignment procedure
        m_ncc.SelectContents(collection);
      }

      RegisterControlEvents();
    }

    private void UpdateMaterialTextureList()
    {
      if (m_util == null || m_doc == null)
        return;

      UnRegisterControlEvents();

      // The list is rebuilt from scratch on each refresh, with display names as text and id
      // strings as keys.
      m_material_texture_list.Items.Clear();

      var uuid_array = new SimpleArrayGuid();
      m_util.GetMaterialTextureUuids(uuid_array);
      for (int i = 0; i < uuid_array.Count; i++)
      {
        var uuid = uuid_array[i];
        var name = m_util.GetMaterialTextureName(ref uuid);
        m_material_texture_list.Items.Add(name, uuid.ToString());
      }

      // With no material textures, the list holds a single "No texture" entry and that entry is
      // selected. If textures exist but the stored selection is empty, a "No texture" entry is
      // added after them and selected.
      if (uuid_array.Count == 0)
      {
        m_material_texture_list.Items.Add(Localization.LocalizeString("No texture", 2033), Guid.Empty.ToString());
        m_material_texture_list.SelectedKey = Guid.Empty.ToString();
      }
      else
      {
        var uuid = m_util.GetSelectedMaterialTextureUuid();

        if (uuid == Guid.Empty)
        {
          m_material_texture_list.Items.Add(Localization.LocalizeString("No texture", 2035), Guid.Empty.ToString());
          m_material_texture_list.SelectedKey = Guid.Empty.ToString();
        }
        else
        {
          m_material_texture_list.SelectedKey = uuid.ToString();
        }
      }

      RegisterControlEvents();
    }
  }
}
