/*
 * Shows the inventory's main album page. It has an album cover and name, four summary blocks
 * (grade, theme, score, rave), and a paged EnhancedScroller of slot cells. Awake registers the
 * scroller delegate and forwards page-jump completions. Initialize sets the headers, Refresh fills
 * the blocks, and SetSlot sets the cell count and reloads. Left and right taps step from the
 * scroller's middle cell through JumpToDataIndex, which wraps at both ends and reports the index
 * it reached through PageJumpListener.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using EnhancedUI.EnhancedScroller;
using Ext.String;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;

namespace Quaretra
{
public class InvenMainView : View, IEnhancedScrollerDelegate
{
	//================================
	// Model --> View
	//================================
	public struct Param
	{
		public WWWFile.DownloadPath albumPath;
		public string albumName;
		public string gradeEmpty;
		public CardGrade grade;
		public string themeLevel;
		public string themeName;
		public int score;
		public string rave;
	}

	/// <summary>
	/// Marked Serializable so that the grouped references can be assigned in the inspector as one
	/// field.
	/// </summary>
	[Serializable]
	public class AlbumGrade
	{
		public Text header;
		public Text empty;
		public Image image;
		public SpritesComponent imageSprites;
	}

	[Serializable]
	public class AlbumTheme
	{
		public Text header;
		public Image empty;
		public Text level;
		public Text name;
	}

	[Serializable]
	public class Score
	{
		public Text header;
		public Image empty;
		public Image icon;
		public Text label;
	}

	[Serializable]
	public class Rave
	{
		public Text header;
		public Image empty;
		public Image icon;
		public Text label;
	}

	//~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
	// View --> Root
	//~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~
	public enum TouchEvent
	{
		List,
		Card
	}


	[SerializeField]
	private InvenAlbumView albumView;

	[SerializeField]
	private EnhancedScroller scroller;
	[SerializeField]
	private InvenSlotCellView cellViewPrefab;
	[SerializeField]
	private float cellViewSize;

	[SerializeField]
	private ExpandButton btnList;

	[SerializeField]
	private AlbumGrade grade;
	[SerializeField]
	private AlbumTheme theme;
	[SerializeField]
	private Score score;
	[SerializeField]
	private Rave rave;
	


	//============================================
	// 참조변수
	//============================================
	private int maxCount = 0;
	private InvenSlotCellView.CardChangedDelegate cardChangedListener = null;


	//=================================
	// 구현
	//=================================
	private void Awake()
	{
		// Unlike the collect and sell views, this view sets its scroller delegate in Awake, not in
		// Initialize.
		scroller.Delegate = this;
		// Only the data index is forwarded to listeners, and the cell index is dropped.
		scroller.pageJumpComplete = (_, cellIndex, dataIndex) =>
		{
			if(PageJumpListener != null)
				PageJumpListener(dataIndex);
		};
	}

	//-------------------------------------------------------
	// Game -> InvenControlller
	public void Initialize(int albumCount, string listText, string gradeHeader, string themeHeader, string scoreHeader, string raveHeader)
	{
		Active();

		btnList.Text = listText;

		grade.header.text = gradeHeader;
		theme.header.text = themeHeader;
		score.header.text = scoreHeader;
		rave.header.text = raveHeader;
	}

	//--------------------------------------------------------
	public void Refresh(InvenMainView.Param param)
	{
		albumView.Refresh(param.albumPath, param.albumName);

		// 앨범상태
		if(param.grade == CardGrade.N)
		{
			grade.empty.gameObject.SetActive(true);
			grade.empty.text = param.gradeEmpty;
			grade.image.gameObject.SetActive(false);
		}
		else
		{
			grade.empty.gameObject.SetActive(false);
			grade.image.gameObject.SetActive(true);
			grade.image.sprite = grade.imageSprites.GetSprite<CardGrade>(param.grade);
		}

		// 테마적용
		if(string.IsNullOrEmpty(param.themeName))
		{
			theme.empty.gameObject.SetActive(true);
			theme.level.gameObject.SetActive(false);
			theme.name.gameObject.SetActive(false);
		}
		else
		{
			theme.empty.gameObject.SetActive(false);
			theme.level.gameObject.SetActive(true);
			theme.level.text = param.themeLevel;
			theme.name.gameObject.SetActive(true);
			theme.name.text = param.themeName;
		}

		// 점수
		if(param.score == 0)
		{
			score.empty.gameObject.SetActive(true);
			score.icon.gameObject.SetActive(false);
			score.label.gameObject.SetActive(false);
		}
		else
		{
			score.empty.gameObject.SetActive(false);
			score.icon.gameObject.SetActive(true);
			score.label.gameObject.SetActive(true);
			// A nonzero score gets a leading plus. For example, 1500 becomes "+" followed by its
			// ToCommaSeparatedStringI form.
			score.label.text = string.Format("+{0}", param.score.ToCommaSeparatedStringI());
		}

		// 레이브
		if(string.IsNullOrEmpty(param.rave))
		{
			rave.empty.gameObject.SetActive(true);
			rave.icon.gameObject.SetActive(false);
			rave.label.gameObject.SetActive(false);
		}
		else
		{
			rave.empty.gameObject.SetActive(false);
			rave.icon.gameObject.SetActive(true);
			rave.label.gameObject.SetActive(true);
			rave.label.text = param.rave;
		}
	}

	//------------------------------------------------
	// 전체 슬롯 수 설정
	public void SetSlot(int maxCount, InvenSlotCellView.CardChangedDelegate listener)
	{
		// Unlike the collect and sell views, the count is used directly as the cell count, with no
		// division by a row width.
		this.maxCount = maxCount;

		cardChangedListener = listener;
		scroller.ReloadData();
	}

	//------------------------------------------------
	// 레벨, 장착하기, 장착풀기 등에 대한 처리
	public void RefreshScroller()
	{
		scroller.RefreshActiveCellViews();
	}

	//------------------------------------------------
	// 특정 데이터로 이동
	public void JumpToDataIndex(int dataIndex, bool isTween)
	{
		// Wraps indices that are out of range. With 5 cells, -1 becomes 4 and 5 becomes 0, so
		// stepping past either end cycles round.
		dataIndex = (dataIndex < 0) ? scroller.NumberOfCells - 1 :
			(dataIndex < scroller.NumberOfCells) ? dataIndex : 0;

		// Reuses the scroller's own page settings. Only the duration changes, to 0 for an instant
		// jump.
		float pageJumpToOffset = scroller.pageJumpToOffset;
		float pageCellCenterOffset = scroller.pageCellCenterOffset;
		var snapTweenType = scroller.snapTweenType;
		float pageTime = isTween ? scroller.pageTime : 0;
		// The callback notifies PageJumpListener only when tweening, and it passes the wrapped
		// index captured above.
		scroller.JumpToDataIndex(dataIndex, pageJumpToOffset, pageCellCenterOffset, true, snapTweenType, pageTime, () =>
		{
			if(isTween && PageJumpListener != null)
				PageJumpListener(dataIndex);
		});
	}

	//================================================
	// 이벤트
	//================================================
	public event Action<int> PageJumpListener;


	//================================================
	// 터치이벤트

	//---------------------------------------
	public void OnList()
	{
		DoEvent(TouchEvent.List, null);
	}

    //---------------------------------------
    public void OnLeft()
    {
		// Steps one page back from the middle cell, and JumpToDataIndex handles wrapping at the
		// start.
		JumpToDataIndex(scroller.MiddleDataIndex - 1, true);
	}

	//---------------------------------------
	public void OnRight()
	{
		// Steps one page forward, and going past the last cell wraps to index 0.
		JumpToDataIndex(scroller.MiddleDataIndex + 1, true);
	}


	//================================================
	// EnhancedScroller, IEnhancedScrollerDelegate
	//================================================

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
		// Uses the scroller field rather than the parameter. The cast yields null when the pooled
		// cell is not an InvenSlotCellView.
		InvenSlotCellView cv = this.scroller.GetCellView(cellViewPrefab) as InvenSlotCellView;
		if(cv != null)
		{
			cv.name = dataIndex.ToString();

			cv.dataIndex = dataIndex;
			cv.cellIndex = cellIndex;

			// Passes 0 where the collect and sell views pass their row width.
			cv.SetData(0, cardChangedListener, go =>
			{
				DoEvent(TouchEvent.Card, go);
			});
		}

		return cv;
	}
}

} // namespace Quaretra
