// Stand-in for Xfinium.Pdf's stitching function (PDF function type 3): sub-functions over parts of the domain.
using System.Collections.Generic;
using PdfSharp.Pdf;

namespace Xfinium.Pdf.PdfFunctions
{
  public class PdfStitchingFunction : PdfFunction
  {
    public List<PdfFunction> Functions { get; } = new List<PdfFunction>();

    public double[] Bounds { get; set; }

    public double[] Encode { get; set; }

    internal override PdfDictionary ToDictionary(PdfDocument document)
    {
      var function = Start(document, 3);
      var functions = new PdfArray(document);
      foreach (var f in Functions)
        functions.Elements.Add(f.ToDictionary(document));
      function.Elements["/Functions"] = functions;
      function.Elements["/Bounds"] = Numbers(document, Bounds ?? new double[0]);
      function.Elements["/Encode"] = Numbers(document, Encode ?? new double[0]);
      return function;
    }
  }
}
