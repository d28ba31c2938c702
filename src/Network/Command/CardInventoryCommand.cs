/*
 * Static wrappers for calls to the "CardInventory" server class. Calls that act on several cards
 * (multiEquip, sell and intensify's targets) serialize their id lists into one JSON string
 * argument. Single-card calls send the id as a long. intensify and upgrade parse a CardIntensify
 * result for the callback. getCardList instead passes the received cards to Storage keyed by
 * objectId and gives its callback only the handle. The remaining calls leave any response on the
 * handle.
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
    public class CardInventoryCommand : ICommand
    {
        public static int selectCardCode = 0;

        public static Client.NetworkHandler equip(Action<Client.NetworkHandler> callback, long cardObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "equip", new object[] { cardObjectId });
        }

        public static Client.NetworkHandler multiEquip(Action<Client.NetworkHandler> callback, List<long> cardObjectIdList)
        {
            // For example, [5, 7] is sent as the string "[5,7]", and a null list as "null".
            string cardObjectIds = JsonConvert.SerializeObject(cardObjectIdList);

            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "multiEquip", new object[] { cardObjectIds });
        }

        public static Client.NetworkHandler unequip(Action<Client.NetworkHandler> callback, long cardObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "unequip", new object[] { cardObjectId });
        }

        public static Client.NetworkHandler intensify(Action<Client.NetworkHandler, CardIntensify> callback, long requestCardObjectId, List<long> targetCardObjectIdList)
        {
            // The card being strengthened is sent as a long and the material cards as one JSON
            // array string. For example, (10, [11, 12]) sends 10 and "[11,12]".
            string targetCardObjectIds = JsonConvert.SerializeObject(targetCardObjectIdList);

            return client.request((Client.NetworkHandler handle) =>
            {
                CardIntensify cardIntensify = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    JObject result = (JObject)handle.response.result;
                    // The result must be a JSON object that maps onto CardIntensify; on failure or
                    // an empty result the callback gets null.
                    cardIntensify = result.ToObject<CardIntensify>();
                }

                if (callback != null) callback(handle, cardIntensify);
            },
            false, "CardInventory", "intensify", new object[] { requestCardObjectId, targetCardObjectIds });
        }

        /// <summary>
        /// Parses the result as intensify does, but sends exactly one target card as a long instead
        /// of a JSON list.
        /// </summary>
        public static Client.NetworkHandler upgrade(Action<Client.NetworkHandler, CardIntensify> callback, long requestCardObjectId, long targetCardObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                CardIntensify cardIntensify = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    JObject result = (JObject)handle.response.result;
                    cardIntensify = result.ToObject<CardIntensify>();
                }

                if (callback != null) callback(handle, cardIntensify);
            },
            false, "CardInventory", "upgrade", new object[] { requestCardObjectId, targetCardObjectId });
        }

        public static Client.NetworkHandler sell(Action<Client.NetworkHandler> callback, List<long> cardObjectIdList)
        {
            string cardObjectIds = JsonConvert.SerializeObject(cardObjectIdList);

            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "sell", new object[] { cardObjectIds });
        }

        public static Client.NetworkHandler lockCard(Action<Client.NetworkHandler> callback, long cardObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "lock", new object[] { cardObjectId });
        }

        /// <summary>
        /// The method name sent is "unLock", cased differently from lockCard's "lock".
        /// </summary>
        public static Client.NetworkHandler unlockCard(Action<Client.NetworkHandler> callback, long cardObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "unLock", new object[] { cardObjectId });
        }

        /// <summary>
        /// Marking a card as favorite sends the server method "setMainCard".
        /// </summary>
        public static Client.NetworkHandler favoriteCard(Action<Client.NetworkHandler> callback, long cardObjectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "setMainCard", new object[] { cardObjectId });
        }

        public static Client.NetworkHandler getCardList(Action<Client.NetworkHandler> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (handle.isSucceed && handle.response.result != null)
                {
                    JArray result = (JArray)handle.response.result;

                    // The cards are not given to the callback. The whole array goes to
                    // Storage<long, CardEntity>.Open with a selector that keys each card by
                    // objectId, along with the name "Account".
                    Quaretra.Network.Storage.Storage<long, CardEntity>.Open(result.ToObject<CardEntity[]>(), (CardEntity v) =>
                    {
                        return v.objectId;
                    }, "Account");
                }

                // Runs after the storage step, so on success the cards have already reached
                // Storage when the callback is called.
                if (callback != null) callback(handle);
            },
            false, "CardInventory", "getCardList", new object[] { });
        }
    }
}
