/*
 * Presents the advancement popup for the user's next level, built from level ranges, advancement
 * missions and a reward. If there is no level data for Level + 1, the presenter closes at once.
 * The popup's Reward, Immediately and Help events go to handlers that hide the popup during
 * requests and dialogs. The popup is shown again on failure or cancel, and closed after the reward
 * presentation finishes.
 */
using Ext.String;
using Mina.Wrapper;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
	public class UserAdvancementPresenter : IPresenter
	{
		public UserAdvancementPresenter() { }
	
		protected override void OnOpen()
		{
			// Check next level.
			UserLevelDataWrapper.Data levelData = UserLevelDataWrapper.GetData((short)(UserControl.Level + 1));
			if (levelData == null)
			{
				Close(true);
				return;
			}
	
			var param = new UserAdvancementPopup.Param();
			param.title = LocaleControl.GetString(4503, LocaleType.Title);
			param.btnOkText = LocaleControl.GetString(4503, LocaleType.Button);
			param.starType = levelData.StarType;
			param.starTitle = levelData.Title;
			param.rangeList = GetStatusParam();
			param.missionHeader = LocaleControl.GetString(4503, LocaleType.Message);
			param.missionParams = GetMissionParam();
			param.progressText = LocaleControl.GetString(4503, LocaleType.Message, 1);
			param.rewardHeader = LocaleControl.GetString(4503, LocaleType.Message, 2);
			// The reward and the price are read from the current LevelData, while the star type
			// and title come from the next level's data.
			param.productParam = ViewControl.GetProductParam(UserControl.LevelData, true);
			param.btnImmediatelyText = LocaleControl.GetString(4503, LocaleType.Button, 1);
			param.price = UserControl.LevelData.Price;
	
			// The first callback closes the presenter when the popup closes. The second callback
			// binds the three popup events when the popup is created.
			Popup.Open("Popup_User_Advancement", param, (popup, btn) =>
			{
				Close(true);
			}, (popup) =>
			{
				popup.BindEvent(UserAdvancementPopup.EventType.Reward, (evt, arg) =>
				{
					OnReward((UserAdvancementPopup)popup);
				});
				popup.BindEvent(UserAdvancementPopup.EventType.Immediately, (evt, arg) =>
				{
					OnImmediately((UserAdvancementPopup)popup);
				});
				popup.BindEvent(UserAdvancementPopup.EventType.Help, (evt, arg) =>
				{
					OnHelp((UserAdvancementPopup)popup);
				});
			});
		}
	
		private void OnImmediately(UserAdvancementPopup popup)
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
	
			var param = new MessagePopup.Param();
			param.title = LocaleControl.GetString(6054, LocaleType.Title);
			param.btnOkText = LocaleControl.GetString(6054, LocaleType.Button);
			param.btnCancelText = LocaleControl.GetString(6054, LocaleType.Button, 1);
			// The second message is the price, formatted by ToCommaSeparatedStringI.
			param.messages = new string[] {LocaleControl.GetString(6054, LocaleType.Message), StringExtension.ToCommaSeparatedStringI(UserControl.LevelData.Price, 3)};
	
			popup.Hide();
			Popup.Open("Popup_Buy_Confirm", param, (pop, btn) =>
			{
				if (btn.isOk)
				{
					RequestImmediately(popup);
				}
				else
				{
					popup.Show();
				}
			});
		}
	
		private void OnReward(UserAdvancementPopup popup)
		{
			popup.Hide();
			LoadingIndicator.Active();
			// The popup is hidden before the request and closed only after the reward view
			// finishes. If the response is not 1000 it is shown again.
			AdvancementControl.Advancement((responseCode) =>
			{
				LoadingIndicator.Complete();
				if (responseCode == 1000)
				{
					ProvidePresenter.AddParam(ProvidePresenter.ViewType.All);
					ProvidePresenter.Open(() =>
					{
						popup.Close();
					});
				}
				else
				{
					popup.Show();
				}
			});
		}
	
		private void OnHelp(UserAdvancementPopup popup)
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			PresenterFactory.Open(PresenterFactory.Type.Help, new HelpPresenter.Param
			{
				selectCode = 7
			});
		}
	
		/// <summary>
		/// The price is read from LevelData again at request time. A response of -6001 opens the
		/// diamond-shortage popup: accepting closes this popup and opens the store on its Diamond
		/// tab, and declining shows the popup again. Any other failure just shows the popup again.
		/// </summary>
		private void RequestImmediately(UserAdvancementPopup popup)
		{
			LoadingIndicator.Active();
			AdvancementControl.ImmediatelyAdvancement(UserControl.LevelData.Price, (responseCode) =>
			{
			LoadingIndicator.Complete();
			if (responseCode == 1000)
			{
				popup.Hide();
				ViewControl.OpenNotice1BtnPopup(6000, () =>
				{
					ProvidePresenter.AddParam(ProvidePresenter.ViewType.All);
					ProvidePresenter.Open(() =>
					{
						popup.Close();
					});
				});
			}
			else if (responseCode == -6001)
			{
			popup.Hide();
			ViewControl.OpenShortageDiamondPopup((isOk) =>
				{
					if (isOk)
					{
						popup.Close();
						LoadingIndicator.Active();
						StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);
						SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
					}
					else
					{
						popup.Show();
					}
				});
			}
			else
			{
				popup.Show();
			}
			});
		}
	
		/// <summary>
		/// For a range with Min = Max = 5 this gives "label &lt;size=14&gt;5&lt;/size&gt;", and for
		/// Min 1, Max 3 it gives "label &lt;size=14&gt;1-3&lt;/size&gt;". Null ranges are skipped.
		/// </summary>
		private List<string> GetStatusParam()
		{
			var list = new List<string>();
			for (int i = 0; i < UserLevelDataWrapper.RangeList.Count; i++)
			{
				UserLevelDataWrapper.Range data = UserLevelDataWrapper.RangeList[i];
				if (data == null)
				{
					continue;
				}
				string value = LocaleControl.GetString(30000008);
				if (data.Min == data.Max)
				{
					list.Add(string.Format("{0} <size=14>{1}</size>", value, data.Min));
				}
				else
				{
					list.Add(string.Format("{0} <size=14>{1}-{2}</size>", value, data.Min, data.Max));
				}
			}
			return list;
		}
	
		/// <summary>
		/// Produces one mission cell for each non-null entry of AdvancementControl.DisplayList,
		/// keeping its order.
		/// </summary>
		private List<UserAdvancementMissionView.Param> GetMissionParam()
		{
			var list = new List<UserAdvancementMissionView.Param>();
			for (int i = 0; i < AdvancementControl.DisplayList.Count; i++)
			{
				Advancement advancement = AdvancementControl.DisplayList[i];
				if (advancement == null)
				{
					continue;
				}
	
				var param = new UserAdvancementMissionView.Param();
				param.description = advancement.Description;
				param.value = advancement.Value;
				param.valueMax = advancement.ValueMax;
				param.isCompleted = advancement.IsCompleted;
				param.isAnimation = advancement.IsAnimation;
				list.Add(param);
			}
			return list;
		}
	}
}
