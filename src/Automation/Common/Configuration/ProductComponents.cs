namespace Automation.Common.Configuration
{
    /// <summary>
    /// Top-level elements of the settings files, one per component.
    /// </summary>
    public enum ProductComponents
    {
        Main,
        Editor,
        EventWatcher,
        Player
    }

    public static class ProductSections
    {
        public const string Network = "Network";
        public const string Port = "Port";
    }

    /// <summary>
    /// Section and key names of the ROI settings, in the form ProductConfiguration accepts.
    /// </summary>
    public static class ConfigConstants
    {
        public const string ConfigurationSectionName = "ROISettings";
        public const string AgentCount = "AgentCount";
        public const string DefaultAgentCount = "1";
        public const string ROIFileRead = "ROIFileRead";
        public const string ROIFileNotRead = "ROIFileNotRead";
    }
}
