/*
 * Requests for the "PostBox" server handler covering the mailbox: listing messages, claiming
 * attachments one at a time, all at once or with a chosen card, and deleting. getMessageList puts
 * the messages into a Storage keyed by objectID instead of returning them. The attachment calls
 * return the granted items as a RecentProvide list, which is null when the call fails or returns
 * no result.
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

	public class PostBoxCommand : ICommand
	{
		/// <summary>
		/// Static, so one value is shared by every caller in the process.
		/// </summary>
		public static bool isInventoryFull = false;

		/// <summary>
		/// Static as well; one value is shared by every caller in the process.
		/// </summary>
		public static bool isNewMessage = false;

        /// <summary>
        /// Only forwards the handle; the callback reads any notice data from it.
        /// </summary>
        public static Client.NetworkHandler pullNoticeMessage(Action<Client.NetworkHandler> callback)
		{
            // pullNoticeMessage
			return client.request((handle) =>
			{
                if (callback != null)
                    callback(handle);

			}, false, "PostBox", "pullNoticeMessage");

		}

		public static Client.NetworkHandler getMessageList(Action<Client.NetworkHandler> callback)
		{
			return client.request((handle) =>
			{
				if (handle.isSucceed && handle.response.result != null)
				{
					JArray jres = (JArray)handle.response.result;

					// The messages are stored under the name Storage, keyed by objectID, so a
					// later lookup by message ID finds them; the callback receives only the
					// handle.
					Storage<long, Message>.Open(((JToken)jres).ToObject<Message[]>(), (v) => v.objectID, "Storage"); //배열 뽑아내기
				}

				if (callback != null)
					callback(handle);
			}, false, "PostBox", "getMessageList");
		}

		public static Client.NetworkHandler takeAttachment(Action<Client.NetworkHandler, List<RecentProvide>> callback, long messageObjectID)
		{
			return client.request((handle) =>
			{
				List<RecentProvide> recentProvide = null;

				if (handle.isSucceed && handle.response.result != null)
				{
					JArray jres = (JArray)handle.response.result;

					recentProvide = ((JToken)jres).ToObject<List<RecentProvide>>();
				}

				if (callback != null)
					callback(handle, recentProvide);
			}, false, "PostBox", "takeAttachment", messageObjectID);	
		}

		public static Client.NetworkHandler takeAttachmentAll(Action<Client.NetworkHandler, List<RecentProvide>> callback)
		{
			return client.request((handle) =>
			{
				List<RecentProvide> recentProvide = null;

				if (handle.isSucceed && handle.response.result != null)
				{
					JArray jres = (JArray)handle.response.result;

					recentProvide = ((JToken)jres).ToObject<List<RecentProvide>>();
				}

				if (callback != null)
					callback(handle, recentProvide);
			}, false, "PostBox", "takeAttachmentAll");
		}

		/// <summary>
		/// Sends the message ID and the chosen cardCode; the reply has the same RecentProvide array
		/// shape as takeAttachment.
		/// </summary>
		public static Client.NetworkHandler takeAttachmentSelectItem(Action<Client.NetworkHandler, List<RecentProvide>> callback, long messageID, short cardCode)
		{
			return client.request((handle) =>
			{
				List<RecentProvide> recentProvide = null;

				if (handle.isSucceed && handle.response.result != null)
				{
					JArray jres = (JArray)handle.response.result;

					recentProvide = ((JToken)jres).ToObject<List<RecentProvide>>();
				}

				if (callback != null)
					callback(handle, recentProvide);
			}, false, "PostBox", "takeAttachmentSelectItem", messageID, cardCode);
		}

		/// <summary>
		/// Only the handle reaches the callback; the Storage filled by getMessageList is not
		/// touched here, so callers must refresh it themselves.
		/// </summary>
		public static Client.NetworkHandler delete(Action<Client.NetworkHandler> callback, long messageObjectID)
		{
			return client.request((handle) =>
			{
				if (callback != null)
					callback(handle);
			}, false, "PostBox", "delete", messageObjectID);
		}
	}
}
