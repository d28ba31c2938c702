/*
 * Requests for the "Promotion" server handler that fetch popup notices and news items, each
 * deserialized from an array into a list and passed to the callback.
 */
using System;
using System.Collections.Generic;
using Quaretra.Network;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Storage;
using Client = Quaretra.Network.Client;

using Newtonsoft.Json.Linq;

namespace Quaretra.Network.Command
{
	public class PromotionCommand : ICommand
	{
		public static Client.NetworkHandler getNoticePopupData(Action<Client.NetworkHandler, List<Notice>> callback)
		{
			return client.request((handle) =>
			{
				// The callback is called from both branches: with the parsed list on success, and
				// with null when the call failed or the result was null.
				if (handle.isSucceed && handle.response.result != null)
				{
					List<Notice> Notices = null;

					JArray jres = (JArray)handle.response.result;

					Notices = ((JToken)jres).ToObject<List<Notice>>();

					if (callback != null)
						callback(handle, Notices);
				}
				else
				{
					if (callback != null)
						callback(handle, null);
				}
			}, false, "Promotion", "getNoticePopupData");

		}

		/// <summary>
		/// Same flow as getNoticePopupData, with News items in place of Notice.
		/// </summary>
		public static Client.NetworkHandler getNewsData(Action<Client.NetworkHandler, List<News>> callback)
		{
			return client.request((handle) =>
			{
				if (handle.isSucceed && handle.response.result != null)
				{
					List<News> News = null;

					JArray jres = (JArray)handle.response.result;

					News = ((JToken)jres).ToObject<List<News>>();

					if (callback != null)
						callback(handle, News);
				}
				else
				{
					if (callback != null)
						callback(handle, null);
				}
			}, false, "Promotion", "getNewsData");

		}
	}
}
