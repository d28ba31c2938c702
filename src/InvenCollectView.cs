/*
 * Lists the card collection as rows of slots in an EnhancedScroller and offers sort, sell, shop
 * and auto-equip buttons. Initialize sets the labels and registers this view as the scroller's
 * delegate. SetSlot then sets the row count and the listener and reloads the list. GetCellView
 * gives each recycled row the row width, the listener and a tap callback. Button taps and card
 * taps go to DoEvent as EventType values, and card taps carry the tapped object.
 */
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using Ext.String;

namespace Quaretra
{
public class InvenCollectView : View, IEnhancedScrollerDelegate
{
	public enum EventType
	{
		Level,
		Grade,
		Number,
		Recommend,
		Sell,
		Shop,
		Card
	}

	[SerializeField]
	private ExpandButton btnLevel;
	[SerializeField]
	private ExpandButton btnGrade;
	[SerializeField]
	private ExpandButton btnNumber;

	[SerializeField]
	private ExpandButton btnRecommend;
	[SerializeField]
	private ExpandButton btnSell;
	[SerializeField]
	private ExpandButton btnShop;

	[SerializeField]
	private EnhancedScroller scroller;
	[SerializeField]
	private EnhancedScrollerCellView cellViewPrefab;
	[SerializeField]
	private float cellViewSize;

	/// <summary>
	/// Number of slots per scroller row. SetSlot divides by it, and GetCellView passes it to each
	/// row.
	/// </summary>
	[SerializeField]
	private int row = 5;

	/// <summary>
	/// Holds the number of scroller rows, not the number of cards.
	/// </summary>
	private int maxCount = 0;
	private InvenSlotCellView.CardChangedDelegate cardChangedListener = null;

	/// <summary>
	/// Mirrors whether the recommend button is interactable, and reads false when that button is
	/// not assigned.
	/// </summary>
	public bool IsAutoEquip
	{
		get { return btnRecommend != null ? btnRecommend.interactable : false; }
		set { if(btnRecommend != null) btnRecommend.interactable = value; }
	}

	public bool IsSell
	{
		get { return btnSell != null ? btnSell.interactable : false; }
		set { if(btnSell != null) btnSell.interactable = value; }
	}

	
	// Game -> InventoryController
	public void Initialize(string levelText, string gradeText, string sellText, string shopText, string autoEquipText)
	{
		Active();

		btnLevel.Text = levelText;
		btnGrade.Text = gradeText;
		btnSell.Text = sellText;
		btnShop.Text = shopText;
		btnRecommend.Text = autoEquipText;

		// Registering the delegate here is what makes GetNumberOfCells and GetCellView answer for
		// this scroller.
		scroller.Delegate = this;
	}

	//---------------------------------------------
	// 레벨, 장착하기, 장착풀기 등에 대한 처리
	public void RefreshScroller()
	{
		scroller.RefreshActiveCellViews();
	}

	//---------------------------------------------
	// 전체 슬롯 수 설정
	public void SetSlot(float count, InvenSlotCellView.CardChangedDelegate listener)
	{
		// The count is a float, so the division is not truncated. For example, 23 cards with row 5
		// gives 4.6, which rounds up to 5 rows, the last one partly filled.
		maxCount = Mathf.CeilToInt(count / row);

		// The listener is stored before ReloadData so that the rows built during the reload
		// receive it.
		cardChangedListener = listener;
		scroller.ReloadData();
	}

	//---------------------------------------------
	// 오름, 내림 이미지(filp) 처리
	public void SetLevel(bool isAscending)
	{
		// The level icon is turned to +90 or -90 degrees around z to show ascending or descending
		// order.
		if(isAscending)
			btnLevel.Icon.rectTransform.eulerAngles = new Vector3(0, 0, 90);
		else
			btnLevel.Icon.rectTransform.eulerAngles = new Vector3(0, 0, -90);
	}

	//---------------------------------------------
	public void SetGrade(bool isAscending)
	{
		if(isAscending)
			btnGrade.Icon.rectTransform.eulerAngles = new Vector3(0, 0, 90);
		else
			btnGrade.Icon.rectTransform.eulerAngles = new Vector3(0, 0, -90);
	}

	//---------------------------------------------
	public void SetNumber(int count, int maxCount)
	{
		// The maxCount parameter here hides the row-count field, and only the label text changes.
		// Both numbers go through ToCommaSeparatedStringI, and the current count is tinted by the
		// rich-text color tag.
		string current = count.ToCommaSeparatedStringI();
		string max = maxCount.ToCommaSeparatedStringI();

		btnNumber.Text = string.Format("<color=#6CC2FFFF>{0}</color> / {1}", current, max);
	}

	//=================================
	// 터치 이벤트
	//=================================
	public void OnLevel()
	{
		DoEvent(EventType.Level, null);
	}

	//---------------------------------
	public void OnGrade()
	{
		DoEvent(EventType.Grade, null);
	}

	//---------------------------------
	public void OnNumber()
	{
		DoEvent(EventType.Number, null);
	}

	//---------------------------------
	public void OnRecommend()
	{
		DoEvent(EventType.Recommend, null);
	}

	//---------------------------------
	public void OnSell()
	{
		DoEvent(EventType.Sell, null);
	}

	//---------------------------------
	public void OnShop()
	{
		DoEvent(EventType.Shop, null);
	}


	//=================================
	// EnhancedScroller, IEnhancedScrollerDelegate
	//=================================

	public int GetNumberOfCells(EnhancedScroller scroller)
	{
		return maxCount;
	}

	//---------------------------------------------
	public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
	{
		return cellViewSize;
	}

	//---------------------------------------------
	public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
	{
		// The cast yields null when the pooled cell view is not an InvenSlotCellView, and that
		// null is then returned unchanged.
		InvenSlotCellView cv = scroller.GetCellView(cellViewPrefab) as InvenSlotCellView;
		if(cv != null)
		{
			cv.name = dataIndex.ToString();

			cv.dataIndex = dataIndex;
			cv.cellIndex = cellIndex;

			// The lambda raises EventType.Card with the object the row passes back to it.
			cv.SetData(row, cardChangedListener, go =>
			{
				DoEvent(EventType.Card, go);
			});
		}

		return cv;
	}
}

} // namespace Quaretra
