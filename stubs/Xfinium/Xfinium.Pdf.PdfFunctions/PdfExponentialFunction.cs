// Stand-in for Xfinium.Pdf's exponential interpolation function (PDF function type 2).
using PdfSharp.Pdf;

namespace Xfinium.Pdf.PdfFunctions
{
  public class PdfExponentialFunction : PdfFunction
  {
    public double Exponent { get; set; }

    public double[] C0 { get; set; }

    public double[] C1 { get; set; }

    internal override PdfDictionary ToDictionary(PdfDocument document)
    {
      var function = Start(document, 2);
      function.Elements["/C0"] = Numbers(document, C0);
      function.Elements["/C1"] = Numbers(document, C1);
      function.Elements["/N"] = new PdfReal(Exponent);
      return function;
    }
  }
}
