/*
 * Holds process-wide feature flags and the product and certificate types, all static, filled by
 * Initialize from Routines. Initialize first turns every flag on, then switches flags off by
 * certificate type, with separate rules for trial and full versions. Until Initialize runs every
 * flag is false and both type fields hold their enum defaults. The setters are public, so any flag
 * can also be changed after Initialize.
 */
namespace Automation.Common
{
    /// <summary>
    /// Product
    /// </summary>
    public static class FeatureAvailibility
    {
        /// <summary>
        /// Set once per Initialize call; these fields are not recalculated when Routines later
        /// returns other values.
        /// </summary>
        public static Routines.ProductTypes ProductType;
        public static Routines.CertificateTypes CertificateType;

        private static bool autologinFeature;
        private static bool createExeFeature;
        private static bool emailNotificationFeature;
        private static bool encryptKeystrokeFeature;
        private static bool multiTabFeature;
        private static bool propertyUI;
        private static bool queueingFeature;
        private static bool securityFeature;
        private static bool supportArrayVariable;
       

        public static bool AutologinFeature
        {
            get { return autologinFeature; }
            set { autologinFeature = value; }
        }

        public static bool CreateExeFeature
        {
            get { return createExeFeature; }
            set { createExeFeature = value; }
        }

        public static bool EmailNotificationFeature
        {
            get { return emailNotificationFeature; }
            set { emailNotificationFeature = value; }
        }

        public static bool EncryptKeystrokeFeature
        {
            get { return encryptKeystrokeFeature; }
            set { encryptKeystrokeFeature = value; }
        }

        public static bool MuliTabFeature
        {
            get { return multiTabFeature; }
            set { multiTabFeature = value; }
        }

        public static bool PropartyUI
        {
            get { return propertyUI; }
            set { propertyUI = value; }
        }

        public static bool QueueingFeature
        {
            get { return queueingFeature; }
            set { queueingFeature = value; }
        }

        public static bool SecurityFeature
        {
            get { return securityFeature; }
            set { securityFeature = value; }
        }

        public static bool SupportArrayVairable
        {
            get { return supportArrayVariable; }
            set { supportArrayVariable = value; }
        }

        /// <summary>
        /// SetFeatures(true) has to run before the switches, which only clear flags, apart from the
        /// Standard trial that turns PropartyUI back on after clearing all; a certificate type with
        /// no case keeps every feature.
        /// </summary>
        public static void Initialize()
        {
            ProductType = Routines.GetProductType();
            CertificateType = Routines.GetCertificateType();

            // Turned all features on 
            SetFeatures(true);

            // Is a trial version or not? 
            // If it is then the functionality provided is also limited
            if (Routines.IsTrialVersion())
            {
                switch (CertificateType)
                {
                    // Example: a Standard trial ends with only PropartyUI true, while a full
                    // Standard version ends with every flag false, PropartyUI included.
                    case Routines.CertificateTypes.Standard:
                        SetFeatures(false);
                        PropartyUI = true;
                        break;

                    // As trials, Premier and IntegrationPack lose multi-tab, security and array
                    // variables; as full versions they lose only array variables.
                    case Routines.CertificateTypes.Premier:
                    case Routines.CertificateTypes.IntegrationPack:
                        MuliTabFeature = false;
                        SecurityFeature = false;
                        SupportArrayVairable = false;
                        break;

                    // Server and EnterpriseServer trials lose only the security feature; their
                    // full versions have no case and keep every feature.
                    case Routines.CertificateTypes.Server:
                    case Routines.CertificateTypes.EnterpriseServer:
                        SecurityFeature = false;
                        break;
                }
            }
            else
            {
                switch (CertificateType)
                {
                    case Routines.CertificateTypes.Standard:
                        SetFeatures(false);
                        break;
                    // StandardExclusive has a case only here, so as a trial it keeps every
                    // feature.
                    case Routines.CertificateTypes.StandardExclusive:
                        CreateExeFeature = false;
                        MuliTabFeature = false;
                        QueueingFeature = false;
                        SupportArrayVairable = false;
                        break;

                    case Routines.CertificateTypes.Premier:
                    case Routines.CertificateTypes.IntegrationPack:
                        SupportArrayVairable = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets all nine flags to one value; a new flag has to be added here for Initialize's reset
        /// to cover it.
        /// </summary>
        private static void SetFeatures(bool value)
        {
            SupportArrayVairable = value;
            AutologinFeature = value;
            CreateExeFeature = value;
            EmailNotificationFeature = value;
            EncryptKeystrokeFeature = value;
            MuliTabFeature = value;
            QueueingFeature = value;
            SecurityFeature = value;
            PropartyUI = value;
        }

    }
}
