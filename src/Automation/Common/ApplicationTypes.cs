namespace Automation.Common
{
    /// <summary>
    /// Application types that PluginSettings.CheckFlashDebuggerInstall accepts.
    /// </summary>
    public static class ApplicationTypes
    {
        public const string VB6Internet = "VB6Internet";
        public const string SilverLightInternet = "SilverLightInternet";
        public const string VB6Client = "VB6Client";
    }
}
