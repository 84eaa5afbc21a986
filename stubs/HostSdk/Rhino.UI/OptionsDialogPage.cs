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

    public string EnglishPageTitle { get; private set; }

    /// <summary>Renames the page in the dialog's list of pages.</summary>
    public void SetEnglishPageTitle(string newPageTitle) => EnglishPageTitle = newPageTitle ?? "";

    /// <summary>The page this one is shown beneath; none for a top page.</summary>
    internal OptionsDialogPage Parent { get; private set; }

    /// <summary>Adds a page beneath this one.</summary>
    public void AddChildPage(OptionsDialogPage pageToAdd)
    {
      if (pageToAdd == null || Children.Contains(pageToAdd))
        return;
      pageToAdd.Parent = this;
      Children.Add(pageToAdd);
    }

    /// <summary>Takes the page out of its parent's pages; false for a top page.</summary>
    public bool RemovePage()
    {
      if (Parent == null || !Parent.Children.Remove(this))
        return false;
      Parent = null;
      return true;
    }

    /// <summary>Raised by MakeActivePage: the host's dialog showing the page's family turns to that page.</summary>
    internal static event System.EventHandler ActivePageRequested;

    /// <summary>Makes this page the one the dialog shows.</summary>
    public void MakeActivePage() => ActivePageRequested?.Invoke(this, System.EventArgs.Empty);

    /// <summary>Whether the page's title shows in bold in the dialog's list of pages.</summary>
    public bool NavigationTextIsBold { get; set; }

    /// <summary>Whether the page has changes not yet applied (its title shows marked in the list of pages).</summary>
    public bool Modified { get; set; }

    /// <summary>The window the host shows the page in, while it does.</summary>
    internal Eto.Forms.Window HostWindow { get; set; }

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
