/*
 * Runs the network startup sequence. Open resets the dependent controls and starts a coroutine
 * that first gets the API endpoint from a JSON manifest. It then sets a ServerState from a
 * client-IP permit check and a TimeControl handshake. Static state links the steps: a non-empty
 * Client.endpoint ends the address phase, and State leaving Unknown ends the status phase, after
 * which IsDone is set. Close removes the coroutine and resets the flags, and CheckTimeSync can be
 * polled to resync time when clocks drift.
 */
namespace Quaretra
{

	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using UnityEngine;
	using Ext;
	using Ext.Async;
	using Ext.Collection;
	using Ext.Debugging;
	using Ext.Unity3D;
	using Ext.Unity3D.Cdn;
	using Network;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;


	#region NetworkControl

	public static class NetworkControl
	{

		public enum ServerState
		{
			Unknown,
			Online,
			Maintenance,
			TimeOut,
			Updated,
			Error,
			Failed,
			NotReachable
		}

		/// <summary>
		/// Largest drift, in seconds, allowed between TimeControl.RealTime and RealTimeBySystem
		/// before CheckTimeSync asks for a refresh.
		/// </summary>
		public static float TimeSyncCheckRange = 10.0f;
		public static string ManifestAddress = "https://storage.example/app-manifest/";

		/// <summary>
		/// Handle of the running OnOpen coroutine, kept so Close can remove it; OnOpen nulls it
		/// when it finishes.
		/// </summary>
		private static Coroutine Co_ = null;

		public static bool IsOpened { get; private set; }

		/// <summary>
		/// Only Online counts, so this is false while the check is still Unknown.
		/// </summary>
		public static bool IsValid { get { return State == ServerState.Online; } }

		/// <summary>
		/// Set by OnOpen only after both phases end and reset by Close, so it stays false if the
		/// coroutine is removed first.
		/// </summary>
		public static bool IsDone { get; private set; }


		// CheckServerAddress()
		#region server address info

		public static bool ServerAddressChecked { get { return string.IsNullOrEmpty(Client.endpoint) == false; } }
		/// <summary>
		/// Null after a successful manifest parse; otherwise the download error text, or "except"
		/// when parsing threw.
		/// </summary>
		public static string ServerAddressCheckError { get; private set; }
		public static System.Exception ServerAddressCheckExcept { get; private set; }

		#endregion


		// CheckServerStatus()
		#region server state info

		public static ServerState State { get; private set; }

		public static int ServerStateErrCode { get; private set; }
		public static string ServerStateHttpErrorStatus { get; private set; }

		/// <summary>
		/// Raw permit text from the manifest; GetClientIP searches it for the client address as a
		/// whole entry.
		/// </summary>
		public static string PermitList { get; private set; }
		/// <summary>
		/// From the manifest "not" field; while non-empty, CheckServerStatus reports Maintenance,
		/// unless a permitted client IP clears it first.
		/// </summary>
		public static string NoticeAddress { get; private set; }
		public static string WebNoticeAddress { get; private set; }
		#endregion
		/// <summary>
		/// Records a resync that could not run yet, so later CheckTimeSync calls retry it even when
		/// drift is back in range.
		/// </summary>
		public static bool NeedUpdateTimeControl;
		#region open/close/update

		public static void Open()
		{
			NetworkControl.Close();

			// IsOpened?
			// * 이거 조건 달면, 문제 발생. 이전 오픈동작을 마무리 안하는 케이스 있음.
			{
				IsOpened = true;
				State = ServerState.Unknown;

				// Drops pending requests and unpauses the client before OnOpen issues new ones.
				Client.instance.stopAll();
				Client.instance.pause(false);
				Client.NetworkHandler.updateDisposeEnabled = true;
				AccountControl.Open();
				ApiExceptControl.Open();

				Co_ = CoroutineTaskManager.AddTask(OnOpen(new CancellableSignal()));
			}
		}



		public static void Close()
		{
			if (IsOpened)
			{
				IsOpened = false;
				IsDone = false;
				State = ServerState.Unknown;
				NetworkControl.NeedUpdateTimeControl = false;

				// Removing the task stops OnOpen before it can set IsDone.
				if (Co_ != null) { CoroutineTaskManager.RemoveTask(Co_); Co_ = null; }

				TimeControl.Close();
				UserControl.Close();
				ApiExceptControl.Close();

				Client.instance.stopAll();
			}
		}

		/// <summary>
		/// 메인 Update 쪽에서 Update 돌려주거나,
		/// Update 비슷한 타이밍에서 이 함수를 돌려주면, 일정주기로 해야하는 이벤트들을 체크한다.
		/// </summary>
		public static void Update()
		{
			Client.NetworkHandler.updateDispose();
		}

		/// <summary>
		/// 로컬로 계산한 시간과 TimeControl 로 동기화한 시간이 몇초 차이인지 체크한다.
		/// </summary>
		/// <returns></returns>
		public static bool CheckTimeSync()
		{
			if (IsOpened == false) return false;
			// Example: a synced time 12 seconds ahead of the system-based time gives diff 12,
			// above the default 10, so a refresh is wanted.
			var diff = UnityEngine.Mathf.Abs((float)(TimeControl.RealTime - TimeControl.RealTimeBySystem).TotalSeconds);
			if (TimeSyncCheckRange < diff || NetworkControl.NeedUpdateTimeControl)
			{
				// In these scenes the refresh is only flagged and deferred, and the caller gets
				// false.
				if (SceneControl.SceneId == SceneControl.SCENE_TYPE.Ingame
						|| SceneControl.SceneId == SceneControl.SCENE_TYPE.IngameLoading
						|| SceneControl.SceneId == SceneControl.SCENE_TYPE.Splash)
				{
					NetworkControl.NeedUpdateTimeControl = true;
					return false;
				}

				if (LoginControl.IsLogined)
				{
					// The app is suspended and an indicator shown until the callback resumes both;
					// the flag clears only on success, so a failed refresh is retried on a later
					// call.
					SceneControl.AppSuspend();
					LoadingIndicator.ActiveTwo();

					TimeControl.Refresh(delegate (Client.NetworkHandler handle)
					{
						if (handle.isSucceed)
						{
							NetworkControl.NeedUpdateTimeControl = false;
						}

						SceneControl.AppResume();
						LoadingIndicator.CompleteTwo();
					}, false);
					// True means a refresh was started, not that it succeeded.
					return true;
				}

				// Not logged in: keep the flag so a call after login performs the refresh.
				NetworkControl.NeedUpdateTimeControl = true;
			}
			return false;
		}

		#endregion




		#region open

		private static IEnumerator OnOpen(CancellableSignal signal)
		{
			CheckServerAddress();
			{
				// Polls once per frame until LoadManifest writes an endpoint, either the API
				// address or "error"/"except"; with the server-select popup open, it waits for the
				// user's choice as well.
				do { yield return null; if (CancellableSignal.IsCanceled(signal)) yield break; } while (ServerAddressChecked == false);
				// For the failure endpoints this sets the final State at once, so the next wait
				// ends after one frame.
				CheckServerStatus();
			}
			{
				// A canceled or unclassified handshake leaves State at Unknown, and this loop
				// keeps waiting.
				do { yield return null; if (CancellableSignal.IsCanceled(signal)) yield break; } while (State == ServerState.Unknown);
			}

			//done
			IsDone = true;
			Co_ = null;
		}

		private static void CheckServerAddress()
		{
			// Clearing the endpoint makes ServerAddressChecked false, so OnOpen waits for this new
			// check.
			Client.endpoint = null;
			ServerAddressCheckError = null;
			ServerAddressCheckExcept = null;

			// With server selection on but no server chosen, the manifest load waits for the popup
			// result, which also sets the bypass address.
			if (VersionControl.IsSelectServer == true && VersionControl.SelectServerType == ServerType.Unknown)
			{
				Popup.Open("Popup_SelectServer", new Popup.Param(), delegate (Popup pop, Popup.Result btn)
				{
					var result = (SelectServerPopup.Result)btn;
					VersionControl.SelectServerType = result.serverType;
					VersionControl.BypassServerAddress = result.redirectServer;
					CheckManifest();
				});
			}
			else
			{
				CheckManifest();
			}
		}

		#region check server address info

		private static void CheckManifest()
		{
			var manifest = new StringBuilder(128);
			manifest.Append(ManifestAddress);
			manifest.Append(VersionControl.ServerCode);
			manifest.Append("/manifest/");
			manifest.Append(VersionControl.VersionString);
			manifest.Append(".json?t=");
			// The URL is ManifestAddress + ServerCode + "/manifest/" + VersionString + ".json?t="
			// + current Unix milliseconds, so each request URL differs.
			manifest.Append(TimeExtension.DateTimeToUnixTimeMs(System.DateTime.UtcNow));

			LoadManifest(manifest.ToString());
		}

		private static void LoadManifest(string manifest)
		{
			Ext.Unity3D.Cdn.WWWFile.LoadFrom_Location(Ext.Unity3D.Cdn.WWWFile.TYPE.Json, Ext.Unity3D.Cdn.WWWFile.Location.CreateNet(manifest), 0, Ext.Unity3D.Cdn.WWWFile.ORDER.Slow, delegate (WWWFile.Result ret)
			{
				if (ret.Value.IsSucceed)
				{
					try
					{
						// Every key read here except "fsc" is required: a missing one makes
						// Value<string>() throw, which lands in the catch; "fsc" defaults to
						// empty.
						var outInfo = (JObject)JsonConvert.DeserializeObject(ret.Value.Utf8);
						string permitList = outInfo["permit"].Value<string>();
						string notAddress = outInfo["not"].Value<string>();
						string api = outInfo["api"].Value<string>();
						string mra = outInfo["mra"].Value<string>();
						string biv = outInfo["biv"].Value<string>();
						string ios = outInfo["ios"].Value<string>();
						string aos = outInfo["aos"].Value<string>();
						string cry = outInfo["cry"].Value<string>();
						string trm_kr = outInfo["trm_kr"].Value<string>();
						string pri_kr = outInfo["pri_kr"].Value<string>();
						string trm_en = outInfo["trm_en"].Value<string>();
						string pri_en = outInfo["pri_en"].Value<string>();
						string web_not = outInfo["webnotice"].Value<string>();
						string fsc = string.Empty;
						if (outInfo["fsc"] != null)
						{
							fsc = outInfo["fsc"].Value<string>();
						}

						PermitList = permitList;
						NoticeAddress = notAddress;

						// A bypass address from the server-select popup overrides the manifest's
						// api value.
						if (string.IsNullOrEmpty(VersionControl.BypassServerAddress) == false)
						{
							Client.endpoint = VersionControl.BypassServerAddress;
						}
						else
						{
							Client.endpoint = api;
						}

						VersionControl.BuiltInAddress = biv;
						VersionControl.SetCutlineVersion(ios, aos);
						// Convert.ToBoolean accepts only "True" or "False" in any case; other text
						// throws and is reported as "except".
						Client.isCryption = System.Convert.ToBoolean(cry);
						// Index 0 holds the kr address and index 1 the en address; PolicyAddress
						// uses the same order.
						AccountControl.TermsAdress = new string[] { trm_kr, trm_en };
						AccountControl.PolicyAddress = new string[] { pri_kr, pri_en };
						WebNoticeAddress = web_not;
						AssetControl.ForcedServerCode = fsc;
						AssetControl.Address = mra;
					}
					catch (System.Exception e)
					{
						// The "except" endpoint ends OnOpen's first wait and sends
						// CheckServerStatus down its failure branch.
						Client.endpoint = "except";
						ServerAddressCheckError = "except";
						ServerAddressCheckExcept = e;

						DebugX.LogWarning("MANIFEST_LOAD_EXCEPT: {0}", ServerAddressCheckExcept);
					}
				}
				else
				{
					Client.endpoint = "error";
					ServerAddressCheckError = ret.Value.Error;
					ServerAddressCheckExcept = ret.Value.Except;
				}
			});
		}

		/// <summary>
		/// With an empty PermitList the callback runs at once with no request; otherwise it runs
		/// after getClientIP finishes, whether or not it succeeded.
		/// </summary>
		private static void GetClientIP(System.Action callback)
		{
			if (string.IsNullOrEmpty(NetworkControl.PermitList) == false)
			{
				Network.Command.PlatformCommand.getClientIP(delegate (Client.NetworkHandler handle, string ipAddress)
				{
					// The address must appear in PermitList as a whole entry, not as part of a
					// longer listed address; an empty address never matches.
					if (handle.isSucceed && IsPermittedAddress(PermitList, ipAddress))
					{
						// Clearing NoticeAddress lets a permitted client pass the maintenance
						// check in CheckServerStatus.
						NetworkControl.NoticeAddress = string.Empty;
					}

					if (callback != null)
						callback();
				}).setTimer(15f, -1f).setExternalOption(1);
			}
			else
			{
				if (callback != null)
					callback();
			}
		}

		private static bool IsPermittedAddress(string list, string ip)
		{
			if (string.IsNullOrEmpty(list) || string.IsNullOrEmpty(ip)) return false;
			int i = list.IndexOf(ip, System.StringComparison.Ordinal);
			while (i >= 0)
			{
				int end = i + ip.Length;
				bool startOk = i == 0 || IsAddressChar(list[i - 1]) == false;
				bool endOk = end == list.Length || IsAddressChar(list[end]) == false;
				if (startOk && endOk) return true;
				// Resuming at i + 1 rather than at end also finds matches that overlap the
				// rejected one.
				i = list.IndexOf(ip, i + 1, System.StringComparison.Ordinal);
			}
			return false;
		}

		private static bool IsAddressChar(char c)
		{
			// Any other character counts as a separator, so commas, spaces or semicolons can
			// divide the list.
			return char.IsLetterOrDigit(c) || c == '.' || c == ':';
		}


		#endregion

		#region check server state info

		private static void CheckServerStatus()
		{
			// The failure endpoints skip the network checks; device reachability decides between
			// NotReachable and Failed.
			if (Client.endpoint == "error" || Client.endpoint == "except")
			{
				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					State = ServerState.NotReachable;
					ServerStateHttpErrorStatus = "vc not found";
				}
				else
				{
					State = ServerState.Failed;
					ServerStateHttpErrorStatus = "vc not found";
				}

				return;
			}

			State = ServerState.Unknown;

			GetClientIP(delegate ()
			{
				// The handshake starts only after the IP check, because that check can clear
				// NoticeAddress.
				TimeControl.Open(delegate (Client.NetworkHandler handle)
				{
					// Precedence: a notice address gives Maintenance, then a client version below
					// the cutline gives Updated, and only then does the handshake result count.
					if (string.IsNullOrEmpty(NetworkControl.NoticeAddress))
					{
						if (VersionControl.IsLessVersion == false)
						{
							if (handle.isSucceed)
							{
								State = ServerState.Online;
							}
							else if (handle.isCanceled)
							{
								State = ServerState.Unknown;
							}
							else if (handle.isFailed)
							{
								DebugX.LogWarning("ERROR: {0}", handle);

								// Set for every failure kind, so later readers see the code even
								// when State is Failed or TimeOut.
								ServerStateErrCode = handle.code;
								if (handle.status == Client.NetworkHandler.STATUS.FailedHttp)
								{
									State = ServerState.Failed;
									ServerStateHttpErrorStatus = handle.httpErrorStatus;
								}
								else if (handle.status == Client.NetworkHandler.STATUS.FailedTimeout)
								{
									State = ServerState.TimeOut;
								}
								else if (handle.code == -2003)
								{
									State = ServerState.Updated;
								}
								else
								{
									State = ServerState.Error;
									ServerStateErrCode = handle.code;
								}
							}
							else
							{
								State = ServerState.Unknown;
							}
						}
						else
						{
							State = ServerState.Updated;
						}
					}
					else
					{
						State = ServerState.Maintenance;
					}
				});
			});
		}



		#endregion

		#endregion

	}

	#endregion

}
