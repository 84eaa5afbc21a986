/*
 * Adds a "Render Libraries" page to the options dialog whose control is a
 * LibrariesOptionsDialogSection. Apply and activation are forwarded to that section before the
 * base handles them, and the Apply and Defaults buttons are hidden.
 */
using System.Drawing;
using Rhino;
using Rhino.UI;
using Rhino.UI.Forms;
using RDK.DragDrop;
using RDK.Utilities;
using RDK_EtoUI;

namespace RDK.Panels.LibrariesDlg
{
  public class LibrariesOptionsDialogPage : OptionsDialogPage
  {
    /// <summary>
    /// Loaded on first access and then shared by every instance of the page.
    /// </summary>
    private static Image g_page_image;

    public LibrariesOptionsDialogPage() : base(Localization.LocalizeString("Render Libraries", 966))
    {
      Section = new LibrariesOptionsDialogSection();
    }

    public override System.Object PageControl
    {
      get
      {
        return Section;
      }
    }


    public override bool ShowApplyButton
    {
      get
      {
        return false;
      }
    }

    public override bool ShowDefaultsButton
    {
      get
      {
        return false;
      }
    }

    public override string LocalPageTitle
    {
      get
      {
        return Localization.LocalizeString("Render Libraries", 967);
      }
    }

    public override void OnHelp()
    {
      RhinoHelp.Show("options/libraries.htm");
    }

    public override Image PageImage
    {
      get { return g_page_image ?? (g_page_image = RDK_EtoUIPlugIn.GetImage("tab_libraries_mac.png")); }
    }

    /// <summary>
    /// The section applies its settings first, then the base result is returned.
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
    public override void OnCancel()
    {
      base.OnCancel();
    }

    /// <summary> Libraries section instance. </summary>
    private LibrariesOptionsDialogSection Section { get; }
  }
}
