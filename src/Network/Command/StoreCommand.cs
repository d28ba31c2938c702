/*
 * Wraps server calls in the Store group. Each static method hands client.request a response
 * handler, a flag, the group name "Store", a remote method name and any arguments, and returns the
 * NetworkHandler that request gives back. When the response arrives, the handler converts
 * handle.response.result with Newtonsoft.Json into a typed list or object, or leaves it null, then
 * passes the handle and that value to the caller's callback. Callbacks run on failure too, so
 * callers must read handle.isSucceed themselves. The Begin methods yield a nullable long, and the
 * Check methods take a long object ID with a receipt string.
 */
using System;
using System.Collections.Generic;
using static Quaretra.Network.Client;
using Quaretra.Network.Model.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quaretra.Network.Command
{
	public class StoreCommand : ICommand
	{
		public static int diamondFree;
		public static int diamondPaid;

		/// <summary>
		/// Converts a JSON array result into PurchaseEventStatus entries. The callback gets null
		/// when the request failed or the result was null, and an empty list when the array is
		/// empty.
		/// </summary>
		public static NetworkHandler getPurchaseEvent(Action<NetworkHandler, List<PurchaseEventStatus>> callback) {
			return client.request(delegate(NetworkHandler handle) {
				List<PurchaseEventStatus> purchaseEventStatusList = null;
				if (handle.isSucceed && handle.response.result != null) {
					// The cast throws InvalidCastException if a successful result is anything but
					// a JArray, for example a JObject.
					JArray jArray = (JArray)handle.response.result;
					purchaseEventStatusList = jArray.ToObject<List<PurchaseEventStatus>>();
				}

				// A null callback is allowed: the request is still sent and its handle is still
				// returned.
				if (callback != null) {
					callback(handle, purchaseEventStatusList);
				}
			}, true, "Store", "getPurchaseEvent");
		}

		/// <summary>
		/// Same conversion as getPurchaseEvent, but for RecommendBuyCount rows and with false as
		/// the second request argument.
		/// </summary>
		public static NetworkHandler getBuyCount(Action<NetworkHandler, List<RecommendBuyCount>> callback) {
			return client.request(delegate(NetworkHandler handle) {
				List<RecommendBuyCount> recommendBuyCountList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					recommendBuyCountList = jArray.ToObject<List<RecommendBuyCount>>();
				}

				if (callback != null) {
					callback(handle, recommendBuyCountList);
				}
			}, false, "Store", "getBuyCount");
		}

		/// <summary>
		/// The remote method name sent is "getPopupStoreBuyCount", not this method's name, so a
		/// search by server name must use that string.
		/// </summary>
		public static NetworkHandler getConditionStoreBuyCount(Action<NetworkHandler, List<ConditionStoreBuyCount>> callback) {
			return client.request(delegate(NetworkHandler handle) {
				List<ConditionStoreBuyCount> conditionStoreBuyCountList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					conditionStoreBuyCountList = jArray.ToObject<List<ConditionStoreBuyCount>>();
				}

				if (callback != null) {
					callback(handle, conditionStoreBuyCountList);
				}
			}, false, "Store", "getPopupStoreBuyCount");
		}

		/// <summary>
		/// code is appended after the method name as the only request argument. The RecentProvide
		/// list is built the same way as in the read calls above.
		/// </summary>
		public static NetworkHandler buyRecommendItem(Action<NetworkHandler, List<RecentProvide>> callback, short code) {
			return client.request(delegate(NetworkHandler handle) {
				List<RecentProvide> recentProvideList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					recentProvideList = jArray.ToObject<List<RecentProvide>>();
				}

				if (callback != null) {
					callback(handle, recentProvideList);
				}
			}, true, "Store", "buyRecommendItem", code);
		}

		/// <summary>
		/// Same shape as buyRecommendItem; only the remote name "buyCardPack" differs.
		/// </summary>
		public static NetworkHandler buyCardPack(Action<NetworkHandler, List<RecentProvide>> callback, short code) {
			return client.request(delegate(NetworkHandler handle) {
				List<RecentProvide> recentProvideList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					recentProvideList = jArray.ToObject<List<RecentProvide>>();
				}

				if (callback != null) {
					callback(handle, recentProvideList);
				}
			}, true, "Store", "buyCardPack", code);
		}

		/// <summary>
		/// Sends the remote name "buyRubyStore" with false as the flag, where the card pack and
		/// recommend purchases pass true.
		/// </summary>
		public static NetworkHandler buyRubyItem(Action<NetworkHandler, List<RecentProvide>> callback, short code) {
			return client.request(delegate(NetworkHandler handle) {
				List<RecentProvide> recentProvideList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					recentProvideList = jArray.ToObject<List<RecentProvide>>();
				}

				if (callback != null) {
					callback(handle, recentProvideList);
				}
			}, false, "Store", "buyRubyStore", code);
		}

		public static NetworkHandler buyHeadphone(Action<NetworkHandler, List<RecentProvide>> callback, short code) {
			return client.request(delegate(NetworkHandler handle) {
				List<RecentProvide> recentProvideList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					recentProvideList = jArray.ToObject<List<RecentProvide>>();
				}

				if (callback != null) {
					callback(handle, recentProvideList);
				}
			}, false, "Store", "buyHeadphone", code);
		}

		public static NetworkHandler buyRhythmPoint(Action<NetworkHandler, List<RecentProvide>> callback, short code) {
			return client.request(delegate(NetworkHandler handle) {
				List<RecentProvide> recentProvideList = null;
				if (handle.isSucceed && handle.response.result != null) {
					JArray jArray = (JArray)handle.response.result;
					recentProvideList = jArray.ToObject<List<RecentProvide>>();
				}

				if (callback != null) {
					callback(handle, recentProvideList);
				}
			}, false, "Store", "buyRhythmPoint", code);
		}

		/// <summary>
		/// There is no payload: the callback only gets the handle, so success must be read from
		/// handle.isSucceed.
		/// </summary>
		public static NetworkHandler buyInvenExpand(Action<NetworkHandler> callback) {
			return client.request(delegate(NetworkHandler handle) {
				if (callback != null) {
					callback(handle);
				}
			}, true, "Store", "buyInvenExpand");
		}

		/// <summary>
		/// On success the result is unboxed straight to long, so a successful response must carry a
		/// boxed long. A null or differently typed value throws instead of yielding null. Arguments
		/// go out in the order code, clientVersion, then the device's numeric value as a short.
		/// </summary>
		public static NetworkHandler buyDiamondBegin(Action<NetworkHandler, long?> callback, short code, string clientVersion, Device device) {
			return client.request(delegate(NetworkHandler handle) {
				long? result = null;
				if (handle.isSucceed) {
					result = (long)handle.response.result;
				}

				if (callback != null) {
					callback(handle, result);
				}
			}, false, "Store", "buyDiamondBegin", code, clientVersion, (short)device);
		}

		/// <summary>
		/// The result is a single JSON object, not an array, and is converted to
		/// RecentProvideWithEvents. Arguments are sent as object ID, receipt string, then the
		/// device as a short.
		/// </summary>
		public static NetworkHandler buyDiamondCheck(Action<NetworkHandler, RecentProvideWithEvents> callback, long purchaseObjectID, string base64EncodedReceipt, Device device) {
			return client.request(delegate(NetworkHandler handle) {
				RecentProvideWithEvents recentProvideWithEvents = null;
				if (handle.isSucceed && handle.response.result != null) {
					JObject jObject = (JObject)handle.response.result;
					recentProvideWithEvents = jObject.ToObject<RecentProvideWithEvents>();
				}

				if (callback != null) {
					callback(handle, recentProvideWithEvents);
				}
			}, true, "Store", "buyDiamondCheck", purchaseObjectID, base64EncodedReceipt, (short)device);
		}

		/// <summary>
		/// Same unboxing rule as buyDiamondBegin: a successful result must be a boxed long, or the
		/// conversion throws.
		/// </summary>
		public static NetworkHandler buyPopupStoreBegin(Action<NetworkHandler, long?> callback, short code, string clientVersion, Device device) {
			return client.request(delegate(NetworkHandler handle) {
				long? result = null;
				if (handle.isSucceed) {
					result = (long)handle.response.result;
				}

				if (callback != null) {
					callback(handle, result);
				}
			}, true, "Store", "buyPopupStoreBegin", code, (short)device);
		}

		/// <summary>
		/// Same as buyDiamondCheck apart from the remote name "buyPopupStoreCheck".
		/// </summary>
		public static NetworkHandler buyPopupStoreCheck(Action<NetworkHandler, RecentProvideWithEvents> callback, long purchaseObjectID, string base64EncodedReceipt, Device device) {
			return client.request(delegate(NetworkHandler handle) {
				RecentProvideWithEvents recentProvideWithEvents = null;
				if (handle.isSucceed && handle.response.result != null) {
					JObject jObject = (JObject)handle.response.result;
					recentProvideWithEvents = jObject.ToObject<RecentProvideWithEvents>();
				}

				if (callback != null) {
					callback(handle, recentProvideWithEvents);
				}
			}, true, "Store", "buyPopupStoreCheck", purchaseObjectID, base64EncodedReceipt, (short)device);
		}

		/// <summary>
		/// Serializes the codes to a JSON array string before sending; for example, codes 3 and 7
		/// become "[3,7]". On success the result object is read by each code's decimal text, and
		/// availableListener gets the list index and the flag: (0, value of "3"), then (1, value of
		/// "7"). A null list throws before any request is made.
		/// </summary>
		public static NetworkHandler isAvailablePopupStore(Action<NetworkHandler> callback, List<short> popupStoreCodeList, Action<int, bool> availableListener) {
			string popupStoreCodeParam = JsonConvert.SerializeObject(popupStoreCodeList.ToArray());
			return client.request(delegate(NetworkHandler handle) {
				if (handle.isSucceed) {
					JObject jObject = (JObject)handle.response.result;
					// The loop reads the captured list when the response arrives, so adding or
					// removing codes after the call changes which keys are read and which indices
					// are reported.
					for (int i = 0; i < popupStoreCodeList.Count; i++) {
						string propName = popupStoreCodeList[i].ToString();
						// A code missing from the response gives a null token here and the
						// conversion throws, so the server must answer every code that was sent.
						bool available = jObject[propName].ToObject<bool>();
						if (availableListener != null) {
							availableListener(i, available);
						}
					}
				}

				// The callback runs after all listener calls, and also when the request failed.
				if (callback != null) {
					callback(handle);
				}
			}, true, "Store", "isAvailablePopupStore", popupStoreCodeParam);
		}
	}
}
