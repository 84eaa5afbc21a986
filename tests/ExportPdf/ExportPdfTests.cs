using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests.ExportPdf
{
  /// <summary>Part 006: the PDF export plug-in through the host's Export, and its writer through the SDK's FilePdf.Create.</summary>
  public class ExportPdfTests
  {
    /// <summary>A new document holding a square-and-roof mesh, a line, a polyline, a point and a text.</summary>
    static string[] Document(string folder)
    {
      var obj = Path.Combine(folder, "house.obj");
      File.WriteAllText(obj, "v 0 0 0\nv 10 0 0\nv 10 10 0\nv 0 10 0\nv 5 15 0\no house\nf 1 2 3 4\nf 4 3 5\n");
      // The OBJ options last for the session: Y stays Y.
      return new[] { $"-Open \"{obj}\"", "MapYtoZ=No", "", "Line 0,0,0 40,0,0", "Polyline 0,20,0 10,30,0 20,20,0", "", "Point 20,-10,0", "Text 0,-5,0 3 HelloPDF" };
    }

    static string EmptyDocument(string folder)
    {
      var obj = Path.Combine(folder, "empty.obj");
      File.WriteAllText(obj, "");
      return $"-Open \"{obj}\"";
    }

    /// <summary>The file's text with its compressed streams inflated.</summary>
    static string Pdf(string path)
    {
      var bytes = File.ReadAllBytes(path);
      var raw = Encoding.GetEncoding("ISO-8859-1").GetString(bytes);
      var text = new StringBuilder(raw);
      foreach (Match m in Regex.Matches(raw, @"/Length (\d+)[^>]*/Filter/FlateDecode>>\s*stream\r?\n|/Filter/FlateDecode/Length (\d+)>>\s*stream\r?\n"))
      {
        var length = int.Parse(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
        using (var inflate = new DeflateStream(new MemoryStream(bytes, m.Index + m.Length + 2, length - 2), CompressionMode.Decompress))
        using (var reader = new StreamReader(inflate, Encoding.GetEncoding("ISO-8859-1")))
          try { text.Append(reader.ReadToEnd()); } catch (InvalidDataException) { }
      }
      return text.ToString();
    }

    static double[] MediaBox(string pdf) =>
      Regex.Match(pdf, @"/MediaBox\[0 0 ([\d.]+) ([\d.]+)\]").Groups.Cast<Group>().Skip(1).Select(g => double.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();

    [Fact]
    public void ScriptedExportDrawsTheDocumentOnAPageOfTheSizeAndScaleAsked()
    {
      var folder = HostSession.Folder();
      var letter = Path.Combine(folder, "letter.pdf");
      var a4 = Path.Combine(folder, "a4.pdf");
      var output = HostSession.Run(Document(folder).Concat(new[]
      {
        $"-Export \"{letter}\"", "",
        $"-Export \"{a4}\" PageSize=B5 PageSize=A4 Orientation=Landscape Dpi=150 Scale=2", "",
      }).ToArray());
      Assert.Contains("Export PDF options ( PageSize=Letter Orientation=Portrait Dpi=300 Scale=0 )", output);
      Assert.Contains("PageSize: \"B5\" is not a valid value.", output);
      Assert.Contains("Saving view info to pdf  Top", output);
      Assert.Contains("writing " + letter + ": Success.", output);
      Assert.Contains("writing " + a4 + ": Success.", output);

      var pdf = Pdf(letter);
      Assert.StartsWith("%PDF-", pdf);
      Assert.Equal(new[] { 612.0, 792.0 }, MediaBox(pdf));
      // The line, the polyline and the mesh's six edges (the shared one once) are stroked; the point is a filled dot;
      // the text is set in an embedded TrueType font.
      Assert.Equal(8, Regex.Matches(pdf, @"\bl\nS\n").Count);
      Assert.Contains("f*", pdf);
      Assert.Contains("Tj", pdf);
      Assert.Contains("/FontFile2", pdf);

      pdf = Pdf(a4);
      Assert.Equal(new[] { 841.92, 595.2 }, MediaBox(pdf));
      // At 2 page millimetres per model unit the 40 unit line is 80 mm long (the mesh's 10 unit edges 20 mm).
      var length = Regex.Matches(pdf, @"([\d.]+) ([\d.]+) m\n([\d.]+) \2 l\nS\n").Cast<Match>()
        .Max(m => double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) - double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
      Assert.Equal(80 / 25.4 * 72, length, 1);
    }

    [Fact]
    public void AnEmptyDocumentGivesABlankPageAndAFolderThatIsNotThereFailsTheExport()
    {
      var folder = HostSession.Folder();
      var empty = Path.Combine(folder, "empty.pdf");
      var missing = Path.Combine(folder, "missing", "empty.pdf");
      var output = HostSession.Run(EmptyDocument(folder), "", $"-Export \"{empty}\"", "", $"-Export \"{missing}\"", "", "List");
      Assert.Contains("writing " + empty + ": Success.", output);
      var pdf = Pdf(empty);
      Assert.Contains("/Count 1", pdf);
      Assert.DoesNotContain("l\nS\n", pdf);
      // Saving throws; the plug-in lets it through to the host, which reports it and goes on.
      Assert.Contains("Command Export failed: System.IO.DirectoryNotFoundException", output);
      Assert.Contains("Export: Failure", output);
      Assert.Contains("0 object(s).", output);
      Assert.False(File.Exists(missing));
    }

    [Fact]
    public void InteractiveExportShowsThePrintDialogAndItsCancelWritesNothing()
    {
      var folder = HostSession.Folder();
      var file = Path.Combine(folder, "house.pdf");
      var output = HostSession.Run(Document(folder).Concat(new[] { $"Export \"{file}\"" }).ToArray());
      Assert.Contains("writing " + file + ": Cancel.", output);
      Assert.False(File.Exists(file));
    }

    [Fact]
    public void FilePdfCreateGivesThePlugInsWriterWhichDrawsOnBlankPages()
    {
      HostSession.Run();
      var writer = Rhino.FileIO.FilePdf.Create();
      Assert.Equal("ExportPDF.PdfDocumentWriter", writer.GetType().FullName);
      Assert.Equal(1, writer.AddPage(850, 1100, 100));
      writer.DrawPolyline(1, new[] { new PointF(100, 100), new PointF(700, 100), new PointF(400, 900), new PointF(100, 100) }, Color.Red, Color.Black, 5);
      writer.DrawText(1, "Blank page", 100, 1000, 12, new Rhino.DocObjects.Font("DejaVu Sans"), Color.Blue, Color.Empty, 0, 0,
        Rhino.DocObjects.TextHorizontalAlignment.Left, Rhino.DocObjects.TextVerticalAlignment.Bottom);
      var bitmap = new Bitmap(40, 20);
      using (var g = Graphics.FromImage(bitmap))
        g.Clear(Color.Green);
      writer.DrawBitmap(1, bitmap, 500, 500, 200, 100, 0);
      var stream = new MemoryStream();
      writer.Write(stream);
      var file = Path.Combine(HostSession.Folder(), "blank.pdf");
      File.WriteAllBytes(file, stream.ToArray());
      var pdf = Pdf(file);
      Assert.Equal(new[] { 612.0, 792.0 }, MediaBox(pdf));
      // Dots become points (72 per inch): the triangle's corners at 100 dpi, filled red and stroked.
      Assert.Contains("72 720 m\n504 720 l\n288 144 l\n72 720 l\nh\nB\n", pdf.Replace("h\nB*", "h\nB"));
      Assert.Contains("Tj", pdf);
      // The bitmap, re-encoded as JPEG, is drawn 2 by 1 inches.
      Assert.Contains("/Filter/DCTDecode", pdf);
      Assert.Matches(@"144 0 0 72 360 360 cm /I\d+ Do", pdf);
    }

    [Fact]
    public void LayersBecomeOptionalContentGroupsWhenTheWriterIsAskedForThem()
    {
      var folder = HostSession.Folder();
      HostSession.Run(Document(folder));
      var doc = Rhino.RhinoDoc.ActiveDoc;
      var writer = Rhino.FileIO.FilePdf.Create();
      writer.LayersAsOptionalContentGroups = true;
      var settings = new Rhino.Display.ViewCaptureSettings { Document = doc };
      var viewport = doc.Views.ActiveView.MainViewport;
      viewport.Size = new Size(612, 792);
      viewport.ZoomExtents();
      settings.SetLayout(new Size(612, 792), new Rectangle(0, 0, 612, 792));
      settings.SetViewport(viewport);
      writer.AddPage(settings);
      var file = Path.Combine(folder, "layers.pdf");
      writer.Write(file);
      var pdf = Pdf(file);
      Assert.Contains("/Type/OCG/Name(Default)", pdf);
      Assert.Matches(@"/OCProperties<</OCGs\[\d+ 0 R\]/D<</Order\[\d+ 0 R\]>>>>", pdf);
      Assert.Matches(@"/OC /OC\d+ BDC\n", pdf);
      Assert.Contains("EMC\n", pdf);
    }
  }
}
