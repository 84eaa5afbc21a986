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
  }
}
