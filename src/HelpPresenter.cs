/*
 * Opens the help popup after preloading the help content images. OnOpen adds each non-null image
 * path from the help data map to the "Help" group and shows the loading indicator. Once the
 * textures are loaded, it builds a HelpPopup.Param whose listener delegates call back into this
 * presenter for list items, text heights and contents titles. Clicks in the popup reach
 * OnParentMenu for group menus and OnClickItem for entries, and these two share three flags that
 * decide which button sound plays. Any result from the popup closes the presenter with true.
 */
using UnityEngine;
using Ext.Unity3D.Cdn;
using Mina.Wrapper;
using Ext.Unity3D.UI;

namespace Quaretra
{
	public class HelpPresenter : IPresenter
	{
		public class Param : IPresenter.Param
		{
			public short selectCode;
		}


		public HelpPresenter()
		{
		}


		/// <summary>
		/// These flags pass state between the two click handlers. OnClickItem sets isOnClickItem,
		/// and sets isSoundPlay only when the clicked code is the first in DisplayList.
		/// OnParentMenu reads both and either plays its sound or sets isParentClick, which the next
		/// OnClickItem consumes and clears.
		/// </summary>
		bool isSoundPlay = false;
		bool isOnClickItem = false;
		bool isParentClick = false;


		protected override void OnOpen()
		{
			var map = HelpDataWrapper.Map;
			foreach (var kv in map)
			{
				HelpDataWrapper.Data data = kv.Value;
				for (int i = 0; i < data.ContentsCount; ++i)
				{
					var path = data.ContentsImagePath[i];
					if (path != null)
					{
						PreloadControl.AddDownloadPath("Help", path);
					}
				}
			}

			LoadingIndicator.Active();

			PreloadControl.PreloadTexture("Help", () =>
			{
				LoadingIndicator.Complete();

				Param param = (Param)paramBuffer;
				// When paramBuffer is null, the selection falls back to code 0. Its Group is then
				// looked up so the popup opens with the matching group selected.
				short selectCode = (param != null) ? param.selectCode : (short)0;
				short selectGroup = HelpDataWrapper.GetData(selectCode).Group;

				HelpPopup.Param pp = new HelpPopup.Param();
				pp.title = LocaleControl.GetString(20403115);
				pp.selectCode = selectCode;
				pp.selectGroup = selectGroup;
				pp.itemClickedCallback = OnClickItem;
				pp.helpListItemListener = 
					delegate(short code, short index)
					{
						return GetHelpListItemParam(code, index);
					};
				pp.helpTextHeightListener =
					delegate(HelpPopup pop, short code, short index)
				{
					return GetHelpTextHeight (pop, code, index);
				};
				pp.contentsTitleListener = delegate(short code) {

					return GetContentsTitle(code);
				};
				pp.menuCount = HelpControl.menuCount;
				pp.maxChildCount = HelpControl.GetMaxChildCount;

				// The first delegate runs on any popup result and closes the presenter. The second
				// runs with the opened popup and binds the ParentMenu event, whose argument is
				// cast to the short menu code.
				Popup.Open("Popup_Help", pp, delegate(Popup popup, Popup.Result btn) {
					Close(true);
				}, delegate(Popup popup) {
					popup.BindEvent<HelpPopup.TouchEvent>(HelpPopup.TouchEvent.ParentMenu,
						delegate(int key, object arg)
						{
							OnParentMenu((HelpPopup)popup, (short)arg);
						});
				});
			});
		}

		private void OnParentMenu(HelpPopup popup, short menuCode)
		{
			// The normal sound plays unless the last action was a click on an item that is not
			// first in DisplayList. In that case no sound plays here, and isParentClick makes the
			// next item click play the normal sound instead of the small one.
			if (isSoundPlay == true || isOnClickItem == false)
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			else
				isParentClick = true;

			// The display list is rebuilt for the new group before DisplayList[0] is read, so the
			// selected code becomes the first entry of that group.
			HelpDataWrapper.UpdateDisplayList(menuCode);

			popup.SetSelectedGroup(menuCode);
			popup.ResetToggle();
			popup.SetSelectedCode(HelpDataWrapper.DisplayList[0].Code);
			popup.Refresh();

			// Cleared so that a following parent click plays its sound directly, unless another
			// item click comes first.
			isOnClickItem = false;
		}

		private void OnClickItem(HelpPopup popup, int code, bool isSound)
		{
			isOnClickItem = true;
			isSoundPlay = (HelpDataWrapper.DisplayList[0].Code == code) ? true : false;
			if (isParentClick == true)
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			else
				SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

			isParentClick = false;
			popup.SetSelectedCode((short)code);
			popup.Refresh();
		}

		private string GetContentsTitle(short code)
		{
			HelpDataWrapper.Data data = HelpDataWrapper.GetData (code);
			return data.ContentTitle;
		}

		private float GetHelpTextHeight(HelpPopup popup, short code, short index)
		{
			HelpDataWrapper.Data data = HelpDataWrapper.GetData(code);
			string text = LocaleControl.GetString(data.ContentsList[index].description);
			popup.TempText.text = text;
			float textHeight = popup.TempText.preferredHeight;

			// TempText is reused as a measuring label, and its text is overwritten on each call.
			// The result is its preferredHeight plus a fixed 400.
			return 400 + textHeight;
		}

		private HelpListItemView.Param GetHelpListItemParam(short code, short index)
		{
			HelpDataWrapper.Data data = HelpDataWrapper.GetData(code);
			// The same index selects both the image path and the description, so ContentsImagePath
			// and ContentsList must line up by position.
			return new HelpListItemView.Param()
			{
				image = data.ContentsImagePath[index],
				description = LocaleControl.GetString(data.ContentsList[index].description)
			};
		}
	}
}
