/*
 * An options page for annotation styles that holds a StylesViewModel for the document as its data
 * context. On Windows it adds one StyleOptionsDialogPage child per style and keeps the children in
 * step with the model's create, rename, edit and delete events. It also lends a single, lazily
 * created WindowsStylePanel to whichever child is active. On other platforms it shows a
 * MacMainPanel and selects styles itself. Activation and apply are passed on to the view model.
 */
using System;
using System.Linq;
using Eto.Forms;
using Rhino;
using Rhino.UI;
using Rhino.UI.Forms;
using Runtime = Rhino.Runtime;

namespace Commands.UI.AnnotationStyles
{
  class StylesOptionsDialogPage : BaseOptionsDialogPage
  {
    WindowsStylePanel m_style_panel = null;

    internal StylesOptionsDialogPage(RhinoDoc doc) : base("Annotation Styles")
    {
      var styles_view_model = new StylesViewModel(doc.RuntimeSerialNumber);
      DataContext = styles_view_model;

      // For Mac the style pages are now merged with this page
      if (!Runtime.HostUtils.RunningOnWindows)
        return;

      foreach (var style_view_model in styles_view_model.AnnotationStyles)
        StyleOptionsDialogPage.AddStylePage(this, styles_view_model, style_view_model);
      styles_view_model.NewStyleCreated += (sender, args) =>
        {
          if (!(sender is StyleViewModel not_yet_included_style))
            return;
          // A page is added only when the sender is a StyleViewModel; any other sender is ignored.
          StyleOptionsDialogPage.AddStylePage(this, StylesViewModel, not_yet_included_style);
        };
      styles_view_model.NameChanged += (sender, args) =>
        {
          PageFromViewModel(sender as StyleViewModel)?.SetEnglishPageTitle((sender as StyleViewModel)?.Name);
        };
      styles_view_model.EditPage += (sender, args) =>
        {
          PageFromViewModel(sender as StyleViewModel)?.MakeActivePage();
        };
      styles_view_model.StylesViewModelDeleted += (sender, args) =>
        {
          // Deleted styles arrive as a List of StyleViewModel in sender. Each one's page is
          // removed, and styles without a page are skipped.
          if (!(sender is System.Collections.Generic.List<StyleViewModel> deleted_styles))
            return;
          foreach (var deleted_style in deleted_styles)
          {
            PageFromViewModel(deleted_style)?.RemovePage();
          }
        };
    }

    /// <summary>
    /// In Mac click on a style name means edit that style (call MakeActivePage), sidebar and layout pages
    /// are not relevant in Mac and not created. This method is called from the page's hook callback
    /// </summary>
    /// <param name="id"></param>
    internal void MacPropertiesForStyleId(Guid id)
    {
      foreach (var styleViewModel in StylesViewModel.AnnotationStyles)
      {
        if (!(styleViewModel.Id == id))
          continue;
        StylesViewModel.SelectedObjects = new StyleViewModel[] { styleViewModel };
        break;
      }
    }

    internal WindowsStylePanel GetWindowsStylePanel(StyleOptionsDialogPage stylePage)
    {
      // Returns null on macOS. Otherwise the first call creates the panel with the calling page's
      // model, and later calls return that same instance whichever page asks, which is why
      // OnActivate rebinds its DataContext.
      return Runtime.HostUtils.RunningOnOSX ? null : m_style_panel ?? (m_style_panel = new WindowsStylePanel(this, StylesViewModel, stylePage.ViewModel));
    }

    StylesViewModel StylesViewModel => DataContext as StylesViewModel;

    StyleOptionsDialogPage PageFromViewModel(StyleViewModel style)
    {
      // Returns the first child page whose ViewModel is the same reference as style, or null when
      // none matches.
      var children = Children.Where(child => (child as StyleOptionsDialogPage)?.ViewModel == style);
      return children.Select(child => child as StyleOptionsDialogPage).FirstOrDefault();
    }

    protected override Panel NewEtoPanel()
    {
      if (!Runtime.HostUtils.RunningOnWindows)
        return new MacMainPanel(StylesViewModel);
      return new WindowsMainPanel(StylesViewModel);
    }

    public override string LocalPageTitle => Localization.LocalizeString("Annotation Styles", this, 496);

    public  override bool OnActivate(bool active)
    {
      if (StylesViewModel != null)
      {
        StylesViewModel.OnActivate(active);
        if (active && EtoPanel is MacMainPanel panel)
        {
          // Force gui update;
          var changing = panel.AtiveStylePanel.StyleViewModel.DataContextIsChaning;
          // The earlier DataContextIsChaning value is put back after the forced update, so the
          // flag is true only while UpdateBindings runs.
          panel.AtiveStylePanel.StyleViewModel.DataContextIsChaning = true;
          panel.AtiveStylePanel.UpdateBindings(BindingUpdateMode.Destination);
          panel.AtiveStylePanel.StyleViewModel.DataContextIsChaning = changing;
        }
      }
      return true;
    }

    public override bool OnApply()
    {
      StylesViewModel?.OnApply();
      return true;
    }
  }
}
