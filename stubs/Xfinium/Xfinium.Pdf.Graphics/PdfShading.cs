// Stand-in for Xfinium.Pdf's shading base: a PDF shading dictionary (PDFsharp has no shading object of this kind,
// so the dictionary is written directly). With no function, the start and end colours make a linear one.
using PdfSharp.Pdf;
using Xfinium.Pdf.PdfFunctions;

namespace Xfinium.Pdf.Graphics
{
  public abstract class PdfShading
  {
    public PdfColor StartColor { get; set; }

    public PdfColor EndColor { get; set; }

    public PdfFunction Function { get; set; }

    public PdfColorSpace ColorSpace { get; set; }

    internal abstract int ShadingType { get; }

    /// <summary>The shading's geometry in PDF space (y up from the page's bottom) on a page of the given height.</summary>
    internal abstract double[] Coords(double pageHeight);

    internal PdfDictionary ToDictionary(PdfDocument document, double pageHeight)
    {
      var shading = new PdfDictionary(document);
      shading.Elements.SetInteger("/ShadingType", ShadingType);
      var function = Function;
      var space = ColorSpace;
      if (function == null)
      {
        function = new PdfExponentialFunction { Domain = new double[] { 0, 1 }, Exponent = 1, C0 = StartColor.Components, C1 = EndColor.Components };
        space = StartColor is PdfGrayColor ? (PdfColorSpace)new PdfGrayColorSpace() : new PdfRgbColorSpace();
      }
      shading.Elements.SetName("/ColorSpace", (space ?? new PdfRgbColorSpace()).Name);
      shading.Elements["/Coords"] = PdfFunction.Numbers(document, Coords(pageHeight));
      shading.Elements["/Function"] = function.ToDictionary(document);
      var extend = new PdfArray(document);
      extend.Elements.Add(new PdfBoolean(true));
      extend.Elements.Add(new PdfBoolean(true));
      shading.Elements["/Extend"] = extend;
      return shading;
    }
  }
}
