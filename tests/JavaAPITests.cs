/*
 * Checks that GetjavaBitFlag is true when the main component's DIAG OPERATING_SYSTEM_BITS setting
 * is "64" and false when it is "32", with the setting written while the AppFolder fixture is
 * active.
 */
using Automation.Common.Configuration;
using Xunit;

namespace Automation.Common.Tests
{
    [Collection("AppFolder")]
    public class JavaAPITests
    {
        [Fact]
        public void JavaBitFlagIsTrueOnlyFor64()
        {
            ProductConfiguration.SetValue(ProductComponents.Main, "DIAG", "OPERATING_SYSTEM_BITS", "64");
            Assert.True(JavaAPI.GetjavaBitFlag());

            ProductConfiguration.SetValue(ProductComponents.Main, "DIAG", "OPERATING_SYSTEM_BITS", "32");
            Assert.False(JavaAPI.GetjavaBitFlag());
        }
    }
}
