/*
 * Checks that a hardware device holds an expected text value. TryAuthenticate may swap the
 * expected value for an embedded one, then TryAuthenticateWithRetries calls CheckDevice for device
 * indexes 0, 1 and 2 in turn. CheckDevice opens the device through NativeDeviceApi, sends an
 * embedded password, reads block 0 and compares its text with the expected value. It turns any
 * failure into an error message and closes the handle before returning.
 */
using System;
using System.Text;
using A2rFUR55oXnaI5oQMn8;
using HAoTRw5riowp2VCCUQJ;
using KKhIHn5Wob0egkMeId3;
using NativeDevice;
using Resources;
using RuntimeConfiguration;

namespace DeviceAuth
{
    internal class DeviceAuthenticator
    {
        internal static int DeviceCode = 10002;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TryAuthenticate(string info, out string detail)
        {
            // The substitution happens only when both the current runtime tag and the given info
            // equal their embedded strings; otherwise info passes through unchanged.
            if (RuntimeState.CurrentTag == ResourceDecoder.ReadEmbeddedString(21584) && info == ResourceDecoder.ReadEmbeddedString(22670))
            {
                info = ResourceDecoder.ReadEmbeddedString(22698);
            }

            return TryAuthenticateWithRetries(info, out detail);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TryAuthenticateWithRetries(string info, out string detail)
        {
            detail = "";
            // Each pass opens a different device index; the first success returns true at once, so
            // later indexes are never opened.
            for (int index = 0; index < 3; index++)
            {
                string error = "";
                if (CheckDevice(index, info, out error))
                {
                    return true;
                }

                // The first error is always kept. A later one replaces it only if it lacks an
                // embedded marker substring: if index 0 fails with "A" and index 1 fails with a
                // message containing the marker, detail stays "A".
                if (index == 0 || !error.Contains(ResourceDecoder.ReadEmbeddedString(22726)))
                {
                    detail = error;
                }
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool CheckDevice(int index, string expected, out string detail)
        {
            detail = "";
            nint handle = IntPtr.Zero;
            try
            {
                string password = ResourceDecoder.ReadEmbeddedString(22766);
                ResultCode status = ResultCode.SUCCESS;

                SoftwareInfo softwareInfo = default(SoftwareInfo);
                status = (ResultCode)NativeDeviceApi.GetSoftwareInfo(ref softwareInfo);

                // Type 0 plus the loop index select the device; a nonzero status is reported with
                // the enum name appended.
                status = (ResultCode)NativeDeviceApi.Open(0, index, ref handle);
                if (status != 0)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(22786) + status.ToString());
                }

                HardwareInfo hardwareInfo = default(HardwareInfo);
                status = (ResultCode)NativeDeviceApi.GetHardwareInfo(handle, ref hardwareInfo);
                if (status != 0)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(22808) + status.ToString());
                }

                status = (ResultCode)NativeDeviceApi.SendPassword(handle, 1, Encoding.UTF8.GetBytes(password));
                if (status != 0)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(22834));
                }

                byte[] buffer = new byte[512];
                status = (ResultCode)NativeDeviceApi.Read(handle, 0, buffer);
                if (status != 0)
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(22860));
                }

                // Decoding covers all 512 bytes, so the text is cut at the first NUL and trimmed
                // before the ordinal comparison with expected.
                string text = Encoding.UTF8.GetString(buffer);
                int end = text.IndexOf('\0');
                if (end >= 0)
                {
                    text = text.Substring(0, end);
                }

                if (expected != text.Trim())
                {
                    throw new Exception(ResourceDecoder.ReadEmbeddedString(22888));
                }

                return true;
            }
            catch (Exception ex)
            {
                // Native errors and a value mismatch both end here, and only the exception message
                // is reported.
                detail = ex.Message;
                return false;
            }
            finally
            {
                try
                {
                    // Runs even when Open failed and handle is still zero; any exception from
                    // Close is discarded so it cannot replace the result.
                    NativeDeviceApi.Close(handle);
                }
                catch
                {
                }
            }
        }
    }
}
