// Stand-in for Xfinium.Pdf's optional content group (a PDF layer): an /OCG dictionary, made when first used.
using PdfSharp.Pdf;

namespace Xfinium.Pdf.Graphics.OptionalContent
{
  public class PdfOptionalContentGroup
  {
    PdfDictionary m_dictionary;

    public string Name { get; set; }

    internal PdfDictionary ToDictionary(PdfDocument document)
    {
      if (m_dictionary == null)
      {
        m_dictionary = new PdfDictionary(document);
        m_dictionary.Elements.SetName("/Type", "/OCG");
        m_dictionary.Elements.SetString("/Name", Name ?? "");
        document.Internals.AddObject(m_dictionary);
      }
      return m_dictionary;
    }
  }
}
