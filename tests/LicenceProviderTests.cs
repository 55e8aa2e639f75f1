/*
 * Checks what the licence layer reports when no licence is present: the defaults of the
 * IntelliLock provider's licence, every FeatureAvailibility flag, and the character order
 * RuleComposer produces. This class is outside the AppFolder collection, so it runs against
 * whatever application folder the registry names at the time.
 */
using Xunit;

namespace Automation.Common.Tests
{
    public class LicenceProviderTests
    {
        [Fact]
        public void WithNoLicenceTheDefaultsHold()
        {
            // The provider is created for one security type, and its licence is read with nothing
            // installed, so every field keeps its default.
            LicenseData.LicenseInfo licence = LicenseLoader.LicenseProviderBase.CreateProvider(Security.AASecurityType.AAIntelliLock).GetLicense();

            Assert.Equal(Routines.CertificateTypes.Standard, licence.CertificateType);
            Assert.Equal(Routines.ProductTypes.TA, licence.ProductType);
            Assert.Equal(Routines.PlayerTypes.NONE, licence.PlayerType);
            Assert.False(licence.IsTrial);
        }

        [Fact]
        public void WithNoLicenceEveryFeatureIsOff()
        {
            FeatureAvailibility.Initialize();

            // The flags are joined into one OR, so if any single feature is on, the whole
            // expression is true and the test fails.
            Assert.False(FeatureAvailibility.AutologinFeature || FeatureAvailibility.CreateExeFeature
                || FeatureAvailibility.EmailNotificationFeature || FeatureAvailibility.EncryptKeystrokeFeature
                || FeatureAvailibility.MuliTabFeature || FeatureAvailibility.PropartyUI || FeatureAvailibility.QueueingFeature
                || FeatureAvailibility.SecurityFeature || FeatureAvailibility.SupportArrayVairable);
        }

        [Fact]
        public void RuleKeepsTheOrderTheComposerPassesOn()
        {
            // The composer passes its second flag fourth, its third second and its fourth third.
            Assert.Equal("000100", Rules.RuleComposer.Compose(false, true, false, false, false, false));
        }
    }
}
