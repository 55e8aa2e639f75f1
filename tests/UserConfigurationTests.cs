/*
 * Checks UserConfiguration in the fixture's folder. Keys are read back in any case and rejected if
 * they start with a digit. Fixed-length lists keep their newest distinct entries, and deleting an
 * entry restores the list. DeleteValue reports a missing file. The second test points the
 * configuration at a missing file and then restores the previous file name.
 */
using Automation.Common.Configuration;
using Xunit;

namespace Automation.Common.Tests
{
    [Collection("AppFolder")]
    public class UserConfigurationTests
    {
        [Fact]
        public void ValuesAndRecentListsAreKept()
        {
            Assert.Equal("", UserConfiguration.SetValue(ProductComponents.Editor, "recent", "Theme", "dark"));
            // The key was written as "Theme" and is read as "theme", so key names are not
            // case-sensitive.
            Assert.Equal("dark", UserConfiguration.GetValue(ProductComponents.Editor, "recent", "theme", "light"));
            Assert.Equal(Constants.MSG_INVALID_KEY, UserConfiguration.SetValue(ProductComponents.Editor, "recent", "1theme", "dark"));

            // With a capacity of 2, adding a, b and c leaves [b, c], with a pushed out. Adding b
            // again leaves [b, c] unchanged, so a duplicate is neither added twice nor moved.
            foreach (string entry in new[] { "a.astsk", "b.astsk", "c.astsk", "b.astsk" })
                Assert.Equal("", UserConfiguration.AddEntryInFixedList(ProductComponents.Editor, "recent\\files", 2, entry));
            Assert.Equal(new[] { "b.astsk", "c.astsk" }, UserConfiguration.GetValue(ProductComponents.Editor, "recent\\files"));

            // The larger capacity of 3 lets the quoted name join without pushing out b or c. The
            // apostrophe and quotes check that the entry is stored and matched intact.
            UserConfiguration.AddEntryInFixedList(ProductComponents.Editor, "recent\\files", 3, "it's \"quoted\".astsk");
            Assert.Equal("", UserConfiguration.DeleteEntryInFixedList(ProductComponents.Editor, "recent\\files", "it's \"quoted\".astsk"));
            Assert.Equal(new[] { "b.astsk", "c.astsk" }, UserConfiguration.GetValue(ProductComponents.Editor, "recent\\files"));
        }

        [Fact]
        public void DeleteValueNeedsTheFile()
        {
            // The getter gives a path, but the setter below is given only its file name part when
            // it is restored.
            string fileName = UserConfiguration.UserConfigurationFilePath;
            UserConfiguration.UserConfigurationFilePath = "Missing.xml";
            try
            {
                // DeleteValue returns this message instead of throwing when the file is missing.
                Assert.Equal(Constants.MSG_CONFIG_FILE_DOES_NOT_EXIST, UserConfiguration.DeleteValue(ProductComponents.Editor, "recent", "theme"));
            }
            finally
            {
                UserConfiguration.UserConfigurationFilePath = System.IO.Path.GetFileName(fileName);
            }
        }
    }
}
