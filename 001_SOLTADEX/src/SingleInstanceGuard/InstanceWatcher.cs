/*
 * Runs a background check that decides whether the application may start and publishes the verdict
 * in IsStartAllowed. Start spawns a thread that first waits startDelaySeconds, which Stop can cut
 * short, then optionally rejects by version and asks a remote server, trying a second address if
 * the first throws. In Licensed mode it also requires a matching public key token, or a signed
 * file in the base directory whose certificate matches. Each rejection is logged with a shared
 * prefix.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ESBasic.Helpers;
using ESBasic.Loggers;
using Launching;

namespace SingleInstanceGuard
{
	internal class InstanceWatcher
	{
		/// <summary>
		/// Written only by the worker thread; volatile so other threads read the latest verdict.
		/// </summary>
		internal volatile bool IsStartAllowed;
		private Thread workerThread;
		private static InstanceWatcher instance;
		private LaunchMode launchMode;
		private string expectedPublicKeyToken;
		internal string instanceKey;
		internal string customData;
		private bool checkVersion;
		internal string minimumVersion;
		private IAgileLogger logger;
		private volatile bool stopRequested;
		private int startDelaySeconds;

		internal static InstanceWatcher GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Resetting stopRequested lets a watcher stopped earlier run again; with skip true no
		/// thread starts and IsStartAllowed keeps its current value.
		/// </summary>
		internal void Start(bool skip, IAgileLogger agileLogger)
		{
			if (skip)
			{
				return;
			}
			stopRequested = false;
			logger = agileLogger;
			workerThread = new Thread(Run);
			workerThread.Start();
		}

		/// <summary>
		/// Checked only during the delay loop; once the checks begin they run to the end.
		/// </summary>
		public void Stop()
		{
			stopRequested = true;
		}

		private void Run(object state)
		{
			// Sleeping in one-second steps means Stop is noticed within about a second; a delay of
			// 5 gives at most five sleeps.
			for (int i = 0; i < startDelaySeconds; i++)
			{
				Thread.Sleep(1000);
				if (stopRequested)
				{
					return;
				}
			}
			string logPrefix = Resources.ResourceDecoder.ReadEmbeddedString(19346);
			if (checkVersion)
			{
				// Start is allowed only when MachineHelper.IsGreater returns false for
				// minimumVersion.
				IsStartAllowed = !MachineHelper.IsGreater(minimumVersion);
				if (!IsStartAllowed)
				{
					logger.LogWithTime(logPrefix + Resources.ResourceDecoder.ReadEmbeddedString(19506));
					return;
				}
			}
			try
			{
				IsStartAllowed = AllowStartNewInstance(Resources.ResourceDecoder.ReadEmbeddedString(19520));
			}
			catch
			{
				// If both queries throw, IsStartAllowed keeps its earlier value: true after a
				// passed version check, otherwise false.
				try
				{
					IsStartAllowed = AllowStartNewInstance(Resources.ResourceDecoder.ReadEmbeddedString(19610));
				}
				catch
				{
				}
			}
			if (!IsStartAllowed)
			{
				logger.LogWithTime(logPrefix + Resources.ResourceDecoder.ReadEmbeddedString(19698));
				return;
			}
			// For other modes the server's answer is final.
			if (launchMode != LaunchMode.Licensed)
			{
				return;
			}
			IsStartAllowed = IsAuthorized(expectedPublicKeyToken);
			if (!IsStartAllowed)
			{
				logger.LogWithTime(logPrefix + Resources.ResourceDecoder.ReadEmbeddedString(19712));
			}
		}

		private bool IsAuthorized(string publicKeyToken)
		{
			// With this particular instanceKey, any loaded assembly or signed file in the base
			// directory can authorize; otherwise only the entry assembly's token counts.
			if (instanceKey == Resources.ResourceDecoder.ReadEmbeddedString(19726))
			{
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				for (int i = 0; i < assemblies.Length; i++)
				{
					if (HasPublicKeyToken(assemblies[i], publicKeyToken))
					{
						return true;
					}
				}
				string serialNumber = Resources.ResourceDecoder.ReadEmbeddedString(19742);
				string publicKey = Resources.ResourceDecoder.ReadEmbeddedString(19810);
				string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory);
				for (int i = 0; i < files.Length; i++)
				{
					if (IsSignedFileValid(files[i], serialNumber, publicKey))
					{
						return true;
					}
				}
				return false;
			}
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			return HasPublicKeyToken(entryAssembly, publicKeyToken);
		}

		/// <summary>
		/// Any exception counts as invalid, so unsigned or unreadable files are simply passed over.
		/// </summary>
		private bool IsSignedFileValid(string filePath, string serialNumber, string publicKey)
		{
			bool result;
			try
			{
				X509Certificate certificate = X509Certificate.CreateFromSignedFile(filePath);
				if (certificate == null)
				{
					return false;
				}
				X509Certificate2 certificate2 = new X509Certificate2(certificate);
				if (certificate2.SerialNumber == serialNumber)
				{
					result = certificate2.GetPublicKeyString() == publicKey;
				}
				else
				{
					result = false;
				}
			}
			catch (Exception)
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Takes the text after the embedded prefix from the first comma-separated part of FullName
		/// that starts with it; with no such part the token stays null and matches only a null
		/// expected token.
		/// </summary>
		private bool HasPublicKeyToken(Assembly assembly, string publicKeyToken)
		{
			string token = null;
			string[] parts = assembly.FullName.Split(',', StringSplitOptions.None);
			string prefix = Resources.ResourceDecoder.ReadEmbeddedString(20894);
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				if (part.StartsWith(prefix))
				{
					token = part.Substring(prefix.Length);
					break;
				}
			}
			return token == publicKeyToken;
		}

		/// <summary>
		/// A reply that is not a bool makes the cast throw, which Run handles like a failed query.
		/// </summary>
		private bool AllowStartNewInstance(string wsAddr)
		{
			return (bool)RemoteQueries.ServerQueryClient.QueryServer(wsAddr, Resources.ResourceDecoder.ReadEmbeddedString(20928), new object[]
			{
				RuntimeConfiguration.RuntimeState.CurrentTag,
				instanceKey
			});
		}

		private DateTime GetTime()
		{
			DateTime time = DateTime.Now;
			try
			{
				// Keeps local time if the server query throws.
				time = (DateTime)RemoteQueries.ServerQueryClient.QueryServer(Resources.ResourceDecoder.ReadEmbeddedString(19520), Resources.ResourceDecoder.ReadEmbeddedString(20974), null);
			}
			catch (Exception)
			{
			}
			return time;
		}

		static InstanceWatcher()
		{
			instance = new InstanceWatcher();
		}
	}
}
