/*
 * Options dialog page for render libraries. It hosts a LibrariesOptionsDialogSection as its
 * control and passes apply and activation calls to that section before the base handling. The
 * Apply and Defaults buttons are hidden.
 */
using Rhino.UI;
using RDK_EtoUI;
using System.Drawing;

namespace RDK.Panels.Libraries
{
  public class LibrariesOptionsDialogPage : OptionsDialogPage
  {
    public LibrariesOptionsDialogPage() : base(Localization.LocalizeString("Render Libraries", 966))
    {
      Section = new LibrariesOptionsDialogSection();
    }

    public override object PageControl => Section;
    public override bool ShowApplyButton => false;
    public override bool ShowDefaultsButton => false;

    public override string LocalPageTitle => Localization.LocalizeString("Render Libraries", 967);

    public override void OnHelp() => RhinoHelp.Show("options/libraries.htm");

    /// <summary>
    /// Shared by all instances; it is loaded on the first PageImage read and cached after that.
    /// </summary>
    private static System.Drawing.Image g_page_image;

    public override System.Drawing.Image PageImage => g_page_image ?? (g_page_image = RDK_EtoUIPlugIn.GetImage("tab_libraries_mac.png"));

    /// <summary>
    /// The section applies its changes first, but the return value still comes from base.OnApply.
    /// </summary>
    public override bool OnApply() 
    { 
      Section.OnApply();

      return base.OnApply();
    }

    public override bool OnActivate(bool activate)
    {
      Section.OnActivate(activate);

      return base.OnActivate(activate);
    }

    public override void OnCancel() => base.OnCancel();

    LibrariesOptionsDialogSection Section { get; }
  }
}
