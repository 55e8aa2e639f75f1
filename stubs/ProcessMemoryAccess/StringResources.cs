// Stand-in for the hidden-string runtime of the original build. Its encrypted payload is not in
// this project: no text is decoded, and every offset gives an empty string.
using System.Reflection;

namespace ProcessMemoryAccess
{
    internal static class StringResources
    {
        internal static string DecodePayloadText(int offset)
        {
            return string.Empty;
        }

        internal static string GetAssemblyLocation(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}
