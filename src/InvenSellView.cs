/*
 * Lists sellable cards as rows of slots in an EnhancedScroller, with a count, a total rhythm-point
 * price and an execute button. Initialize sets the texts and registers the scroller delegate.
 * SetSlot sizes and reloads the list, and Refresh updates the totals. Card taps and execute go to
 * DoEvent as TouchEvent values, and card taps carry the tapped object.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using Ext.String;

namespace Quaretra
{
public class InvenSellView : View, IEnhancedScrollerDelegate
{
	//=============================
	// Model --> View
	//=============================
	public struct Param
	{
		public int number;
		public int rhythmPoint;
	}


	//=============================
	// View --> Root
	//=============================
	public enum TouchEvent
	{
		Card,
		Execute
	}

	[SerializeField]
	private Text header;
	[SerializeField]
	private Text notice;

	[SerializeField]
	private EnhancedScroller scroller;
	[SerializeField]
	private EnhancedScrollerCellView cellViewPrefab;
	[SerializeField]
	private float cellViewSize;
	/// <summary>
	/// Number of slots per row. SetSlot divides the card count by it, and each row receives it
	/// through SetData.
	/// </summary>
	[SerializeField]
	private int row = 5;

	[SerializeField]
	private Text number;
	[SerializeField]
	private Text price;
	[SerializeField]
	private ExpandButton btnExecute;

	private int maxCount = 0;
	private InvenSlotCellView.CardChangedDelegate cardChangedListener = null;


	//=============================
	// 구현
	//=============================

	// Game -> InventoryController
	public void Initialize(string headerText, string noticeText, string executeText)
	{
		Active();

		scroller.Delegate = this;

		header.text = headerText;
		notice.text = noticeText;
		btnExecute.Text = executeText;
	}

	//-----------------------------
	// 전체 슬롯 수 설정
	public void SetSlot(int count, InvenSlotCellView.CardChangedDelegate listener)
	{
		// The cast to float avoids integer division. For example, 12 cards with row 5 give 2.4,
		// which rounds up to 3 rows.
		maxCount = Mathf.CeilToInt((float)count / row);
		// Stored before ReloadData so that the rows built during the reload get the listener.
		cardChangedListener = listener;
		scroller.ReloadData();
	}

	//-----------------------------
	// 수량, 합산가격 설정
	public void Refresh(Param param)
	{
		number.text = param.number.ToString();
		price.text = param.rhythmPoint.ToCommaSeparatedStringI();

		// Execute is enabled only when at least one card is counted, and a number of 0 or less
		// disables it.
		btnExecute.interactable = (0 < param.number) ? true : false;
	}

	//-----------------------------
	// 레벨, 장착하기, 장착풀기 등에 대한 처리
	public void RefreshScroller()
	{
		scroller.RefreshActiveCellViews();
	}

	//===============================
	// 터치이벤트
	//===============================
	
	public void OnExecute()
	{
		DoEvent(TouchEvent.Execute, null);
	}


	//===============================
	// EnhancedScroller, IEnhancedScrollerDelegate
	//===============================

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return maxCount;
	}

	//-----------------------------------------------
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return cellViewSize;
	}

	//-----------------------------------------------
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// The cast yields null when the pooled cell is not an InvenSlotCellView, and that null is
		// returned.
		InvenSlotCellView cv = scroller.GetCellView(cellViewPrefab) as InvenSlotCellView;
		if(cv != null)
		{
			cv.name = dataIndex.ToString();

			cv.dataIndex = dataIndex;
			cv.cellIndex = cellIndex;

			// The callback raises TouchEvent.Card with the object the row passes back to it.
			cv.SetData(row, cardChangedListener, go =>
			{
				DoEvent(TouchEvent.Card, go);
			});
		}

		return cv;
	}
}

} // namespace Quaretra
