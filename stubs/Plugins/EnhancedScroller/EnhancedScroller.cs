// Stand-in for the EnhancedScroller plug-in (EnhancedUI.EnhancedScroller): a recycling list view that asks its
// delegate for the cell count, the cell sizes and the cell views. No rendering: when the view's rect has no size
// every cell counts as visible; tweens jump to their end.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace EnhancedUI
{
	/// <summary>The plug-in's growable list.</summary>
	public class SmallList<T> : List<T> { }
}

namespace EnhancedUI.EnhancedScroller
{
	public interface IEnhancedScrollerDelegate
	{
		int GetNumberOfCells(EnhancedScroller scroller);
		float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
		EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
	}

	public class EnhancedScrollerCellView : MonoBehaviour
	{
		public int cellIndex;
		public int dataIndex;
		internal EnhancedScrollerCellView prefab;

		public virtual void RefreshCellView() { }
	}

	public class EnhancedScroller : MonoBehaviour
	{
		public enum TweenType { immediate }

		public RectOffset padding = new RectOffset();
		public float spacing;
		public TweenType snapTweenType;
		public float snapJumpToOffset, snapCellCenterOffset, snapTweenTime;
		public float pageJumpToOffset, pageCellCenterOffset, pageTime;
		/// <summary>Called when a page snap made by the user's drag ends (no input here, so never).</summary>
		public ScrollerSnappedDelegate pageJumpComplete;

		public IEnhancedScrollerDelegate Delegate { get; set; }
		public bool IsPressed { get; private set; }
		public ScrollRect ScrollRect { get { return GetComponent<ScrollRect>(); } }
		public int NumberOfCells { get { return Delegate == null ? 0 : Delegate.GetNumberOfCells(this); } }

		readonly List<float> sizes = new List<float>();
		readonly List<float> offsets = new List<float>();
		readonly List<EnhancedScrollerCellView> activeCells = new List<EnhancedScrollerCellView>();
		readonly List<EnhancedScrollerCellView> recycled = new List<EnhancedScrollerCellView>();
		float scrollPosition;

		bool Horizontal { get { var sr = ScrollRect; return sr != null && sr.horizontal; } }
		float PadStart { get { return Horizontal ? padding.left : padding.top; } }
		float PadEnd { get { return Horizontal ? padding.right : padding.bottom; } }

		public float ScrollRectSize
		{
			get { var rt = transform as RectTransform; return rt == null ? 0 : (Horizontal ? rt.rect.width : rt.rect.height); }
		}

		float ContentSize
		{
			get { int n = sizes.Count; return n == 0 ? PadStart + PadEnd : offsets[n - 1] + sizes[n - 1] + PadEnd; }
		}

		public float ScrollPosition
		{
			get { return scrollPosition; }
			set { scrollPosition = Math.Max(0, Math.Min(value, ContentSize - ScrollRectSize)); RefreshVisible(); }
		}

		/// <summary>Data index of the cell at the middle of the view.</summary>
		public int MiddleDataIndex { get { return IndexAt(scrollPosition + ScrollRectSize / 2); } }

		/// <summary>scrollPositionFactor: 0 = start, 1 = end of the list.</summary>
		public void ReloadData(float scrollPositionFactor = 0)
		{
			for (int i = activeCells.Count - 1; i >= 0; --i) Recycle(activeCells[i]);
			sizes.Clear();
			offsets.Clear();
			float at = PadStart;
			for (int i = 0, n = NumberOfCells; i < n; ++i) {
				if (i > 0) at += spacing;
				float size = Delegate.GetCellViewSize(this, i);
				offsets.Add(at);
				sizes.Add(size);
				at += size;
			}
			ScrollPosition = scrollPositionFactor * (ContentSize - ScrollRectSize);
		}

		/// <summary>A recycled cell made from this prefab, or a new copy of it.</summary>
		public EnhancedScrollerCellView GetCellView(EnhancedScrollerCellView cellPrefab)
		{
			var cell = recycled.Find(c => c != null && c.prefab == cellPrefab);
			if (cell != null) {
				recycled.Remove(cell);
			}
			else {
				var go = (GameObject)Instantiate(cellPrefab.gameObject);
				cell = go.GetComponent<EnhancedScrollerCellView>();
				cell.prefab = cellPrefab;
			}
			cell.transform.SetParent(transform, false);
			cell.gameObject.SetActive(true);
			return cell;
		}

		public void RefreshActiveCellViews()
		{
			foreach (var cell in activeCells.ToArray()) cell.RefreshCellView();
		}

		/// <summary>Puts the point cellOffset (0..1) of the cell at scrollerOffset (0..1) of the view.</summary>
		public void JumpToDataIndex(int dataIndex, float scrollerOffset = 0, float cellOffset = 0, bool useSpacing = true,
			TweenType tweenType = TweenType.immediate, float tweenTime = 0, Action jumpComplete = null)
		{
			if (0 <= dataIndex && dataIndex < sizes.Count) {
				float size = sizes[dataIndex] + (useSpacing ? spacing : 0);
				float start = offsets[dataIndex] - (useSpacing && dataIndex > 0 ? spacing / 2 : 0);
				ScrollPosition = start + size * cellOffset - ScrollRectSize * scrollerOffset;
			}
			if (jumpComplete != null) jumpComplete();
		}

		int IndexAt(float position)
		{
			int i = 0;
			while (i + 1 < offsets.Count && offsets[i + 1] <= position) ++i;
			return i;
		}

		void Recycle(EnhancedScrollerCellView cell)
		{
			activeCells.Remove(cell);
			cell.gameObject.SetActive(false);
			recycled.Add(cell);
		}

		void RefreshVisible()
		{
			float size = ScrollRectSize, end = scrollPosition + size;
			int first = 0, last = sizes.Count - 1;
			if (size > 0 && last >= 0) {
				first = IndexAt(scrollPosition);
				last = IndexAt(end);
				if (offsets[last] >= end && last > first) --last;
			}
			for (int i = activeCells.Count - 1; i >= 0; --i) {
				int d = activeCells[i].dataIndex;
				if (d < first || d > last) Recycle(activeCells[i]);
			}
			for (int d = first; d <= last; ++d) {
				if (activeCells.Exists(c => c.dataIndex == d)) continue;
				var cell = Delegate.GetCellView(this, d, d);
				if (cell == null) continue;
				cell.dataIndex = d;
				cell.cellIndex = d;
				activeCells.Add(cell);
			}
		}
	}
}
