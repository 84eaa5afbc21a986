// Stand-in for the host SDK's object properties page: a plug-in hands its pages to the host's properties panel, which
// shows each page that wants to be shown for the selected objects, updated with them.
using System;
using Rhino.DocObjects;

namespace Rhino.UI
{
  public abstract class ObjectPropertiesPage
  {
    public virtual string EnglishPageTitle => GetType().Name;

    public virtual string LocalPageTitle => EnglishPageTitle;

    /// <summary>The page's control (a Windows Forms control or an Eto control).</summary>
    public abstract object PageControl { get; }

    /// <summary>The kinds of object the page is for.</summary>
    public virtual ObjectType SupportedTypes => ObjectType.AnyObject;

    public virtual string PageIconEmbeddedResourceString => "";

    public virtual System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels) => null;

    /// <summary>Whether the page shows for the selection; by default when the selection holds a supported type.</summary>
    public virtual bool ShouldDisplay(ObjectPropertiesPageEventArgs e) => e.IncludesObjectsType(SupportedTypes);

    /// <summary>Called with the selection whenever it changes while the page shows.</summary>
    public virtual void UpdatePage(ObjectPropertiesPageEventArgs e) { }

    /// <summary>Where the page sorts among the panel's pages (by default the host's own order: after them).</summary>
    public virtual int Index => 0;

    /// <summary>Which of the host's page slots the page takes.</summary>
    public virtual PropertyPageType PageType => PropertyPageType.Custom;

    /// <summary>Called as the page is shown (true) or left (false).</summary>
    public virtual bool OnActivate(bool active) => true;

    /// <summary>What the page does when the properties command runs scripted; nothing by default.</summary>
    public virtual Commands.Result RunScript(ObjectPropertiesPageEventArgs e) => Commands.Result.Nothing;

    /// <summary>The selection the page was last updated with.</summary>
    internal ObjectPropertiesPageEventArgs Current { get; set; }

    /// <summary>Runs the change on the page's objects, then updates the page with them.</summary>
    public void ModifyPage(Action<ObjectPropertiesPageEventArgs> callbackAction)
    {
      if (Current == null)
        return;
      callbackAction?.Invoke(Current);
      UpdatePage(Current);
    }
  }
}
