/*
 * Refresh lays the chart cells, counts and milestone reward out from one Param. The two buttons
 * only report Receive or List through DoEvent and leave the response to whoever handles the event.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Card book chart page: the artists' charts, the heart count and the milestone reward.
	/// </summary>
	public class CardBookChartView : View
	{
		public enum EventType
		{
			Receive,
			List,
		}

		public class Param
		{
			public List<CardBookChartCellView.Param> cellParams;
			public int heart;
			public int cardCount;
			public int cardMaxCount;
			public bool isNext;
			public string rewardHeader;
			public ProductView.Param productParam;
			public string btnReceiveText;
			public bool isReceive;
			public string btnListText;
			public bool isNew;
		}
		#region EDITOR
		[SerializeField] CardBookChartCellView[] cells;
		[SerializeField] Text heart;
		[SerializeField] Text cardCount;
		[SerializeField] GameObject reward;
		[SerializeField] Text rewardHeader;
		[SerializeField] ProductView product;
		[SerializeField] ExpandButton btnReceive;
		[SerializeField] ExpandButton btnList;
		[SerializeField] GameObject newMark;
		#endregion

		/// <summary>
		/// The reward shows only while there is a next milestone; receive is enabled once it is
		/// reached.
		/// </summary>
		public void Refresh(Param param)
		{
			// Cells beyond the list's length, or every cell when the list is null, are hidden. The
			// first entries fill the first cells in order.
			for (int i = 0; i < cells.Length; ++i)
			{
				bool has = param.cellParams != null && i < param.cellParams.Count;
				cells[i].gameObject.SetActive(has);
				if (has)
				{
					cells[i].Refresh(param.cellParams[i]);
				}
			}
			heart.text = param.heart.ToString();
			// For example, a cardCount of 12 and a cardMaxCount of 40 read "12/40".
			cardCount.text = string.Format("{0}/{1}", param.cardCount, param.cardMaxCount);
			reward.SetActive(param.isNext);
			rewardHeader.text = param.rewardHeader;
			// With no productParam the product view is not refreshed and keeps whatever it showed
			// before.
			if (param.productParam != null)
			{
				product.Refresh(param.productParam);
			}
			btnReceive.Text = param.btnReceiveText;
			btnReceive.interactable = param.isReceive;
			btnList.Text = param.btnListText;
			newMark.SetActive(param.isNew);
		}

		public void OnClickedReceive() { DoEvent(EventType.Receive); }
		public void OnClickedList() { DoEvent(EventType.List); }
	}
}
