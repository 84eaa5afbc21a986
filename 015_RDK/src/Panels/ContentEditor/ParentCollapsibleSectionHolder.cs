/*
 * Hosts the content UI control for a Material, Texture or Environment editor. When the view model
 * reports a ContentUIs change, or ViewModelActivated is called, GetContentUI reads the content UI
 * array. It skips UIs of other editors when an editor uuid is set. For the first shown UI, it
 * queues an asynchronous swap of this panel's Content to the control looked up by that UI's uuid
 * and editor uuid. Hooking and cleanup walk the sections of m_current_holder and attach, detach or
 * release each RDK section.
 */
using RDK_EtoUI;
using static Rhino.UI.Controls.DataSource;
namespace RDK.Panels.ContentEditor
{
  using EventArgs = System.EventArgs;
  using Rhino.UI;
  using Rhino.UI.Controls;
  using static Rhino.UI.Controls.DataSource;
  using System;
  using Eto.Drawing;
  using Eto.Forms;
  using Rhino;
  using System.Collections.Generic;
  using System.Linq;
  using RDK.DataSources;
  using Rhino.Render.DataSources;

  /// <summary>
  /// A panel responsible for holding collapsible sections of content UIs
  /// for a Material, Texture or Environment editor.
  /// </summary>
  class ParentCollapsibleSectionHolder : Panel
  {
    private EtoCollapsibleSectionHolder m_current_holder;
    private readonly ParentHolderViewModel m_view_model;
    private ContentUIArray m_contentUIs;
    /// <summary>
    /// While this is Guid.Empty there is no editor filter, and every content UI is considered.
    /// </summary>
    private Guid m_editor_uuid = Guid.Empty;

    private bool m_hook;

    /// <summary>
    /// Holds each section's Hidden flag as captured by SetHolder, in section order, for comparison
    /// in HolderStateChanged.
    /// </summary>
    private List< bool> m_holder_ui_state;

    public RdkContentUIs RdkContentUisReader
    {
      get { return m_view_model.GetData(DataSource.ProviderIds.ContentUIs, false, false) as RdkContentUIs; }
    }

    public ParentHolderViewModel ViewModel
    {
      get { return m_view_model; }
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      base.OnSizeChanged(e);
    }

    public ParentCollapsibleSectionHolder()
    {
      m_view_model = new ParentHolderViewModel();
    }

    public void SetEditorUuid(Guid editor_uuid)
    {
      m_editor_uuid = editor_uuid;
    }

    /// <summary>
    /// The section listeners are hooked before the data-changed handler; UnHookViewModel undoes
    /// them in reverse order.
    /// </summary>
    public void HookViewModel()
    {
      if (!m_hook)
      {
        HookListeners(m_current_holder);
        m_view_model.DataChanged += OnDataChanged;
        m_hook = true;
      }
    }

    public void UnHookViewModel()
    {
      if (m_hook)
      {
        m_view_model.DataChanged -= OnDataChanged;
        UnHookListeners(m_current_holder);
        m_hook = false;
      }
    }

    public void CleanUpResources()
    {
      if (null == m_current_holder)
        return;

      foreach (ICollapsibleSection collapsible_section in m_current_holder.Sections)
      {
        if (collapsible_section is RDK.RenderContent.Section section)
        {
          section.CleanResources();
        }
      }
    }

    private void UpdateContentUI()
    {
      SuspendLayout();
      GetContentUI();
      ResumeLayout();
    }

    private void GetContentUI()
    {
      var reader = RdkContentUisReader;
      if (null == reader)
        return;

      var contentUIs = reader.GetUIs();

      m_contentUIs = contentUIs;
      for (int i = 0; i < m_contentUIs.Count(); i++)
      {
        ContentUI content_ui = m_contentUIs.At(i);

        if (m_editor_uuid != Guid.Empty)
        {
          if (m_editor_uuid != content_ui.EditorUuid())
            continue;
        }


        if (content_ui.IsShown())
        {
          Guid content_ui_uuid = content_ui.Uuid();
          Guid content_ui_editor_uuid = content_ui.EditorUuid();

          // The uuids are copied into locals before queuing. The swap runs later on the UI thread,
          // so Content may not have changed yet when this method returns.
          Application.Instance.AsyncInvoke(
            () =>
          {
            SuspendLayout();

            Control cu = RDK_EtoUI.ContentUI.GetControl(content_ui_uuid, content_ui_editor_uuid);
            Content = cu;

            ResumeLayout();
          });

          // Only the first shown UI that matches is used.
          return;
        }
      }
    }

    /// <summary>
    /// Returns true when either holder is null, the section counts differ, or any section's Hidden
    /// flag differs from the snapshot. For example, a snapshot of [false, true] against current
    /// flags [false, false] returns true at index 1.
    /// </summary>
    private bool HolderStateChanged(EtoCollapsibleSectionHolder holder)
    {
      if (null == m_current_holder
        ||
        null == holder)
        return true;

      if (holder.Sections.Count() == m_current_holder.Sections.Count())
      {
        for (int i = 0; i < holder.Sections.Count(); i++)
        {
          ICollapsibleSection section = holder.SectionAt(i);

          if (section.Hidden != m_holder_ui_state[i])
          {
            return true;
          }
        }

        return false;
      }

      return true;
    }

    private void SetHolder(EtoCollapsibleSectionHolder holder)
    {
      m_current_holder = holder;

      m_holder_ui_state = new List<bool>();

      foreach (ICollapsibleSection section in m_current_holder.Sections)
      {
        m_holder_ui_state.Add(section.Hidden);
      }
    }

    /// <summary>
    /// Only ContentUIs changes cause a redisplay; other data types are ignored.
    /// </summary>
    private void OnDataChanged(object sender, EventInfoArgs args)
    {
      if (args.DataType == DataSource.ProviderIds.ContentUIs)
      {
        DisplayData();
        return;
      }
    }

    public void DisplayData()
    {
      UpdateContentUI();
    }

    public void ViewModelActivated()
    {
      if (null == ViewModel)
        return;


      DisplayData();
    }

    /// <summary>
    /// Unlike CleanUpResources, this also cleans each section's view model when it is an
    /// RdkSectionViewModel.
    /// </summary>
    public void CleanResources()
    {
      if (null == m_current_holder)
        return;

      foreach (ICollapsibleSection collapsible_section in m_current_holder.Sections)
      {
        if (collapsible_section is RDK.RenderContent.Section section)
        {
          var section_view_model = section.ViewModel as RDK.RenderContent.RdkSectionViewModel;
          if (!(section_view_model is null))
          {
            section_view_model.CleanResources();
          }

          section.CleanResources();
        }
      }
    }

    private void HookListeners(EtoCollapsibleSectionHolder holder)
    {
      if (null == holder)
      {
        return;
      }

      foreach (ICollapsibleSection section in holder.Sections)
      {
        if (section is RDK.RenderContent.Section unLinkedSection)
        {
          HookSection(unLinkedSection);
        }
      }
    }

    private void UnHookListeners(EtoCollapsibleSectionHolder holder)
    {
      if (null == holder)
      {
        return;
      }

      foreach (ICollapsibleSection section in holder.Sections)
      {
        if (section is RDK.RenderContent.Section unLinkedSection)
        {
          UnHookSection(unLinkedSection);
        }
      }
    }

    /// <summary>
    /// DisplayData comes last, after events and the view model are hooked, so the section shows
    /// current data at once.
    /// </summary>
    private void HookSection(RDK.RenderContent.Section section)
    {
      if (null == section)
        return;

      section.RegisterControlEvents();
      section.HookViewModel();
      section.DisplayData();
    }

    /// <summary>
    /// Unlike HookSection, there is no null check here; the callers pass only sections that matched
    /// the type test.
    /// </summary>
    private void UnHookSection(RDK.RenderContent.Section section)
    {
      section.UnRegisterControlEvents();
      section.UnHookViewModel();
    }
  }
}
