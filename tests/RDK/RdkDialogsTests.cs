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
    public void InPlaceRenderViewOpensOnTheRectangleHanded()
    {
      var output = HostSession.Run("New", "Native CreateInPlaceRenderView 0 00000000-0000-0000-0000-000000000000 doc 10 20 100 80 0");
      Assert.Contains("Callback to call: CreateInPlaceRenderView", output);
      Assert.DoesNotContain("Native: Failure", output);
    }

    [Fact]
    public void RenderFrameAnswersTheNativeSidesCallsUntilDeleted()
    {
      var output = HostSession.Run("Native OnGetSize 0 0", "Native NewRenderFrame 0 0 Render false false", "Look",
        "Native OnSaveAs frame.png 0", "Native AddPostEffectUISectionsFog ui:", "Native OnDelete", "Native OnGetSize 0 0");
      Assert.Contains("NewRenderFrame returned a native object.", output);
      // Its side pane holds the registered render-window tabs.
      Assert.Contains("[Post Effects] Tone Mapping Final Pass\n", output.Replace("\r", ""));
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
      // The floating editor is a window of its own, left open; it edits the last content handed (its own choice).
      Assert.Contains("OpenFloatingContentEditorDialog returned 1.\nCommand: Look\n[Editing Chalk]", output.Replace("\r", ""));
    }

    [Fact]
    public void PostEffectsPageIsAttachedToThePageHostOnTheDocumentsPostEffects()
    {
      var output = HostSession.Run("New", "Native AttachRenderPostEffectsPage doc page:Rendering", "Look", "Press OK",
        "Native AttachRenderPostEffectsPage 12345 page:Rendering").Replace("\r", "");
      Assert.Contains("AttachRenderPostEffectsPage returned 1.\nRendering > Post Effects\n", output);
      // The page's tabs are the render-window tabs; the host's document has no post effects to list.
      Assert.Contains("[Post Effects] Tone Mapping Final Pass\nThere are currently no post effects enabled.", output);
      Assert.Contains("Document Properties: Success", output);
      // No document has that serial number: no page is made.
      Assert.Contains("AttachRenderPostEffectsPage returned 0.\nCommand:", output);
    }

    [Fact]
    public void TextureSummaryListsTheTexturesOfTheContents()
    {
      var folder = HostSession.Folder();
      var rust = RdkSerializerTests.Zip(folder, "rust.zip", "Rust_basecolor.png", "Rust_normal.png");
      var iron = RdkSerializerTests.Zip(folder, "iron.zip", "Iron_basecolor.png");
      var output = HostSession.Run("New", "RenderContents", "Import", rust, "Press Apply", "RenderContents", "Import", iron, "Press Apply",
        "RenderContents New PlasterMaterial Chalk", $"Native AddTextureSummarySection ui:Rust,Iron {System.Guid.Empty} summary:Rust,Iron 0", "Look",
        $"Native AddTextureSummarySection ui:Chalk {System.Guid.Empty} summary:Chalk 0").Replace("\r", "");
      Assert.Contains("Text: Bitmap Texture Rust_basecolor.png\nText: Bitmap Texture Rust_normal.png\nText: Bitmap Texture Iron_basecolor.png\n", output);
      // A material with no textures: the section has nothing to show and hides.
      Assert.Contains("Section Texture Summary (hidden)", output);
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
      var output = HostSession.Run("New", "Native NewRenderSettingsPage doc", "Look", "Press Cancel", "Native NewRenderSettingsPage 0",
        "Native NewRenderChannelsSection 0", "Native NewPlainAutomaticHolder");
      Assert.Contains("[Document Properties - Render]\nCurrent Renderer\nView\n(Current Viewport) of 4\n", output);
      Assert.Contains("Document Properties: Cancel", output);
      // No document has serial number 0 (a fixed one such as 99 is this test's own after 98 documents in the process).
      Assert.Contains("NewRenderSettingsPage returned none.", output);
      // The host's renderer has render channels: the section shows.
      Assert.Contains("Section Render Channels\n", output);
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
    public void ContentControlPropertiesDialogShowsTheCustomChannelInItsBox()
    {
      // No channel list: the custom channel handed is the text box's text.
      var output = HostSession.Run("Native ShowContentCtrlPropDlg false false true variant:true variant:1 variant:custom variant:Red variant:",
        "Look", "Press Cancel");
      Assert.Contains("(o) Custom\nText: Red\n", output);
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
