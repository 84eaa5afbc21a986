/*
 * Provides two host pages for user text that share one panel type: an object properties page and a
 * document options page. Each creates its UserStringsPanelControl only when the host first asks
 * for PageControl. Later calls reuse that control: the object page forwards the selected objects
 * to it, and the options page forwards Apply to it.
 */
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.UI;
using System;
using System.Drawing;
using System.Reflection;
using Rhino;
using Rhino.DocObjects.Tables;

namespace Commands.UI
{
  class UserStringsObjectPropertiesPage : ObjectPropertiesPage
  {
    private readonly Assembly m_asm = typeof(UserStringsObjectPropertiesPage).Assembly;
    private UserStringsPanelControl m_page_control;

    public override string EnglishPageTitle => "Attribute User Text";

    public override string LocalPageTitle => Localization.LocalizeString("Attribute User Text", m_asm, 1266);

    /// <summary>
    /// The icon resource name takes a "_mac" suffix when running on macOS.
    /// </summary>
    public override string PageIconEmbeddedResourceString { get { return "Commands.Resources.Attribute_user_text" + (Rhino.Runtime.HostUtils.RunningOnOSX ? "_mac.ico" : ".ico"); } }

    public override System.Drawing.Icon PageIcon(System.Drawing.Size sizeInPixels)
    {
      return DrawingUtilities.IconFromResource(PageIconEmbeddedResourceString, sizeInPixels, m_asm);

    }
    public override object PageControl => m_page_control ?? (m_page_control = new UserStringsPanelControl());

    public override bool ShouldDisplay(Rhino.UI.ObjectPropertiesPageEventArgs args)
    {
      // The page is offered for every selection.
      return true;
    }

    public override void UpdatePage(Rhino.UI.ObjectPropertiesPageEventArgs args)
    {
      // Before the control is created, updates are ignored.
      m_page_control?.InitializeControls(args.Objects);
    }
  }

  public class UserStringsDocumentOptionsPage : OptionsDialogPage
  {
    readonly System.Reflection.Assembly m_asm = typeof(UserStringsDocumentOptionsPage).Assembly;
    UserStringsPanelControl m_page_control;

    RhinoDoc Document { get; }

    public UserStringsDocumentOptionsPage(RhinoDoc doc) :
      base(Localization.LocalizeString("Document User Text", 1120))
    {
      Document = doc;
    }

    public override string LocalPageTitle => Localization.LocalizeString("Document User Text", m_asm, 1267);

    public override object PageControl
    {
      get
      {
        // The control is built once and bound to the document passed to the constructor.
        if (m_page_control == null)
          m_page_control = new UserStringsPanelControl(Document);
        return m_page_control;
      }
    }

    public override System.Drawing.Image PageImage => CommandsPlugIn.GetImage("usertext-object@16x.png");

    public override void OnHelp()
    {
      RhinoHelp.Show("documentproperties/usertext.htm");
    }

    public override bool OnApply()
    {
      // If the page was never shown, apply succeeds without doing anything.
      return m_page_control == null || m_page_control.OnApply();
    }
  }
}
