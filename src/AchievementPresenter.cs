/*
 * Shows the achievement list in a popup and handles reward claims from it. OnOpen builds one cell
 * for each non-null entry of AchievementControl.DisplayList, opens the popup and wires its button
 * event to OnClick. OnClick maps the pressed button back to the same entry and requests the
 * reward. On success it shows the granted items and then rebuilds the cells. Closing the popup
 * closes the presenter, which fires the callback passed to IPresenter.Open.
 */
namespace Quaretra
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;


	public class AchievementPresenter : IPresenter
	{
		public AchievementPresenter()
		{ }


		protected override void OnOpen()
		{
			var param = new AchievementPopup.Param();
			param.title = LocaleControl.GetString(5602L, LocaleType.Title, 0);
			param.cellParams = this.GetAchievementCellParam();

			Popup.Open("Popup_Achievement", param, (popup, btn) =>
			{
				this.Close();
			},
			(popup) =>
			{
				var childPopup = (AchievementPopup)popup;
				// The binding is made in the popup's second callback because that callback
				// receives the popup instance, so OnClick gets the concrete AchievementPopup it
				// must hide, show and refresh.
				popup.BindEvent<AchievementPopup.EventType>(AchievementPopup.EventType.Button,
					(evt, arg) => { this.OnClick(childPopup, (GameObject)arg); });
			});
		}


		private void OnClick(AchievementPopup popup, GameObject go)
		{
			try
			{
				// The button name must parse to a row index, counted over the non-null DisplayList
				// entries; a parse failure is logged as a warning.
				int index = int.Parse(go.name);
				Achievement achievement = null;
				// row starts at -1 and advances only on non-null entries, which matches the
				// skipping in GetAchievementCellParam. For DisplayList [A, null, B] and button
				// name "1", A is row 0, null is passed over, and B becomes row 1.
				for (int loop = 0, row = -1; loop < AchievementControl.DisplayList.Count; ++loop)
				{
					if (null != AchievementControl.DisplayList[loop] && ++row == index)
					{
						achievement = AchievementControl.DisplayList[loop];
						break;
					}
				}
				if (null != achievement)
				{
					Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

					LoadingIndicator.Active();
					AchievementControl.GetReward(achievement, (responseCode) =>
					{
						LoadingIndicator.Complete();

						switch (responseCode)
						{
							// 성공.
							case (int)CommonResult.Success:
								// 받은 아이템 보여주기.
								popup.Hide();
								ProvidePresenter.AddParam(ProvidePresenter.ViewType.All, false, false);
								ProvidePresenter.Open(() =>
								{
									popup.Show();
									// The cells are rebuilt after the provide view closes, so the
									// claimed entry's state is read again from DisplayList.
									popup.Refresh(this.GetAchievementCellParam());
								}, "all");
								break;

							// 목표달성 실패.
							case (int)AchievementResult.FailureNotComplete:
								popup.Hide();
								ViewControl.OpenNotice1BtnPopup(5012,
									() =>
									{
										popup.Show();
									});
								break;

							// 나머지 공통 처리.
							default:
								ApiExceptControl.Except(responseCode);
								break;
						}
					});
				}
			}
			catch (Exception exception)
			{
				Debug.LogWarning(exception);
			}
		}

		private List<AchievementCellView.Param> GetAchievementCellParam()
		{
			var list = new List<AchievementCellView.Param>();
			for (int loop = 0; loop < AchievementControl.DisplayList.Count; ++loop)
			{
				var achievement = AchievementControl.DisplayList[loop];
				if (null == achievement)
				{
					continue;
				}

				var param = new AchievementCellView.Param();

				param.type = achievement.Type;
				param.name = achievement.Name;
				param.description = achievement.Description;
				param.value = achievement.Value;
				param.valueMax = achievement.ValueMax;

				param.productParam = ViewControl.GetProductParam(achievement.Data, true);
				param.isReceive = achievement.IsReceive;
				param.isCompleted = achievement.IsCompleted;
				param.btnReceiveString = LocaleControl.GetString(5602L, LocaleType.Button, 0);

				list.Add(param);
			}
			return list;
		}
	}
}
