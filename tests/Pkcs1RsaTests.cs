/*
 * Checks Pkcs1Rsa with a key imported from a freshly generated RSACryptoServiceProvider. It tests
 * an encrypt and decrypt round trip, signing and verifying a SHA-1 digest, and the prime-factor
 * check.
 */
using System.Security.Cryptography;
using System.Text;
using Licensing;
using Xunit;

namespace Automation.Common.Tests
{
    public class Pkcs1RsaTests
    {
        [Fact]
        public void EncryptsSignsAndVerifiesWithAnImportedKey()
        {
            // Both sides are 1024 bits, and the full private parameters are exported, so
            // decryption and signing have the private key.
            var rsa = new LicenseKeyProvider.Pkcs1Rsa(1024);
            using (var generated = new RSACryptoServiceProvider(1024))
                rsa.ImportParameters(generated.ExportParameters(true));

            byte[] data = Encoding.UTF8.GetBytes("licence data");
            Assert.Equal(data, rsa.DecryptPkcs1(rsa.EncryptPkcs1(data, false), false));

            byte[] digest = new SHA1Managed().ComputeHash(data);
            byte[] signature = rsa.SignDigestBlock(digest, LicenseKeyProvider.HashKind.SHA1);
            Assert.True(rsa.VerifyDigestBlock(digest, signature, LicenseKeyProvider.HashKind.SHA1));
            // Flipping the lowest bit of the first digest byte must make the same signature fail
            // to verify.
            digest[0] ^= 1;
            Assert.False(rsa.VerifyDigestBlock(digest, signature, LicenseKeyProvider.HashKind.SHA1));

            // VerifyPrimeFactors is also expected to return true for the imported key.
            Assert.True(rsa.VerifyPrimeFactors());
        }
    }
}
