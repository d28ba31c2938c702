/*
 * Shows the weekly league reward table as tabbed lists. Each tab holds class_grade_max league
 * classes, and each class holds grade_max reward rows. The popup builds rows and headers through
 * CallbackCreateItem and CallbackCreateHeader, which turn a tab and flat row index back into a
 * class and grade. OnOpen works out the user's own tab and row from their league class and rank,
 * adds every reward product image to the "Product" group, and opens the popup once those textures
 * load. Tabs 3 and 4 can show lock buttons instead of toggles, and the lock buttons only play a
 * cancel sound and show a toast.
 */
using System.Collections.Generic;
using Ext.Unity3D.Cdn;
using UnityEngine;
using UnityEngine.UI;
using Mina.Wrapper;

namespace Quaretra
{
	public class LeagueRewardInfoPresenter : IPresenter
	{
		/// <summary>
		/// With 5 tabs of 3 classes, class indices run from 0 to 14. classColor holds one color per
		/// tab.
		/// </summary>
		private const int tab_max = 5;
		private const int class_grade_max = 3;

		List<Color32> classColor;
		/// <summary>
		/// Holds the class of the previously built item, so CallbackCreateItem can tell when a new
		/// class begins.
		/// </summary>
		int lastLeagueClass = -1;
		int grade_max;
		int league_class_me;
		int league_grade_me;

		public LeagueRewardInfoPresenter()
		{
		}

		protected override void OnOpen()
		{
			List<LeagueWeeklyRewardDataWrapper.Data> data = LeagueWeeklyRewardDataWrapper.GetClassList(0);
			// The row count is taken from class 0 and used for every class; all the index math in
			// this file relies on it.
			grade_max = data.Count;
			classColor = new List<Color32>
			{
				 new Color32(221, 146, 28, 255),
				 new Color32(214, 214, 214, 255),
				 new Color32(214, 214, 59, 255),
				 new Color32(0, 209, 248, 255),
				 new Color32(154, 127, 255, 255)
			};

			league_class_me = (int)LeagueWeeklyControl.League.LeagueClass;
			league_grade_me = (int)LeagueWeeklyControl.League.MyRanking.Rank;

			// Worked example with grade_max 10: class 4 and rank 2 give tab 4/3 = 1, grade 4%3 =
			// 1, and index 1*10 + 2 = 12, the flat row within tab 1.
			int tabIndex = league_class_me / class_grade_max;
			int grade = league_class_me % class_grade_max;
			int index = grade * grade_max + league_grade_me;

			LeagueRewardInfoPopup.Param p = new LeagueRewardInfoPopup.Param();
			p.title = LocaleControl.GetString(20102052);
			p.itemCount = grade_max * class_grade_max;
			p.selectedTap = tabIndex;
			p.createItemCallback = CallbackCreateItem;
			p.createHeaderCallback = CallbackCreateHeader;
			p.index = index;
			p.classGradeMax = class_grade_max;
			p.leagueListCount = grade_max;


			// 프리로드
			List<WWWFile.DownloadPath> list = LeagueWeeklyRewardDataWrapper.ProductPathList;
			for (int i = 0; i < list.Count; ++i)
			{
				PreloadControl.AddDownloadPath("Product", list[i]);
			}

			LoadingIndicator.Active();

			PreloadControl.PreloadTexture("Product", delegate ()
			{
				Popup.OpenByScene("Popup_League_RewardInfo", p,
					delegate (Popup pop, Popup.Result btn)
					{
						Close(true);
					},
					delegate (Popup popup)
					{
						LeagueRewardInfoPopup pop = (LeagueRewardInfoPopup)popup;

						// For tab 3 or 4 with its lock flag set, the toggle is hidden and the lock
						// button is shown. In every other case the reverse happens. Either way,
						// the visible control's Label gets the string for 32010000 plus the tab
						// index.
						for (int i = 0; i < tab_max; ++i)
						{
							if ((i == 3 && ViewControl.LeagueWeeklyClassLock4 == true)
								|| (i == 4 && ViewControl.LeagueWeeklyClassLock5 == true))
							{
								Toggle toggle = pop.Toggles[i];
								if (toggle != null)
								{
									toggle.gameObject.SetActive(false);
								}
								Button btn = pop.TabLocks[i];
								if (btn != null)
								{
									btn.gameObject.SetActive(true);
									Transform labelT = btn.transform.Find("Label");
									Text label = labelT.GetComponent<Text>();
									label.text = LocaleControl.GetString(32010000 + i);
								}
							}
							else
							{
								Toggle toggle = pop.Toggles[i];
								if (toggle != null)
								{
									toggle.gameObject.SetActive(true);
									Transform labelT = toggle.transform.Find("Label");
									Text label = labelT.GetComponent<Text>();
									label.text = LocaleControl.GetString(32010000 + i);
								}
								Button btn = pop.TabLocks[i];
								if (btn != null)
								{
									btn.gameObject.SetActive(false);
								}
							}
						}

						popup.BindEvent<LeagueRewardInfoPopup.TouchEvent>(LeagueRewardInfoPopup.TouchEvent.ClickTab,
							delegate(int key, object arg)
							{
								OnClickTab((int)arg);
							});
						popup.BindEvent<LeagueRewardInfoPopup.TouchEvent>(LeagueRewardInfoPopup.TouchEvent.ClickTabLock,
							delegate (int key, object arg)
							{
								OnClickTabLock((int)arg);
							});

						// The indicator started before the preload completes only here, after the
						// popup is open and its tabs and events are set up.
						LoadingIndicator.Complete();
					});
			});

		}

		private bool CallbackCreateItem(Popup pop, int tabIndex, int index, GameObject item)
		{
			bool isSoundFirst = true;
			// Reverses OnOpen's mapping: with grade_max 10, tab 1 and index 12 give class 1*3 +
			// 12/10 = 4 and grade 12%10 = 2.
			int leagueClass = tabIndex * class_grade_max + (index / grade_max);
			int leagueGrade = index % grade_max;
			List<LeagueWeeklyRewardDataWrapper.Data> rewardList = LeagueWeeklyRewardDataWrapper.GetClassList((short)leagueClass);
			LeagueWeeklyRewardDataWrapper.Data data = rewardList[leagueGrade];
			Transform tr = item.transform.Find("RewardInfoItems");
			RewardInfoItems items = tr.GetComponent<RewardInfoItems>();

			if (items != null)
			{
				int tabIndex_me = league_class_me / class_grade_max;
				int grade_me = league_class_me % class_grade_max;
				int index_me = grade_me * grade_max + league_grade_me;
				RewardInfoItems.Param p = new RewardInfoItems.Param();
				p.grade = data.Grade;
				p.index = index;
				// indexMe carries the user's row only on the user's own tab; on every other tab it
				// is -1.
				p.indexMe = tabIndex == tabIndex_me ? index_me : -1;
				p.itemCount = data.ItemCount;
				p.rewardIconPath = data.IconDownloadPaths;
				p.rewardValue = data.RewardCounts;
				items.Refresh(p);
			}

			// Returns false for the first item built in a class that differs from the previous
			// call's class, and true otherwise.
			if (leagueClass != lastLeagueClass)
			{
				lastLeagueClass = leagueClass;
				isSoundFirst = false;
			}

			return isSoundFirst;
		}

		private void CallbackCreateHeader(Popup pop, int tabIndex, int index, GameObject headerItem)
		{
			int leagueClass = tabIndex * class_grade_max + (index / grade_max);
			Ext.Unity3D.UI.SpritesComponent sprite = headerItem.GetComponent<Ext.Unity3D.UI.SpritesComponent>();

			Transform tr = headerItem.transform.Find("Icon");
			Image img = tr.GetComponent<Image>();
			// The sprite is indexed by absolute class and the label color by tab, so all three
			// classes in one tab share a color.
			img.sprite = sprite.Sprites[leagueClass].sprite;

			tr = headerItem.transform.Find("Label");
			Text text = tr.GetComponent<Text>();
			text.text = LocaleControl.GetString(32000000 + leagueClass);
			text.color = classColor[tabIndex];
		}

		private void OnClickTab(int tabIndex)
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
		}

		private void OnClickTabLock(int tabIndex)
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
			// Lock buttons only give feedback here; the ClickTab handler above likewise only plays
			// a sound.
			Toast.Active(LocaleControl.GetString(20403176), ViewControl.ToastTouchable, ViewControl.ToastTime);
		}
	}
}
