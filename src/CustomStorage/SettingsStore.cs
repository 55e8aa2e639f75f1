using System.Collections;
using System.IO;
using IntelliLock.Licensing;

namespace CustomStorage
{
    /// <summary>
    /// The licence store: the licence file, its status, its attributes and the evaluation
    /// counters. No licence can be verified here, so the attributes stay empty and the status
    /// never becomes Licensed.
    /// </summary>
    internal class SettingsStore
    {
        private static readonly SettingsStore instance = new SettingsStore();

        private readonly SortedList attributes = new SortedList();

        private LicenseStatus status = LicenseStatus.NotChecked;

        private LicenseLocation location = LicenseLocation.HDD;

        private string licenseFile = string.Empty;

        private int daysUsed;

        private int runs;

        internal LicenseStatus Status
        {
            get { return status; }
        }

        internal static SettingsStore eZfxpXwHd()
        {
            return instance;
        }

        internal SortedList elbt4oj8BM()
        {
            return attributes;
        }

        /// <summary>
        /// Takes a licence file to check. Its signature cannot be verified, so a missing file
        /// gives LicenseFileNotFound and any other gives InvalidSignature.
        /// </summary>
        internal static void eAT0PyfJG(string file)
        {
            instance.e1to8IrLL(file);
            instance.status = File.Exists(file) ? LicenseStatus.InvalidSignature : LicenseStatus.LicenseFileNotFound;
        }

        internal void ejMgmFBR0(LicenseStatus newStatus)
        {
            status = newStatus;
        }

        internal LicenseLocation ewCr2j0sU()
        {
            return location;
        }

        internal string ebqtnqddA()
        {
            return licenseFile;
        }

        /// <summary>
        /// Keeps the file as the licence, on disk.
        /// </summary>
        internal void e1to8IrLL(string file)
        {
            licenseFile = file;
            location = LicenseLocation.HDD;
        }

        /// <summary>
        /// Keeps the file as the licence, in an external assembly.
        /// </summary>
        internal void eBOS05gVb(string file)
        {
            licenseFile = file;
            location = LicenseLocation.ExternalAssembly;
        }

        internal void epAbloNC1(int days)
        {
            daysUsed = days;
        }

        internal void efZKIvjf3(int count)
        {
            runs = count;
        }
    }
}
