// Stand-in for the set-up of the hidden-string payload of the original build, which is not in
// this project. It does nothing.
namespace Bootstrap
{
    internal static class ComponentBootstrap
    {
        internal static void SLV0fFIsptsZtjvFft17()
        {
        }
    }
}
