// Stand-in for the licence status and location types of the outside licensing library, which no
// package registry serves. Only the members that the licence code uses.
namespace IntelliLock.Licensing
{
    internal enum LicenseStatus
    {
        NotChecked,
        Licensed,
        EvaluationMode,
        EvaluationExpired,
        LicenseFileNotFound,
        InvalidSignature
    }

    internal enum LicenseLocation
    {
        HDD,
        ExternalAssembly
    }
}
