using System;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// A package day's rewards: the message and one item per product (from calendarFunc); the
	/// plus count shows how many come with the first.
	/// </summary>
	public class AttendanceRewardPopup : Popup
	{
		public class Param : Popup.Param
		{
			public string message;
			public int itemCount;
			public int plusCount;
			public Func<CalendarRewardItemView, int, CalendarRewardItemView.Param> calendarFunc;
		}
		#region EDITOR
		[SerializeField] Text message;
		[SerializeField] CalendarRewardItemView[] items;
		[SerializeField] Text plusCount;
		#endregion

		protected override void OnBuild()
		{
			base.OnBuild();

			var p = (Param)paramBuffer;
			message.text = p.message;
			for (int i = 0; i < items.Length; ++i)
			{
				items[i].gameObject.SetActive(i < p.itemCount);
				if (i < p.itemCount)
				{
					items[i].Refresh(p.calendarFunc(items[i], i), i);
				}
			}
			plusCount.gameObject.SetActive(0 < p.plusCount);
			plusCount.text = string.Format("+{0}", p.plusCount);
		}
	}
}
