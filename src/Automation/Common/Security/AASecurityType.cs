/*
 * Names the single security scheme Routines passes when it creates the licence provider.
 */
namespace Automation.Common.Security
{
    public enum AASecurityType
    {
        AAIntelliLock
    }
}
