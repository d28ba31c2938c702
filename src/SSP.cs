/*
 * Wraps the SSIAPCS store layer in three polled flows: reading product prices, resuming an
 * unfinished purchase and making a new purchase. Each Start method checks IsAvailable and IsDone,
 * sets IsRunning, starts the SSIAPCS step and queues a coroutine on CoroutineTaskManager. That
 * coroutine polls SSIAPCS.State once per frame until IsDone, turning states into Result fields or
 * PriceMap entries. Purchase flows pass the receipt to a caller-supplied game-server callback
 * through SendReceiptToServer, which hands the reply back in static fields. Open must run before
 * PushSku or any read, since it creates the SKU set and price map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Ext.Async;
using Ext.Unity3D;

namespace Quaretra
{
	/// <summary>
	/// スマート・ストア・プラグインの課金処理クラス
	/// 【使用方法】
	/// SSPの初期化処理後（IsAvailable==true）にOpenをコールしてください。
	/// 起動直後に購入の確認をする為にStartIncompletePurchaseをコールしてください。
	/// 購入時は本クラスのStartPurchaseをコールし、ステートマシンの切り替わりに応じて関数をオーバーライドした
	/// 独自のクラスを作成して処理を記述してください。
	/// ステートマシンは下記のステートに応じて切り替わります。
	/// 　STATE_PURCHASE_WAIT_REQUEST
	/// 　→SubState_PURCHASE_RECV_FROM_STORE
	/// 　　→STATE_ABORT,STATE_FINISH
	/// 　　→SubState_PURCHASE_RECV_RESPONSE_FROM_WEB
	/// 　　　→STATE_ABORT,STATE_FINISH
	/// 　　STATE_ERROR
	/// 　　　→STATE_ABORT
	/// 　STATE_ABORT
	/// 　STATE_FINISH
	/// 　STATE_NOT_INIT
	///		　don't care.
	/// 　STATE_ERROR
	///		　don't care.
	/// ※初期化処理をアプリで実装する場合には、ステートマシンのステートをそれぞれ
	/// 　抽象化して落とし込む必要があります。
	/// </summary>
	public static class SSP
	{
		/// <summary>
		/// Raised by each Open. GenerateSignal captures the current value, so coroutines begun
		/// before a later Open see themselves as cancelled.
		/// </summary>
		private static int Generation = 0;
		/// <summary>
		/// SKUs queued by PushSku and passed to every product read. This is null before Open and
		/// after Close.
		/// </summary>
		private static HashSet<String> SkuList = null;
		/// <summary>
		/// Rebuilt by each product read and updated after each purchase. This is null outside an
		/// Open/Close session.
		/// </summary>
		private static Dictionary<String, PriceInfo> PriceMap = null;
		/// <summary>
		/// Carry SendReceiptToServer's outcome back to its caller, because an iterator cannot
		/// return a value. Callers read them and immediately reset them to Success and -1.
		/// </summary>
		private static Response keepServerResponse;
		private static int keepServerResponseCode;
		
		/// <summary>
		/// Snapshot of one SKU's store price read from SSIAPCS; AmountRoundedDigit2 comes from
		/// GetPriceAmountAdvanced(sku, 2, 1).
		/// </summary>
		public class PriceInfo
		{
			public String Sku;
			public String CurrencyString;
			public double Amount;
			public double AmountRoundedDigit2;
			public String LocalizedAmount;
			public String Symbol;
			public String SymbolWithoutCurrencyCode;
			
			public PriceInfo(
				String productId,
				String currencyString,
				double amount,
				double amountRoundedDigit2,
				String localizedAmount,
				String symbol,
				String symbolWithoutCurrencyCode)
			{
				this.Sku = productId;
				this.CurrencyString = currencyString;
				this.Amount = amount;
				this.AmountRoundedDigit2 = amountRoundedDigit2;
				this.LocalizedAmount = localizedAmount;
				this.Symbol = symbol;
				this.SymbolWithoutCurrencyCode = symbolWithoutCurrencyCode;
			}

			/// <summary>
			/// Renders every public field as indented JSON through Newtonsoft.Json.
			/// </summary>
			public override string ToString()
			{
				return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
			}
		}
		/// <summary>
		/// The signal reports cancelled once SSP is no longer opened or Open has run again. For
		/// example, a coroutine made at Generation 3 stops at its next check after Open raises it
		/// to 4.
		/// </summary>
		private static CancellableSignal GenerateSignal()
		{
			int gen = Generation;
			return new CancellableSignal((() => { return (SSP.IsOpened == false || gen != Generation); } ) );
		}
		public static bool IsOpened { get { return SSIAPCS.IsOpened; } }
		public static bool IsAvailable { get { return SSIAPCS.IsAvailable; } }
		/// <summary>
		/// Re-opening discards any earlier SKU list and prices, and the Generation bump cancels
		/// coroutines from the previous session.
		/// </summary>
		public static void Open()
		{
			// SSIAPが未初期化の場合にはこちらで初期化してください。
			SSIAPCS.Open(false);
			SkuList = new HashSet<string>();
			PriceMap = new Dictionary<string, PriceInfo>();
			++Generation;
		}
		/// <summary>
		/// Close leaves Generation unchanged; pending coroutines stop because their signal also
		/// checks IsOpened. Afterwards GetPrice returns null and PushSku needs a new Open.
		/// </summary>
		public static void Close()
		{
			if (SSIAPCS.IsOpened) {
				SSIAPCS.Close();
			}
			IsRunning = false;
			SkuList = null;
			PriceMap = null;
		}
		public static bool IsRunning { get; private set; } = false;
		public static bool IsReadedProductInfos { get { return SSIAPCS.IsReadedProductInfos; } }
		/// <summary>
		/// Duplicate SKUs are ignored.
		/// </summary>
		public static void PushSku(String sku)
		{
			if (SkuList.Contains(sku)) {
				return;
			}
			SkuList.Add(sku);
		}
		public delegate void OnReadedCallback(bool isExcept);
		/// <summary>
		/// If the store is unavailable or another flow has not reached IsDone, this reports failure
		/// at once through callback(true). Otherwise it copies SkuList into an array for
		/// ReadProductInfos and polls for the result. timer is a timeout in seconds, and a value of
		/// zero or less disables it.
		/// </summary>
		public static void StartReadProductInfos(float timer, OnReadedCallback callback)
		{
			if (!SSIAPCS.IsAvailable) {
				Debug.LogWarning("SSP_START_READ_PRODUCTINFOS_EXCEPT_IAP_NOT_AVAILABLE.");
				if (callback != null) {
					callback(true);
				}
				return;
			}
			if (!SSIAPCS.IsDone) {
				Debug.LogError("SSP_START_READ_PRODUCTINFOS_EXCEPT_LOGIC_ERROR. STATE:" + SSIAPCS.State + ", SUBSTATE:" + SSIAPCS.SubState + ", ERROR:" + SSIAPCS.LastError);
				if (callback != null) {
					callback(true);
				}
				return;
			}
			IsRunning = true;
			List<string> list = new List<string>(SkuList.Count);
			foreach (string key in SkuList) {
				list.Add(key);
			}
			SSIAPCS.ReadProductInfos(list.ToArray());
			CoroutineTaskManager.AddTask(DoReadProductInfos(GenerateSignal(), timer, callback));
		}
		private static IEnumerator DoReadProductInfos(CancellableSignal signal, float timer, OnReadedCallback callback)
		{
			float timeStart = Time.realtimeSinceStartup;
			bool isExcept = false;
			while (!SSIAPCS.IsDone) {
				switch (SSIAPCS.State) {
				case 101:
					if (0.0f < timer) {
						// Uses realtimeSinceStartup, so the timeout ignores Time.timeScale. For
						// example, timer 5 started at 10.0 cancels on the first frame at or after
						// 15.0. A timeout leaves isExcept false.
						float interval = Time.realtimeSinceStartup - timeStart;
						if (timer <= interval) {
							SSIAPCS.CancelReadProductInfos();
							SSIAPCS.FinishReadProductInfos();
						}
					}
					break;
				case 103:
					SSIAPCS.FinishReadProductInfos();
					isExcept = true;
					break;
				case 102:
					SSIAPCS.FinishReadProductInfos();		// ステートを最後まで取らないと再度この処理が走ってしまうので
					// The map is rebuilt from scratch, so a SKU whose currency string comes back
					// empty drops out instead of keeping an older price.
					PriceMap.Clear();
					foreach (string sku in SkuList) {
						string priceCurrencyString = SSIAPCS.GetPriceCurrencyString(sku);
						if (!string.IsNullOrEmpty(priceCurrencyString)) {
							PriceInfo info = new PriceInfo(sku,
								priceCurrencyString, SSIAPCS.GetPriceAmount(sku),
								SSIAPCS.GetPriceAmountAdvanced(sku, 2, 1),
								SSIAPCS.GetPriceAmountLocalizedString(sku),
								SSIAPCS.GetPriceSymbol(sku),
								SSIAPCS.GetPriceSymbolWithoutCurrencyCode(sku));
							PriceMap.Add(sku, info);
						} else {
							Debug.LogWarning("SSP_PRICE_NOT_FOUND:" + sku);
						}
					}
					break;
				default:
					// Unexpected states are logged and cleared together with their error, and the
					// read is reported as failed.
					Debug.LogError("SSP_LOGIC_ERROR_STATE#1: " + SSIAPCS.State + ", SUBSTATE:" + SSIAPCS.SubState + ", ERROR:" + SSIAPCS.LastError);
					SSIAPCS.ClearState();
					SSIAPCS.ClearLastError();
					isExcept = true;
					break;
				}
				yield return 0;
				if(CancellableSignal.IsCanceled(signal))
					yield break;
			}
			// One extra frame passes after IsDone before IsRunning is cleared and the callback
			// runs. If the signal was cancelled in the meantime, the callback is never called.
			yield return 0;
			if(CancellableSignal.IsCanceled(signal))
				yield break;
			IsRunning = false;
			if (callback != null) {
				callback(isExcept);
			}
		}
		/// <summary>
		/// Returns null when SSP is not open or when the SKU got no price from the last read or
		/// purchase.
		/// </summary>
		public static PriceInfo GetPrice(string sku)
		{
			PriceInfo info;
			if (PriceMap != null && PriceMap.TryGetValue(sku, out info)) {
				return info;
			}
			return null;
		}
		public enum IapSystemExceptReason
		{
			None,
			Unavailable,
			AlreadyProcessed,
			StoreFailed,
			VerifyFailed,
			LogicExcept,
			PurchaseNotFound,
			UnknownState,
			UnknownProduct,
		}
		public enum VerifyFailedReason
		{
			None,
			BadJson,
			BadData,
			InvalidReceipt,
			InvalidSharedSecretKey,
			InvalidReceiveServer,
			Subscription,
			GoogleIabV3AlreadyOwned,
		}
		public enum ResultState
		{
			// 購入成功
			Success,
			// 購入キャンセル
			Canceled,
			// 重複購入エラー
			Duplicated,
			// ネットワーク例外
			NetworkExcept,
			// 不正購入エラー
			InvalidPurchaseExcept,
			// iap関数例外
			IapSystemExcept,
			// 購入上限回数エラー
			ExceededNumberOfPurchases,
		}
		/// <summary>
		/// Mutable value type. Each flow fills one local copy and hands it to OnCloseCallback once
		/// at the end.
		/// </summary>
		public struct Result
		{
			// defaults. Do not modify
			public bool incompletePurchase;
			/// <summary>
			/// Stays -1 until a game-server reply is applied through SetResponse.
			/// </summary>
			public int gameServerRespondeCode;
			public ResultState state;
			public IapSystemExceptReason iapSystemExceptReason;
			public VerifyFailedReason verifyFailedReason;

			// callback data on start. Anything
			public object extraArgs;
			
			// supported system (Android/iOS)
			public String transactionId;
			public String skuDetail;
			public String purchaseData;
			public String dataSignature;

			public Result(
				bool incompletePurchase,
				int gameServerRespondeCode,
				ResultState state,
				IapSystemExceptReason iapSystemExceptReason,
				VerifyFailedReason verifyFailedReason,
				object extraArgs,
				String transactionId = "",
				String skuDetail = "",
				String purchaseData = "",
				String dataSignature = "")
			{
				this.incompletePurchase = incompletePurchase;
				this.gameServerRespondeCode = gameServerRespondeCode;
				this.state = state;
				this.iapSystemExceptReason = iapSystemExceptReason;
				this.verifyFailedReason = verifyFailedReason;
				this.extraArgs = extraArgs;
				// supported system (Android/iOS)
				this.transactionId = transactionId;
				this.skuDetail = skuDetail;
				this.purchaseData = purchaseData;
				this.dataSignature = dataSignature;
			}
			
			/// <summary>
			/// Always sets state to IapSystemExcept. Only -31001 gets a specific reason; every
			/// other code becomes LogicExcept and verifyFailedReason is left as it was.
			/// </summary>
			public void SetIapSystemExceptFromErrorCode(int errorCode)
			{
				state = ResultState.IapSystemExcept;
				switch (errorCode) {
				case -31001:	// この携帯電話には、アカウントにこのアイテムが既に1つ含まれています。

					iapSystemExceptReason = IapSystemExceptReason.VerifyFailed;
					verifyFailedReason = VerifyFailedReason.GoogleIabV3AlreadyOwned;
					break;
				default:
					iapSystemExceptReason = IapSystemExceptReason.LogicExcept;
					break;
				}
			}
			
			/// <summary>
			/// All six Response values are mapped, so only a value outside the enum reaches the
			/// throw. iapSystemExceptReason is written only for UnknownProductExcept.
			/// </summary>
			public void SetResponse(Response response, int responseCode)
			{
				gameServerRespondeCode = responseCode;
				switch (response) {
				case Response.Success:
					state = ResultState.Success;
					break;
				case Response.DuplicateExcept:
					state = ResultState.Duplicated;
					break;
				case Response.ExceededNumberOfPurchases:
					state = ResultState.ExceededNumberOfPurchases;
					break;
				case Response.NetworkExcept:
					state = ResultState.NetworkExcept;
					break;
				case Response.InvalidPurchaseExcept:
					state = ResultState.InvalidPurchaseExcept;
					break;
				case Response.UnknownProductExcept:
					state = ResultState.IapSystemExcept;
					iapSystemExceptReason = IapSystemExceptReason.UnknownProduct;
					break;
				default:
					throw new Exception("SSP_UNKNOWN_RESPONSE:" + response + ", RESPONSE_CODE:" + gameServerRespondeCode);
				}
			}
			public override string ToString()
			{
				return string.Format("{{INCOMP:{0}, RESP:{1}, STATE:{2}, ISE_REASON:{3}, VF_REASON:{4}, EXTRA:{5}}}", incompletePurchase, gameServerRespondeCode, state, iapSystemExceptReason, verifyFailedReason, extraArgs);
			}
		}
		/// <summary>
		/// Game-server verdict on a receipt, delivered through OnResponseFromGameServerCallback.
		/// </summary>
		public enum Response
		{
			Success,
			NetworkExcept,
			InvalidPurchaseExcept,
			DuplicateExcept,				// 重複購入（今回の購入を成功金とし、重複購入エラーとして取り扱って下さい）
			ExceededNumberOfPurchases,		// 購入制限回数オーバー
			UnknownProductExcept,			// 不明なアイテムがリクエストに来た
		}
		public delegate void OnCloseCallback(Result result);
		public delegate void OnResponseFromGameServerCallback(Response response, int responseCode);
		/// <summary>
		/// The purchase flow waits until responseCallback is invoked, either synchronously inside
		/// this callback or on a later frame. Until then the purchase stays open on SSIAPCS.
		/// </summary>
		public delegate void OnRequestToGameServerCallback(String sku, byte[] receipt, object extraArgs, OnResponseFromGameServerCallback responseCallback);
		/// <summary>
		/// timer is an absolute Time.time deadline. Until it passes, the task polls every frame;
		/// once SSIAPCS is seen not done, it drains that flow to IsDone and stops waiting. If no
		/// flow appears before the deadline, closeCallback receives the initial Result: Success,
		/// incompletePurchase true, code -1.
		/// </summary>
		private static IEnumerator OnIncompletePurchaseTask(
			CancellableSignal signal,
			object extraArgs,
			OnRequestToGameServerCallback requestCallback,
			OnCloseCallback closeCallback,
			float timer)
		{
			// stateを最後まで取っていれば実行されないが、もし何かが原因で途中でステートが止まってしまった際には、他で購入の処理が走ってしまわないようにするために、待ち時間内に一度は
			// 無敵購入がキャンセルされたかどうかの確認をしている。
			// 無敵購入がスタートされていれば、安全にステートマシンの処理が走るので、結局キャンセル能力は諦めて進行する。
			// とにかくステートをSSIAPCS.ClearState()を呼んで最後まで取ってあげることが大事。
			Result ret = new Result(
				true, -1, ResultState.Success, IapSystemExceptReason.None,
				VerifyFailedReason.None, extraArgs);
			while (Time.time < timer) {
				bool isStart = false;
				if (!SSIAPCS.IsDone) {
					isStart = true;
					while (!SSIAPCS.IsDone) {
						switch (SSIAPCS.State) {
						case 301:
							break;
						case 305:
							// This state is cleared without touching ret, which keeps whatever
							// state it already had.
							SSIAPCS.ClearState();
							SSIAPCS.ClearLastError();
							break;
						case 303:
							var errCode = SSIAPCS.LastError;
							SSIAPCS.FinishPurchase();
							ret.SetIapSystemExceptFromErrorCode(errCode);
							break;
						case 302:
						{
							// 購入完了　課金確認
							var sku = SSIAPCS.SkuFromIncompletePurchase;
							{
								// The nested iterator is stepped by hand so its yields become this
								// coroutine's yields, with a cancel check after each.
								var e = SendReceiptToServer(signal, sku, extraArgs, requestCallback);
								while (e.MoveNext()) {
									yield return e.Current;
									if(CancellableSignal.IsCanceled(signal))
										yield break;
								}
							}
							if(CancellableSignal.IsCanceled(signal))
								yield break;
							// The static handoff is read and reset at once, so the next flow
							// starts from Success and -1.
							var response = keepServerResponse;
							var responseCode = keepServerResponseCode;
							keepServerResponse = Response.Success;
							keepServerResponseCode = -1;
							ret.SetResponse(response, responseCode);
						}
							break;
						case 304:
							SSIAPCS.FinishPurchase();
							ret.state = ResultState.IapSystemExcept;
							ret.iapSystemExceptReason = IapSystemExceptReason.PurchaseNotFound;
							break;
						default:
							Debug.LogError("SSP_LOGIC_ERROR_STATE#2: " + SSIAPCS.State + ", SUBSTATE:" + SSIAPCS.SubState + ", " + SSIAPCS.LastError);
							SSIAPCS.ClearState();
							SSIAPCS.ClearLastError();
							ret.state = ResultState.IapSystemExcept;
							ret.iapSystemExceptReason = IapSystemExceptReason.UnknownState;
							break;
						}
						yield return 0;
						if(CancellableSignal.IsCanceled(signal))
							yield break;
					}
				}
				yield return 0;
				if(CancellableSignal.IsCanceled(signal))
					yield break;
				// 購入シーケンスが走っていれば無敵購入を終了する
				// 待ち時間が経過したときに無敵購入がキャンセルされていると後で困る事があるかもしれないので
				if (isStart) {
					// A drained flow ends the wait early, so the callback runs as soon as that
					// flow finishes instead of at the deadline.
					break;
				}
			}
			// A cancelled task never gets here, so its closeCallback is not called.
			IsRunning = false;
			if (closeCallback != null) {
				closeCallback(ret);
			}
		}
		/// <summary>
		/// A rejected start still calls closeCallback, with incompletePurchase true and reason
		/// Unavailable or AlreadyProcessed. setSignal chooses whether StartIncompletePurchaseFlow
		/// is triggered here; when false, the task only waits for a flow started elsewhere. For
		/// example, waitTime 3 at Time.time 12 gives a deadline of 15.
		/// </summary>
		public static void StartIncompletePurchase(
			object extraArgs,
			OnRequestToGameServerCallback requestCallback,
			OnCloseCallback closeCallback,
			float waitTime,
			bool setSignal)
		{
			if (!SSIAPCS.IsAvailable) {
				Debug.LogError("SSP_START_INCOMPLETE_PURCHASE_EXCEPT_IAP_NOT_AVAILABLE.");
				if (closeCallback != null) {
					closeCallback(new Result(
						true, -1, ResultState.IapSystemExcept, IapSystemExceptReason.Unavailable,
						VerifyFailedReason.None, extraArgs));
				}
				return;
			}
			if(!SSIAPCS.IsDone) {
				Debug.LogError("SSP_START_INCOMPLETE_PURCHASE_EXCEPT_LOGIC_ERROR. STATE:" + SSIAPCS.State + ", SUBSTATE:" + SSIAPCS.SubState + ", ERROR:" + SSIAPCS.LastError);
				if (closeCallback != null) {
					closeCallback(new Result(
						true, -1, ResultState.IapSystemExcept, IapSystemExceptReason.AlreadyProcessed,
						VerifyFailedReason.None, extraArgs));
				}
				return;
			}
			// stateが帰ってきていればstateの処理が優先されるようになる
			IsRunning = true;
			if (setSignal) {
				SSIAPCS.StartIncompletePurchaseFlow();
			}
			CoroutineTaskManager.AddTask(
				OnIncompletePurchaseTask(GenerateSignal(), extraArgs, requestCallback, closeCallback, Time.time + waitTime));
		}

		/// <summary>
		/// Uses the same guards as the incomplete flow, but its results carry incompletePurchase
		/// false. StoreAuthToken is set on SSIAPCS before StartPurchaseFlow is called.
		/// </summary>
		public static void StartPurchase(String sku, String storeAuthToken,
			object extraArgs,
			OnRequestToGameServerCallback requestCallback,
			OnCloseCallback closeCallback)
		{
			if (!SSIAPCS.IsAvailable) {
				if (closeCallback != null) {
					closeCallback(new Result(
						false, -1, ResultState.IapSystemExcept, IapSystemExceptReason.Unavailable,
						VerifyFailedReason.None, extraArgs));
				}
				return;
			}
			if(!SSIAPCS.IsDone) {
				Debug.LogError("SSP_START_PURCHASE_EXCEPT_LOGIC_ERROR. STATE:" + SSIAPCS.State + ", SUBSTATE:" + SSIAPCS.SubState + ", ERROR:" + SSIAPCS.LastError);
				if (closeCallback != null) {
					closeCallback(new Result(
						false, -1, ResultState.IapSystemExcept, IapSystemExceptReason.AlreadyProcessed,
						VerifyFailedReason.None, extraArgs));
				}
				return;
			}
			IsRunning = true;
			SSIAPCS.StoreAuthToken = storeAuthToken;
			SSIAPCS.StartPurchaseFlow(sku);
			CoroutineTaskManager.AddTask(
				OnPurchase(GenerateSignal(), sku, storeAuthToken, extraArgs, requestCallback, closeCallback));
		}
		private static IEnumerator OnPurchase(
			CancellableSignal signal,
			String sku, String storeAuthToken,
			object extraArgs,
			OnRequestToGameServerCallback requestCallback,
			OnCloseCallback closeCallback)
		{
			// ret starts as Canceled, so a flow that reaches IsDone without a handled state
			// reports a cancel.
			Result ret = new Result(
				false, -1, ResultState.Canceled, IapSystemExceptReason.None,
				VerifyFailedReason.None, extraArgs);
			while (!SSIAPCS.IsDone) {
				switch (SSIAPCS.State) {
				case 201:
					// iOSで定額課金のリストア購入時に訪れる
					if (SSIAPCS.SubState == 202) {
						// ForceClearPurchase ends this case rather than FinishPurchase. State 201
						// with any other SubState just waits another frame.
						SSIAPCS.ForceClearPurchase();
						ret.state = ResultState.Canceled;
					}
					break;
				case 222:
					SSIAPCS.FinishPurchase();
					ret.state = ResultState.Canceled;
					break;
				case 221:
					SSIAPCS.FinishPurchase();
					ret.state = ResultState.IapSystemExcept;
					ret.iapSystemExceptReason = IapSystemExceptReason.StoreFailed;
					break;
				case 203:
				{
					var errCode = SSIAPCS.LastError;
					SSIAPCS.FinishPurchase();
					ret.SetIapSystemExceptFromErrorCode(errCode);
				}
					break;
				case 202:
				{
					// 購入完了　課金確認
					var transactionId = SSIAPCS.TransactionId;
					// These values are read before SendReceiptToServer, which ends the purchase on
					// SSIAPCS with FinishPurchase or ForceClearPurchase.
					var skuDetail = SSIAPCS.GetSkuDetail(sku);
					// Androidはここで直接呼ぶ必要がある　iOSはレシートを使用する
					var purchaseData = SSIAPCS.PurchaseData;
					var dataSignature = SSIAPCS.DataSignature;
					{
						var e = SendReceiptToServer(signal, sku, extraArgs, requestCallback);
						while (e.MoveNext()) {
							yield return e.Current;
							if(CancellableSignal.IsCanceled(signal))
								yield break;
						}
					}
					if(CancellableSignal.IsCanceled(signal))
						yield break;
					// The store details are copied into ret only after the game-server reply has
					// arrived.
					var response = keepServerResponse;
					var responseCode = keepServerResponseCode;
					keepServerResponse = Response.Success;
					keepServerResponseCode = -1;
					ret.transactionId = transactionId;
					ret.skuDetail = skuDetail;
					ret.purchaseData = purchaseData;
					ret.dataSignature = dataSignature;
					ret.SetResponse(response, responseCode);
				}
					break;
				default:
					Debug.LogError("SSP_LOGIC_ERROR_STATE#3: " + SSIAPCS.State + ", SUBSTATE:" + SSIAPCS.SubState + ", ERROR:" + SSIAPCS.LastError);
					SSIAPCS.ClearState();
					SSIAPCS.ClearLastError();
					ret.state = ResultState.IapSystemExcept;
					ret.iapSystemExceptReason = IapSystemExceptReason.UnknownState;
					break;
				}
				
				yield return 0;
				if(CancellableSignal.IsCanceled(signal))
					yield break;
			}

			// 購入時にはストアから即時価格を取得できているはずだが、スマフォの設定言語変更等で価格情報に変化が出る場合があるので一応読み直しておく。
			var priceCurrencyString = SSIAPCS.GetPriceCurrencyString(sku);
			// An empty currency string leaves any earlier PriceMap entry in place; otherwise the
			// entry for this SKU is replaced or added.
			if (!String.IsNullOrEmpty(priceCurrencyString)) {
				PriceInfo info = new PriceInfo(sku,
					priceCurrencyString, SSIAPCS.GetPriceAmount(sku),
					SSIAPCS.GetPriceAmountAdvanced(sku, 2, 1),
					SSIAPCS.GetPriceAmountLocalizedString(sku),
					SSIAPCS.GetPriceSymbol(sku),
					SSIAPCS.GetPriceSymbolWithoutCurrencyCode(sku));
				PriceInfo oldInfo;
				if (PriceMap.TryGetValue(sku, out oldInfo)) {
					PriceMap[sku] = info;
				} else {
					PriceMap.Add(sku, info);
				}
			}
			// IsRunning is cleared and closeCallback runs once, here; a cancelled purchase returns
			// earlier without doing either.
			IsRunning = false;
			if (closeCallback != null) {
				closeCallback(ret);
			}
		}
		/// <summary>
		/// Without a requestCallback there is nothing to wait for, and the purchase is finished as
		/// Success with code -1. The reply closure writes this iterator's locals, so a synchronous
		/// reply ends the wait before the first frame.
		/// </summary>
		private static IEnumerator SendReceiptToServer(
			CancellableSignal signal,
			String sku, object extraArgs, OnRequestToGameServerCallback requestCallback)
		{
			var receipt = SSIAPCS.Receipt;
			var isWait = requestCallback != null;
			Response response = Response.Success;
			int responseCode = -1;
			if (requestCallback != null) {
				// コールバック内の処理は自クラス内で定義されている構造体（値）を変更するだけの処理なので非同期性は意識しない
				requestCallback(sku, receipt, extraArgs, delegate (Response setResponse, int setResponseCode) {
					isWait = false;
					response = setResponse;
					responseCode = setResponseCode;
				});
			}
			// If cancelled while waiting, the handoff fields are not written; callers check the
			// same signal and stop.
			while (isWait) {
				yield return 0;
				if(CancellableSignal.IsCanceled(signal))
					yield break;
			}
			// NetworkExcept force-clears the purchase, while every other Response finishes it.
			switch (response) {
			case Response.NetworkExcept:
				SSIAPCS.ForceClearPurchase();
				// ここでFinishPurchaseを呼んではいけない理由はないはず
				// ここでまでStateが来たのであれば、同時にIsDoneがTrueになる
				break;
			case Response.Success:
			case Response.InvalidPurchaseExcept:
				// 以下３つの場合には終了コールする
			case Response.DuplicateExcept:
			case Response.ExceededNumberOfPurchases:
			case Response.UnknownProductExcept:
				SSIAPCS.FinishPurchase();
				// ここでまでStateが来たのであれば、同時にIsDoneがTrueになる
				break;
			}
			// keepServerResponse, keepServerResponseCode
			// onCallbackがセットされていない場合 -> Response.Success, -1
			keepServerResponse = response;
			keepServerResponseCode = responseCode;
		}
	}
}
