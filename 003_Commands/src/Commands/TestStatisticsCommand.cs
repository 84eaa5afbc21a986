/*
 * Sends process and operating system details to Analytics when the command object is constructed,
 * and keeps a persistent count of opened documents. BeginOpenDocument increments the
 * DocumentOpenCount setting. When the application closes, that count is sent if it has been
 * stored. Running the command prints every stored setting.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Runtime;
using Rhino.UI;

namespace Commands.Commands
{
    [CommandStyle(Style.Hidden)]
    public class TestStatisticsCommand : Command
    {
        public TestStatisticsCommand()
        {
            // Handlers are attached here, so counting starts once this command object exists and
            // lasts as long as it stays subscribed.
            RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
            RhinoApp.Closing += RhinoApp_Closing;

            // Get Rhino version data to submit with statistics requests
            HostUtils.GetCurrentProcessInfo(out string name, out Version version);
            Analytics.Send("app", "os:installType", HostUtils.OperatingSystemInstallationType);
            Analytics.Send("app", "os:productName", HostUtils.OperatingSystemProductName);
            Analytics.Send("app", "os:version", HostUtils.OperatingSystemVersion);
            Analytics.Send("app", "os:processorCount", Environment.ProcessorCount.ToString());
            Analytics.Send("app", "processName", name);
            Analytics.Send("app", "processVersion", version.ToString());
        }

        private void RhinoApp_Closing(object sender, EventArgs e)
        {
            // Nothing is sent when the count has never been stored, because TryGetInteger then
            // returns false.
            if (Settings.TryGetInteger("DocumentOpenCount", out int documentOpenCount))
            {
                // Send the lifetime count of opened documents to statistics
                Analytics.Send("app", "file", "lifetime_opened", (uint)documentOpenCount);
            }
        }

        private void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e)
        {
            // Increment document opened counter
            int overallDocumentOpenCount = Settings.GetInteger("DocumentOpenCount", 0);
            overallDocumentOpenCount++;
            Settings.SetInteger("DocumentOpenCount", overallDocumentOpenCount);
        }

        public override string EnglishName => LOC.COMMANDNAME("TestStatistics");

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Lists each key of this command's settings with its value read as a string, such as
            // the stored document open count.
            foreach (string setting in Settings.Keys)
                RhinoApp.WriteLine("{0}: {1}", setting, Settings.GetString(setting));

            return Result.Success;
        }
    }
}
