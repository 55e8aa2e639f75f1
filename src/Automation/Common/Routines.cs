using System;
using System.IO;

namespace Automation.Common
{
    /// <summary>
    /// Licence information, the application folder and the product name, shared by the modules.
    /// </summary>
    public static class Routines
    {
        public enum CertificateTypes
        {
            Standard,
            StandardExclusive,
            Premier,
            IntegrationPack,
            Server,
            EnterpriseServer
        }

        public enum ProductTypes
        {
            TA,
            TAS,
            TAES
        }

        public enum PlayerTypes
        {
            NONE
        }

        /// <summary>
        /// The player type of the licence.
        /// </summary>
        public static PlayerTypes PlayerType
        {
            get { return GetLicense().PlayerType; }
        }

        public static CertificateTypes GetCertificateType()
        {
            return GetLicense().CertificateType;
        }

        public static ProductTypes GetProductType()
        {
            return GetLicense().ProductType;
        }

        public static bool IsTrialVersion()
        {
            return GetLicense().IsTrial;
        }

        /// <summary>
        /// The folder JavaAPI.GetApplicationPath names, created if missing, with a trailing
        /// separator so that file names can be appended directly.
        /// </summary>
        public static string GetApplicationPath()
        {
            string path = JavaAPI.GetApplicationPath();
            Directory.CreateDirectory(path);
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>
        /// The product name, followed by the licensed edition when withEdition is true.
        /// </summary>
        public static string GetProductName(bool withEdition)
        {
            string productName = "Automation Product";
            if (withEdition)
                productName += " " + GetCertificateType().ToString();
            return productName;
        }

        public static string GetProductTitle()
        {
            return GetProductName(true);
        }

        /// <summary>
        /// The path relative to the application folder when it lies under it, else the path
        /// unchanged.
        /// </summary>
        public static string ConvertToRelativePath(string fullPath)
        {
            string applicationPath = GetApplicationPath();
            if (fullPath.StartsWith(applicationPath, StringComparison.OrdinalIgnoreCase))
                return fullPath.Substring(applicationPath.Length);
            return fullPath;
        }

        private static LicenseData.LicenseInfo GetLicense()
        {
            return LicenseLoader.LicenseProviderBase.CreateProvider(Security.AASecurityType.AAIntelliLock).GetLicense();
        }
    }
}
