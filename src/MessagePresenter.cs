/*
 * Builds and drives the in-game message list: on open it fetches the list from the server, saves
 * it, turns the non-expired entries into popup parameters and opens the list popup, closing this
 * presenter with the popup's OK flag. Each button handler looks the message up in
 * MessageControl.Map and checks expiry again at click time, then hides the popup, shows the
 * loading indicator and calls MessageControl. The callback restores the popup. Every server
 * refresh goes through GetMessageList followed by MessageListSaveForClient before the parameters
 * are rebuilt, so the popup reflects the last saved DisplayList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ext.String;

namespace Quaretra
{

public class MessagePresenter : IPresenter
{

protected override void OnOpen()
{
	// プレゼント一覧を取得。
	LoadingIndicator.Active();
	// The indicator is completed before branching, so it ends whatever code the server returns.
	MessageControl.GetMessageList(true, (int responseCode) => {
		LoadingIndicator.Complete();

		// Only code 1000 opens the list popup. Any other code closes the presenter with false and
		// shows nothing.
		if(responseCode == 1000) {
			MessageControl.MessageListSaveForClient();

			MessageListPopup.Params popupParam = MessageDataToMessageParam();
			// The isOk flag of the button that dismissed the list popup becomes this presenter's
			// close result.
			Popup.Open("Popup_Message_List", popupParam, (Popup pop, Popup.Result btn)=>{
				Close(btn.isOk);
			});
		}
		else {
			Close(false);
		}
	});
}


/// <summary>メッセージデータをメッセージポップアップのパラメータ群に変換する。</summary>
private MessageListPopup.Params MessageDataToMessageParam()
{
	// Builds a fresh parameter set on every call from MessageControl.DisplayList. The four
	// handlers point back at this presenter, so each button in the popup lands in one of the
	// methods below.
	MessageListPopup.Params popupParam = new MessageListPopup.Params();

	// タイトル文言。
	popupParam.title = LocaleControl.GetString(31100001L);
	// プレゼントが無い場合に表示するエラー文言。
	popupParam.emptyText = LocaleControl.GetString(31100002L);
	// 共有で表示する文言。
	popupParam.noticeText = LocaleControl.GetString(31100003L);
	// 『共有』文言。
	popupParam.receiptText = LocaleControl.GetString(31100004L);
	// 共有ボタンの表示切り替え。
	popupParam.isReceipt = MessageControl.HasReceipt();
	// アイテムリストアレイ。
	popupParam.itemParamsArray = new List<MessageItem.Params>();
	// 『一括共有』ボタン押し下げイベントハンドル。
	popupParam.onClickedAllReceiptHandler = OnMessageItemAllReceipt;
	// 『共有』ボタン押し下げイベントハンドル。
	popupParam.onClickedItemReceiptHandler = OnMessageItemReceipt;
	// 『削除』ボタン押し下げイベントハンドル。
	popupParam.onClickedItemDeleteHandler = OnMessageItemDelete;
	// 『詳細情報』ボタン押し下げイベントハンドル。
	popupParam.onClickedItemDetailHandler = OnMessageItemDetail;

	// アイテム毎のパラメータ生成。
	DateTime now = TimeControl.CurrentTime;
	// One `now`, captured before the loop, is compared against every entry, so expired entries are
	// skipped and the item list can be shorter than DisplayList.
	for(int i=0; i<MessageControl.DisplayList.Count; i++) {
		var data = MessageControl.DisplayList[i];
		if(data.IsExpired(now)) {
			continue;
		}
		MessageItem.Params itemParam = new MessageItem.Params();

		// オブジェクトID。
		itemParam.objectId = data.ObjectID;
		// 種別。
		itemParam.type = (int)data.Type;
		// 期限。
		itemParam.expiredTime = data.ExpiredTime;
		// 件名。
		if(data.IsGiftMsg) {
			// Gift messages format a fixed string with the sender. Locale messages keep a numeric
			// ID in Subject, parsed with int.Parse, which throws on non-numeric text. Other
			// messages show the subject as is.
			itemParam.subject = string.Format(LocaleControl.GetString(70204001L), data.Sender);
		}
		else if(data.IsLocale) {
			itemParam.subject = LocaleControl.GetString(int.Parse(data.Subject));
		}
		else {
			itemParam.subject = data.Subject;
		}
		// 送信文字列。
		StringBuilder str = new StringBuilder(1024);
		// The prefix is either the fixed management text or a string formatted with the sender;
		// the same suffix is appended in both cases.
		if(data.IsManagerSend) {
			// 運営送信。
			str.Append(LocaleControl.GetString(70403006L));
		}
		else {
			str.AppendFormat(LocaleControl.GetString(70605001L), data.Sender);
		}
		str.Append(LocaleControl.GetString(70403005L));
		// 送信。
		itemParam.sender = str.ToString();
		// 受信のみか。
		itemParam.isReceipt = data.IsReceipt;
		// 『日』文言。
		itemParam.daysText = LocaleControl.GetString(31100007L);
		// 『時』文言。
		itemParam.hoursText = LocaleControl.GetString(31100008L);
		// 『分』文言。
		itemParam.minutesText = LocaleControl.GetString(31100009L);
		// 『秒』文言。
		itemParam.secondsText  = LocaleControl.GetString(31100010L);
		// 『期限切れ』文言。
		itemParam.expiredText = LocaleControl.GetString(31100011L);
		// 『受取る』文言。
		itemParam.receiveText = LocaleControl.GetString(31100012L);
		// 『削除』文言。
		itemParam.deleteText = LocaleControl.GetString(31100013L);
		// 現在時刻取り出しデリゲート。
		itemParam.timeFunc = () => {
			// Reads the clock on each call rather than capturing `now`, so an open popup can keep
			// its remaining time current.
			return TimeControl.CurrentTime;
		};

		// メッセージデータをリストに登録。
		popupParam.itemParamsArray.Add(itemParam);
	}

	return popupParam;
}

/// <summary>「一括共有」ボタンクリック時のイベント通知。</summary>
private void OnMessageItemAllReceipt(MessageListPopup messagePopup)
{
	Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

	// With nothing to receive, the list is only refetched; the popup stays visible and no request
	// is sent.
	if(!MessageControl.HasReceipt()) {
		// 共有するものがない場合、メッセージの再受信。
		UpdateMessage(messagePopup);
		return;
	}
	// Hidden for the request; every switch branch brings it back, directly or from a follow-up
	// popup's close callback.
	messagePopup.Hide();

	LoadingIndicator.Active();
	// 添付ものアイテムを受信を行う
	MessageControl.TakeAttachmentAll((int result) => {
		LoadingIndicator.Complete();
		switch(result) {
		case -7010:
			ViewControl.OpenInventoryShortagePopup(() => {
				messagePopup.Show();
			});
			break;
		case 1000: {
				// プロビジョン結果か更新有りフラグON
				ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, false);

				// Shows the provide results first; only when that view closes is the list popup
				// shown and refetched.
				ProvidePresenter.Open(() => {
					messagePopup.Show();
					UpdateMessage(messagePopup);
				}, "all");
			}
			break;
		default:
			messagePopup.Show();
			break;
		}
	});
}

/// <summary>メッセージの再受信。</summary>
/// <remarks>自動でポップアップを更新する。更新する値は後程参照できる。</remarks>
private void UpdateMessage(MessageListPopup messagePopup=null)
{
	// A code other than 1000 returns early, leaving the saved list and the popup unchanged. With a
	// null popup the list is still fetched and saved, but nothing is redrawn.
	LoadingIndicator.Active();
	MessageControl.GetMessageList(true, (int result) => {
		LoadingIndicator.Complete();
		if(result != 1000) {
			return;

		}
		MessageControl.MessageListSaveForClient();
		// POPUPが生存していたらポップアップの表示内容を更新する。
		if(messagePopup != null) {
			messagePopup.SetData(MessageDataToMessageParam());
		}
	});
}

/// <summary>「共有」ボタンクリック時のイベント通知。</summary>
private void OnMessageItemReceipt(long objectId, MessageListPopup messagePopup)
{
	Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

	DateTime now = TimeControl.CurrentTime;
	var data = MessageControl.Map[objectId];
	// The list may have been built before this entry expired. In that case the popup data is
	// rebuilt, which drops the entry through the filter above.
	if(!data.IsExpired(now)) {
		// 期限内の場合。

		if(data.IsCardProvideItem == true) {
			// ミュージックカードが主な贈与品の場合、カードインベントリがオーバーしないかチェックする
			if((InventoryControl.CardMap.Count + data.Quantity) > UserControl.CardInvenMaxCount) {
				// インベントリ不足ポップアップを表示する。
				messagePopup.Hide();
				ViewControl.OpenInventoryShortagePopup(() => {
					messagePopup.Show();
				});
				return;
			}
		}

		// 添付アイテムを受け取る。
		{
			messagePopup.Hide();

			LoadingIndicator.Active();
			// On code 1000 the provide view opens and the list is refetched afterwards. On -7010
			// the shortage popup opens. Any other code just shows the list again.
			MessageControl.TakeAttachment(data.IsInvenFullMsg, data.ObjectID, (int responseCode) => {
				LoadingIndicator.Complete();
				switch(responseCode) {
				case 1000: {
						// プロビジョン結果か更新有りフラグON
						ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, false);
						
						ProvidePresenter.Open(() => {
							messagePopup.Show();
							UpdateMessage(messagePopup);
						}, "all");
					}
					break;
				case -7010:
					messagePopup.Hide();
					ViewControl.OpenInventoryShortagePopup(() => {
						messagePopup.Show();
					});
					break;
				default:
					messagePopup.Show();
					break;
				}
			});
		}
	}
	else {
		// 期限切れの場合、メッセージ再生成。
		messagePopup.SetData(MessageDataToMessageParam());
	}
}

/// <summary>「削除」ボタンクリック時のイベント通知。</summary>
private void OnMessageItemDelete(long objectId, MessageListPopup messagePopup)
{
	Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

	// IDからリストの要素を取得。
	DateTime now = TimeControl.CurrentTime;
	var data = MessageControl.Map[objectId];
	if(!data.IsExpired(now)) {
		// 期限内の場合。

		// 削除を実行する。
		{
			messagePopup.Hide();

			// 削除信号
			LoadingIndicator.Active();
			// The popup is shown again for any result, but only code 1000 triggers a refetch.
			MessageControl.Delete(data.ObjectID, (int result) => {
				LoadingIndicator.Complete();
				messagePopup.Show();
				if(result != 1000) {
					return;
				}
				UpdateMessage (messagePopup);
			});
		}
	}
	else {
		// 期限切れの場合、メッセージ再生成。
		messagePopup.SetData(MessageDataToMessageParam());
	}
}

/// <summary>「詳細情報」ボタンクリック時のイベント通知。</summary>
private void OnMessageItemDetail(long objectId, MessageListPopup messagePopup)
{
	Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

	// IDからリストの要素を取得。
	DateTime now = TimeControl.CurrentTime;
	var msgData = MessageControl.Map[objectId];
	if(!msgData.IsExpired(now)) {
		// 期限内の場合。

		// 説明文と説明文文中にある画像写真のURIを取得する。
		Ext.Unity3D.Cdn.WWWFile.DownloadPath imageDownloadPath = null;
		Uri imageURI = null;
		string message = null;
		if(msgData.IsGiftMsg) {
			message = LocaleControl.GetString(70203001L);
		}
		else if(msgData.IsLocale) {
			message = LocaleControl.GetString(int.Parse(msgData.Description));
		}
		else if(!string.IsNullOrEmpty(msgData.Description)) {
			MessageControl.ConvertDescription(msgData.ObjectID, msgData.Description, out imageDownloadPath, out imageURI, out message);
		}

		// メッセージDetailポップアップを開く。
		{
			messagePopup.Hide();
			LoadingIndicator.Active();
			// The contents popup is built only after the preload callback, which receives the
			// possibly null download path.
			PreloadControl.PreloadTexture(imageDownloadPath, ()=>{
				LoadingIndicator.Complete();
				// メッセージ内容のパラメーター。
				MessageContentsPopup.Params contentsParam = new MessageContentsPopup.Params();
				// タイトル。
				contentsParam.title = LocaleControl.GetString(31100001L);
				// 『共有』。
				contentsParam.receiptText = LocaleControl.GetString(20404017L);
				// 閉じる。
				contentsParam.confirmText = LocaleControl.GetString(20404001L);
				// 添付ファイルの有無。
				contentsParam.imageDownloadPath = imageDownloadPath;
				// 添付画像のURL。
				contentsParam.imageURI = imageURI;
				// オブジェクトID。
				contentsParam.objectID = msgData.ObjectID;
				// 期限。
				contentsParam.expiredTime = msgData.ExpiredTime;
				// 受け取りのみか。
				contentsParam.isReceipt = msgData.IsReceipt;
				// レシートボタンイベントハンドラー。
				contentsParam.OnClickedReceiptHandler = OnMessageContentsItemReceipt;
				// 画像ボタンイベントハンドラー。
				contentsParam.OnClickedImageHandler = OnMessageDetailItemImage;
				// ギフトか
				contentsParam.isGift = msgData.IsGiftMsg;
				// A null quantity counts as 0. Only the three categories set giftType and an
				// amount string; any other category leaves the amount null. The gift text is then
				// used as a format string with the amount as {0}, the sender as {1} and the
				// description as {2}.
				if(msgData.IsGiftMsg) {
					contentsParam.quantity = msgData.Quantity.HasValue ? msgData.Quantity.Value : 0;
					string commaSeparateString = null;
					switch(msgData.ProvideItem) {
						case ItemCategory.PaidRhythmPoint:
							contentsParam.giftType = MessageContentsPopup.GiftType.RHYTHM_POINT;
							commaSeparateString = string.Format(LocaleControl.GetString(10700119L), contentsParam.quantity.ToCommaSeparatedStringI(3));
							break;

						case ItemCategory.PaidHeadphone:
							contentsParam.giftType = MessageContentsPopup.GiftType.HEADPHONE;
							commaSeparateString = string.Format(LocaleControl.GetString(10700125L), contentsParam.quantity.ToCommaSeparatedStringI(3));
							break;

						case ItemCategory.CardPackPremium:
							contentsParam.giftType = MessageContentsPopup.GiftType.CARD_PACK_PREMIUM;
							commaSeparateString = string.Format(LocaleControl.GetString(10700134L), contentsParam.quantity.ToCommaSeparatedStringI(3));
							break;
					}
					message = string.Format(message, commaSeparateString, msgData.Sender, msgData.Description);
				}
				contentsParam.message = message;
				// メッセージ内容の表示。
				Popup.Open("Popup_Message_Contents", contentsParam, (Popup pop, Popup.Result btn)=>{
					messagePopup.Show();

					if(btn.isOk) {
						UpdateMessage(messagePopup);
					}
					else {
						messagePopup.SetData(MessageDataToMessageParam());
					}
				});
			});
		}
	}
	else {
		// 期限切れの場合、メッセージ再生成。
		messagePopup.SetData(MessageDataToMessageParam());
	}
}

/// <summary>『共有』ボタンクリック時のイベント通知。</summary>
private void OnMessageContentsItemReceipt(long objectId, MessageContentsPopup contentsPopup)
{
	Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

	// IDからリストの要素を取得。
	DateTime now = TimeControl.CurrentTime;
	// Same expiry and card-capacity checks as the list handler, but acting on the contents popup.
	var data = MessageControl.Map[objectId];
	if(!data.IsExpired(now)) {
		// 期限内の場合。

		if(data.IsCardProvideItem == true) {
			// ミュージックカードが主な贈与品の場合、カードインベントリがオーバーしないかチェックする
			if((InventoryControl.CardMap.Count + data.Quantity) > UserControl.CardInvenMaxCount) {
				// インベントリ不足ポップアップを表示する。
				contentsPopup.Hide();
				ViewControl.OpenInventoryShortagePopup(() => {
					contentsPopup.Show();
				});
				return;
			}
		}

		// 添付アイテムを受け取る。
		{
			contentsPopup.Hide();
			LoadingIndicator.Active();
			MessageControl.TakeAttachment(data.IsInvenFullMsg, data.ObjectID, (int responseCode) => {
				LoadingIndicator.Complete();
				switch(responseCode) {
				case 1000: {
						// プロビジョン結果か更新有りフラグON
						ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, false);
						
						// UpdateMessage gets no popup here, so only the saved list is refreshed.
						// The contents popup is marked complete before being shown again.
						ProvidePresenter.Open(() => {
							UpdateMessage();
							contentsPopup.ReceiptComplete();
							contentsPopup.Show();
						}, "all");
					}
					break;
				case -7010:
					contentsPopup.Hide();
					ViewControl.OpenInventoryShortagePopup(() => {
						contentsPopup.Show();
					});
					break;
				default:
					contentsPopup.Show();
					break;
				}
			});
		}
	}
	else {
		// An expired entry cannot be received. A notice with locale 6059 texts is shown, and
		// dismissing it marks the contents popup complete and closes it.
		contentsPopup.Hide();

		// 期限切れの場合 送受信出来ないエラーポップアップを表示する。
		MessagePopup.Param param = new MessagePopup.Param();
		param.title = LocaleControl.GetString(6059L, LocaleType.Title);
		param.message = LocaleControl.GetString(6059L, LocaleType.Message);
		param.btnOkText = LocaleControl.GetString(6059L, LocaleType.Button);
		Popup.Open("Popup_Notice_1Btn", param, (popup, btn) => {
			contentsPopup.ReceiptComplete();
			contentsPopup.Close();
			
		});
	}
}

/// <summary>画像ボタンクリック時のイベント通知。</summary>
private void OnMessageDetailItemImage(Uri uri, MessageContentsPopup pop)
{
	Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

	pop.Hide();

	// URI遷移
	UriExecuteControl.OpenUri( uri, (result) => {
		// All popups are closed once the URI callback runs, whatever result it reports.
		Popup.CloseAll(true);
	});
}

}	// MessagePresenter

}	// Quaretra
