namespace Automation.Common
{
    /// <summary>
    /// Defaults and names that the modules share.
    /// </summary>
    public static class EnvironmentVariables
    {
        /// <summary>
        /// With no licence, nothing above the least edition is granted.
        /// </summary>
        public const Routines.CertificateTypes DefaultCertificateType = Routines.CertificateTypes.Standard;
        public const Routines.ProductTypes DefaultProductType = Routines.ProductTypes.TA;

        public const string ServerNamedPipeName = @"\\.\pipe\AutomationCommonPipe";
        public const int PortNo = 9500;

        public static string SettingFileName = "ProductSettings.xml";
        public static string UserSettingFileName = "UserSettings.xml";

        public const string EXT_TASKFILE = ".astsk";

        /// <summary>
        /// "Test" for the TA, TAS and TAES products, else "Task".
        /// </summary>
        public static string TaskWord
        {
            get
            {
                switch (Routines.GetProductType())
                {
                    case Routines.ProductTypes.TA:
                    case Routines.ProductTypes.TAS:
                    case Routines.ProductTypes.TAES:
                        return "Test";
                    default:
                        return "Task";
                }
            }
        }
    }
}
