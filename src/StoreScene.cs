/*
 * Drives the in-game store screen. On open it binds every tab and buy event from StoreView and its
 * sub-views. It then steps through a three-state sequence (LoadingData, Wait, WaitDone) that fills
 * localized labels, queues and preloads every product image in the "Store" group, and only then
 * initializes and shows the view on StoreControl.TabType. Tab handlers rebuild the visible content
 * through SetItems from the static DisplayList of each store data wrapper. Each buy handler reads
 * the product index from the clicked GameObject's name, preloads its image, opens the shared buy
 * popup, calls the matching StoreControl purchase, sends tracking on success and finally shows a
 * result popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Ext.Event;
using Ext.String;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Entity;

namespace Quaretra
{
	/// <summary>
	/// Overrides the base Scene hooks OnOpen, OnClose, OnUpdate and OnBack; State, SetState and
	/// AddStateTask come from that base.
	/// </summary>
	public class StoreScene : Scene
	{
		/// <summary>
		/// States in order of progress; SetSceneTitle shows a tab title only once State is
		/// WaitDone.
		/// </summary>
		public enum STATE {
			LoadingData,
			Wait,
			WaitDone
		}
		/// <summary>
		/// Tab kinds whose order matches the sceneView.Menus indices used by the OnTab handlers,
		/// Recommend at 0 through Headphone at 5; SetStateWaitDone relies on this by casting
		/// StoreControl.TabType to int as a Menus index.
		/// </summary>
		public enum TYPE {
			Recommend,
			Diamond,
			Ruby,
			RhythmPoint,
			CardPack,
			Headphone,
		}

		/// <summary>
		/// Set in OnOpen and dereferenced by nearly every method, so none of them may run before
		/// OnOpen.
		/// </summary>
		StoreView sceneView;
		/// <summary>
		/// Localized tab titles filled once in SetStateLoadingData and chosen by SetSceneTitle
		/// according to sceneView.Type.
		/// </summary>
		protected string sceneTitleText;
		protected string sceneRecommendText;
		protected string sceneDiamondText;
		protected string sceneRubyText;
		protected string sceneRhythmPointText;
		protected string sceneCardPackText;
		protected string sceneHeadphoneText;
		List<StoreItem> Items;

		protected override void OnOpen() {
			Capabilities.Add("topView", null);

			Mina.Wrapper.BgmPlayer.PlaySingle(AssetPathControl.BGM_MAIN, true, 0.7f, true, true);

			// The cast assumes the scene's view component is a StoreView; any other type throws
			// InvalidCastException and stops the rest of OnOpen.
			sceneView = (StoreView)SceneViewComponent;
			// Each tab event maps to a handler that switches to the matching TYPE and Menus index.
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.Back,
				(evt, arg) => OnBack()
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.TabRecommend,
				(evt, arg) => OnTabRecommend()
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.TabDiamond,
				(evt, arg) => OnTabDiamond()
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.TabRuby,
				(evt, arg) => OnTabRuby()
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.TabRhythmPoint,
				(evt, arg) => OnTabRhythmPoint()
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.TabCardPack,
				(evt, arg) => OnTabCardPack()
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.TabHeadphone,
				(evt, arg) => OnTabHeadphone()
			);
			// Buy events pass the clicked GameObject as arg, and the handlers parse its name as a
			// DisplayList index, so buy buttons must be named with their integer index.
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.BuyDiamondItem,
				(evt, arg) => OnBuyDiamond((GameObject)arg)
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.BuyRhythmPoint,
				(evt, arg) => OnBuyRhythmPoint((GameObject)arg)
			);
			sceneView.BindEvent<StoreView.EVENT>(
				StoreView.EVENT.BuyHeadphone,
				(evt, arg) => OnBuyHeadphone((GameObject)arg)
			);
			// Recommend, Ruby and CardPack events come from the sub-views, not from StoreView; the
			// recommend Detail event passes the index as an int directly.
			sceneView.RecommendView.BindEvent<StoreRecommendView.EVENT>(
				StoreRecommendView.EVENT.Buy,
				(evt, arg) => OnBuyRecommend((GameObject)arg)
			);
			sceneView.RecommendView.BindEvent<StoreRecommendView.EVENT>(
				StoreRecommendView.EVENT.Detail,
				(evt, arg) => OnDetailRecommend((int)arg)
			);
			sceneView.RubyView.BindEvent<StoreRubyView.EVENT>(
				StoreRubyView.EVENT.Buy,
				(evt, arg) => OnBuyRuby((GameObject)arg)
			);
			sceneView.CardPackView.BindEvent<StoreCardPackView.EVENT>(
				StoreCardPackView.EVENT.Buy,
				(evt, arg) => OnBuyCardPack((GameObject)arg)
			);

			// The same channel name and method group must be passed to Remove in OnClose to
			// unsubscribe; SetStateWaitDone fires this channel once loading is done.
			BroadcastTunnel<string, object[]>.Add("com.quaretra.update.mark", OnUpdateNewMark);

			// Clears the indicator and fade left from the previous scene, then keeps view and
			// scene hidden until SetStateWaitDone reveals them after preloading.
			LoadingIndicator.Complete();
			Fade.Close();

			sceneView.Hide();
			SceneControl.HideScene();

			// The remaining setup continues through the state methods and their state task.
			SetStateLoadingData();
		}

		protected override void OnClose() {
			BroadcastTunnel<string, object[]>.Remove("com.quaretra.update.mark", OnUpdateNewMark);
		}

		/// <summary>
		/// Only the Recommend tab is checked each update because it is the tab with time-limited
		/// entries.
		/// </summary>
		protected override void OnUpdate() {
			// Update timelimit-item
			if (sceneView.Type == TYPE.Recommend)
				Update(sceneView.Menus[0].Items);
		}

		/// <summary>
		/// The scene switch to SceneControl.PrevSceneId happens only in the SetupBackground
		/// completion callback, with the loading indicator active until then.
		/// </summary>
		protected override void OnBack() {
			RecommendStoreDataWrapper.HideNewMark();

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
			LoadingIndicator.Active();
			ViewControl.SetupBackground(
				() => {
					SetStateOpenScene(SceneControl.PrevSceneId);
				}
			);
		}

		/// <summary>
		/// The broadcast args are ignored; the null guard covers a notification arriving before
		/// OnOpen has cached the view.
		/// </summary>
		void OnUpdateNewMark(object[] args = null) {
			if (sceneView == null) return;
			sceneView.SetMark(StoreControl.IsNewMark);
		}

		/// <summary>
		/// Rebuilds whichever tab is showing with the selected menu's items; used after the
		/// recommend list is recomputed.
		/// </summary>
		public void SetCurrentItems() {
			SetItems(sceneView.Type, sceneView.SelectedMenu.Items);
		}

		/// <summary>
		/// Out-of-range indices, null entries and empty descriptions return before the sound plays,
		/// so nothing visible happens.
		/// </summary>
		void OnDetailRecommend(int index)
		{
			if (RecommendStoreDataWrapper.DisplayList.Count <= index) return;

			RecommendStoreDataWrapper.Data data = RecommendStoreDataWrapper.DisplayList[index];
			if (data == null || string.IsNullOrEmpty(data.Description)) return;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			ViewControl.OpenStoreDetailPopup(data.Description, () => {});
		}

		/// <summary>
		/// The wrapper decides whether its display list is stale; only then is the list recomputed
		/// and the tab rebuilt, so the rebuild does not run on every frame.
		/// </summary>
		void Update(List<StoreItem> storeItems)
		{
			if (sceneView.Type == TYPE.Recommend && RecommendStoreDataWrapper.IsUpdateDisplayList())
			{
				RecommendStoreDataWrapper.UpdateDisplayList();
				SetCurrentItems();
			}
		}

		/// <summary>
		/// Each tab handler pairs a TYPE with the Menus entry at the same position; SetItems does
		/// the actual switch.
		/// </summary>
		void OnTabRecommend() {
			SetItems(TYPE.Recommend, sceneView.Menus[0].Items);
		}

		void OnTabDiamond() {
			SetItems(TYPE.Diamond, sceneView.Menus[1].Items);
		}

		void OnTabRuby() {
			SetItems(TYPE.Ruby, sceneView.Menus[2].Items);
		}

		void OnTabRhythmPoint() {
			SetItems(TYPE.RhythmPoint, sceneView.Menus[3].Items);
		}

		void OnTabCardPack() {
			SetItems(TYPE.CardPack, sceneView.Menus[4].Items);
		}

		void OnTabHeadphone() {
			SetItems(TYPE.Headphone, sceneView.Menus[5].Items);
		}

		/// <summary>
		/// Recommend purchase: index from the object name, image preload under the loading
		/// indicator, buy popup with price and a detail button, then StoreControl.BuyRecommend.
		/// </summary>
		void OnBuyRecommend(GameObject go) {
			// The name must be a plain integer; int.Parse throws a FormatException otherwise.
			int index = int.Parse(go.name);
			// An index at or past the end is ignored, e.g. name "5" with five entries returns
			// here.
			if (RecommendStoreDataWrapper.DisplayList.Count <= index) return;

			RecommendStoreDataWrapper.Data data = RecommendStoreDataWrapper.DisplayList[index];
			if (data == null) return;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();
			// The popup opens only after the small product image has loaded, so it can show the
			// image at once.
			PreloadControl.PreloadTexture(data.ProductSmallImagePath, ()=> 
			{
				LoadingIndicator.Complete();
				// Recommend passes false for isBasic; every other buy flow passes true.
				OpenStoreBuyPopup(
					StoreBuyPopup.TYPE.Recommend,
					data.ProductSmallImagePath,
					false,
					null,
					(StoreBuyPopup.Param extraParams) =>
					{
						extraParams.price = data.Price.ToCommaSeparatedStringI(3);
						// The detail button hides the buy popup while the description is open and
						// shows it again from that popup's close callback, so the two never
						// overlap.
						extraParams.detailClickedCallback = (pop) =>
						{
							Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
							pop.Hide();
							ViewControl.OpenStoreDetailPopup(data.Description, ()=> 
							{
								pop.Show();	
							});
						};
					},
					(Popup pop, Popup.Result btn) =>
					{
						if (btn.isOk)
						{
							// The indicator stays active until the server callback arrives.
							LoadingIndicator.Active();

							StoreControl.BuyRecommend(
								data,
								(int responseCode, List<RecentProvide> provideList) =>
								{
									LoadingIndicator.Complete();

									// Code 1000 is the branch that counts the purchase and sends
									// tracking; any other code only refreshes the list and shows
									// the result popup.
									if (responseCode == 1000)
									{
										// A code missing from CountMap is added as 0 and then
										// incremented, so the first purchase stores 1 and later
										// ones add one each.
										if (StoreControl.CountMap.ContainsKey(data.Code))
											++StoreControl.CountMap[data.Code];
										else
										{
											StoreControl.CountMap.Add(data.Code, 0);
											++StoreControl.CountMap[data.Code];
										}
										TrackingBusinessControl.SendProvideList(provideList, "Event", data.AnalyticsData, data.AnalyticsData);
										TrackingControl.TrackEvent("03_store", "01_recommendStore", null, null, data.AnalyticsData);
										// The currency-use event depends on PaymentType: diamond
										// and rhythm point payments log different events, and any
										// other type logs none.
										switch (data.PaymentType)
										{
										case ItemCategory.PaidDiamond:
										case ItemCategory.FreeDiamond:
											TrackingControl.TrackEvent("01_economy", "05_useDiamond", "Event", "RecommendStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
											break;
										case ItemCategory.PaidRhythmPoint:
										case ItemCategory.FreeRhythmPoint:
											TrackingControl.TrackEvent("01_economy", "02_useRhythmPoint", "Event", "RecommendStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
											break;
										}

										// Both branches recompute the recommend list and redraw
										// the tab before the result popup, so counts and sold-out
										// state are current after success or failure.
										RecommendStoreDataWrapper.UpdateDisplayList();
										OnTabRecommend();

										// The literal 1000 equals responseCode in this branch.
										DoBuyResult(1000, provideList);
									}
									else
									{
										RecommendStoreDataWrapper.UpdateDisplayList();
										OnTabRecommend();

										DoBuyResult(responseCode, provideList);
									}
								}
							);
						}
						else
						{}
					}
				);
			});
		}

		/// <summary>
		/// Ruby purchase; same flow as recommend, plus a card inventory capacity check before
		/// buying.
		/// </summary>
		void OnBuyRuby(GameObject go) {
			int index = int.Parse(go.name);
			if (RubyStoreDataWrapper.DisplayList.Count <= index) return;

			RubyStoreDataWrapper.Data data = RubyStoreDataWrapper.DisplayList[index];
			if (data == null) return;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();

			PreloadControl.PreloadTexture(data.ProductImagePath, ()=> 
			{
				LoadingIndicator.Complete();
				OpenStoreBuyPopup(
					StoreBuyPopup.TYPE.Ruby,
					data.ProductImagePath,
					true,
					null,
					(StoreBuyPopup.Param extraParams) =>
					{
						extraParams.price = data.Price.ToCommaSeparatedStringI(3);
					},
					(Popup pop, Popup.Result btn) =>
					{
						if (btn.isOk)
						{
							// The capacity check runs only when IsInventoryMax is false. Example:
							// max 100, 95 cards held, Quantity 4 plus BonusQuantity 2 gives 101,
							// which exceeds 100, so the expand presenter opens instead of buying.
							if (!data.IsInventoryMax) 
							{
								int count = data.Quantity + data.BonusQuantity;
								if (UserControl.CardInvenMaxCount < InventoryControl.CardMap.Count + count)
								{
									pop.Hide ();
					
									// If expansion is accepted the store switches to the Diamond
									// tab; if declined the buy popup is shown again.
									PresenterFactory.Open (PresenterFactory.Type.InventoryExpand, new InventoryExpandPresenter.Param () { type = InventoryExpandPresenter.StateType.CardPack }, (IPresenter.Result result) => {
										if(result.isOk)
										{
											OnTabDiamond();
										}
										else
										{
											pop.Show ();
										}
									});
									// Returning here sends no purchase; the user has to confirm
									// again afterwards.
									return;
								}
							}

							LoadingIndicator.Active();
							StoreControl.BuyRuby(
								data,
								(int responseCode, List<RecentProvide> provideList) =>  
								{
									LoadingIndicator.Complete();
									if (responseCode == 1000)
									{
										TrackingBusinessControl.SendProvideList(provideList, "Event", data.AnalyticsData, data.AnalyticsData);
										TrackingControl.TrackEvent("03_store", "03_emeraldStore", null, null, data.AnalyticsData);
										TrackingControl.TrackEvent("01_economy", "08_useEmerald", "Event", "EmeraldStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
									}
									// Runs for every response code, success included.
									DoBuyResult(responseCode, provideList);
								}
							);
						}
						else
						{}
					}
				);
			});
		}

		/// <summary>
		/// Card pack purchase; the capacity check applies only to rhythm-point payments.
		/// </summary>
		void OnBuyCardPack(GameObject go) {
			int index = int.Parse(go.name);
			if (CardStoreDataWrapper.DisplayList.Count <= index) return;

			CardStoreDataWrapper.Data data = CardStoreDataWrapper.DisplayList[index];
			if (data == null) return;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			LoadingIndicator.Active();

			PreloadControl.PreloadTexture(data.ProductImagePath, ()=> 
			{
				LoadingIndicator.Complete();
				OpenStoreBuyPopup(
					StoreBuyPopup.TYPE.CardPack,
					data.ProductImagePath,
					true,
					null,
					(StoreBuyPopup.Param extraParams) =>
					{
						extraParams.price = data.Price.ToCommaSeparatedStringI(3);
					},
					(Popup pop, Popup.Result btn) =>
					{
						if (btn.isOk)
						{
							// Diamond-paid packs skip the card capacity check and go straight to
							// the purchase; the count uses the same Quantity plus BonusQuantity
							// sum as ruby.
							if(data.PaymentType == ItemCategory.PaidRhythmPoint || data.PaymentType == ItemCategory.FreeRhythmPoint)
							{
								int count = data.Quantity + data.BonusQuantity;
								if (UserControl.CardInvenMaxCount < InventoryControl.CardMap.Count + count)
								{
									pop.Hide ();
					
									PresenterFactory.Open (PresenterFactory.Type.InventoryExpand, new InventoryExpandPresenter.Param () { type = InventoryExpandPresenter.StateType.CardPack }, (IPresenter.Result result) => {
										if(result.isOk)
										{
											OnTabDiamond();
										}
										else
										{
											pop.Show ();
										}
									});
									return;
								}
							}

							LoadingIndicator.Active();
							StoreControl.BuyCardPack(
								data,
								(int responseCode, List<RecentProvide> provideList) =>  
								{
									LoadingIndicator.Complete();
									if (responseCode == 1000)
									{
										// Mission progress is counted only on code 1000, before
										// tracking.
										MissionControl.BuyCardPack();

										TrackingControl.TrackEvent("03_store", "05_cardPackStore", null, null, data.AnalyticsData);
										switch (data.PaymentType)
										{
										case ItemCategory.PaidDiamond:
										case ItemCategory.FreeDiamond:
											TrackingControl.TrackEvent("01_economy", "05_useDiamond", data.EventCode, "CardPackStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
											break;
										case ItemCategory.PaidRhythmPoint:
										case ItemCategory.FreeRhythmPoint:
											TrackingControl.TrackEvent("01_economy", "02_useRhythmPoint", data.EventCode, "CardPackStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
											break;
										}
									}
									DoBuyResult(responseCode, provideList);
								}
							);
						}
						else
						{}
					}
				);
			});
		}

		/// <summary>
		/// Diamond purchase through in-app purchase: no loading indicator around the preload, a
		/// localized store price, and DoBuyIAPResult for the outcome.
		/// </summary>
		void OnBuyDiamond(GameObject go) {
			int index = int.Parse(go.name);
			if (DiamondStoreDataWrapper.DisplayList.Count <= index) return;

			DiamondStoreDataWrapper.Data data = DiamondStoreDataWrapper.DisplayList[index];
			if (data == null) return;

			// Captured once at tap time, so the event image choice and the isEvent flag sent with
			// tracking use the same moment even if the preload takes a while.
			DateTime now = TimeControl.CurrentTime;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			PreloadControl.PreloadTexture(data.ProductImagePath, ()=> 
			{
				// The first event valid at now wins and the loop stops there; its image replaces
				// the default only when its path string is not empty, otherwise the default stays.
				WWWFile.DownloadPath path = data.ProductImagePath;
				bool isEvent = data.IsEvent(now);
				if (isEvent && data.Events != null)
				{
					for (int i=0; i<data.Events.Length; ++i)
					{
						DiamondStoreEventDataWrapper.Data eventData = data.Events[i];
						if (eventData.IsValid(now))
						{
							if (!string.IsNullOrEmpty(eventData.ProductImagePath.ToString()))
								path = eventData.ProductImagePath;
							break;
						}
					}
				}
				
				OpenStoreBuyPopup(
					StoreBuyPopup.TYPE.Diamond,
					path,
					true,
					null,
					(StoreBuyPopup.Param extraParams) =>
					{
						// Both price symbol and price text are written into the popup param by
						// GetLocalizedPriceString for this SKU.
						StoreControl.GetLocalizedPriceString(data.Sku, data.Price, out extraParams.priceSymbol, out extraParams.price);
					},
					(Popup pop, Popup.Result btn) =>
					{
						if (btn.isOk)
						{
							LoadingIndicator.Active();
							StoreControl.BuyDiamond(
								data,
								(StoreControl.IAP_RESULT result, int responseCode, List<RecentProvide> provideList, short[] events, string transactionId, string skuDetail, string purchaseData, string dataSignature) =>
								{                           
									LoadingIndicator.Complete();
									// Success is judged by IAP_RESULT.Ok rather than responseCode;
									// on Ok the item's event state takes the returned events,
									// tracking includes the transaction data, and the Diamond tab
									// is redrawn.
									if (result == StoreControl.IAP_RESULT.Ok)
									{
										data.OnPurchase(events);
										TrackingBusinessControl.SendProvideList(provideList, isEvent ? "Event" : "Normal", data.AnalyticsData, data.AnalyticsData);
										TrackingControl.TrackEvent("03_store", "02_diamondStore", null, null, data.AnalyticsData);
										TrackingControl.TrackPurchase(data.Sku, data.AnalyticsData, data.CurrencyCode, data.Price, data.Quantity, transactionId, skuDetail, purchaseData, dataSignature);
										OnTabDiamond();
									}
									DoBuyIAPResult(result, responseCode, provideList);
								}
							);
						}
						else
						{}
					}
				);
			});
		}

		/// <summary>
		/// Rhythm point is the only flow that passes a description (data.Desc) as the popup
		/// message; the others pass null, which becomes an empty message.
		/// </summary>
		void OnBuyRhythmPoint(GameObject go) {
			int index = int.Parse(go.name);
			if (RhythmPointStoreDataWrapper.DisplayList.Count <= index) return;

			RhythmPointStoreDataWrapper.Data data = RhythmPointStoreDataWrapper.DisplayList[index];
			if (data == null) return;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

			PreloadControl.PreloadTexture(data.ProductImagePath, ()=> 
			{
				OpenStoreBuyPopup(
					StoreBuyPopup.TYPE.RhythmPoint,
					data.ProductImagePath,
					true,
					data.Desc,
					(StoreBuyPopup.Param extraParams) =>
					{
						extraParams.price = data.Price.ToCommaSeparatedStringI(3);
					},
					(Popup pop, Popup.Result btn) =>
					{
						if (btn.isOk)
						{
						    LoadingIndicator.Active();
						    StoreControl.BuyRhythmPoint(
						    	data,
						    	(int responseCode, List<RecentProvide> provideList) =>  
						    	{
						    		LoadingIndicator.Complete();
			                        if (responseCode == 1000)
						    		{
										// data.EventCode is passed where the recommend and ruby
										// flows pass "Event".
										TrackingBusinessControl.SendProvideList(provideList, data.EventCode, data.AnalyticsData, data.AnalyticsData);
										TrackingControl.TrackEvent("03_store", "04_rhythmPointStore", null, null, data.AnalyticsData);
					    				// The currency-use event logged here is 05_useDiamond for
					    				// every rhythm point product.
					    				TrackingControl.TrackEvent("01_economy", "05_useDiamond", data.EventCode, "RhythmPointStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
						    		}
						    		DoBuyResult(responseCode, provideList);
						    	}
						    );
						}
						else
						{}
					}
				);
			});
		}

		/// <summary>
		/// Headphone purchase; same shape as rhythm point but with no popup message.
		/// </summary>
		void OnBuyHeadphone(GameObject go) {
			int index = int.Parse(go.name);
			if (HeadphoneStoreDataWrapper.DisplayList.Count <= index) return;

			HeadphoneStoreDataWrapper.Data data = HeadphoneStoreDataWrapper.DisplayList[index];
			if (data == null) return;

			Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			PreloadControl.PreloadTexture(data.ProductImagePath, ()=> 
			{
				OpenStoreBuyPopup(
					StoreBuyPopup.TYPE.Headphone,
					data.ProductImagePath,
					true,
					null,
					(StoreBuyPopup.Param extraParams) =>
					{
						extraParams.price = data.Price.ToCommaSeparatedStringI(3);
					},
					(Popup pop, Popup.Result btn) =>
					{
						if (btn.isOk)
						{
						    LoadingIndicator.Active();
						    StoreControl.BuyHeadphone(
								data,
								(int responseCode, List<RecentProvide> provideList) =>  
								{
									LoadingIndicator.Complete();
			                        if (responseCode == 1000)
						    		{
										TrackingBusinessControl.SendProvideList(provideList, data.EventCode, data.AnalyticsData, data.AnalyticsData);
										TrackingControl.TrackEvent("03_store", "06_headphoneStore", null, null, data.AnalyticsData);
										TrackingControl.TrackEvent("01_economy", "05_useDiamond", data.EventCode, "HeadphoneStore", "Quantity", data.Price, data.AnalyticsData, data.Price);
						    		}
						    		DoBuyResult(responseCode, provideList);
						    	}
						    );
						}
						else
						{}
					}
				);
			});
		}

		/// <summary>
		/// Plays the purchase-done sequence for provideList first and opens the IAP result popup
		/// only from its completion callback, so the two appear in order.
		/// </summary>
		void DoBuyIAPResult(
			StoreControl.IAP_RESULT result,
			int responseCode,
			List<RecentProvide> provideList)
		{
			ViewControl.PlayPurchaseDonePopup(
				provideList,
				()=>
				{
					ViewControl.OpenInAppPurchaseResultPopup(
						result,
						responseCode,
						()=> {}
					);
				}
			);
		}


		/// <summary>
		/// Chains the result popup after the purchase-done sequence. Confirming a shortage popup
		/// jumps to the tab where that currency is sold: -6001 to Diamond, -6004 to RhythmPoint;
		/// other codes do not switch tabs.
		/// </summary>
		void DoBuyResult(
			int result,
			List<RecentProvide> provideList)
		{
			ViewControl.PlayPurchaseDonePopup(
				provideList,
				()=>
				{
					OpenBuyResultPopup(
                       result,
                       (isOk) =>
                       {
                       	   switch (result)
                           {
                           case -6001: // SHORTAGE_DIAMOND
                               if (isOk) OnTabDiamond();
                               break;
                           case -6004: // SHORTAGE_RHYTHMPOINT
                               if (isOk) OnTabRhythmPoint();
                               break;
                           }
                       }
                   );
				}
			);
		}

		/// <summary>
		/// Maps a response code to a popup. 1000, -6007, -6018 and any other code open a one-button
		/// notice (locale ids 6000, 6001, 6022, 6002) that reports true when closed; the three
		/// shortage codes pass the callback to their own popup, which supplies the bool.
		/// </summary>
		void OpenBuyResultPopup(
		    int result,
		    Action<bool> callback)
		{
		    switch (result)
		    {
		    case 1000:
		        ViewControl.OpenNotice1BtnPopup(6000, ()=>
		        {
		            // A null callback is allowed; the notice still closes.
		            if (callback != null) callback(true);
		        });
		        break;

		    case -6001: // SHORTAGE_DIAMOND
		        ViewControl.OpenShortageDiamondPopup(callback);
		        break;

		    case -6004: // SHORTAGE_RHYTHMPOINT
		        ViewControl.OpenShortageRhythmPointPopup(callback);
		        break;

		    case -6035: // SHORTAGE_RUBY
		        ViewControl.OpenShortageRubyPopup(callback);
		        break;

			case -6007:
				ViewControl.OpenNotice1BtnPopup(6001, ()=>
				{
					if (callback != null) callback(true);
				});
				break;

			case -6018:
				ViewControl.OpenNotice1BtnPopup(6022, ()=>
				{
					if (callback != null) callback(true);
				});
				break;

		    default:
		        ViewControl.OpenNotice1BtnPopup(6002, ()=>
		        {
		            if (callback != null) callback(true);
		        });
		        break;
		    }
		}

		/// <summary>
		/// Fills the shared Param with the locale 6025 title and button texts, then runs the
		/// caller's extraParams, so fields such as price set there overwrite these defaults before
		/// the popup opens.
		/// </summary>
		Popup OpenStoreBuyPopup(
			StoreBuyPopup.TYPE type,
			WWWFile.DownloadPath imagePath,
			bool isBasic,
			string description,
			Action<StoreBuyPopup.Param> extraParams,
			Popup.OnResultCallback callback)
		{
			StoreBuyPopup.Param param = new StoreBuyPopup.Param();
			param.title = LocaleControl.GetString(6025, LocaleControl.LanguageBuiltInType, LocaleType.Title, 0);
			// message is never null, while description keeps the null that was passed.
			param.message = description == null ? string.Empty : description;
			param.btnOkText = LocaleControl.GetString(6025, LocaleControl.LanguageBuiltInType, LocaleType.Button, 0);
			param.btnCancelText = LocaleControl.GetString(6025, LocaleControl.LanguageBuiltInType, LocaleType.Button, 1);
			param.itemPath = imagePath;
			param.type = type;
			param.description = description;

			if (extraParams != null) extraParams(param);

			return Popup.Open("Popup_Store_Buy", param, callback);
		}

		/// State controls
		void SetStateLoadingData() {
			// Fills every title and tab label before the first frame is shown, then hands off to
			// SetStateWait through a state task.
			SetState(STATE.LoadingData);

			sceneTitleText    = LocaleControl.GetString(20102033);
			sceneRecommendText = LocaleControl.GetString(20102034);
			sceneDiamondText  = LocaleControl.GetString(20102035);
			sceneRubyText  = LocaleControl.GetString(20102036);
			sceneRhythmPointText = LocaleControl.GetString(20102037);
			sceneCardPackText = LocaleControl.GetString(20102038);
			sceneHeadphoneText = LocaleControl.GetString(20102039);

			sceneView.Menus[0].button.Text = LocaleControl.GetString(20404036);
			sceneView.Menus[1].button.Text = LocaleControl.GetString(20404037);
			sceneView.Menus[2].button.Text = LocaleControl.GetString(20404038);
			sceneView.Menus[3].button.Text = LocaleControl.GetString(20404039);
			sceneView.Menus[4].button.Text = LocaleControl.GetString(20404040);
			sceneView.Menus[5].button.Text = LocaleControl.GetString(20404041);

			sceneView.SetHeadline(sceneTitleText);
			SetSceneTitle();

			// The task sees idleFrame 0 on its first run and 1 on its second, so SetStateWait is
			// called on the second run.
			int idleFrame = 0;
			AddStateTask(
				() => {
					// Wait a few frames for display to update before processing next task
					if (1 <= idleFrame) {
						SetStateWait();
					}
					++idleFrame;
				}
			);
		}

		/// <summary>
		/// Queues every product image from all six display lists into the "Store" group and
		/// preloads them together; SetStateWaitDone runs only in the completion callback.
		/// </summary>
		void SetStateWait() {
			SetState(STATE.Wait);

			DateTime now = TimeControl.CurrentTime;

			for (int i=0; i<RecommendStoreDataWrapper.DisplayList.Count; ++i)
			{
				RecommendStoreDataWrapper.Data data = RecommendStoreDataWrapper.DisplayList[i];
				if (data == null) continue;

				PreloadControl.AddDownloadPath("Store", data.ProductImagePath);
			}
			
			for (int i=0; i<DiamondStoreDataWrapper.DisplayList.Count; ++i)
			{
				DiamondStoreDataWrapper.Data data = DiamondStoreDataWrapper.DisplayList[i];
				if (data == null) continue;

				// An item in an event queues only the first valid event's image instead of its
				// default; if no event is valid, nothing is queued for that item.
				bool isEvent = data.IsEvent(now);
				if (isEvent)
				{
					DiamondStoreEventDataWrapper.Data[] events = data.Events;
					if (events != null)
					{
						for (int j=0; j<events.Length; ++j)
						{
							DiamondStoreEventDataWrapper.Data eventData = events[j];
							if (eventData.IsValid(now))
							{
								if (eventData.ProductImagePath != null)
									PreloadControl.AddDownloadPath("Store", eventData.ProductImagePath);
								break;
							}
						}
					}
				}
				else
				{
					PreloadControl.AddDownloadPath("Store", data.ProductImagePath);
				}
			}

			for (int i=0; i<RhythmPointStoreDataWrapper.DisplayList.Count; ++i)
			{
				RhythmPointStoreDataWrapper.Data data = RhythmPointStoreDataWrapper.DisplayList[i];
				if (data == null) continue;

				PreloadControl.AddDownloadPath("Store", data.ProductImagePath);
			}

			for (int i=0; i<HeadphoneStoreDataWrapper.DisplayList.Count; ++i)
			{
				HeadphoneStoreDataWrapper.Data data = HeadphoneStoreDataWrapper.DisplayList[i];
				if (data == null) continue;

				PreloadControl.AddDownloadPath("Store", data.ProductImagePath);
			}
			for (int i=0; i<CardStoreDataWrapper.DisplayList.Count; ++i) {
				CardStoreDataWrapper.Data data = CardStoreDataWrapper.DisplayList[i];
				if (data == null) continue;

				PreloadControl.AddDownloadPath("Store", data.ProductImagePath);
			}
			for (int i=0; i<RubyStoreDataWrapper.DisplayList.Count; ++i) {
				RubyStoreDataWrapper.Data data = RubyStoreDataWrapper.DisplayList[i];
				if (data == null) continue;
				
				PreloadControl.AddDownloadPath("Store", data.ProductImagePath);
			}

			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("Store", () => {
				LoadingIndicator.Complete();

				SetStateWaitDone();
			});
		}

		/// <summary>
		/// Fires the mark broadcast so OnUpdateNewMark sets the mark, initializes the view, selects
		/// StoreControl.TabType and finally reveals the view and scene hidden in OnOpen.
		/// </summary>
		void SetStateWaitDone() {
			SetState(STATE.WaitDone);

			BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", null);

			sceneView.Initialize();

			// (int)TabType indexes Menus directly, which depends on TYPE order matching menu
			// order.
			SetItems(StoreControl.TabType, sceneView.Menus[(int)StoreControl.TabType].Items);
			sceneView.Show();
			SceneControl.ShowScene();
		}

		/// Control methods
		void SetItems(TYPE type, List<StoreItem> shopItems) {
			// Recommend, Ruby and CardPack fill slots lazily through a per-index param callback;
			// Diamond, RhythmPoint and Headphone get a full param array applied to shopItems.
			sceneView.SetState(type);
			
			float itemImageWidth = 0;
			float itemBuyButtonSize = 0;

			switch (type)
			{
			case TYPE.Recommend:
				// The recommend data is saved asynchronously each time this tab is shown.
				RecommendStoreDataWrapper.SaveAsync();
				// The second callback refreshes one slot's remaining time. The format depends on
				// the span: at least a day shows days and hours, at least an hour shows hours and
				// minutes, otherwise minutes and seconds. Example: 26 h 30 m left is TotalDays
				// 1.1, shown as 1 day 2 hours.
				sceneView.RecommendView.SetSlot(RecommendStoreDataWrapper.DisplayList.Count, (view, index) => GetRecommendParams(index), ((view, index) =>
				{
					DateTime now = TimeControl.CurrentTime;
					if (index < RecommendStoreDataWrapper.DisplayList.Count)
					{
						RecommendStoreDataWrapper.Data data = RecommendStoreDataWrapper.DisplayList[index];
						if (data != null)
						{
							TimeSpan span = data.DisplayTerm.EndAt - now;
							string timelimit = string.Empty;
							if (span.TotalDays >= 1)
								timelimit = string.Format(LocaleControl.GetString(20403153), span.Days, span.Hours);
							else if (span.TotalHours >= 1)
								timelimit = string.Format(LocaleControl.GetString(20403154), span.Hours, span.Minutes);
							else
								timelimit = string.Format(LocaleControl.GetString(20403155), span.Minutes, span.Seconds);

							view.RefreshRemainingTime(timelimit);

							// Once the end time has passed, the list is recomputed and the current
							// tab rebuilt.
							if (span.TotalSeconds <= 0.0d)
							{
								RecommendStoreDataWrapper.UpdateDisplayList();
								SetCurrentItems();
							}
						}
					}
				}));
				break;

			case TYPE.Ruby:
				sceneView.RubyView.SetSlot(RubyStoreDataWrapper.DisplayList.Count, (view, index) => GetRubyParams(index));
				break;
			case TYPE.CardPack:
				sceneView.CardPackView.SetSlot(CardStoreDataWrapper.DisplayList.Count, (view, index) => GetCardPackParams(index));
				break;

			case TYPE.Diamond:
				sceneView.RefreshDiamondItem(shopItems, GetDiamondParams(), ref itemImageWidth, ref itemBuyButtonSize);
				break;
			case TYPE.RhythmPoint:
				sceneView.RefreshRhythmPointItem(shopItems, GetRhythmPointParams(), ref itemImageWidth, ref itemBuyButtonSize);
				break;
			case TYPE.Headphone:
				sceneView.RefreshHeadphoneItem(shopItems, GetHeadphoneParams(), ref itemImageWidth, ref itemBuyButtonSize);
				break;
			}

			// The title is refreshed after every tab change so it follows sceneView.Type.
			SetSceneTitle();
		}

		/// <summary>
		/// Before WaitDone the title is always empty, so the call from SetStateLoadingData clears
		/// it; afterwards the active tab's stored title is shown.
		/// </summary>
		void SetSceneTitle() {
			if (State == (int)StoreScene.STATE.WaitDone) {
				if (sceneView.Type == TYPE.Recommend)
					sceneView.SetSceneTitle(new string[]{sceneRecommendText});
				else if (sceneView.Type == TYPE.Diamond)
					sceneView.SetSceneTitle(new string[]{sceneDiamondText});
				else if (sceneView.Type == TYPE.Ruby)
					sceneView.SetSceneTitle(new string[]{sceneRubyText});
				else if (sceneView.Type == TYPE.RhythmPoint)
					sceneView.SetSceneTitle(new string[]{sceneRhythmPointText});
				else if (sceneView.Type == TYPE.CardPack)
					sceneView.SetSceneTitle(new string[]{sceneCardPackText});
				else if (sceneView.Type == TYPE.Headphone)
					sceneView.SetSceneTitle(new string[]{sceneHeadphoneText});
				else
					sceneView.SetSceneTitle(new string[]{});
			} else {
				sceneView.SetSceneTitle(new string[]{});
			}
		}

		/// <summary>
		/// Builds one recommend slot's params, or null when the list is empty. The remaining count
		/// is BuyCount minus the bought count, e.g. BuyCount 3 with 1 bought shows 2. The slot is
		/// sold out when BuyCount is above 0 and the bought count reaches it; BuyCount 0 shows no
		/// counter and never sells out.
		/// </summary>
		RecommendCellView.Param GetRecommendParams(int index)
		{
			int count = RecommendStoreDataWrapper.DisplayList.Count;
			if (count <= 0) return null;
				
			RecommendCellView.Param total = new RecommendCellView.Param();
			
			RecommendStoreItem.Param item = new RecommendStoreItem.Param();
			RecommendStoreDataWrapper.Data data = RecommendStoreDataWrapper.DisplayList[index];
			// A null entry leaves the default, empty item param in the slot.
			if (data != null)
			{
				long count2 = StoreControl.FindCount(data.Code);
				RecommendStoreItem.Param item2 = new RecommendStoreItem.Param();
				item2.itemPath = data.ProductImagePath;
				item2.price = data.Price.ToCommaSeparatedStringI(3);
				if (0 < data.BuyCount)
				{
					item2.isCount = true;
					item2.count = string.Format(LocaleControl.GetString(20403117), data.BuyCount - count2);
				}
				item2.isTimeLimit = data.IsTimeLimit;
				if (data.BuyCount > 0 && count2 >= data.BuyCount)
				{
					total.isSoldout = true;
					item2.isSoldout = true;
				}
				item2.iconIndex = data.TagIcon;
				
				item = item2;
			}

			total.itemParam = item;

			return total;
		}

		/// <summary>
		/// Builds one ruby slot; null when the list is empty, and a default item param for a null
		/// entry.
		/// </summary>
		RubyCellView.Param GetRubyParams(int index)
		{
			int count = RubyStoreDataWrapper.DisplayList.Count;
			if (count <= 0) return null;
				
			RubyCellView.Param total = new RubyCellView.Param();
			
			RubyStoreItem.Param item = new RubyStoreItem.Param();
			RubyStoreDataWrapper.Data data = RubyStoreDataWrapper.DisplayList[index];
			if (data != null)
			{
				item = new RubyStoreItem.Param
				{
					itemPath = data.ProductImagePath,
					price = data.Price.ToCommaSeparatedStringI(3),
					backgroundType = data.BackgroundType,
					iconIndex = data.TagIcon,
				};
			}

			total.itemParam = item;

			return total;
		}
		/// <summary>
		/// Builds one card pack slot with the same null rules as the ruby slot.
		/// </summary>
		CardPackCellView.Param GetCardPackParams(int index)
		{
			int count = CardStoreDataWrapper.DisplayList.Count;
			if (count <= 0) return null;
				
			CardPackCellView.Param total = new CardPackCellView.Param();
			
			StoreItem.Param item = new StoreItem.Param();
			CardStoreDataWrapper.Data data = CardStoreDataWrapper.DisplayList[index];
			if (data != null)
			{
				item = new StoreItem.Param
				{
					itemPath = data.ProductImagePath,
					price = data.Price.ToCommaSeparatedStringI(3),
					iconIndex = data.TagIcon,
				};
			}
			
			total.itemParam = item;
			
			return total;
		}

		/// <summary>
		/// Builds the whole diamond array, or null when the list is empty. The image follows the
		/// same first-valid-event rule as OnBuyDiamond, so the list shows the same image as the
		/// popup.
		/// </summary>
		DiamondStoreItem.Param[] GetDiamondParams() {
			int count = DiamondStoreDataWrapper.DisplayList.Count;
			if (count <= 0) return null;

			DateTime now = TimeControl.CurrentTime;

			DiamondStoreItem.Param[] items = new DiamondStoreItem.Param[count];
			for (int i=0; i<count; ++i)
			{
				DiamondStoreDataWrapper.Data data = DiamondStoreDataWrapper.DisplayList[i];
				DiamondStoreItem.Param item = new DiamondStoreItem.Param();

				item.itemPath = data.ProductImagePath;
				bool isEvent = data.IsEvent(now);
				if (isEvent)
				{
					DiamondStoreEventDataWrapper.Data[] events = data.Events;
					if (events != null)
					{
						for (int j=0, jend=events.Length; j<jend; ++j)
						{
							if (events[j].IsValid(now))
							{
								WWWFile.DownloadPath img = events[j].ProductImagePath;
								if (!string.IsNullOrEmpty(img.ToString()))
									item.itemPath = img;
								break;
							}
						}
					}
				}

				item.effectIndex = data.EffectIndex;
				item.iconIndex = data.TagIcon;
				StoreControl.GetLocalizedPriceString(data.Sku, data.Price, out item.priceSymbol, out item.price);

				items[i] = item;
			}

			return items;
		}

		/// <summary>
		/// Builds the whole rhythm point array, or null when empty; prices use the same
		/// digit-grouped formatting as the buy popup.
		/// </summary>
		StoreItem.Param[] GetRhythmPointParams() {
			int count = RhythmPointStoreDataWrapper.DisplayList.Count;
			if (count <= 0) return null;

			StoreItem.Param[] items = new StoreItem.Param[count];
			for (int i=0; i<count; ++i)
			{
				RhythmPointStoreDataWrapper.Data data = RhythmPointStoreDataWrapper.DisplayList[i];
				StoreItem.Param item = new StoreItem.Param();

				item.itemPath = data.ProductImagePath;
				item.price = data.Price.ToCommaSeparatedStringI(3);
				item.iconIndex = data.TagIcon;
				item.effectIndex = data.EffectIndex;

				items[i] = item;
			}

			return items;
		}

		/// <summary>
		/// Same as the rhythm point builder, reading the headphone list.
		/// </summary>
		StoreItem.Param[] GetHeadphoneParams() {
			int count = HeadphoneStoreDataWrapper.DisplayList.Count;
			if (count <= 0) return null;

			StoreItem.Param[] items = new StoreItem.Param[count];
			for (int i=0; i<count; ++i)
			{
				HeadphoneStoreDataWrapper.Data data = HeadphoneStoreDataWrapper.DisplayList[i];
				StoreItem.Param item = new StoreItem.Param();

				item.itemPath = data.ProductImagePath;
				item.price = data.Price.ToCommaSeparatedStringI(3);
				item.iconIndex = data.TagIcon;
				item.effectIndex = data.EffectIndex;

				items[i] = item;
			}

			return items;
		}
	}
}
