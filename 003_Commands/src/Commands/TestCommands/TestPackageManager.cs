/*
 * Hidden test command that constructs the package manager UI with this command's persistent
 * settings and returns Success. The created object is not kept, and the constructor records the
 * latest instance in a static field.
 */
using Commands.UI;
using Rhino;
using Rhino.Commands;
using static Rhino.Commands.Result;

namespace Commands.Commands.TestCommands
{
    [CommandStyle(Style.Hidden)]
    public class TestPackageManager : Command
    {
        public TestPackageManager()
        {
            m_instance = this;
        }

        public static TestPackageManager Instance => m_instance;

        public override string EnglishName => "TestPackageManager";

        static TestPackageManager m_instance;

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var dlg = new UI.PackageManager(Settings);
            return Success;
        }
    }
}
