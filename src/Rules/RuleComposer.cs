/*
 * Forwards six boolean flags to a licensing call, reordering them first.
 */
namespace Rules
{
    internal class RuleComposer
    {
        public static string Compose(
            bool first, bool second, bool third, bool fourth, bool fifth, bool sixth)
        {
            // The second flag moves to fourth position; the others shift accordingly.
            return Licensing.LicenseKeyProvider.e6kkiJA7L(first, third, fourth, second, fifth, sixth);
        }
    }
}
