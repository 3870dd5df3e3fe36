/*
 * Checks that a USB device holding an expected string is attached, trying device indices 0, 1 and
 * 2 in turn. VerifyOnce picks one of two native paths by a config flag. Each path opens the
 * device, presents a PIN from resource strings, reads a data block, cuts it at the first zero
 * byte, trims it and compares it with the expected string. The comm path caches the device count
 * after a success and short-circuits later calls on it.
 */
using System;
using System.Text;
using App.Localization;

namespace DeviceAccess
{
	internal class DeviceVerifier
	{
		internal static bool VerifyDevice(string k, out string msg)
		{
			// Only when both the process mode and k equal particular resource strings is k
			// replaced by a third resource string before checking.
			bool flag = global::Environment.ProcessInfo.Mode == ResourceStringLoader.LoadResourceString(44164) && k == ResourceStringLoader.LoadResourceString(44222);
			if (flag)
			{
				k = ResourceStringLoader.LoadResourceString(44250);
			}
			return VerifyWithRetries(k, out msg);
		}

		/// <summary>
		/// The loop index i is passed on as the device index, so each try targets a different
		/// device rather than repeating one. Each failure appends a resource-string separator plus
		/// that try's message, so three failures yield sep+m0+sep+m1+sep+m2 and false.
		/// </summary>
		internal static bool VerifyWithRetries(string k, out string msg)
		{
			msg = "";
			string text = "";
			for (int i = 0; i < 3; i++)
			{
				bool flag = VerifyOnce(i, k, out text);
				bool flag2 = flag;
				if (flag2)
				{
					msg = "";
					return true;
				}
				msg = msg + ResourceStringLoader.LoadResourceString(44278) + text;
			}
			return false;
		}

		private static bool VerifyOnce(int num, string a0, out string msg)
		{
			bool flag = Config.Flags2.UseCommLibrary;
			bool flag2 = flag;
			bool result;
			if (flag2)
			{
				result = VerifyWithCommApi(num, a0, out msg);
			}
			else
			{
				result = VerifyWithDeviceApi(num, a0, out msg);
			}
			return result;
		}

		/// <summary>
		/// Each failure is thrown, and the catch copies the exception's message to msg.
		/// </summary>
		private static bool VerifyWithDeviceApi(int num, string k, out string msg)
		{
			msg = "";
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				string cacheKey = ResourceStringLoader.LoadResourceString(44288);
				NativeTypes.NativeStatus status = NativeTypes.NativeStatus.SUCCESS;
				NativeStructs.SessionContext sessionContext = default(NativeStructs.SessionContext);

				//选取USB设备,打开
				status = (NativeTypes.NativeStatus)Native2.DeviceApi.Initialize(ref sessionContext);
				status = (NativeTypes.NativeStatus)Native2.DeviceApi.Open(0, num, ref intPtr);
				// A device reported as already opened counts as verified without reading its data,
				// and the finally block still calls Close.
				bool flag = status == NativeTypes.NativeStatus.ALREADY_OPENED;
				if (flag)
				{
					return true;
				}
				bool flag2 = (uint)status != 0U;
				if (flag2)
				{
					throw new Exception(ResourceStringLoader.LoadResourceString(44308) + status.ToString());
				}
				Structures.DeviceHandleInfo deviceHandleInfo = default(Structures.DeviceHandleInfo);
				status = (NativeTypes.NativeStatus)Native2.DeviceApi.GetDeviceInfo(intPtr, ref deviceHandleInfo);
				bool flag3 = (uint)status != 0U;
				if (flag3)
				{
					throw new Exception(ResourceStringLoader.LoadResourceString(44330) + status.ToString());
				}
				// The PIN bytes are UTF-8 here but ASCII in the comm path.
				status = (NativeTypes.NativeStatus)Native2.DeviceApi.VerifyPin(intPtr, 1, Encoding.UTF8.GetBytes(cacheKey));
				bool flag4 = (uint)status != 0U;
				if (flag4)
				{
					throw new Exception(ResourceStringLoader.LoadResourceString(44356));
				}
				byte[] array = new byte[512];
				status = (NativeTypes.NativeStatus)Native2.DeviceApi.ReadData(intPtr, 0, array);
				bool flag5 = (uint)status != 0U;
				if (flag5)
				{
					throw new Exception(ResourceStringLoader.LoadResourceString(44382));
				}
				string @string = Encoding.UTF8.GetString(array);
				// With no zero byte in the buffer, IndexOf returns -1 and Substring throws, which
				// the catch reports as a failed try.
				int num2 = @string.IndexOf('\0');
				@string = @string.Substring(0, num2);
				bool flag6 = !(k == @string.Trim());
				if (flag6)
				{
					throw new Exception(ResourceStringLoader.LoadResourceString(44410));
				}
				return true;
			}
			catch (Exception ex)
			{
				msg = ex.Message;
				return false;
			}
			finally
			{
				// Close errors are swallowed so they cannot change the result or msg.
				try
				{
					Native2.DeviceApi.Close(intPtr);
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Failures return early with a resource message, most of them with the library status code
		/// appended, instead of throwing.
		/// </summary>
		private static bool VerifyWithCommApi(int num, string k, out string msg)
		{
			msg = "";
			IntPtr intPtr = IntPtr.Zero;
			try
			{
				string cacheKey = ResourceStringLoader.LoadResourceString(44288);
				uint num2 = 32U;
				SOLTADEX.Communication.Basic.MW_DEVICE_INFO_CTX[] array = new SOLTADEX.Communication.Basic.MW_DEVICE_INFO_CTX[num2];
				uint num3 = 0U;
				uint num4 = CommLibrary.CommApi.EnumDevices(array, num2, ref num3);
				bool flag = num4 > 0U;
				if (flag)
				{
					msg = ResourceStringLoader.LoadResourceString(44436) + num4.ToString();
					return false;
				}
				bool flag2 = num3 == 0U;
				if (flag2)
				{
					msg = ResourceStringLoader.LoadResourceString(44456);
					return false;
				}
				// For example, with two devices found, index 2 fails here while indices 0 and 1
				// continue.
				bool flag3 = (long)num >= (long)num3;
				if (flag3)
				{
					msg = string.Format(ResourceStringLoader.LoadResourceString(44476), num);
					return false;
				}
				// After a success, verifiedDeviceCount holds the device count seen then. Later
				// calls pass without opening anything unless fewer devices are now found: with 2
				// stored, finding 1 fails and finding 3 passes.
				bool flag4 = DeviceVerifier.verifiedDeviceCount > 0;
				if (flag4)
				{
					bool flag5 = (long)num3 < (long)DeviceVerifier.verifiedDeviceCount;
					if (flag5)
					{
						msg = ResourceStringLoader.LoadResourceString(44526);
						return false;
					}
					return true;
				}
				//选取USB设备,打开
				num4 = CommLibrary.CommApi.OpenDevice(ref array[num], 1U, ref intPtr);
				bool flag6 = num4 > 0U;
				if (flag6)
				{
					msg = ResourceStringLoader.LoadResourceString(44544) + num4.ToString();
					return false;
				}
				num4 = CommLibrary.CommApi.VerifyPin(intPtr, 1, Encoding.ASCII.GetBytes(cacheKey));
				bool flag7 = num4 > 0U;
				if (flag7)
				{
					msg = ResourceStringLoader.LoadResourceString(44564) + num4.ToString();
					return false;
				}
				string property = ResourceStringLoader.LoadResourceString(44588);
				byte[] array2 = new byte[128];
				num4 = CommLibrary.CommApi.ReadData(intPtr, property, 0U, (uint)array2.Length, array2);
				bool flag8 = num4 > 0U;
				if (flag8)
				{
					msg = ResourceStringLoader.LoadResourceString(44612) + num4.ToString();
					return false;
				}
				string @string = Encoding.UTF8.GetString(array2);
				int num5 = @string.IndexOf('\0');
				bool flag9 = num5 > 0;
				if (flag9)
				{
					@string = @string.Substring(0, num5);
				}
				bool flag10 = !(k == @string.Trim());
				if (flag10)
				{
					msg = ResourceStringLoader.LoadResourceString(44632);
					return false;
				}
				// Set only after a full match. Zero devices already returned earlier, so the
				// stored value is at least 1, which enables the shortcut above.
				DeviceVerifier.verifiedDeviceCount = (int)num3;
				return true;
			}
			catch (Exception ex)
			{
				msg = ex.Message;
				return false;
			}
			finally
			{
				try
				{
					CommLibrary.CommApi.CloseDevice(intPtr);
				}
				catch
				{
				}
			}
		}

		public DeviceVerifier()
		{
		}

		internal static int StatusCode = 10002;

		/// <summary>
		/// Holds -1 until the comm path first succeeds.
		/// </summary>
		private static int verifiedDeviceCount = -1;

		internal static bool CheckTrue()
		{
			return true;
		}

		internal static bool CheckFalse()
		{
			return false;
		}
	}
}
