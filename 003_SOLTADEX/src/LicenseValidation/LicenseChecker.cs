/*
 * Runs a delayed, one-off license check on a background delegate and publishes the outcome through
 * the volatile IsAuthorized flag. The flag starts true and stays true for the first 90 seconds
 * after StartVerification(false). Verify then compares ExpiryDate with both local and server time
 * and asks a web service whether to allow the product, falling back to a second address if the
 * first call throws. Only when status equals JSDr4cCcT does it go on to test public key tokens of
 * assemblies or signatures of files. Each failing step clears IsAuthorized and appends a coded
 * message to a log file in the application base directory.
 */
namespace LicenseValidation
{
	using System;
	using System.Net.Sockets;
	using System.Threading;
	using ESBasic;
	using ESBasic.Helpers;
	using HUiX7SqxlFXRFxcwiu;
	using SOLTADEX.Communication.Basic;
	using System.IO;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using ESBasic.Loggers;

	internal class LicenseChecker
	{
	    /// <summary>
	    /// Sole instance, assigned once by the static constructor; the private constructor keeps
	    /// other code from making more.
	    /// </summary>
	    private static LicenseChecker instance;

	    /// <summary>
	    /// Written by the background Verify thread and read by other threads, hence volatile;
	    /// callers see true until a check fails.
	    /// </summary>
	    internal volatile bool IsAuthorized = true;

	    /// <summary>
	    /// Verify runs the public-key step only when this equals JSDr4cCcT, and otherwise returns
	    /// after a successful service query.
	    /// </summary>
	    private LicenseStatus status = LicenseStatus.Lj17K4lAZ;

	    private string publicKeyToken = TextCodec.DecodeText("NQA4ADUAMQBjAGYAZAAzAGIANQA3AGMAZgBmADEAYQA=");

	    /// <summary>
	    /// Sent to the web service as the second argument, and compared in CheckPublicKeyToken to
	    /// choose how widely it searches.
	    /// </summary>
	    internal string ClientName = TextCodec.DecodeText("RgByAGUAZQBVAHMAZQByAA==");

	    internal string LicenseKey = TextCodec.DecodeText("ZAA0ADEAZAA4AGMAZAA5ADgAZgAwAGIAMgA0AGUAOQA4ADAAOQA5ADgAZQBjAGYAOAA0ADIANwBlAA==");
        
        /// <summary>
        /// Sent to the web service as the first argument of the query.
        /// </summary>
        internal string ProductCode = TextCodec.DecodeText("TwBNAEMAUwA=");
 
		/// <summary>
		/// When false, Verify skips both date comparisons and goes straight to the service query.
		/// </summary>
		internal bool ExpiryCheckEnabled = true;
 
		internal DateTime ExpiryDate = DateTime.Parse(TextCodec.DecodeText("MgAwADEANQAtADAAMQAtADAAMQAgADAAMAA6ADAAMAA6ADAAMAA="));
 
		private LicenseChecker()
		{
		}
 
		static LicenseChecker()
		{
		    LicenseChecker.instance = new LicenseChecker();
		}

		internal static LicenseChecker Instance
		{
			get
			{
				return LicenseChecker.instance;
			}
		}

		/// <summary>
		/// With skip true nothing happens. Otherwise Verify runs asynchronously with no callback
		/// and EndInvoke is never called, so its result reaches callers only through IsAuthorized
		/// and the log file.
		/// </summary>
		internal void StartVerification(bool skip)
		{
			if (!skip)
			{
				CbGeneric cbGeneric = new CbGeneric(this.Verify);
				cbGeneric.BeginInvoke(null, null);
			}
		}

		private void Verify()
		{
			// Waits 90000 ms, that is 90 seconds, before any check, so IsAuthorized reads true for
			// at least that long.
			Thread.Sleep(90000);
			// Common prefix for all three log messages; each failure point appends its own code.
			string tips = TextCodec.DecodeText("IABUAGgAaQBzACAAaQBzACAAdQBuAGEAdQB0AGgAbwByAGkAegBlAGQAIAB1AHMAZQByACAAIQAgAHAAbABlAGEAcwBlACAAYwBvAG4AdABhAGMAdAAgAHQAbwAgAHcAdwB3AC4AbwByAGEAeQBjAG4ALgBjAG8AbQAgAC4AIABFAHIAcgBvAHIAIAB0AHkAcABlACAAaQBzACAA");
			if (this.ExpiryCheckEnabled)
			{
				// Both clocks must be on or before ExpiryDate. GetServerTime returns local time on
				// any error, so an unreachable server reduces this to the local check.
				this.IsAuthorized = (DateTime.Now <= this.ExpiryDate && this.GetServerTime() <= this.ExpiryDate);
				if (!this.IsAuthorized)
				{
					this.LogError(tips + TextCodec.DecodeText("RQBDADEAMAAyAA=="));
					return;
				}
			}
			try
			{
				// Any exception here, including a reply that is not a bool, leads to the second
				// address. If that also throws, IsAuthorized keeps the value it held before the
				// query.
				this.IsAuthorized = this.QueryService(TextCodec.DecodeText("aAB0ACZBiOR6NX0RRiB0RVtSAeCvGUxKGWUsZQRVPLM0NI8FLXS8VSLGFsHXSYMOvFOuQL3KcjNuVEgOVOBBLDYFbgM0BSqAKbFzCS9HEQTuXN5CgTT="));
			}
			catch
			{
				try
				{
					this.IsAuthorized = this.QueryService(TextCodec.DecodeText("aAB0AXVHcYG4PH5GJiQ0UWbTybDvWM5JvmOgLDnPKyWwRH5CRhXrHE1DAaRXRPIIrVLoQD2GiyEfMImGQSESGJOPvbV8LVhFPuXoJJ4KBLSrDC5RdXZ="));
				}
				catch
				{
				}
			}
			if (!this.IsAuthorized)
			{
				this.LogError(tips + TextCodec.DecodeText("RQBDADEAMAAzAA=="));
			}
			else
			{
				// The returned value is already true here, so leaving early keeps the product
				// authorized.
				if (this.status != LicenseStatus.JSDr4cCcT)
				{
					return;
				}
				this.IsAuthorized = this.CheckPublicKeyToken(this.publicKeyToken);
				if (!this.IsAuthorized)
				{
					this.LogError(tips + TextCodec.DecodeText("RQBDADEAMAA0AA=="));
				}
			}
		}

		/// <summary>
		/// Two search scopes, chosen by ClientName. On a match, any loaded assembly with the token,
		/// or failing that any file in the base directory with the expected signing certificate, is
		/// enough. Otherwise only the entry assembly is tested.
		/// </summary>
		private bool CheckPublicKeyToken(string ppKey)
		{
			if (this.ClientName == TextCodec.DecodeText(""))
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				Assembly[] array = assemblies;
				for (int i = 0; i < array.Length; i++)
				{
					Assembly assembly = array[i];
					if (this.HasPublicKeyToken(assembly, ppKey))
					{
						bool result = true;
						return result;
					}
				}
				
				// Expected certificate serial number and public key, compared by CheckSignature
				// against the hex strings that X509Certificate2 reports.
				string serialNumber = TextCodec.DecodeText("MgBDAEEAMQA5ADcARABGAEIARQA2ADYANQBCADYAMAAyADIAMwBEAEIAOQBCAEIAQwA2ADgAMAAwADYANAAyAA==");
                string publicKey = TextCodec.DecodeText("MwAwADgAMgAwADEAMABBADAAMgA4ADIAMAAxADAAMQAwADAAQgBBAEEAMQA2ADIAOAAzADQANwAyAEEAQQA1AEIARQAyAEQAMABCADQARAA2ADQAMgBEADIARAA1ADQAMgA5ADcAQwBBAEUANAAyADQANQA2AEYAOABFAEYAMQA1AEYANQA5ADIAQQBFADQANAAyADkAMwBGADcARgA4ADgAMgBDADAARAA0ADcAQQBEAEEANwBDADgAMQBEADEARABEADIANwAwAEQAMgAwADkANAA4AEYAMAA1ADAAQQA4AEYAOABBADEAMwBGAEUARABFADMANwA1ADgAOQBBADQAMQA5ADcAQQA1ADAANgA3ADgAMQAxADYAOQAzADUAQwBCADQANAAyADIAMQAyADYARgAwADQAMwAxADMAMwA2ADgANQA5ADkARQA2ADkARAAyADkAQQBBAEQAQgA4ADQANQAzADQAMABEAEEAOABBADIAMgBEADIAMwAzADUANwAyAEQANwA5AEEAOABBAEQAOQBEAEEAMABGADkAMABCAEQARAA5AEMANgA3ADUAQwAwAEQAMQAxAEIAOAA5ADcARAA3ADgAMQA4ADYAQgAzADAAMgA3ADUARgBDADkANABFADQAQwBDADIAQwAyAEQANQAwADkAQgA2AEMAQgA4AEUAMAA4AEYAMQAwADUARgBBAEMAOQA2ADcAQwAyADkAQwA2ADkANgBCADUANwAxADQANgAwADMAMwBEADcAQwAwADQAMwA2ADMAMwBCAEUAMgAwAEMAQwBDAEEANwBBAEIARQAwADUAMwBFAEQAQQA0AEMARQA1ADgAQQBGAEMANgAxADYANgA5AEUANwA1ADgARAAwADUANgBBAEYAMgAxADQANAAzAEUANQBGADIANwA5ADUARABFADAAQwA2ADkAMwAzADEAQQBBADkANwA1ADYARgAzADEAQQAzADMAMwA1AEYAQwA2AEQAMAAzAEYARABGADIAQQBFADQAQwBDADMAMgA0ADkARgBCADIANgAxADQAMwBFAEQAOQA0ADIAMABFADgANQBBADEAMQBBAEYAOQBCADgAQgA3ADcARQAwADcARAAzADkAQgA4AEUAMABEADUANgBCAEQAQwAwADIAMQBFADAAOAAwADIAQwBFADgAOAA0ADMANQAzADUAMAA2ADYAMgAyADEARAAzADMANAAxADgAOABDADgARgBBAEUAMwAzAEUARQA1ADgAMAAxADYAMABCAEMAOQAwADQAMQAzAEEAMAA4AEMAOABBADMANwA4AEUAMwAzADQAMgAzADEAMABDADgAMQA3ADAARAA2ADEANAAwAEEAMQAzAEEAOAAwADEAMQA0AEMANQAwAEIAMABFAEQANwAxADAAMgAwADMAMAAxADAAMAAwADEA");
				// Lists only the top level of the base directory; subfolders are not searched.
				string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
                string[] array2 = files;
				for (int i = 0; i < array2.Length; i++)
				{
					string file = array2[i];
					// The first file whose certificate matches ends the search with true.
					bool result = this.CheckSignature(file, serialNumber, publicKey);
					if (result)
					{
						return true;
					}
				}
				bool result2 = false;
				return result2;
			}
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			return this.HasPublicKeyToken(entryAssembly, ppKey);
		}

		/// <summary>
		/// Reads the signer certificate embedded in a signed file. Any exception, such as an
		/// unsigned or unreadable file, yields false so the caller moves on to the next file.
		/// </summary>
		private bool CheckSignature(string file, string serialNumber, string publicKey)
		{
			bool result;
			try
			{
				X509Certificate x509Certificate = X509Certificate.CreateFromSignedFile(file);
				if (x509Certificate == null)
				{
					result = false;
				}
				else
				{
					X509Certificate2 x509Certificate2 = new X509Certificate2(x509Certificate);
					// Both values must match with plain string equality, so the expected strings
					// must use the same letter case as these properties.
					result = ((x509Certificate2.SerialNumber == serialNumber) && x509Certificate2.GetPublicKeyString() == publicKey);
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Splits the assembly's display name at commas, trims each part and takes the text after
		/// the prefix held in text2.
		/// </summary>
		private bool HasPublicKeyToken(Assembly assembly, string publicKeyToken)
		{
			string text = null;
			string fullName = assembly.FullName;
			string[] array = fullName.Split(new char[]
			{
				','
			});
			string text2 = TextCodec.DecodeText("");
            string[] array2 = array;
			for (int i = 0; i < array2.Length; i++)
			{
				string text3 = array2[i];
				string text4 = text3.Trim();
				if (text4.StartsWith(text2))
				{
					// Only the first part that starts with the prefix is used.
					text = text4.Substring(text2.Length);
					break;
				}
			}
			// If no part matched, text stays null and the result is false for any non-null token.
			return text == publicKeyToken;
		}

		private void LogError(string message)
		{
			// Opens the log file, writes one timestamped line and disposes the logger, so no file
			// handle stays open between messages.
			FileAgileLogger fileAgileLogger = new FileAgileLogger(AppDomain.CurrentDomain.BaseDirectory + TextCodec.DecodeText("RQBTAEYAXwBBAHUAdABoAG8AcgBpAHoAZQBkAEUAcgByAG8AcgAuAHQAeAB0AA=="));
			fileAgileLogger.LogWithTime(message);
			fileAgileLogger.Dispose();
		}

		/// <summary>
		/// Calls one fixed web method at the given address with ProductCode and ClientName and
		/// casts the reply to bool. Network faults and non-bool replies throw to Verify, which
		/// catches them.
		/// </summary>
		private bool QueryService(string url)
		{
			string website = url;
			string function = TextCodec.DecodeText("QQBsAGwAbwB3AFMAdABhAHIAdABOAGUAdwBJAG4AcwB0AGEAbgBjAGUA");
			object[] args = new object[]
			{
				this.ProductCode,
				this.ClientName
			};
			return (bool)WebServiceHelper.InvokeWebService(website, function, args);
		}

		private DateTime GetServerTime()
		{
			// Local time is the fallback; any failure in the service call leaves this value as the
			// result.
			DateTime result = DateTime.Now;
			try
			{
				string website = TextCodec.DecodeText("aAB0ACZBiOR6NX0RRiB0RVtSAeCvGUxKGWUsZQRVPLM0NI8FLXS8VSLGFsHXSYMOvFOuQL3KcjNuVEgOVOBBLDYFbgM0BSqAKbFzCS9HEQTuXN5CgTT=");
				string function = TextCodec.DecodeText("");
				object[] args = null;
				result = (DateTime)WebServiceHelper.InvokeWebService(website, function, args);
			}
			catch (Exception)
			{
			}
			return result;
		}

		/// <summary>
		/// Accepts every ClientType; the argument is not examined.
		/// </summary>
		internal bool IsClientTypeSupported(ClientType clientType)
		{
			return true;
		}
	}
}
