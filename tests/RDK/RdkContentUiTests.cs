/*
 * Each test scripts the host through one HostSession.Run call and then searches the text it
 * returns for what the content UI sections, browsers, editors, tags windows and dialogs showed or
 * wrote. Commands in a run go in order, so later commands such as "RenderContents Get" or "List"
 * read back values that earlier "Type", "Press" or "Select" commands set. Multi-line expectations
 * are matched after carriage returns are stripped. Counts of a repeated line come from splitting
 * the output on that line and subtracting one.
 */
using Xunit;

namespace Tests.RDK
{
  /// <summary>
  /// Part 015: what the host's native side asks the rendering kit's plug-in for, through the host's <c>Native</c> command:
  /// a content UI agent's sections and an automatic section on the contents a content editor edits, and the dialogs its
  /// dynamic UI access opens.
  /// </summary>
  public class RdkContentUiTests
  {
    [Fact]
    public void AgentSectionsEditTheContentsFields()
    {
      // Two wood textures share a section set, and a gem material is added so that mixing content
      // types can be tried at the end; "Maple" is never created.
      var output = HostSession.Run("New",
        "RenderContents New WoodTexture Oak", "RenderContents New WoodTexture Pine", "RenderContents New GemMaterial Ruby",
        "Native AddUISections ui:Oak,Pine", "Type \"Grain thickness\" 0.7", "RenderContents List",
        "Native AddUISections ui:Pine", "Look",
        "Native AddContentAutomaticUISection ui:Oak,Pine {00000000-0000-0000-0000-000000000000} Wood Wood 0 ui:Oak,Pine 0", "Type #8 0.9",
        "RenderContents Get Oak grain-thickness", "RenderContents Get Pine grain-thickness",
        "Native AddUISections ui:Oak,Ruby", "Native AddUISections ui:Maple");
      // Only the text before the second AddUISections is kept, so the count below covers the first
      // "RenderContents List" and nothing later.
      var listed = output.Substring(0, output.IndexOf("Command: Native AddUISections ui:Pine"));
      // Two matches split the text into three pieces, and 3 - 1 = 2: one line for Oak and one for
      // Pine, so the value typed on the shared section reached both.
      Assert.Equal(2, listed.Split(new[] { "grain-thickness = 0.7" }, System.StringSplitOptions.None).Length - 1);
      // The section opened on Pine alone shows the 0.7 typed earlier through the Oak and Pine
      // section.
      Assert.Contains("[Content editor: Pine]\nGrain thickness:\n0.7\n", output.Replace("\r", ""));
      // The automatic section on both: the value typed lands in each.
      Assert.Equal(2, output.Split(new[] { "grain-thickness = 0.9" }, System.StringSplitOptions.None).Length - 1);
      // Oak together with Ruby, a material, gets the wood section reported as hidden rather than
      // left out.
      Assert.Contains("Section Wood Texture Settings (hidden)", output);
      // A name in the ui: list that no content has yields this message.
      Assert.Contains("No render content \"Maple\" is in the document.", output);
    }

    [Fact]
    public void EnvironmentSectionWritesTheProjectionPickedForEnvironmentsWhoseProjectionsDiffer()
    {
      // Sea's projection is set to spherical and Sky's is left alone, so the two differ when the
      // shared section opens.
      var output = HostSession.Run("New", "RenderContents New BasicEnvironment Sky", "RenderContents New BasicEnvironment Sea",
        "RenderContents Set Sea background-projection=spherical", "", "Native AddUISections ui:Sky,Sea", "Select \"Light probe\"", "RenderContents List");
      // The section shows no projection for the two; the one picked lands in both.
      Assert.Contains("Environment \"Sky\" (BasicEnvironment)\n  background-projection = lightprobe\nEnvironment \"Sea\" (BasicEnvironment)\n  background-projection = lightprobe\n",
        output.Replace("\r", ""));
    }

    [Fact]
    public void ContentBrowserAndEditorsOfTheDynamicAccessWorkOnTheirContents()
    {
      // The browser is asked for Material kinds and a thumbnail is clicked. Then a modal editor is
      // opened on both textures, a floating one on Pine, and a tags window on both.
      var output = HostSession.Run("New",
        "RenderContents New WoodTexture Oak", "RenderContents New WoodTexture Pine", "RenderContents New PhysicallyBasedMaterial Gold",
        "Native ShowContentInstanceBrowser doc 00000000-0000-0000-0000-000000000000 kinds:Material 1", "Click ThumbnailViewEx 20,20", "Look", "Press Apply",
        "Native ShowModalContentEditorDialog contents:Oak,Pine", "Type \"Grain thickness\" 0.4", "Press Apply",
        "RenderContents Get Oak grain-thickness", "RenderContents Get Pine grain-thickness",
        "Native OpenFloatingContentEditorDialog contents:Pine 0", "Look",
        "Native GetTagsWindow ui:Oak,Pine contents:Oak,Pine", "Type \"Add or remove tag\" wood", "Press +", "Look", "RenderContents List",
        "Native UsesAlphaProc", "Native AddSeparator");
      var text = output.Replace("\r", "");
      // The browser lists the document's materials: the one picked is given back.
      Assert.Contains("[Select Material]\nName: Gold\n", text);
      // The returned instanceId must be 36 characters of GUID text that does not start with eight
      // zeros, so it differs from the id handed to the browser.
      Assert.Matches("instanceId = (?!00000000-)[0-9a-f-]{36}\n", text);
      // The modal editor edits both textures; the floating one shows its texture's sections.
      Assert.Equal(2, text.Split(new[] { "Parameter name: grain-thickness\ngrain-thickness = 0.4\n" }, System.StringSplitOptions.None).Length - 1);
      // The floating editor was opened with contents:Pine only, and its heading names that
      // content.
      Assert.Contains("[Editing Pine]", text);
      Assert.Contains("Wood Texture Settings\nGrain thickness:\n0.4\n", text);
      // A tag added is each content's and listed.
      Assert.Contains("[Several contents]\n  wood\n  1 row(s)\n", text);
      // Two matches, one per texture in "RenderContents List", show that the tag was stored on
      // each content.
      Assert.Equal(2, text.Split(new[] { "  tags: wood;\n" }, System.StringSplitOptions.None).Length - 1);
      // The colour data sources' and menus' callbacks are kept (the native side calls them on its instances).
      Assert.Contains("No ColorDataSource is registered.", text);
      Assert.Contains("No Menu is registered.", text);
    }

    [Fact]
    public void ATagAddedInOneTagsWindowShowsInEveryTagsWindowOnItsContent()
    {
      // Two tags windows are opened on the same content, and the tag is typed and added only in
      // the second.
      var output = HostSession.Run("New", "RenderContents New WoodTexture Oak", "Native GetTagsWindow ui:Oak contents:Oak",
        "Native GetTagsWindow ui:Oak contents:Oak", "Type \"Add or remove tag\" wood", "Press +", "Look");
      // The count of 2 means the window that was not typed in also lists the new tag.
      Assert.Equal(2, output.Replace("\r", "").Split(new[] { "[Tags (Oak)]\n  wood\n  1 row(s)\n" }, System.StringSplitOptions.None).Length - 1);
    }

    [Fact]
    public void TagsWindowAddsTheTagTypedOnEnter()
    {
      // "+" is pressed while the box is still empty. The single row in the result shows that this
      // press added nothing, and that Enter added the typed tag.
      var output = HostSession.Run("New", "RenderContents New WoodTexture Oak", "Native GetTagsWindow ui:Oak contents:Oak",
        "Press +", "Type \"Add or remove tag\" wood", "Key Enter", "Look");
      Assert.Contains("[Tags (Oak)]\n  wood\n  1 row(s)\n", output);
    }

    [Fact]
    public void DynamicAccessDialogGivesBackWhatItsCodeReturns()
    {
      // Each dialog is answered by the commands that follow it. The second
      // DisplayMissingImagesDialog call and the final "ShowNothing" call get no dialog commands
      // after them.
      var output = HostSession.Run("Native ShowNamedItemEditDlg \"Rename view\" \"New name\" Front", "Type \"\" Back", "Press Apply",
        "Native PromptForSaveImageSizeParams 24 800 600", "Press \"1024 x 1024\"", "Press Apply",
        "Native ShowRenderingOpenFileDialog old.rimage", "render.rimage", "Native ShowTtMappingMeshEditorDockBar true doc",
        "RenderContents List", "Native DisplayMissingImagesDialog doc 0 true true 7", "Look", "Press Abort",
        "Native DisplayMissingImagesDialog doc 1 false false 7",
        "Native ShowModalSunDialog 0 0 255 0 false", "Look", "Press Apply", "Native ShowNothing");
      Assert.Contains("ShowNamedItemEditDlg returned 1.", output);
      Assert.Contains("sFilenameInOut = \"Back\"", output);
      // Pressing the "1024 x 1024" button replaces the 800 width that was handed in.
      Assert.Contains("widthOut = 1024", output);
      // The line typed after the open-file call becomes the returned file name, replacing
      // "old.rimage".
      Assert.Contains("sFilenameInOut = \"render.rimage\"", output);
      Assert.Contains("Texture \"UV Grid Texture\" (GridTexture)", output);
      Assert.Contains("  0 row(s)", output);
      Assert.Contains("DisplayMissingImagesDialog returned 1.", output);
      // The second call is followed by no dialog command, and it returns 7, the last argument it
      // was handed.
      Assert.Contains("DisplayMissingImagesDialog returned 7.", output);
      // The sun is off: its date, time and location sections hide.
      Assert.Contains("Options\n[ ] Manual control\nNorth\n0\n", output.Replace("\r", ""));
      Assert.Contains("ShowModalSunDialog returned 1.", output);
      // A Native command name with no registered callback gets this message.
      Assert.Contains("No callback \"ShowNothing\" is registered.", output);
    }

    [Fact]
    public void SaveImageSizeDialogOpensAtTheSizeItIsHanded()
    {
      // No options: the width and height handed in are what the dialog shows and gives back.
      var output = HostSession.Run("Native PromptForSaveImageSizeParams 24 800 600", "Press Apply");
      Assert.Contains("widthOut = 800\nheightOut = 600\n", output.Replace("\r", ""));
    }

    [Fact]
    public void SaveImageSizeDialogsAlphaCheckBoxSwitchesTheDepthHanded()
    {
      // The check box is pressed once in each of the two calls.
      var output = HostSession.Run("Native PromptForSaveImageSizeParams 24 800 600", "Press \"Include alpha channel\"", "Press Apply",
        "Native PromptForSaveImageSizeParams 32 640 480", "Press \"Include alpha channel\"", "Press Apply").Replace("\r", "");
      // Depth 24 handed in with the box pressed comes back as 32.
      Assert.Contains("depthOut = 32\nwidthOut = 800\n", output);
      // Depth 32 handed in with the box pressed comes back as 24, so the box switches the depth
      // both ways.
      Assert.Contains("depthOut = 24\nwidthOut = 640\n", output);
    }

    [Fact]
    public void PbrDetailedSectionsEditTheMaterialsFields()
    {
      // The sheen section is shown through "Detailed settings", given values on A and B, then
      // hidden again. A alone and A with B are each looked at after A's sheen is set directly to
      // 0.3.
      var output = HostSession.Run("New",
        "RenderContents New PhysicallyBasedMaterial A", "RenderContents New PhysicallyBasedMaterial B", "RenderContents New GemMaterial Ruby",
        "Native AddUISections ui:A,B", "Press \"Detailed settings\"", "Press Sheen", "RenderContents Get B Sheen",
        "Native AddUISections ui:A,B", "Type #1 0.8", "Type #2 1.5", "RenderContents Get A Sheen", "RenderContents Get B SheenTint",
        "RenderContents Set A Sheen=0.3", "", "Native AddUISections ui:A", "Look", "Native AddUISections ui:A,B", "Look",
        "Press \"Detailed settings\"", "Press Sheen", "RenderContents Get B pbr-show-ui-sheen", "Native AddUISections ui:A,Ruby");
      var text = output.Replace("\r", "");
      Assert.Contains("Section Sheen\n", text);
      Assert.Contains("Section Subsurface (hidden)", text);
      Assert.Contains("Sheen = 0.5", text);
      // "Type #1 0.8" on the shared A and B section sets A's sheen.
      Assert.Contains("Sheen = 0.8", text);
      // The second press on Sheen turns its visibility flag off on B.
      Assert.Contains("pbr-show-ui-sheen = False", text);
      Assert.Contains("SheenTint = 1.5", text);
      // A alone shows the 0.3 set directly.
      Assert.Contains("Physically Based Material]\n0.3\n", text);
      // Together, A's 0.3 and B's 0.8 differ, so the field shows "Varies".
      Assert.Contains("Physically Based Material]\nVaries\n", text);
      // With Ruby mixed in, the sheen section is hidden.
      Assert.Contains("Section Sheen (hidden)", text);
    }

    [Fact]
    public void ButtonsAndDrawnSlidersWriteTheContentsFields()
    {
      // Each block builds contents of one type, opens their section and presses, types or looks.
      // "RenderContents List" and the final Get read the stored values back.
      var output = HostSession.Run("New",
        "RenderContents New Texture2DCheckerTexture C1", "RenderContents New Texture2DCheckerTexture C2",
        "Native AddTwoColorSection ui:C1,C2", "Press \"Swap colors varies\"", "Native AddTwoColorSection ui:C2", "Look", "Press \"Swap colors\"",
        "RenderContents New PictureMaterial P1", "RenderContents New PictureMaterial P2", "Native AddUISections ui:P1,P2",
        "Press \"Use alpha channel\"", "Look", "RenderContents New BitmapTexture B1", "Native AddUISections ui:B1",
        "Press \"Mirror alternate tiles varies\"", "RenderContents New MarbleTexture MA1", "RenderContents New MarbleTexture MA2",
        "Native AddUISections ui:MA1,MA2", "Type Noise 4.5", "RenderContents List",
        "RenderContents New NoiseTexture N1", "Native AddUISections ui:N1", "Type Octaves: 3", "RenderContents Get N1 octave-count");
      // (The list less each host texture's adjustment parameters.)
      var text = System.Text.RegularExpressions.Regex.Replace(output.Replace("\r", ""), "  rdk-texture-adjust-.*\n", "");
      Assert.Contains("[Swap colors] (on)", text);
      // The "varies" button, pressed on C1 and C2, sets both. Pressing "Swap colors" afterwards on
      // the C2-only section clears C2 alone, which leaves C1 True and C2 False.
      Assert.Contains("Texture \"C1\" (Texture2DCheckerTexture)\n  swap-colors = True\nTexture \"C2\" (Texture2DCheckerTexture)\n  swap-colors = False\n", text);
      Assert.Contains("[Use alpha channel] (on)", text);
      // Each picture material gets the flag from the one press on their shared section.
      Assert.Equal(2, text.Split(new[] { "use-alpha-channel = True" }, System.StringSplitOptions.None).Length - 1);
      Assert.Contains("Texture \"B1\" (Bitmap Texture)\n  mirror-alternate-tiles = True\n", text);
      // The noise typed on the shared marble section is stored on both textures.
      Assert.Contains("Texture \"MA1\" (MarbleTexture)\n  noise = 4.5\nTexture \"MA2\" (MarbleTexture)\n  noise = 4.5\n", text);
      // The slider gives a whole number back just under itself: the octave count typed is stored as typed.
      Assert.Contains("octave-count = 3\n", text);
    }

    [Fact]
    public void MarbleSectionWritesTheBlurTypedToTheTexturesBlur()
    {
      // A single marble texture is used, so the blur read back can only come from the value typed
      // in its section.
      var output = HostSession.Run("New", "RenderContents New MarbleTexture MA1", "Native AddUISections ui:MA1", "Type Blur 0.3",
        "RenderContents Get MA1 blur");
      Assert.Contains("blur = 0.3\n", output.Replace("\r", ""));
    }

    [Fact]
    public void FactorySectionShowsTheContentsType()
    {
      // The same factory id is asked for with two wood textures, then with wood and gem, and an
      // unknown id is asked for last.
      var output = HostSession.Run("New",
        "RenderContents New WoodTexture Oak", "RenderContents New WoodTexture Pine", "RenderContents New GemMaterial Ruby",
        "Native Section 8E4C2A7F-1B93-4D65-9F0A-7D3E5B1C8A24 ui:Oak,Pine", "Look",
        "Native Section 8E4C2A7F-1B93-4D65-9F0A-7D3E5B1C8A24 ui:Oak,Ruby", "Look",
        "Native Section 00000000-0000-0000-0000-000000000001 ui:Oak");
      var text = output.Replace("\r", "");
      // Oak and Pine share a type, and the section shows that type's name.
      Assert.Contains("[Content editor: Oak, Pine]\n(WoodTexture) of 1\n", text);
      // For Oak with Ruby, the editor heading is followed directly by the next command, so the
      // section showed nothing.
      Assert.Contains("[Content editor: Oak, Ruby]\nCommand:", text);
      // An id that no factory makes gets this message.
      Assert.Contains("No section factory makes the section 00000000-0000-0000-0000-000000000001.", text);
    }
  }
}
