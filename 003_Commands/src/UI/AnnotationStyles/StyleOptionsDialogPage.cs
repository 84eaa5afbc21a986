/*
 * Represents one annotation style as a child page of StylesOptionsDialogPage, bound to that
 * style's StyleViewModel. The page mirrors the model's current-style state in a bold title and its
 * modified state in its Modified flag. On Windows, activating the page borrows the parent's shared
 * WindowsStylePanel, rebinds it to this style and shows it in the page's HostPanel. Apply stores
 * the expanded section states, then defers to the parent's OnApply.
 */
using System;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Forms;
using Runtime = Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
  class StyleOptionsDialogPage : BaseOptionsDialogPage
  {
    public override bool ShowApplyButton => true;

    /// <summary>
    /// Returns 1 when the native page is the page for annotationStyleId and 0 otherwise. On macOS
    /// there are no per-style pages, so a hit on the parent styles page selects the style there and
    /// reports 1.
    /// </summary>
    static int IsAnnotationStylePageHook(IntPtr rhinoPagePointer, Guid annotationStyleId)
    {
      var native_page = RhinoPageInterop.StackedDialogPageFromUnmanagedPointer(rhinoPagePointer);
      StyleViewModel model;
      if (Runtime.HostUtils.RunningOnOSX)
      {
        // In Mac no StylePage is created for style names
        var style_names_page = native_page as StylesOptionsDialogPage;
        if (style_names_page == null)
          return 0;
        style_names_page.MacPropertiesForStyleId(annotationStyleId);
        return 1;
      }
      model = (native_page as StyleOptionsDialogPage)?.DataContext as StyleViewModel;
      var model_id = model?.Id ?? Guid.Empty;
      // A model whose id is Guid.Empty never matches, and neither does a page that is not a
      // StyleOptionsDialogPage. This holds even when annotationStyleId is Guid.Empty.
      if (!(model_id != Guid.Empty))
        return 0;
      if (!(model_id == annotationStyleId))
        return 0;
      return 1;
    }

    internal delegate int IsAnnotationStylePageDelegate(IntPtr rhinoPagePointer, Guid annotationStyleId);

    // This callback informs us if we're dealing with a style-specific page
    internal static IsAnnotationStylePageDelegate g_is_annotation_style_page = IsAnnotationStylePageHook;

    internal static void AddStylePage(StylesOptionsDialogPage parentPage, StylesViewModel stylesViewModel, StyleViewModel styleViewModel)
    {
      parentPage.AddChildPage(new StyleOptionsDialogPage(parentPage, stylesViewModel, styleViewModel));
    }

    private StyleOptionsDialogPage(StylesOptionsDialogPage parentPage, StylesViewModel stylesViewModel, StyleViewModel styleViewModel) : base(styleViewModel.Name)
    {
      ParentPage = parentPage;
      DataContext = styleViewModel;
      StylesViewModel = stylesViewModel;
      // Bold navigation text marks the document's current style, and the handler below keeps it in
      // step when that changes.
      NavigationTextIsBold = StylesViewModel.Current == styleViewModel;
      styleViewModel.IsCurrentStyleChanged += (sender, args) =>
        {
          NavigationTextIsBold = styleViewModel.IsCurrentStyle;
        };
      styleViewModel.ModifiedChanged += (sender, args) =>
      {
        var style_view_model = sender as StyleViewModel;
        if (style_view_model != null)
          Modified = style_view_model.Modified;
      };
    }

    public StyleViewModel ViewModel => DataContext as StyleViewModel;

    StylesOptionsDialogPage ParentPage { get; }

    StylesViewModel StylesViewModel { get; }

    protected override Panel NewEtoPanel()
    {
      return new HostPanel(false);
    }

    // PageControl callbacks

    public sealed override bool OnActivate(bool active)
    {
      // This code is evaluated when this style PageControl's native creation thunks call
      // ActivateWindowPanel, which happens when this page is selected tree navigation control
      if (!active && Runtime.HostUtils.RunningOnWindows)
      {
        // The parent has only one WindowsStylePanel, so a deactivating page detaches it from its
        // host and leaves it free for the next style page.
        var host_panel = EtoPanel as HostPanel;
        if (host_panel != null)
          host_panel.Content = null;
        return true;
      }
      if (!active || !Runtime.HostUtils.RunningOnWindows)
        return true;

      var page = ParentPage?.GetWindowsStylePanel(this);
      if (page == null)
        return false;
      // The shared panel is rebound to this page's model before it is shown. When the parent gives
      // no panel, activation returns false.
      page.DataContext = ViewModel;
      var panel = PageControl as HostPanel;
      if (panel != null)
        panel.Content = page;
      return true;
    }

    public override void OnCancel()
    {
      if (Runtime.HostUtils.RunningOnWindows)
      {
        ParentPage?.GetWindowsStylePanel(this)?.StylePanel?.SaveExpandedStates();
      }
    }

    public sealed override bool OnApply()
    {
      if (Runtime.HostUtils.RunningOnWindows)
      {
        ParentPage?.GetWindowsStylePanel(this)?.StylePanel?.SaveExpandedStates();
      }
      var result = true;
      if (ParentPage != null)
        result = ParentPage.OnApply();
      // Modified is cleared only when the parent's apply succeeded, or when there is no parent.
      if (result && ViewModel != null)
        ViewModel.Modified = false;
      return result;
    }

    class HostPanel : StyleBasePanel
    {
      public HostPanel(bool disableIfNotSafeToModify) : base(disableIfNotSafeToModify)
      {
      }
    }
  }
}
