using System;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Monthly attendance calendar with the consecutive-attendance rewards. The presenter supplies
	/// each cell's param through calendarFunc and consecutiveFunc and handles the clicks.
	/// </summary>
	public class AttendancePopup : Popup
	{
		public class Param : Popup.Param
		{
			/// <summary>
			/// (popup, cell index, day)
			/// </summary>
			public Action<AttendancePopup, int, int> onClickedItemHandler;
			/// <summary>
			/// (popup, consecution index) once a day's reward also completes a consecution.
			/// </summary>
			public Action<AttendancePopup, int> onAutoReceive;
			public Func<AttendancePopup, bool> noticeDayChanged;
			public Func<AttendancePopup, bool> noticeMonthChanged;
			public Func<DateTime> timeFunc;
			public Func<short> consecutiveCount;
			public Func<int> lastConsecutive;
			public int monthValue;
			public string monthText;
			public Func<ConsecutionItemView, int, ConsecutionItemView.Param> consecutiveFunc;
			public Func<CalendarItemView, int, CalendarItemView.Param> calendarFunc;
		}
		#region EDITOR
		[SerializeField] Text month;
		[SerializeField] CalendarItemView[] days;
		[SerializeField] ConsecutionItemView[] consecutions;
		#endregion

		protected override void OnBuild()
		{
			base.OnBuild();

			var p = (Param)paramBuffer;
			for (int i = 0; i < days.Length; ++i)
			{
				int index = i;
				days[i].RemoveEvent(CalendarItemView.EVENT.Receipt);
				days[i].BindEvent(CalendarItemView.EVENT.Receipt, (evt, arg) =>
				{
					if (p.onClickedItemHandler != null)
					{
						p.onClickedItemHandler(this, index, index + 1);
					}
				});
			}
			Refresh(p.monthValue, p.monthText, true);
		}

		/// <summary>
		/// Redraws the month; withConsecution redraws the consecution rewards too.
		/// </summary>
		public void Refresh(int monthValue, string monthText, bool withConsecution)
		{
			var p = (Param)paramBuffer;
			p.monthValue = monthValue;
			p.monthText = monthText;
			month.text = monthText;
			int dayCount = DateTime.DaysInMonth(p.timeFunc().Year, monthValue);
			for (int i = 0; i < days.Length; ++i)
			{
				days[i].gameObject.SetActive(i < dayCount);
				if (i < dayCount)
				{
					days[i].Refresh(p.calendarFunc(days[i], i + 1), i);
				}
			}
			if (withConsecution)
			{
				for (int i = 0; i < consecutions.Length; ++i)
				{
					consecutions[i].Refresh(p.consecutiveFunc(consecutions[i], i));
				}
			}
		}

		/// <summary>
		/// Marks the day's reward as taken; with a consecution reward waiting it is received next.
		/// </summary>
		public void PlayReceive(int index, bool hasConsecution)
		{
			var p = (Param)paramBuffer;
			Refresh(p.monthValue, p.monthText, false);
			days[index].PlayCheckEffect();
			if (hasConsecution && p.onAutoReceive != null)
			{
				short count = p.consecutiveCount();
				int consecution = Array.FindIndex(consecutions, c => c.DayValue == count);
				p.onAutoReceive(this, consecution);
			}
		}

		public void PlayReceiveConsecution(int index, Action callback)
		{
			if (0 <= index && index < consecutions.Length)
			{
				consecutions[index].PlayCheckEffect(callback);
			}
			else if (callback != null)
			{
				callback();
			}
		}
	}
}
