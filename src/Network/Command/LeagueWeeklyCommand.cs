/*
 * Requests for the "LeagueWeekly" server handler: one deserializes the weekly league standing, the
 * other fetches the weekly reward and records it in ProvideControl before the callback runs.
 */
using System;
using Quaretra.Network;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Storage;
using Client = Quaretra.Network.Client;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Quaretra.Network.Command
{
	public class LeagueWeeklyCommand : ICommand
	{
		public static Client.NetworkHandler getRank(Action<Client.NetworkHandler, LeagueWeekly> callback)
		{
			return client.request((handle) =>
			{
				LeagueWeekly league = null;

				if (handle.isSucceed && handle.response.result != null)
				{
					JObject jres = (JObject)handle.response.result;

					league = ((JToken)jres).ToObject<LeagueWeekly>();
				}

				if (callback != null)
					callback(handle, league);
			}, false, "LeagueWeekly", "getRank");

		}

		public static Client.NetworkHandler getWeeklyReward(Action<Client.NetworkHandler, LeagueWeeklyReward> callback)
		{
			return client.request((handle) =>
			{
				LeagueWeeklyReward league = null;

				if (handle.isSucceed)
				{
					JObject jres = (JObject)handle.response.result;

					league = ((JToken)jres).ToObject<LeagueWeeklyReward>();

					// Clearing first leaves ProvideControl holding only this reward, added with
					// the argument "all"; the callback then receives the same LeagueWeeklyReward
					// object. The server method called is getReward.
					ProvideControl.Clear();
					ProvideControl.AddRewards(league.reward, "all");
				}

				if (callback != null)
					callback(handle, league);
			}, false, "LeagueWeekly", "getReward");
		}
	}
}
