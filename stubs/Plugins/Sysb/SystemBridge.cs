// Stand-in for the maker's native store of hidden strings (Sysb.SystemBridge). It holds none: the
// string for an id is the value of this machine's setting SYSB_STRING_<id> (an environment
// variable set by the host, the server stand-in and the tests), and a missing setting is an error.
using System;

namespace Sysb
{
	public static class SystemBridge
	{
		/** Copies the string for id into a buffer of length characters. */
		public static string CopyStringManaged(int id, int length)
		{
			string name = "SYSB_STRING_" + id;
			string value = Environment.GetEnvironmentVariable(name);
			if (string.IsNullOrEmpty(value)) {
				throw new InvalidOperationException("Sysb.SystemBridge: the setting " + name + " is not set");
			}
			return (value.Length > length) ? value.Substring(0, length) : value;
		}
	}
}
