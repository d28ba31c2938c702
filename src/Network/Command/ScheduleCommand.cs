/*
 * Requests for the "Schedule" server handler: fetching schedule data, claiming a schedule's reward
 * and reporting that a schedule was opened, with the last two identified by a scheduleObjectId.
 */
using System;
using System.Collections.Generic;
using Quaretra.Network;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Client = Quaretra.Network.Client;
using Quaretra.Network.Storage;

using Newtonsoft.Json.Linq;

namespace Quaretra.Network.Command
{
	public class ScheduleCommand : ICommand
	{
		/// <summary>
		/// The schedule data is not parsed here; the callback reads it from the handle.
		/// </summary>
		public static Client.NetworkHandler getScheduleData(Action<Client.NetworkHandler> callback)
		{
			return client.request((handle) =>
			{
				if (callback != null)
					callback(handle);
			}, false, "Schedule", "getScheduleData");

		}

		public static Client.NetworkHandler getScheduleReward(Action<Client.NetworkHandler, List<RecentProvide>> callback, long scheduleObjectId)
		{
			return client.request((handle) =>
			{
				List<RecentProvide> recentProvide = null;

				// The reward arrives as a bare array of RecentProvide; the list stays null on
				// failure or a null result.
				if(handle.isSucceed && handle.response.result != null)
				{
					JArray jres = (JArray)handle.response.result;

					recentProvide = ((JToken)jres).ToObject<List<RecentProvide>>();
				}
				
				if (callback != null)
					callback(handle, recentProvide);
			}, false, "Schedule", "getScheduleReward", scheduleObjectId);

		}
		
		/// <summary>
		/// Sends the schedule ID and forwards the handle unchanged to the callback.
		/// </summary>
		public static Client.NetworkHandler addScheduleOpen(Action<Client.NetworkHandler> callback, long scheduleObjectId)
		{
			return client.request((handle) =>
			{
				if (callback != null)
					callback(handle);
			}, false, "Schedule", "addScheduleOpen", scheduleObjectId);

		}
	}
}
