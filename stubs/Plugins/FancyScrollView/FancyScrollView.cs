// Stand-in for the FancyScrollView plug-in (FancyScrollView<,>, FancyScrollViewCell<,>, ScrollPositionController):
// a carousel that copies its cell prefab for the visible slots and hands each cell its data, context and
// position (0..1 across the view). No animation: a scroll jumps to its end.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FancyScrollView<TData, TContext> : MonoBehaviour
{
	/// <summary>Distance between two cells, as a part of the view (0..1).</summary>
	[SerializeField] protected float cellInterval = 0.2f;
	/// <summary>Where position 0 (the current item) sits in the view (0..1).</summary>
	[SerializeField] protected float cellOffset = 0.5f;
	[SerializeField] protected bool loop;
	[SerializeField] protected GameObject cellBase;

	public float currentPosition;
	protected List<TData> cellData = new List<TData>();
	protected TContext context;
	readonly List<FancyScrollViewCell<TData, TContext>> cells = new List<FancyScrollViewCell<TData, TContext>>();

	protected virtual void Awake()
	{
		if (cellBase != null) cellBase.SetActive(false);
	}

	protected void SetContext(TContext context)
	{
		this.context = context;
		foreach (var cell in cells) cell.SetContext(context);
	}

	protected void UpdateContents()
	{
		UpdatePosition(currentPosition);
	}

	/// <summary>position: the data index (fractional while scrolling) shown at cellOffset.</summary>
	protected void UpdatePosition(float position)
	{
		currentPosition = position;
		if (cellBase == null || cellInterval <= 0) return;
		int slots = (int)Math.Ceiling(1f / cellInterval);
		float firstIndex = position - cellOffset / cellInterval;
		int first = (int)Math.Ceiling(firstIndex);
		while (cells.Count < slots) {
			var go = (GameObject)Instantiate(cellBase);
			go.transform.SetParent(cellBase.transform.parent, false);
			var cell = go.GetComponent<FancyScrollViewCell<TData, TContext>>();
			cell.SetContext(context);
			cells.Add(cell);
		}
		for (int i = 0; i < slots; ++i) {
			var cell = cells[i];
			int dataIndex = first + i;
			if (loop && cellData.Count > 0) dataIndex = ((dataIndex % cellData.Count) + cellData.Count) % cellData.Count;
			bool visible = 0 <= dataIndex && dataIndex < cellData.Count;
			cell.gameObject.SetActive(visible);
			if (!visible) continue;
			cell.DataIndex = dataIndex;
			cell.UpdateContent(cellData[dataIndex]);
			cell.UpdatePosition((first + i - firstIndex) * cellInterval);
		}
	}
}

public class FancyScrollViewCell<TData, TContext> : MonoBehaviour
{
	public int DataIndex { get; set; }

	public virtual void SetContext(TContext context) { }
	public virtual void UpdateContent(TData itemData) { }
	public virtual void UpdatePosition(float position) { }
}

/// <summary>Keeps the scroll position (a data index) and reports each change.</summary>
public class ScrollPositionController : MonoBehaviour
{
	float position;
	int dataCount;
	Action<float> onUpdatePosition;

	public void OnUpdatePosition(Action<float> callback)
	{
		onUpdatePosition = callback;
	}

	public void SetDataCount(int count)
	{
		dataCount = count;
	}

	/// <summary>Jumps to the index (the duration has no animation to run); isSound plays the move sound.</summary>
	public void ScrollTo(int index, float duration, bool isSound)
	{
		position = Math.Max(0, Math.Min(index, dataCount - 1));
		if (isSound) PlaySoundEffect();
		if (onUpdatePosition != null) onUpdatePosition(position);
	}

	/// <summary>No sound here.</summary>
	public void PlaySoundEffect() { }
}
