using System;
using System.Runtime.CompilerServices;
using SOLTADEX;
using Licensing.Core;
using Resources;

namespace DeviceAccess {
  /// <summary>
  /// Grants device access from the installed licence; every licence read goes through the
  /// LicenseValidator instance.
  /// </summary>
  internal class PermissionGate {
    private static bool active;
    /// <summary>
    /// What this machine's licence grants: everything with the privileged licence, else no device.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Authorization ReadFromMachine() => HasPrivilegedLicense() ? GetFullAuthorization() : new Authorization();
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void SetActive(bool value) { active = value; }
    /// <summary>
    /// Returns a new object each call, so a caller changing its flags affects no other caller.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static Authorization GetFullAuthorization() => new Authorization { Camera = true, Microphone = true, RemoteDesktop = true, WhiteBoard = true };
    /// <summary>
    /// True only when the licence code equals one of the two embedded strings read at offsets 0 and
    /// 20.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool HasPrivilegedLicense() => LicenseValidator.GetInstance().LicenseCode == ResourceDecoder.ReadEmbeddedString(0) || LicenseValidator.GetInstance().LicenseCode == ResourceDecoder.ReadEmbeddedString(20); [MethodImpl(MethodImplOptions.NoInlining)]
    internal static void CheckExpiry(bool flag) { if (LicenseValidator.GetInstance().HasExpiry && DateTime.Now > LicenseValidator.GetInstance().ExpiryDate) throw new Exception(ResourceDecoder.ReadEmbeddedString(44)); }
    /// <summary>
    /// Without a licence code the library runs as a trial; only the privileged licence lifts its
    /// limit, and a limited trial keeps a connector for TrialSpanInMinutes.
    /// </summary>
    internal static bool IsTrialVersion => LicenseValidator.GetInstance().LicenseCode == null;
    internal static bool IsTrialLimited() => !HasPrivilegedLicense();
    internal const int TrialSpanInMinutes = 30;
  }
}
