using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino;
using Rhino.PlugIns;
using Rhino.UI;

namespace Commands
{
  /// <summary>
  /// The command set's plug-in: the host creates it once and finds its commands. Written from its callers
  /// (no file of the part declared it). The part ships no image resources, so the images and icons it hands
  /// out by name are blank placeholders.
  /// </summary>
  [System.Runtime.InteropServices.Guid("B45A29B1-4343-4035-989E-044E8580D9CF")]
  public class CommandsPlugIn : PlugIn
  {
    public CommandsPlugIn()
    {
      Instance = this;
    }

    public static CommandsPlugIn Instance { get; private set; }

    /// <summary>The linetype import dialog's grid, while that dialog is open.</summary>
    internal static Eto.Forms.GridView LtGrid { get; set; }

    /// <summary>Set once a package install or removal needs the application to restart.</summary>
    internal static bool PackageManagerApplicationRestartRequired { get; set; }

    /// <summary>
    /// The native side's call for a text field (a hook of the macOS host): the host's text field dialog builds it, and its
    /// format string goes into the string the pointer holds. Written from its one use, the hook table.
    /// </summary>
    internal delegate int GetTextFieldCallback(uint documentId, IntPtr pointerToString);

    static readonly GetTextFieldCallback g_get_text_field = OnGetTextField;

    static int OnGetTextField(uint documentId, IntPtr pointerToString)
    {
      var vm = new Rhino.UI.ViewModels.TextFieldViewModel(RhinoDoc.FromRuntimeSerialNumber(documentId), elementContext: false);
      var rc = Rhino.UI.Controls.TextFieldPanel.CreateDialog(vm).ShowModal(RhinoEtoApp.MainWindow);
      if (rc == Rhino.Commands.Result.Success)
        Rhino.Runtime.InteropWrappers.StringWrapper.SetStringOnPointer(pointerToString, vm.CalculateFinalFormatString());
      return (int)rc;
    }

    /// <summary>
    /// Registers the part's panels that no command registers: the macro editor and the layouts. Where the macOS host runs,
    /// hands its native side the part's callbacks (block properties, dropped files, block attributes, text fields, styles pages).
    /// </summary>
    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      if (Rhino.Runtime.HostUtils.RunningOnOSX)
        CommandsUnsafeNativeMethods.CRhCmnCommandsCallbacks_SetHooks(Commands.ShowBlockProperties.ShowBlockPropertiesWindow, Commands.InsertCommand.DropFileOnRhino,
          Commands.InsertCommand.GetBlockAttributeValues, Commands.InsertCommand.SetBlockAttributeValues, g_get_text_field,
          UI.AnnotationStyles.StyleOptionsDialogPage.g_is_annotation_style_page);
      Panels.RegisterPanel(this, typeof(Commands.MacroEditorCommand.MacroEditorPanel), Localization.LocalizeString("Macro Editor", 653), null);
      Panels.RegisterPanel(this, typeof(Commands.Layouts.LayoutsPanel), Localization.LocalizeString("Layouts", 1619), null, PanelType.PerDoc);
      return LoadReturnCode.Success;
    }

    /// <summary>The part's options pages: the licences and the plug-in manager.</summary>
    protected override void OptionsDialogPages(List<OptionsDialogPage> pages)
    {
      ViewModels.LicenseOptionsViewModel.OptionsDialogPages(pages);
      pages.Add(new UI.PluginManagerPage());
    }

    /// <summary>The part's document properties pages: the earth location, linetypes, hatches, annotation styles and the document's user text.</summary>
    protected override void DocumentPropertiesDialogPages(RhinoDoc doc, List<OptionsDialogPage> pages)
    {
      UI.EarthLocationOptionsDialogPage.DocumentPropertiesDialogPages(doc, pages);
      UI.DocumentProperties.DocumentPropertiesHost.AddPages(doc, pages);
      pages.Add(new UI.AnnotationStyles.StylesOptionsDialogPage(doc));
      pages.Add(new UI.UserStringsDocumentOptionsPage(doc));
    }

    /// <summary>The part's object properties pages: the objects' user text and the test annotation page.</summary>
    protected override void ObjectPropertiesPages(ObjectPropertiesPageCollection collection)
    {
      collection.Add(new UI.UserStringsObjectPropertiesPage());
      collection.Add(new UI.TestTextEditPropertiesPage());
    }

    /// <summary>The page image of that name (e.g. "licenses.png"): blank, as the part has no resources.</summary>
    internal static Image GetImage(string name) => new Bitmap(16, 16);

    /// <summary>The icon of that name (e.g. "ico_gear_hot.ico"): blank, as the part has no resources.</summary>
    internal static Icon GetIcon(string name)
    {
      using (var bitmap = new Bitmap(16, 16))
        return Icon.FromHandle(bitmap.GetHicon());
    }
  }
}
