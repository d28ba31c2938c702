/*
 * Requests for the "Platform" server handler that return a server timestamp or the client's IP as
 * reported by the server, with default values when the call fails.
 */
using System;
using Quaretra.Network;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Client = Quaretra.Network.Client;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Quaretra.Network.Command
{
	public class PlatformCommand : ICommand
	{
		public static Client.NetworkHandler getTimestamp(Action<Client.NetworkHandler, long> callback, bool isIgnoreAsset = false)
		{
			return client.request((handle) =>
			{
				// Stays 0 on failure, so callers must check handle.isSucceed to tell a failed call
				// from a zero timestamp.
				long timestamp = 0;

				if (handle.isSucceed)
				{
					timestamp = (long)handle.response.result;
				}

				if (callback != null)
					callback(handle, timestamp);
			}, isIgnoreAsset, "Platform", "getTimestamp");
		}

		public static Client.NetworkHandler getClientIP(Action<Client.NetworkHandler, string> callback)
		{
			return client.request((handle) =>
			{
				// Stays empty on failure; this request passes true for the flag that getTimestamp
				// exposes as isIgnoreAsset.
				string clientIP = string.Empty;

				if (handle.isSucceed)
				{
					clientIP = (string)handle.response.result;
				}

				if (callback != null)
					callback(handle, clientIP);
			}, true, "Platform", "getClientIP");
		}

	}
}
