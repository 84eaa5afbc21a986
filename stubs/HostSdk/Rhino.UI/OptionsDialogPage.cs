// Stand-in for the host SDK's options page: a plug-in hands its pages to the host's options dialog, which shows
// the page's control and calls its apply, cancel and defaults hooks.
using System.Collections.Generic;

namespace Rhino.UI
{
  public abstract class OptionsDialogPage
  {
    protected OptionsDialogPage(string englishPageTitle)
    {
      EnglishPageTitle = englishPageTitle;
    }

    public string EnglishPageTitle { get; }

    public virtual string LocalPageTitle => EnglishPageTitle;

    /// <summary>The page's control (a Windows Forms control or an Eto control).</summary>
    public abstract object PageControl { get; }

    /// <summary>Pages shown beneath this one.</summary>
    public List<OptionsDialogPage> Children { get; } = new List<OptionsDialogPage>();

    public virtual bool ShowDefaultsButton => false;

    public virtual bool ShowApplyButton => false;

    /// <summary>The page's image in the dialog's list of pages; none by default.</summary>
    public virtual System.Drawing.Image PageImage => null;

    /// <summary>Called as the page is shown (true) or left (false); false keeps it from being left.</summary>
    public virtual bool OnActivate(bool active) => true;

    /// <summary>Called with the native window a Windows Forms page is put in; Eto pages have none here.</summary>
    public virtual void OnCreateParent(System.IntPtr hwndParent) { }

    public virtual bool OnApply() => true;

    public virtual void OnCancel() { }

    public virtual void OnDefaults() { }

    public virtual void OnHelp() { }

    /// <summary>What the page does when its command runs scripted (e.g. -OptionsPage); nothing by default.</summary>
    public virtual Commands.Result RunScript(RhinoDoc doc, Commands.RunMode mode) => Commands.Result.Nothing;
  }
}
