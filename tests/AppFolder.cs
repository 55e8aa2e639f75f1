/*
 * Gives the tests their own application folder. The constructor stores a new temporary path in a
 * per-user registry value and keeps the value that was there before. Dispose puts that value back,
 * or deletes it if there was none, and then removes the folder and everything in it. Test classes
 * in the "AppFolder" collection share one instance through xUnit's collection fixture. The
 * assembly attribute runs every test in this assembly one at a time, so tests that touch the same
 * registry values never overlap.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Automation.Common.Tests
{
    /// <summary>
    /// Points the library's application folder at a new temporary folder, through the registry
    /// value that JavaAPI.GetApplicationPath reads, and restores the value afterwards.
    /// </summary>
    public sealed class AppFolder : IDisposable
    {
        private const string KeyPath = "Software\\Temporary Test Data Generator";
        private const string ValueName = "DownloadPath";
        private readonly object previous;

        public AppFolder()
        {
            // Formatting the Guid with "N" gives 32 hex digits and no dashes, so each fixture gets
            // a new folder name. Only the path is chosen here; the folder itself is not created.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "automation-common-" + Guid.NewGuid().ToString("N"));
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                // GetValue returns null when the value is absent, and Dispose uses that null to
                // choose between deleting and restoring.
                previous = key.GetValue(ValueName);
                key.SetValue(ValueName, Path);
            }
        }

        public string Path { get; }

        public void Dispose()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                // Passing false to DeleteValue means no exception is thrown if the value has
                // already gone.
                if (previous == null)
                    key.DeleteValue(ValueName, false);
                else
                    key.SetValue(ValueName, previous);
            }
            // The recursive delete also removes any log or configuration files the tests wrote
            // under the folder.
            if (Directory.Exists(Path))
                Directory.Delete(Path, true);
        }
    }

    [CollectionDefinition("AppFolder")]
    public class AppFolderCollection : ICollectionFixture<AppFolder>
    {
    }
}
