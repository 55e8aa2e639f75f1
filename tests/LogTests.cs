/*
 * Checks that Log.Write sends an entry to Log.txt in the fixture's folder only when its level is
 * switched on in the logsettings section of the product configuration.
 */
using System.IO;
using Automation.Common.Configuration;
using Xunit;

namespace Automation.Common.Tests
{
    [Collection("AppFolder")]
    public class LogTests
    {
        private readonly AppFolder folder;

        public LogTests(AppFolder folder)
        {
            this.folder = folder;
        }

        [Fact]
        public void OnlyLevelsSwitchedOnReachTheLogFile()
        {
            // Only INFORMATION is switched on here; DEBUG is left unset, and the test expects it
            // to stay silent.
            ProductConfiguration.SetValue(ProductComponents.Main, "commonsettings\\logsettings", "INFORMATION", "on");

            Log.Write(Log.Modules.Main, Log.LogTypes.INFORMATION, "LogTests", "written line");
            Log.Write(Log.Modules.Main, Log.LogTypes.DEBUG, "LogTests", "silent line");

            // FileShare.ReadWrite lets the file be read while the logger may still have it open
            // for writing.
            using (var stream = new FileStream(Path.Combine(folder.Path, "Log.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                string text = reader.ReadToEnd();
                // This checks the bracketed source and text format that an entry takes in the log.
                Assert.Contains("[LogTests] [written line]", text);
                Assert.DoesNotContain("silent line", text);
            }
        }
    }
}
