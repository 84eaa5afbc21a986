// Stand-in for the host SDK's ExpandableContentUI: a content editor's list of sections, on the host's native editor UI
// (Native: the contents it edits, as the data sources its view models get (their selection, preview properties, ...), and
// the sections added to it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Rhino.Render;

namespace Rhino.UI.Controls
{
  public class ExpandableContentUI
  {
    /// <summary>The host's editor UI a pointer points to: the selection it edits and the sections it shows, in order.</summary>
    internal class Native
    {
      public Native(IEnumerable<RenderContent> contents)
      {
        Contents = contents.ToList();
        var selection = new RenderContentCollection();
        foreach (var content in Contents)
          selection.Append(content);
        foreach (var provider in new[] { DataSource.ProviderIds.ContentSelection, DataSource.ProviderIds.ContentSelectionForSetParams, DataSource.ProviderIds.ContentSelectionForChangeType, DataSource.ProviderIds.ContentSelectionForPreview })
          Data[provider] = selection;
        Data[DataSource.ProviderIds.ParamBlock] = new ParamBlock(Contents.ToArray());
        Data[DataSource.ProviderIds.ContentLookup] = new RdkContentLookup();
        // The editor's preview properties (of the contents it edits) and its environment control's data.
        Data[DataSource.ProviderIds.PreviewProperties] = UnsafeNativeMethods.RdkPreviewProperties_New(selection);
        Data[DataSource.ProviderIds.ContentCtrlInfo] = new ContentCtrlInfo();
      }

      public readonly List<RenderContent> Contents;

      public readonly Dictionary<Guid, object> Data = new Dictionary<Guid, object>();

      public readonly List<(object Section, object ViewModel)> Sections = new List<(object, object)>();

      public IntPtr Pointer => GCHandle.ToIntPtr(m_handle.IsAllocated ? m_handle : (m_handle = GCHandle.Alloc(this)));

      GCHandle m_handle;
    }

    readonly Native m_native;

    public ExpandableContentUI(IntPtr pUI)
    {
      CppPointer = pUI;
      m_native = pUI == IntPtr.Zero ? null : GCHandle.FromIntPtr(pUI).Target as Native;
    }

    public IntPtr CppPointer { get; }

    public void CopyDataSourcesTo(InternalRdkViewModel viewModel) => UnsafeNativeMethods.ExpandableContentUI_CopyDataSourcesTo(CppPointer, viewModel.CppPointer);

    /// <summary>Adds a section on its view model: the section shows the view model's data.</summary>
    public void AddSection(object section, object viewModel)
    {
      if (section is EtoContentUISection3 contentSection && viewModel is InternalRdkViewModel model)
        contentSection.ViewModel = model;
      m_native?.Sections.Add((section, viewModel));
    }
  }
}
