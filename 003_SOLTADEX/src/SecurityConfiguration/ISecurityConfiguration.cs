/*
 * Holds security settings: a key path with getter and setter, a log sink setter and a
 * security-logging flag.
 */
using ESBasic.Loggers;
using System.Runtime.CompilerServices;

namespace SecurityConfiguration
{
	internal interface ISecurityConfiguration
	{
		[SpecialName]
		string KeyPath();

		[SpecialName]
		void KeyPath(string p0);

		[SpecialName]
		void LogSink(IAgileLogger p0);

		bool SecurityLogEnabled { get; set; }
	}
}
