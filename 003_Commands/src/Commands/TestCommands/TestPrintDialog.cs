/*
 * Hidden test command that constructs the print dialog UI for the active document, passing its
 * runtime serial number and this command's persistent settings, and returns Success. The
 * constructor stores the latest instance for static access through Instance.
 */
using Rhino;
using Rhino.Commands;
using Rhino.UI.Forms;
using static Rhino.Commands.Result;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestPrintDialog : Command
    {
        public TestPrintDialog()
        {
            m_instance = this;
        }

        public static TestPrintDialog Instance => m_instance;

        public override string EnglishName => "TestPrintDialog";

        static TestPrintDialog m_instance;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var options = new global::Commands.UI.PrintDialogUi(doc.RuntimeSerialNumber, Settings);
            return Success;
        }
    }
}
