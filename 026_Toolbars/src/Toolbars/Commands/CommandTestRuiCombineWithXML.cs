/*
 * Combines a source RUI file with the translation XML files found beside it and writes the result
 * to a destination file. Source and destination names are prompted for, and a Nothing result falls
 * back to the names remembered from the previous run. Translation files are found by a fixed
 * naming rule and passed on with their numeric suffix.
 */
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.UI.Internal.Tools;

namespace Toolbars.Commands
{
    [CommandStyle(Style.Hidden)]
    public class CommandTestRuiCombineWithXML : Command
    {
        string m_sSourceFile;
        string m_sDestinationFile;

        public override string EnglishName { get { return "TestRuiCombineWithXML"; } }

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

            // The source path without its extension, e.g. dir/default.rui gives dir/default, to
            // which each suffix is appended.
            string default_path = Path.GetDirectoryName(sourceFile) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(sourceFile);
            List<KeyValuePair<string, int>> xml_paths = new List<KeyValuePair<string, int>>();
            // Each of the ten fixed numbers is tried as a suffix, e.g. dir/default_1031.xml. Only
            // files that exist are passed on, in this list's order, and an empty list is passed
            // when none exist.
            foreach (int i in new int[] {1028, 2052, 1029, 1036, 1031, 1040, 1041, 1042, 1045, 1034})
            {
                string xml_path = default_path + "_" + i + ".xml";
                if (File.Exists(xml_path))
                {
                    xml_paths.Add(new KeyValuePair<string, int>(xml_path, i));
                }
            }
            
            CombineRuiAndTranslationFiles.Combine(sourceFile, xml_paths, destinationFile);

            // Success whenever Combine returns normally.
            return rslt;
        }
    }

}
