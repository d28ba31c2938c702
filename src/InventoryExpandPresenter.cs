/*
 * Sells one card inventory expansion, choosing the popup from the caller's StateType. OnOpen looks
 * up the store entry for the user's current expand count; with no entry, a one-button notice
 * closes the presenter. Otherwise the expand or shortage popup opens, and confirming it calls
 * OnExecute, which buys through StoreControl. The locale code picked in OnOpen is carried through
 * OnExecute to the done popup, so all popups in one flow draw their texts from the same code.
 */
using Ext.Unity3D.Cdn;
using Mina.Wrapper;
using Ext.String;

namespace Quaretra
{
	public class InventoryExpandPresenter : IPresenter
	{
		/// <summary>
		/// OnOpen maps each value to a locale code and popup: Inventory to 5004 with the expand
		/// popup, GameStart to 6049 and CardPack to 6050 with the shortage popup.
		/// </summary>
		public enum StateType
		{
			Inventory = 0,
			GameStart,
			CardPack,
		}

		public class Param : IPresenter.Param
		{
			public InventoryExpandPresenter.StateType type;
		}

		public InventoryExpandPresenter()
		{
		}

		protected override void OnOpen()
		{
			// The store row is keyed by UserControl.CardInvenExpandCount; a null row leads to the
			// 5005 notice instead of a purchase popup.
			CardInvenExpandStoreDataWrapper.Data data = CardInvenExpandStoreDataWrapper.GetData(UserControl.CardInvenExpandCount);
			if (data != null)
			{
				InventoryExpandPresenter.Param param = (InventoryExpandPresenter.Param)paramBuffer;
				switch (param.type)
				{
					case StateType.Inventory:
						OpenExpandPopup(5004, data);
						break;
					case StateType.GameStart:
						OpenShortagePopup(6049, data);
						break;
					case StateType.CardPack:
						OpenShortagePopup(6050, data);
						break;
				}
			}
			else
			{
				ViewControl.OpenNotice1BtnPopup(5005, delegate ()
				{
					Close(false);
				});
			}
		}

		private void OnExecute(int code, CardInvenExpandStoreDataWrapper.Data data)
		{
			// The max count is read before the purchase so the done popup can show it beside the
			// count read after a 1000 response.
			int prevCount = UserControl.CardInvenMaxCount;

			LoadingIndicator.Active();

			StoreControl.BuyCardInvenExpand(data,
				delegate (int responseCode)
				{
					LoadingIndicator.Complete();

					// 1000 is success and -6001 is a diamond shortage; any other code closes the
					// presenter.
					if (responseCode == 1000)
					{
						OpenExpandDonePopup(code, prevCount, UserControl.CardInvenMaxCount);
					}
					else if (responseCode == -6001)
					{
						ViewControl.OpenShortageDiamondPopup(
							delegate(bool isOk)
							{
								Close(isOk);
							});
					}
					else
					{
						Close(false);
					}
				});
		}

		private void OpenExpandPopup(int code, CardInvenExpandStoreDataWrapper.Data data)
		{
			InventoryExpandPopup.Param p = new InventoryExpandPopup.Param();
			p.title = LocaleControl.GetString(code, LocaleType.Title);
			p.btnOkText = LocaleControl.GetString(code, LocaleType.Button, 0);
			p.btnCancelText = LocaleControl.GetString(code, LocaleType.Button, 1);
			p.message = LocaleControl.GetString(code, LocaleType.Message);
			p.price = data.Price;

			Popup.Open("Popup_Inventory_Expand", p,
				delegate(Popup pop, Popup.Result btn)
				{
					if (btn.isOk == true)
					{
						OnExecute(code, data);
					}
					else
					{
						Close(false);
					}
				},
				null);
		}

		private void OpenShortagePopup(int code, CardInvenExpandStoreDataWrapper.Data data)
		{
			InventoryShortagePopup.Param p = new InventoryShortagePopup.Param();
			p.title = LocaleControl.GetString(code, LocaleType.Title);
			p.btnOkText = LocaleControl.GetString(code, LocaleType.Button, 0);
			p.btnCancelText = LocaleControl.GetString(code, LocaleType.Button, 1);
			p.message = LocaleControl.GetString(code, LocaleType.Message);
			// Every shortage popup opened from here is marked expansible and shows the row's
			// price.
			p.isExpansible = true;
			p.price = data.Price;

			Popup.Open("Popup_Inventory_Shortage", p,
				delegate(Popup pop, Popup.Result btn)
				{
					if (btn.isOk == true)
					{
						OnExecute(code, data);
					}
					else
					{
						Close(false);
					}
				},
				null);
		}

		private void OpenExpandDonePopup(int code, int prevCount, int nextCount)
		{
			MessagePopup.Param p = new MessagePopup.Param();
			p.title = LocaleControl.GetString(code, LocaleType.Title);

			// The OK text uses button index 2 of the same code, while the entry popups use 0 and
			// 1. The two counts go into messages in before-then-after order, comma-formatted.
			p.btnOkText = LocaleControl.GetString(code, LocaleType.Button, 2);
			p.messages = new string[] { prevCount.ToCommaSeparatedStringI(), nextCount.ToCommaSeparatedStringI() };

			SoundFx.Play(AssetPathControl.SOUND_GIFT);
			Popup.Open("Popup_Inventory_Expand_Done", p,
				delegate(Popup pop, Popup.Result btn)
				{
					Close(false);
				},
				null);
		}
	}
}
