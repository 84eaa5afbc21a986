// Stand-in for Xfinium.Pdf's PDF function base: written as a PDF function dictionary.
using System.Collections.Generic;
using PdfSharp.Pdf;

namespace Xfinium.Pdf.PdfFunctions
{
  public abstract class PdfFunction
  {
    public double[] Domain { get; set; }

    internal abstract PdfDictionary ToDictionary(PdfDocument document);

    internal static PdfArray Numbers(PdfDocument document, IEnumerable<double> values)
    {
      var array = new PdfArray(document);
      foreach (var value in values)
        array.Elements.Add(new PdfReal(value));
      return array;
    }

    internal PdfDictionary Start(PdfDocument document, int type)
    {
      var function = new PdfDictionary(document);
      function.Elements.SetInteger("/FunctionType", type);
      function.Elements["/Domain"] = Numbers(document, Domain ?? new double[] { 0, 1 });
      return function;
    }
  }
}
