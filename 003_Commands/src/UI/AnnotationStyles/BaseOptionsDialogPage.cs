using System;
using System.Linq;

using Rhino;
using Rhino.UI;
using Rhino.Commands;

using Eto.Forms;

namespace Commands.UI.AnnotationStyles
{
  /// <summary>
  /// Base for annotation document property pages. It creates the panel lazily, shares the help
  /// topic and page image, and passes scripting to the view model.
  /// </summary>
  abstract class BaseOptionsDialogPage : Rhino.UI.OptionsDialogPage
  {
    protected abstract Eto.Forms.Panel NewEtoPanel();
    Eto.Forms.Panel m_panel;
    /// <summary>
    /// NewEtoPanel runs once, on first access. EtoPanel stays null until then.
    /// </summary>
    Eto.Forms.Panel Panel => m_panel ?? (m_panel = NewEtoPanel());
    protected Eto.Forms.Panel EtoPanel => m_panel;

    protected BaseViewModel DataContext
    {
      get => m_data_context;
      set
      {
        m_data_context = value;
        if (m_data_context != null)
        {
          // Assigning a view model also gives it the document properties window as parent for its
          // messages.
          m_data_context.EtoParentWindow = Rhino.UI.Runtime.PlatformServiceProvider.Service.GetRhinoDocumentPropertiesWindow(this);
        }
      }
    }
    BaseViewModel m_data_context;

    protected BaseOptionsDialogPage(string englishPageTitle) : base(englishPageTitle) { }

    /// <summary>
    /// This should ALWAYS be the same as <see cref="!:OptionsDialogPage.EnglishPageTitle" />.
    /// See <see cref="!:OptionsDialogPage.LocalPageTitle" /> for what is supposed to be
    /// displayed to the user and it is the title put on the tab when the page is
    /// shown.  It is also the title displayed in the tree.  If
    /// <see cref="!:OptionsDialogPage.EnglishPageTitle" /> has not been customized, localization is used
    /// such that the title string is retrieved from Localization.LocalizeString().
    /// </summary>
    public override string LocalPageTitle => EnglishPageTitle;

    /// <summary>
    /// Use this for new controls return as such
    /// <code>
    /// yourPlatformControl.Handle
    /// yourEtoControl.ControlObject
    /// </code>
    /// </summary>
    public sealed override object PageControl => Panel;

    public sealed override void OnCreateParent(IntPtr hwndParent)
    {
      // The handle is stored only if DataContext is already set. A view model assigned later does
      // not receive it.
      if(DataContext != null)
        DataContext.WindowHandle = hwndParent;
    }

    public sealed override void OnHelp() => RhinoHelp.Show("documentproperties/annotation.htm");

    static System.Drawing.Image g_page_image;

    /// <summary>
    /// The static field means one image is loaded and shared by all pages.
    /// </summary>
    public sealed override System.Drawing.Image PageImage => g_page_image ?? (g_page_image = CommandsPlugIn.GetImage("doc_props_dimension.png"));

    /// <summary>
    /// RhinoScript entry point to change page values.
    /// </summary>
    public override Result RunScript(RhinoDoc doc, RunMode mode)
    {
      // With no view model, scripting reports Failure.
      return DataContext?.RunScript(doc, mode) ?? Result.Failure;
    }
  }
}
