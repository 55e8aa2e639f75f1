/*
 * Builds license information from key/value settings. CreateProvider maps a security type to a
 * provider; only AAIntelliLock yields one, SettingsLicenseProvider, and any other value gets null.
 * That provider copies the collection returned by
 * CustomStorage.SettingsStore.eZfxpXwHd().elbt4oj8BM() into a string dictionary, parses known keys
 * into typed values and packs them into a read-only LicenseInfo. GetLicense(String) first passes
 * its argument to CustomStorage.SettingsStore.eAT0PyfJG, then reads the settings the same way.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Management;
using System.ComponentModel;
using Automation.Common;

namespace LicenseLoader
{
    internal abstract class LicenseProviderBase
    {
        //Returns the Main License of the Assembly
        public abstract LicenseData.LicenseInfo GetLicense();

        //Returns the License for the Child-Control in a Complex Component.
        public abstract LicenseData.LicenseInfo GetLicense(String p0);

        //Factory methods
        public static LicenseProviderBase CreateProvider(Automation.Common.Security.AASecurityType e)
        {
            switch (e)
            {
                case Automation.Common.Security.AASecurityType.AAIntelliLock:
                    return new LicensingImplementation.SettingsLicenseProvider();
            }
            return null;
        }
    }
}

namespace LicensingImplementation
{
    internal class SettingsLicenseProvider : LicenseLoader.LicenseProviderBase
    {
        public override LicenseData.LicenseInfo GetLicense()
        {
            // Defaults kept when a key is absent or parsing stops early: hardware lock on, not a
            // trial, a counter of one, an empty serial number, license enabled, optional supports
            // off, and the configured default certificate and product types.
            bool isHardwareLock = true, isTrialVersion = false;
            int counter = 1;
            string path = "";
            Automation.Common.Routines.CertificateTypes ctype = EnvironmentVariables.DefaultCertificateType;
            Automation.Common.Routines.ProductTypes ptype = EnvironmentVariables.DefaultProductType;
            Automation.Common.Routines.PlayerTypes playertye = Routines.PlayerTypes.NONE;
            bool arrayVariableSupport = false;
            bool license = true;
            bool namedPipeSupport = false;
            bool opcSupport = false;

            // Add throws on a duplicate key, and this loop runs outside the try below, so such an
            // exception reaches the caller.
            Dictionary<String, String> myCollection = new Dictionary<String, String>();

            // The collection is fetched again for Count and for each GetKey and GetByIndex call.
            for (int index = 0; index < CustomStorage.SettingsStore.eZfxpXwHd().elbt4oj8BM().Count; index++)
            {
                String key = CustomStorage.SettingsStore.eZfxpXwHd().elbt4oj8BM().GetKey(index).ToString();
                String value = CustomStorage.SettingsStore.eZfxpXwHd().elbt4oj8BM().GetByIndex(index).ToString();
                myCollection.Add(key, value);
            }

            try
            {
                // CertificateType and ProductType have to be present and parse as enum names or
                // numbers; otherwise the catch skips every later key. Example: a store with
                // ProductType and IsTrialVersion "True" but no CertificateType yields all
                // defaults, isTrialVersion false included.
                ctype = (Routines.CertificateTypes)Enum.Parse(typeof(Routines.CertificateTypes), myCollection["CertificateType"]);
                ptype = (Routines.ProductTypes)Enum.Parse(typeof(Routines.ProductTypes), myCollection["ProductType"]);

                if (myCollection.ContainsKey("PlayerType"))
                    playertye = (Routines.PlayerTypes)Enum.Parse(typeof(Routines.PlayerTypes), myCollection["PlayerType"]);
                else
                    playertye = Routines.PlayerTypes.NONE;
                
                // Keys are parsed in order, so a bad value such as "yes" for Convert.ToBoolean
                // stops at that key, keeping values parsed before it and leaving later ones at
                // their defaults.
                if (myCollection.ContainsKey("IsTrialVersion"))
                    isTrialVersion = Convert.ToBoolean(myCollection["IsTrialVersion"]);
                if (myCollection.ContainsKey("IsHardwareLock"))
                    isHardwareLock = Convert.ToBoolean(myCollection["IsHardwareLock"]);
                if (myCollection.ContainsKey("TrialPeriodInDays"))
                    counter = Convert.ToInt32(myCollection["TrialPeriodInDays"]);
                // The SerialNumber setting is held in path and passed on as the serialNumber
                // argument.
                if (myCollection.ContainsKey("SerialNumber"))
                    path = myCollection["SerialNumber"];
                if (myCollection.ContainsKey("ArrayVariableSupport"))
                    arrayVariableSupport = Convert.ToBoolean(myCollection["ArrayVariableSupport"]);
                if (myCollection.ContainsKey("License"))
                    license = Convert.ToBoolean(myCollection["License"]);
                if (myCollection.ContainsKey("NamedPipeSupport"))
                    namedPipeSupport = Convert.ToBoolean(myCollection["NamedPipeSupport"]);
                if (myCollection.ContainsKey("OPCSupport"))
                    opcSupport = Convert.ToBoolean(myCollection["OPCSupport"]);
            }
            catch (Exception)
            {
            }
            // Arguments go by position: isHardwareLock becomes isLocked, counter becomes
            // daysRemaining and license becomes isEnabled.
            return new LicenseData.LicenseInfo(isHardwareLock, isTrialVersion, ctype, ptype, playertye, counter, path, arrayVariableSupport, license, namedPipeSupport, opcSupport);
        }

        public override LicenseData.LicenseInfo GetLicense(String s)
        {
            // The argument reaches the result only through this call; the settings are then read
            // exactly as in the parameterless overload.
            CustomStorage.SettingsStore.eAT0PyfJG(s);
            return GetLicense();
        }
    }
}

namespace LicenseData
{
    /// <summary>
    /// Read-only snapshot of a license, filled once by the constructor.
    /// </summary>
    internal class LicenseInfo
    {
        //Parameters used when Setting the license
        public readonly bool IsEnabled;
        public readonly bool IsTrial;
        public readonly int LicenseCount;
        public readonly String SerialNumber;
        public readonly bool IsLocked;
        public readonly bool IsRenewable;
        public readonly int DaysRemaining;
        public readonly DateTime ExpirationDate;
        public readonly Automation.Common.Routines.CertificateTypes CertificateType;
        public readonly Automation.Common.Routines.ProductTypes ProductType;
        public readonly Automation.Common.Routines.PlayerTypes PlayerType;

        public readonly bool AllowAutologin;
        public readonly bool AllowEmailNotification;
        public readonly bool AllowKeystrokeEncryption;
        public readonly bool AllowMultiTab;
        public readonly bool AllowQueueing;
        public readonly bool AllowArrayVariable;
        public readonly bool AllowNamedPipe;
        public readonly bool AllowOPC;

        /// <summary>
        /// Sets eleven of the nineteen fields; LicenseCount, IsRenewable, ExpirationDate,
        /// AllowAutologin, AllowEmailNotification, AllowKeystrokeEncryption, AllowMultiTab and
        /// AllowQueueing are readonly and stay at their default values.
        /// </summary>
        public LicenseInfo(bool isLocked, bool isTrial, Automation.Common.Routines.CertificateTypes certificateType, Automation.Common.Routines.ProductTypes productType, Automation.Common.Routines.PlayerTypes playerType, int daysRemaining, String serialNumber, bool allowArrayVariable, bool isEnabled, bool allowNamedPipe, bool allowOPC)
        {
            IsLocked = isLocked;
            IsTrial = isTrial;
            CertificateType = certificateType;
            ProductType = productType;
            PlayerType = playerType;
            DaysRemaining = daysRemaining;
            SerialNumber = serialNumber;
            AllowArrayVariable = allowArrayVariable;
            IsEnabled = isEnabled;
            AllowNamedPipe = allowNamedPipe;
            AllowOPC = allowOPC;
        }
    }
}
