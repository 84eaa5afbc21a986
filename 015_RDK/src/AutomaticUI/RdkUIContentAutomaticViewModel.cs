/*
 * Serves an automatic section with its parameter block for reading and writing and with facts
 * about the first selected content. DisplayData asks the native automatic UI whether this section
 * should be hidden, but only when it is not a content UI, and reports a change as "SectionState".
 * Changes to content parameters, the parameter block, the selection or the null id all trigger it.
 */
using System;
using Eto.Forms;
using RDK.RenderContent;
using Rhino.Render;
using Rhino.Render.DataSources;
using Rhino.Runtime.InteropWrappers;
using Rhino.UI.Controls;
using DataSource = Rhino.UI.Controls.DataSource;

namespace RDK.AutomaticUI
{
  class RdkUIContentAutomaticViewModel : RdkSectionViewModel
  {
    public override void RequiredDataSources(ref SimpleArrayGuid array)
    {
      // The undo provider is requested so the section's undo records have a source.
      array.Append(DataSource.ProviderIds.Undo);
    }
    bool m_contentui;
    public bool IsContentUi
    {
      // Write-only; setting it true stops DisplayData from querying the native hidden state.
      set { m_contentui = value; }
    }

    AutomaticUi m_AUI;
    int m_section_id;
    public RdkUIContentAutomaticViewModel(AutomaticUi automaticUI, int section_id)
    {
      m_AUI = automaticUI;
      m_section_id = section_id;
    }

    /// <summary>
    /// Gets the param block for reading.
    /// </summary>
    public ParamBlock ParamBlockReader
    {
      get
      {
        return GetData(DataSource.ProviderIds.ParamBlock, false, false) as ParamBlock;
      }
    }

    /// <summary>
    /// Gets the param block for writing.
    /// </summary>
    public ParamBlock ParamBlockWriter
    {
      get
      {
        return GetData(DataSource.ProviderIds.ParamBlock, true, true) as ParamBlock;
      }
    }

    /// <summary>
    /// Returns the kind of the first selected content:
    /// RenderContentKind.Material, RenderContentKind.Environment,
    /// RenderContentKind.Texture or RenderContentKind.None
    /// </summary>
    public RenderContentKind ContentKind
    {
      // Checks texture, material and environment in that order, so a later match would replace an
      // earlier one. No selection or an unrecognized content gives None. The iterator is disposed
      // before returning.
      get
      {
        var t = Guid.Empty;
        var rccR = RenderContentCollectionSelectionReader;
        var iterator = rccR?.Iterator();
        var content = iterator?.First();

        var kind = RenderContentKind.None;

        var texture = content as RenderTexture;
        if (texture != null)
          kind = RenderContentKind.Texture;

        var material = content as RenderMaterial;
        if (material != null)
          kind = RenderContentKind.Material;

        var environment = content as RenderEnvironment;
        if (environment != null)
          kind = RenderContentKind.Environment;

        iterator?.Dispose();

        return kind;
      }
    }

    public Guid ContentType
    {
      get
      {
        // Stays empty when there is no selection reader, no iterator or no first content.
        var contentType = Guid.Empty;
        var rccR = RenderContentCollectionSelectionReader;
        var iterator = rccR?.Iterator();
        if (iterator != null)
        {
          var content = iterator.First();
          if (content != null)
            contentType = content.TypeId;

          iterator?.Dispose();
        }

        return contentType;
      }
    }

    public override void OnDataChanged(object sender, DataSource.EventInfoArgs args)
    {
      if (args.DataType == DataSource.ProviderIds.ContentParam ||
          args.DataType == DataSource.ProviderIds.NullGuid ||
          args.DataType == DataSource.ProviderIds.ParamBlock ||
          args.DataType == DataSource.ProviderIds.ContentSelection
      )
      {
        DisplayData();
      }
    }

    public override void DisplayData()
    {
      // Events are detached while Hidden changes so the resulting notifications do not re-enter
      // this handler.
      UnRegisterControlEvents();

      if (!m_contentui && m_AUI != null)
      {
        var hidden = m_AUI.IsSectionHidden(m_section_id);
        // SectionState is raised only when the hidden state actually changes, avoiding needless
        // relayouts.
        if (Hidden != hidden)
        {
          Hidden = hidden;
          OnPropertyChanged("SectionState");
        }
      }

      RegisterControlEvents();
    }

    protected override void UpdateDataSource(string memberName)
    {
    }
  }
}
