/*
 * Writes the translatable text of a source RUI file to an XML file, prompting for source and
 * destination names and falling back to the names remembered from the previous run when a prompt
 * returns Nothing.
 */
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI.Internal.Tools;

namespace Toolbars.Commands
{
    [CommandStyle(Style.Hidden)]
    public class CommandTestRuiToEnglishXML : Command
    {
        string m_sSourceFile;
        string m_sDestinationFile;

        public override string EnglishName { get { return "TestRuiToEnglishXML"; } }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            string sourceFile = null;
            {
                var rc = RuiFile.GetRuiFileName(true, null, RunMode.Interactive == mode, m_sSourceFile, out sourceFile);
                if (rc != Result.Success && rc != Result.Nothing)
                {
                    return rc;
                }
                if (rc == Result.Nothing)
                {
                    sourceFile = m_sSourceFile;
                }
            }

            string destinationFile = null;
            {
                var rc = RuiFile.GetRuiFileName(false, null, RunMode.Interactive == mode, m_sDestinationFile, out destinationFile);
                if (rc != Result.Success && rc != Result.Nothing)
                {
                    return rc;
                }
                if (rc == Result.Nothing)
                {
                    destinationFile = m_sDestinationFile;
                }
            }

            Result rslt = Result.Success;
            m_sSourceFile = sourceFile;
            m_sDestinationFile = destinationFile;

            // Only the destination's folder and base name are used and the extension is replaced,
            // so out/menus.rui writes out/menus.xml.
            CreateTralsationFiles.Create(sourceFile, Path.GetDirectoryName(destinationFile) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(destinationFile) + ".xml");

            // Success whenever Create returns normally.
            return rslt;
        }
    }
}
