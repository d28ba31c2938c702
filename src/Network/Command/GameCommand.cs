/*
 * Static wrappers that send requests to the server's "Game" handler through client.request, each
 * passing a completion lambda, a flag, the handler and method names, and then the call's own
 * arguments in order. Most lambdas turn handle.response.result into a typed value when the call
 * succeeded, then pass the handle, plus that value or null, to the caller's callback, which may
 * itself be null. stageStart and stageComplete share state: stageStart saves the server's session
 * ID in Client.sessionId and stageComplete sends that value back, so a stage must be started
 * before it is completed. getStageStatus fills a keyed Storage of Records instead of returning
 * them, and unlockStage updates GameControl on success.
 */
using System;
using System.Collections.Generic;
using Quaretra.Network;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Storage;
using Client = Quaretra.Network.Client;

using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Quaretra.Network.Command
{
	public class GameCommand : ICommand
	{
		/// <summary>
		/// Only a succeeded call with a non-null result updates the session ID, but the callback
		/// runs either way, so callers must check handle.isSucceed themselves.
		/// </summary>
		public static Client.NetworkHandler stageStart(Action<Client.NetworkHandler> callback, short musicCode, short difficult)
		{
			return client.request((handle) =>
			{
				if (handle.isSucceed && handle.response.result != null)
				{
					JObject jres = (JObject)handle.response.result;

					// Overwrites the shared session ID that stageComplete later sends; a failed
					// start leaves the previous value in place.
					Client.sessionId = jres["sessionID"].Value<long>();
				}

				if (callback != null)
					callback(handle);
			}, false, "Game", "stageStart", musicCode, difficult);
		}

		private class StageStartResponse
		{
			public long musicID;
		}

		public static Client.NetworkHandler stageComplete(Action<Client.NetworkHandler, List<RecentProvide>> callback, int score, short miss, short good, short perfect, short sPerfect, short combo, List<int> specialNoteHitList)
		{
			// A list holding 3 and 7 becomes the string [3,7], sent as one argument; a null list
			// becomes the JSON text null.
			var specialNoteHit = JsonConvert.SerializeObject(specialNoteHitList); //패킷 간결화를 위해 json화

			// Client.sessionId is read when this request is built, not when it completes, so it
			// must already hold the ID from stageStart; this call also passes true where the other
			// Game calls pass false.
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
			}, true, "Game", "stageComplete", Client.sessionId, score, miss, good, perfect, sPerfect, combo, specialNoteHit);
		}

		public static Client.NetworkHandler getStageStatus(Action<Client.NetworkHandler> callback)
		{
			return client.request((handle) => 
			{
				Record[] list = null;

				if (handle.isSucceed && handle.response.result != null)
				{
					JObject jres = (JObject)handle.response.result;

					// The Records are stored keyed by musicID under the name Storage rather than
					// passed to the callback, so callers read them from Storage once the callback
					// fires.
					list = jres["musicList"].ToObject<Record[]>(); //배열 뽑아내기

					Storage<short, Record>.Open(list, (v) => v.musicID, "Storage");
				}

				if (callback != null)
					callback(handle);
			}, false, "Game", "getStageStatus");
		}

		public static Client.NetworkHandler tutorialStepComplete(Action<Client.NetworkHandler, List<RecentProvide>> callback, short step)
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
			}, false, "Game", "tutorialStepComplete", step);
		}

		public static Client.NetworkHandler getRank(Action<Client.NetworkHandler> callback, short musicCode, short difficult)
		{
			return client.request((handle) =>
			{
				if (handle.isSucceed && handle.response.result != null)
				{

				}

				if (callback != null)
					callback(handle);
			}, false, "Game", "getRank", musicCode, difficult);
		}

		public static Client.NetworkHandler unlockStage(Action<Client.NetworkHandler> callback, short musicCode)
		{
			return client.request((handle) =>
			{
				if (handle.isSucceed)
				{
					// Runs on any success, even with a null result, using the musicCode captured
					// from the call.
					GameControl.SetForceUnlock_Client(musicCode);
				}

				if (callback != null)
					callback(handle);
			}, false, "Game", "unlockStage", musicCode);
		}

		/// <summary>
		/// Only isSucceed is checked before the result is cast to an object; the Difficult value is
		/// sent as a short.
		/// </summary>
		public static Client.NetworkHandler getRankTopNMe(Action<Client.NetworkHandler, MusicRanking> callback, Int16 musicId, Difficult difficult)
		{
			return client.request((handle) =>
			{
				MusicRanking musicRanking = null;

				if (handle.isSucceed)
				{
					JObject jres = (JObject)handle.response.result;

					musicRanking = ((JToken)jres).ToObject<MusicRanking>();
				}

				if (callback != null)
					callback(handle, musicRanking);
			}, false, "Game", "getRankTopNMe", musicId, (short)difficult);
		}

		public static Client.NetworkHandler getRankTopHundred(Action<Client.NetworkHandler, MusicRanking> callback, Int16 musicId, Difficult difficult)
		{
			return client.request((handle) =>
			{
				MusicRanking musicRanking = null;

				if (handle.isSucceed)
				{
					JObject jres = (JObject)handle.response.result;

					musicRanking = ((JToken)jres).ToObject<MusicRanking>();
				}

				if (callback != null)
					callback(handle, musicRanking);
			}, false, "Game", "getRankTopHundred", musicId, (short)difficult);
		}

		/// <summary>
		/// Same flow as the ranking calls, but keyed only by difficulty and deserialized into a
		/// HallOfFame.
		/// </summary>
		public static Client.NetworkHandler getRankOfHonor(Action<Client.NetworkHandler, HallOfFame> callback, Difficult difficult)
		{
			return client.request((handle) =>
			{
				HallOfFame HallOfFame = null;

				if (handle.isSucceed)
				{
					JObject jres = (JObject)handle.response.result;

					HallOfFame = ((JToken)jres).ToObject<HallOfFame>();
				}

				if (callback != null)
					callback(handle, HallOfFame);
			}, false, "Game", "getRankOfHonor", (short)difficult);
		}

		public static Client.NetworkHandler giveUpChallenge(Action<Client.NetworkHandler> callback)
		{
			return client.request((handle) =>
			{
				if (callback != null)
					callback(handle);
			}, false, "Game", "giveUpChallenge");
		}
	}
}
