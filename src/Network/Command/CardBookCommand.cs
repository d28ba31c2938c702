/*
 * Static wrappers for card-album calls to the "CardBook" server class. List arguments are sent as
 * one JSON string. Only getReward parses its result, passing the rewards or null to the callback.
 */
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Storage;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra.Network.Command
{
    public class CardBookCommand : ICommand
    {
        public static Client.NetworkHandler regist(Action<Client.NetworkHandler> callback, List<long> cardObjectIdList)
        {
            // The id list is serialized into one string argument. For example, [101, 102] becomes
            // "[101,102]", and a null list becomes "null".
            string cardObjectIds = JsonConvert.SerializeObject(cardObjectIdList);

            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardBook", "regist", new object[] { cardObjectIds });
        }

        public static Client.NetworkHandler getList(Action<Client.NetworkHandler> callback, long targetObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                // The album data is not parsed here and stays on handle.response for the caller.
                if (callback != null) callback(handle);
            },
            false, "CardBook", "getList", new object[] { targetObjectId });
        }

        public static Client.NetworkHandler getReward(Action<Client.NetworkHandler, List<RecentProvide>> callback, short cardAlbumRewardCode)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                List<RecentProvide> recentProvides = null;
                if (handle.isSucceed && handle.response.result != null)
                {
                    JArray jArray = (JArray)handle.response.result;

                    // Rewards arrive as a JSON array; a non-array result makes the cast throw.
                    recentProvides = jArray.ToObject<List<RecentProvide>>();
                }

                if (callback != null) callback(handle, recentProvides);
            },
            false, "CardBook", "getReward", new object[] { cardAlbumRewardCode });
        }
    }
}
