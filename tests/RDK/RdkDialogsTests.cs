using Xunit;

namespace Tests.RDK
{
  /// <summary>
  /// Part 015: dialogs and windows the host's native side opens through the plug-in's dynamic UI access (the host's
  /// <c>Native</c> command), on the document's layers and contents.
  /// </summary>
  public class RdkDialogsTests
  {
    [Fact]
    public void LayerMaterialDialogOpensOnTheLayersHanded()
    {
      var output = HostSession.Run("New", "Layer New Walls",
        "Native ShowLayerMaterialDialog layers:Default,Walls", "Look", "Press Apply",
        "Native ShowLayerMaterialDialog layers:Walls", "Press Cancel", "Native ShowLayerMaterialDialog layers:Roof");
      Assert.Contains("[Default]\n[Match]\n", output.Replace("\r", ""));
      Assert.Contains("ShowLayerMaterialDialog returned 1.", output);
      Assert.Contains("ShowLayerMaterialDialog returned 0.", output);
      Assert.Contains("No layer \"Roof\" is in the document.", output);
    }

    [Fact]
    public void RenderFrameAnswersTheNativeSidesCallsUntilDeleted()
    {
      var output = HostSession.Run("Native OnGetSize 0 0", "Native NewRenderFrame 0 0 Render false false",
        "Native OnSaveAs frame.png 0", "Native AddPostEffectUISectionsFog ui:", "Native OnDelete", "Native OnGetSize 0 0");
      Assert.Contains("NewRenderFrame returned a native object.", output);
      // Nothing was rendered, so the frame's panel has no image to save.
      Assert.Contains("OnSaveAs returned 0.", output);
      Assert.Contains("Section Fog Properties (hidden)", output);
      Assert.Equal(2, output.Split(new[] { "No RenderFrame is registered." }, System.StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void ContentEditorAndBrowserOpenOnWhatTheyAreHanded()
    {
      var output = HostSession.Run("New", "RenderContents New PlasterMaterial Chalk",
        "Native ShowModalContentEditorDialog contents:Chalk", "Press Apply",
        "Native ShowContentNewExistingBrowser browser:Texture", "Press Cancel", "Native ShowContentNewExistingBrowser browser:Mesh",
        "RenderContents New PlasterMaterial Lime", "Native OpenFloatingContentEditorDialog contents:Lime,Chalk 0", "Look");
      Assert.Contains("Editing Chalk: Press Apply", output);
      Assert.Contains("ShowModalContentEditorDialog returned 1.", output);
      Assert.Contains("Texture Browser: Press Cancel", output);
      Assert.Contains("parms: no results", output);
      Assert.Contains("\"Mesh\" is no kind of content.", output);
      // The floating editor is a window of its own, left open on the first content handed.
      Assert.Contains("OpenFloatingContentEditorDialog returned 1.\nCommand: Look\n[Editing Lime]", output.Replace("\r", ""));
    }

    [Fact]
    public void PreviewPropertiesDialogSetsTheEditedContentsPreviews()
    {
      var output = HostSession.Run("New", "RenderContents New PlasterMaterial Chalk", "RenderContents New PlasterMaterial Clay",
        "Native ShowPreviewPropertiesDlg ui:Chalk,Clay", "Press Cube", "Type \"X angle\" 45", "Type Size 250", "Press Apply",
        "Native ShowPreviewPropertiesDlg ui:Clay", "Type \"X angle\" 90", "Press Apply",
        "Native ShowPreviewPropertiesDlg ui:Chalk,Clay", "Look", "Press Cancel", "Native ShowPreviewPropertiesDlg ui:", "Look");
      Assert.Contains("ShowPreviewPropertiesDlg returned 1.", output);
      // Both contents' previews are cubes of 250 mm; their X angles differ.
      var both = output.Substring(output.IndexOf("ui:Chalk,Clay\nPreview Properties: Look", System.StringComparison.Ordinal));
      Assert.Contains("(o) Cube\n", both);
      Assert.Contains("Size:\n250\n", both);
      Assert.Contains("Varies\n0\n", both);
      Assert.Contains("ShowPreviewPropertiesDlg returned 0.", output);
      // Editing no contents: the host's defaults, in meters (no document to show them in).
      Assert.Contains("(o) Sphere\n", output.Substring(output.LastIndexOf("Preview Properties: Look")));
      Assert.Contains("Size:\n1\n", output.Substring(output.LastIndexOf("Preview Properties: Look")));
    }

    [Fact]
    public void RenderSettingsPageChannelsSectionAndPlainHolderOpen()
    {
      var output = HostSession.Run("New", "Native NewRenderSettingsPage doc", "Look", "Press Cancel", "Native NewRenderSettingsPage 99",
        "Native NewRenderChannelsSection 0", "Native NewPlainAutomaticHolder");
      Assert.Contains("[Document Properties - Render]\n(Current Viewport) of 4\n", output);
      Assert.Contains("Document Properties: Cancel", output);
      Assert.Contains("NewRenderSettingsPage returned none.", output);
      // The current renderer has no render channels: the section hides.
      Assert.Contains("Section Render Channels (hidden)", output);
      Assert.Contains("Sections: 0 section(s)", output);
    }

    [Fact]
    public void ContentControlPropertiesDialogShowsTheChannelHanded()
    {
      var output = HostSession.Run("Native ShowContentCtrlPropDlg true true true variant:true variant:1 variant:custom variant:Alpha variant:Red;Green;Alpha",
        "Look", "Press Apply", "Native ShowContentCtrlPropDlg false false true variant: variant: variant: variant: variant:", "Press Apply", "Press Cancel");
      Assert.Contains("(o) Custom\n(Alpha) of 3\n", output);
      Assert.Contains("ShowContentCtrlPropDlg returned 1.", output);
      // No mode and no custom channel: nothing to apply.
      Assert.Contains("\"Apply\" is disabled.", output);
      Assert.Contains("ShowContentCtrlPropDlg returned 0.", output);
    }

    [Fact]
    public void PickingOnTheRenderFramesImage()
    {
      var session = System.Guid.Empty;
      var output = HostSession.Run("Native NewRenderFrame 0 0 Render false false", $"Native PepPickPointOnImage {session} 0 1 2",
        "Click DrawableImageViewWithRectPicking 30,40", $"Native PepPickRectangleOnImage {session} 1 2 3 4", "Click Drawable 10,20",
        $"Native PepPickPointOnImage {System.Guid.NewGuid()} 0 1 2");
      Assert.Contains("PepPickPointOnImage returned 1.\nx = 30\ny = 40\n", output.Replace("\r", ""));
      // A click picks no rectangle (it has no area): the corners are left.
      Assert.Contains("PepPickRectangleOnImage returned 0.\nleft = 1\ntop = 2\nright = 3\nbottom = 4\n", output.Replace("\r", ""));
      // No render frame renders that session.
      Assert.Contains("PepPickPointOnImage returned 0.\nx = 1\ny = 2\n", output.Replace("\r", ""));
    }
  }
}
