using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Commands
{
  /// <summary>Part 003's drawing and output commands through the host's command line.</summary>
  public class DrawingTests
  {
    [Fact]
    public void CapturesOfTheViewAreWrittenAndHiddenLineDrawingsFail()
    {
      var folder = HostSession.Folder();
      var image = Path.Combine(folder, "top.png");
      // The file dialog hands back the full path of a bare name.
      var shown = "shown" + System.Guid.NewGuid().ToString("N") + ".png";
      var preset = Path.Combine(folder, "preset.png");
      var output = HostSession.Run("New", "Line", "0,0,0", "10,5,0", "Line", "0,0,0", "0,5,3",
        "-ViewCaptureToFile", image, "",
        "-ViewCaptureToFile", "",
        "ViewCaptureToFile", "Press OK", shown,
        "ViewCaptureToFile", "Select \"640 x 480\"", "Press OK", preset,
        "-ViewCaptureToClipboard", "Width=320", "Height=200", "",
        "Invert", "CopySvgToClipboard",
        "-Make2D", "0", "", "",
        "-Make2D", "",
        // A new document: the next test finds the views as the host makes them.
        "New");
      // The bare-named capture lands in the working folder: read, then deleted before anything is asserted.
      var shownBytes = File.ReadAllBytes(shown);
      File.Delete(shown);
      Assert.Contains("Image successfully saved as " + image, output);
      Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(image).Take(4).ToArray());
      // The dialog's capture takes the viewport's size (1000 x 1000 here): the PNG header's width and height.
      Assert.Equal(new byte[] { 0, 0, 3, 0xE8, 0, 0, 3, 0xE8 }, shownBytes.Skip(16).Take(8).ToArray());
      // Its resolution drop-down lists the presets: 640 x 480 picked.
      Assert.Equal(new byte[] { 0, 0, 2, 0x80, 0, 0, 1, 0xE0 }, File.ReadAllBytes(preset).Skip(16).Take(8).ToArray());
      // The capture of the clipboard command is on Eto's clipboard (the headless platform keeps one), at the size typed.
      Assert.Equal(new Eto.Drawing.Size(320, 200), Eto.Forms.Clipboard.Instance.Image.Size);
      // The selected lines go to the clipboard as SVG paths.
      var svg = System.Windows.Forms.Clipboard.GetData("image/x-inkscape-svg") as Stream;
      Assert.NotNull(svg);
      var text = new StreamReader(svg).ReadToEnd();
      Assert.Contains("<svg", text);
      Assert.Equal(2, text.Split(new[] { "<path" }, System.StringSplitOptions.None).Length - 1);
      // The hidden-line drawing is the kernel's work: Make2D takes its input and reports the failure.
      Assert.Contains("Unable to compute the hidden line drawing.", output);
      Assert.Contains("Make2D: Cancel", output);
    }

    [Fact]
    public void ACustomCaptureSizeStaysAsTypedWhenAnotherViewIsPicked()
    {
      var output = HostSession.Run("New", "Layout", "A", "", "",
        "ViewCaptureToFile", "Select Custom", "Select inches", "Look", "Select Top", "Look", "Press Cancel",
        // A new document: the next test finds the views as the host makes them.
        "New");
      var sizes = System.Text.RegularExpressions.Regex.Matches(output, "Size:\n[^\n]*\nx\n[^\n]*\n\\(inches\\)")
        .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Value).ToArray();
      Assert.Contains("(Top) of 2\n", output);
      // The custom size, already in inches, is not divided by the DPI again when the page view gives way to Top.
      Assert.Equal(2, sizes.Length);
      Assert.Equal(sizes[0], sizes[1]);
    }

    [Fact]
    public void ACaptureSizedInMillimetresTakes25Point4ToTheInch()
    {
      var folder = HostSession.Folder();
      var sized = Path.Combine(folder, "sized.png");
      var output = HostSession.Run("New",
        "ViewCaptureToFile", "Select Viewport", "Select millimeters", "Press OK", Path.Combine(folder, "viewport.png"),
        "ViewCaptureToFile", "Look", "Press Cancel",
        "-ViewCaptureToFile", "Unit=millimeters", "Width=254", "Height=127", sized, "",
        // Back to the viewport's size in pixels: the next test finds the capture settings as the host starts with them.
        "ViewCaptureToFile", "Select Viewport", "Select pixels", "Press OK", Path.Combine(folder, "pixels.png"),
        "New");
      // The 1000 pixel viewport at 72 dpi is 13.89 inches: 352.78 mm.
      Assert.Contains("Size:\n352.7777778\nx\n352.7777778\n(millimeters) of 4\n", HostSession.Rounded(output));
      // 254 x 127 mm at 72 dpi: 10 x 5 inches, 720 x 360 pixels (the PNG header's width and height).
      Assert.Equal(new byte[] { 0, 0, 2, 0xD0, 0, 0, 1, 0x68 }, File.ReadAllBytes(sized).Skip(16).Take(8).ToArray());
    }

    [Fact]
    public void ACaptureTypedIntoAMissingFolderLandsBesideTheDocumentWithItsOwnExtension()
    {
      var folder = HostSession.Folder();
      HostSession.Run("New", "SaveAs " + Path.Combine(folder, "doc.hostdoc"),
        "-ViewCaptureToFile", Path.Combine(folder, "nosuch", "shot.png"), "", "New");
      // The prefix and a timestamp go before the typed name, which keeps its one extension.
      Assert.Single(Directory.GetFiles(folder, "ViewCapture*shot.png").Where(f => f.EndsWith("shot.png")));
    }

    [Fact]
    public void NamedViewsRenderToOneImageEachAndAFlythroughRecordsItsFrames()
    {
      var folder = HostSession.Folder();
      var frames = Path.Combine(folder, "frames");
      var output = HostSession.Run("New", "Line", "0,0,0", "10,5,0", "NamedView Save Plan", "Zoom Extents", "NamedView Save Fitted",
        "-BatchRenderNamedViews", folder,
        "-RecordAnimation",
        "Polyline", "0,0,2", "10,0,2", "10,10,3", "",
        "SetFlythroughAnimation", "1", "3", "Walk",
        "-RecordAnimation", "TargetFolder", frames, "",
        // A new document: the next test finds the views as the host makes them (the flythrough moved the camera).
        "New");
      Assert.Contains("Render window saved as " + Path.Combine(folder, "Plan.png"), output);
      Assert.Contains("Render window saved as " + Path.Combine(folder, "Fitted.png"), output);
      // Fitting the view changed what the second view shows.
      Assert.NotEqual(File.ReadAllBytes(Path.Combine(folder, "Plan.png")), File.ReadAllBytes(Path.Combine(folder, "Fitted.png")));
      Assert.Contains("No animation is currently set. There is nothing to record", output);
      Assert.Contains("HTML file written to:\n" + Path.Combine(frames, "Walk.html"), output);
      var recorded = Directory.GetFiles(frames, "Walk_*.png").Select(Path.GetFileName).OrderBy(f => f).ToArray();
      Assert.Equal(new[] { "Walk_00000.png", "Walk_00001.png", "Walk_00002.png" }, recorded);
      // The camera moves along the path: the line is seen from elsewhere in each frame.
      Assert.NotEqual(File.ReadAllBytes(Path.Combine(frames, recorded[0])), File.ReadAllBytes(Path.Combine(frames, recorded[2])));
      Assert.Contains("Walk_00002.png", File.ReadAllText(Path.Combine(frames, "Walk.html")));
    }

    [Fact]
    public void AFlythroughRecordedTwiceListsItsFramesOnce()
    {
      var frames = Path.Combine(HostSession.Folder(), "again");
      HostSession.Run("New", "Polyline", "0,0,2", "10,0,2", "10,10,3", "", "SetFlythroughAnimation", "0", "3", "Walk",
        "-RecordAnimation", "TargetFolder", frames, "", "-RecordAnimation", "TargetFolder", frames, "", "New");
      var page = File.ReadAllText(Path.Combine(frames, "Walk.html"));
      Assert.Contains("var ImageCount = 3;", page);
      Assert.DoesNotContain("Images[3]", page);
    }
  }
}
