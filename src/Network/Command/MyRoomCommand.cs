/*
 * Requests for the "MyRoom" server handler; the statistics and achievements calls hand the raw
 * handle to the callback, while rewardAchievement extracts a typed reward list from the result.
 */
using System;
using System.Collections.Generic;
using Quaretra.Network;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Client = Quaretra.Network.Client;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Quaretra.Network.Command
{
	public class MyRoomCommand : ICommand
	{
		public static Client.NetworkHandler getStatistics(Action<Client.NetworkHandler> callback, long userObjectId)
		{
			return client.request((handle) =>
			{
				if (callback != null)
					callback(handle);
			}, false, "MyRoom", "getStatistics", userObjectId);
		}

		public static Client.NetworkHandler getAchievements(Action<Client.NetworkHandler> callback)
		{
			return client.request((handle) =>
			{
				if (callback != null)
					callback(handle);
			}, false, "MyRoom", "getAchievements");
		}

		public static Client.NetworkHandler rewardAchievement(Action<Client.NetworkHandler, List<RecentProvide>> callback, long achievementCode)
		{
			return client.request((handle) =>
			{
				List<RecentProvide> recentProvide = null;

				if (handle.isSucceed && handle.response.result != null)
				{
					JObject jres = (JObject)handle.response.result;

					// Unlike the other reward calls, the result here is an object and the
					// RecentProvide list sits under its reward property; on failure or a null
					// result the callback gets null.
					recentProvide = jres["reward"].ToObject<List<RecentProvide>>();
				}

				if (callback != null)
					callback(handle, recentProvide);
			}, false, "MyRoom", "rewardAchievement", achievementCode);

		}
	}
}
