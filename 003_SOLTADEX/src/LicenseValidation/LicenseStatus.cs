namespace HUiX7SqxlFXRFxcwiu
{
    internal enum LicenseStatus
    {
        Lj17K4lAZ,
        JSDr4cCcT
    }
}
