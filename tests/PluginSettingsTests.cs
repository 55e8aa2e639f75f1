/*
 * Tests PluginSettings against real registry keys under HKEY_LOCAL_MACHINE and HKEY_CLASSES_ROOT
 * and against files in the temporary folder. Each test creates the values or files the check looks
 * for, calls the check, and removes what it added in a finally block. Private checks are reached
 * through the Invoke helper by reflection. These tests share machine-wide state with nothing else,
 * and the assembly runs its tests one at a time.
 */
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Automation.Common.Tests
{
    public class PluginSettingsTests
    {
        /// <summary>
        /// These are the registry locations the settings class reads; the tests write values under
        /// them to steer its answers.
        /// </summary>
        private const string FirefoxExtensions = @"SOFTWARE\Mozilla\Firefox\Extensions";
        private const string PostPlatform = @"SOFTWARE\MICROSOFT\Windows\CurrentVersion\Internet Settings\5.0\User Agent\Post Platform";
        private const string BrowserCommand = @"Applications\iexplore.exe\shell\open\command";

        [Fact]
        public void FirefoxExtensionIsFoundByItsValueName()
        {
            var settings = new PluginSettings();
            // CreateSubKey opens the key if it exists and creates it if not, and it returns the
            // key writable.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(FirefoxExtensions))
            {
                // A value name that is not the extension's must not count as installed.
                key.SetValue("other@example.org", "x");
                Assert.False(settings.IsExtensionInstalled("ff"));

                // The extension is found by this value name. The browser code is given as "ff" and
                // then "FF", so the lookup accepts either case.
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
            // The test expects no Flash debugger to be reported on a machine without Internet
            // Explorer.
            Assert.False(new PluginSettings().CheckFlashDebuggerInstall());
        }

        [Fact]
        public void PostPlatformValueIsFoundWithNoProfilerSet()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(PostPlatform))
            {
                key.SetValue("TALRETRA-Automation IE", "x");
                try
                {
                    // IsRegistryKeyExist is private, so it is called by reflection; the value name
                    // written above is what it must find.
                    Assert.True((bool)Invoke("IsRegistryKeyExist"));
                }
                finally
                {
                    key.DeleteValue("TALRETRA-Automation IE");
                }
            }
        }

        [Fact]
        public void BrowserFolderComesFromTheQuotedCommand()
        {
            // The folder name contains a space, so the browser command below has to be quoted to
            // point at it.
            string folder = Path.Combine(Path.GetTempPath(), "browser folder");
            Directory.CreateDirectory(folder);
            // Empty files with these two names are what IsSLInstalled looks for in the browser's
            // folder.
            File.WriteAllText(Path.Combine(folder, "System.Windows.dll"), "");
            File.WriteAllText(Path.Combine(folder, "System.Windows.ni.dll"), "");
            try
            {
                // The private check is called with a command argument and null and is expected to
                // report false.
                Assert.False((bool)Invoke("IsFlashMmConfigExists", "/c dir", null));
                // The default value of the command key is the quoted executable path followed by
                // %1, and the folder is taken from between the quotes.
                using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(BrowserCommand))
                    key.SetValue(string.Empty, "\"" + Path.Combine(folder, "iexplore.exe") + "\" %1");

                Assert.True(new PluginSettings().IsSLInstalled());
            }
            finally
            {
                // Passing false means no exception is thrown if the tree is missing, and removing
                // it from Applications\iexplore.exe clears the whole created subtree.
                Registry.ClassesRoot.DeleteSubKeyTree(@"Applications\iexplore.exe", false);
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Only non-public instance methods are looked up, and each call runs on a new
        /// PluginSettings; params gathers the arguments into the array passed to Invoke.
        /// </summary>
        private static object Invoke(string name, params object[] arguments)
        {
            MethodInfo method = typeof(PluginSettings).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
            return method.Invoke(new PluginSettings(), arguments);
        }
    }
}
