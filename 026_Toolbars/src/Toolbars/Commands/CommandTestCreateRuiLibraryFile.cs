/*
 * Prompts for a source and a destination RUI file name and converts the source into a library file
 * at the destination, tagged with a GUID newly generated on each run. Both names are remembered on
 * the command instance. When a prompt returns Nothing, the name from the previous run is used, and
 * any other non-success result ends the command.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI.Internal.Tools;

namespace Toolbars.Commands
{
    [CommandStyle(Style.Hidden)]
    public class CommandTestCreateRuiLibraryFile : Command
    {
        string m_sSourceFile;
        string m_sDestinationFile;

        public override string EnglishName { get { return "TestRuiCreateLibraryFile"; } }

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
            Result rslt;
            {
                rslt = RuiFile.GetRuiFileName(false, null, RunMode.Interactive == mode, m_sDestinationFile, out destinationFile);
                if (rslt != Result.Success && rslt != Result.Nothing)
                {
                    return rslt;
                }
                if (rslt == Result.Nothing)
                {
                    destinationFile = m_sDestinationFile;
                }
            }

            m_sSourceFile = sourceFile;
            m_sDestinationFile = destinationFile;

            ConvertRuiFileToRuiLibraryFile.Convert(sourceFile, destinationFile, Guid.NewGuid());

            // Returns the destination prompt's result, so Nothing when the remembered destination
            // was reused.
            return rslt;
        }
    }
}
