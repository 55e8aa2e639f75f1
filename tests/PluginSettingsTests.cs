using Microsoft.Win32;
using Xunit;

namespace Automation.Common.Tests
{
    public class PluginSettingsTests
    {
        private const string FirefoxExtensions = @"SOFTWARE\Mozilla\Firefox\Extensions";

        [Fact]
        public void FirefoxExtensionIsFoundByItsValueName()
        {
            var settings = new PluginSettings();
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FirefoxExtensions))
            {
                key.SetValue("other@example.org", "x");
                Assert.False(settings.IsExtensionInstalled("ff"));

                key.SetValue("webpackextensions@gmail.com", "x");
                try
                {
                    Assert.True(settings.IsExtensionInstalled("FF"));
                }
                finally
                {
                    key.DeleteValue("other@example.org");
                    key.DeleteValue("webpackextensions@gmail.com");
                }
            }
        }

        [Fact]
        public void NoFlashDebuggerWithoutExplorer()
        {
            Assert.False(new PluginSettings().CheckFlashDebuggerInstall());
        }
    }
}
