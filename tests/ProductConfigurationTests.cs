/*
 * Checks that ProductConfiguration reads back a value in a nested section with section and key
 * names in any case, returns the default for a missing key, and rejects a section path that uses a
 * forward slash.
 */
using Automation.Common.Configuration;
using Xunit;

namespace Automation.Common.Tests
{
    [Collection("AppFolder")]
    public class ProductConfigurationTests
    {
        [Fact]
        public void NestedSectionReadsBackAndNamesAreChecked()
        {
            // An empty string from SetValue means the write succeeded.
            Assert.Equal("", ProductConfiguration.SetValue(ProductComponents.Editor, "ui\\grid", "Width", "42"));
            Assert.Equal("42", ProductConfiguration.GetValue(ProductComponents.Editor, "UI\\Grid", "width", "0"));
            Assert.Equal("0", ProductConfiguration.GetValue(ProductComponents.Editor, "ui\\grid", "Height", "0"));
            // The error text comes back in place of the value, so callers of GetValue have to tell
            // it apart from real data.
            Assert.Equal("Invalid section", ProductConfiguration.GetValue(ProductComponents.Editor, "ui/grid", "Width", "0"));
        }
    }
}
