/*
 * Hidden test command that exports a PDF for the active document. It passes the document's runtime
 * serial number and this command's persistent settings to the PDF export UI, then returns Success
 * unconditionally.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI.Forms;
using static Rhino.Commands.Result;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestPDFExport : Command
    {
        public TestPDFExport()
        {
            m_instance = this;
        }

        public static TestPDFExport Instance => m_instance;

        public override string EnglishName => "TestPDFExport";

        static TestPDFExport m_instance;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            global::Commands.UI.PrintDialogUi.EtoExportPdf(doc.RuntimeSerialNumber, Settings);
            return Success;
        }
    }
}
