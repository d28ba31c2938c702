/*
 * Shows messages in an EnhancedScroller, or an empty-state text when there are none, and beside
 * them either a notice text or a receive-all button. OnBuild copies the texts and registers this
 * popup as the scroller's delegate before SetData fills dataList. This lets ReloadData ask this
 * class for cell counts, sizes and views. Each cell click comes back through OnClickedItem, which
 * forwards the message id and this popup to the matching handler in Params.
 */
using UnityEngine;
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using Ext.Unity3D.UI;
using Ext.Unity3D;
using System;
using EnhancedUI;
using UnityEngine.UI;

namespace Quaretra
{
	public class MessageListPopup : Popup,IEnhancedScrollerDelegate {

		[SerializeField]
		private Text textEmpty;
		[SerializeField]
		private Text textNotice;

		// 모두받기 버튼
		[SerializeField]
		private ExpandButton btnReceive;

		// Scroller
		[SerializeField]
		private float itemHeight;
		[SerializeField]
		private EnhancedScroller enhancedScroller;
		[SerializeField]
		private RectTransform enhancedScrollerTransform;
		[SerializeField]
		private EnhancedScrollerCellView cellViewPrefab;

		public class Params : Popup.Param
		{
			public bool isReceipt;
			public string emptyText;
			public string noticeText;
			public string receiptText;
			public List<MessageItem.Params> itemParamsArray; 
			public Action<long,MessageListPopup> onClickedItemDeleteHandler;
			public Action<long,MessageListPopup> onClickedItemDetailHandler;
			public Action<long,MessageListPopup> onClickedItemReceiptHandler;
			public Action<MessageListPopup> onClickedAllReceiptHandler;
		}

		/// <summary>
		/// Holds the item params the scroller reads by data index. It is created in OnAwake and
		/// refilled by UpdateItem.
		/// </summary>
		private SmallList<MessageItem.Params> dataList;
		private float scrollSize;

		protected override void OnAwake ()
		{
			base.OnAwake ();

			dataList = new SmallList<MessageItem.Params> ();
		}

		protected override void OnBuild ()
		{
			base.OnBuild ();
			var p = (Params)paramBuffer;
			textEmpty.text = p.emptyText;
			textNotice.text = p.noticeText;
			btnReceive.Text = p.receiptText;
			enhancedScroller.Delegate = this;
			SetData (p);
		}

		#region SET DATA METHOD

		/// <summary>
		/// Sets the data.
		/// </summary>
		/// <param name="p">P.</param>
		public void SetData (Params p)
		{
			// A null or empty list hides the scroller and leaves dataList as it was. In either
			// case, isReceipt picks between the notice text and the receive button.
			if (null == p.itemParamsArray || p.itemParamsArray.Count <= 0) {
				textEmpty.gameObject.SetActive (true);
				enhancedScroller.gameObject.SetActive (false);  
			} else {
				textEmpty.gameObject.SetActive (false);
				enhancedScroller.gameObject.SetActive (true);
				UpdateItem (p);
			}
			textNotice.gameObject.SetActive (!p.isReceipt);
			btnReceive.gameObject.SetActive (p.isReceipt);
		}

		/// <summary>
		/// Updates the item.
		/// </summary>
		/// <param name="p">P.</param>
		private void UpdateItem (Params p)
		{
			// Clearing first keeps a repeated SetData from appending the same items twice.
			dataList.Clear ();
			for (int i = 0; i < p.itemParamsArray.Count; i++) {
				dataList.Add (p.itemParamsArray [i]);
			}
			enhancedScroller.ReloadData ();
			// The check runs after ReloadData so it sees the new content. When the scrollbar
			// shows, the view narrows to 782 and moves 9 left.
			if (enhancedScroller.ScrollRect.verticalScrollbar.IsActive ())
			{
				enhancedScrollerTransform.SetAnchoredPositionX (-9f);
				enhancedScrollerTransform.SetSize (new Vector2 (782f, 440f));
			}else{
				// 없을 경우 800 X
				enhancedScrollerTransform.SetAnchoredPositionX (0f);
				enhancedScrollerTransform.SetSize (new Vector2 (800f, 440f));
			}
		}
		#endregion

		
		#region SCROLLER DELEGATE METHOD
		private void OnEventDrag (Vector2 value)
		{
		}

		public int GetNumberOfCells (EnhancedScroller scroller)
		{
			return dataList.Count;
		}

		/// <summary>
		/// Every row has the same height, so the scroller needs no per-item measurement.
		/// </summary>
		public float GetCellViewSize (EnhancedScroller scroller, int dataIndex)
		{
			return itemHeight;
		}

		public EnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex)
		{
			// The scroller reuses cell views, so the name, callback, odd flag and data are set
			// again on every call. A cast that fails returns null to the scroller.
			var cellView = enhancedScroller.GetCellView (cellViewPrefab) as MessageItem;
			if (null != cellView) {
				cellView.name = dataIndex.ToString ();
				dataList [dataIndex].clickedCallback = OnClickedItem;
				// The odd flag comes from the data index, not the cell index: index 0 gives false
				// and index 3 gives true.
				dataList [dataIndex].isOdd = (dataIndex % 2 == 0) ? false : true;
				cellView.SetData (dataList [dataIndex]);
			}
			return cellView;
		}
		#endregion
		#region Event
		public void OnClickedAllReceipt (GameObject btn)
		{
			var p = (Params)paramBuffer;
			if (p.onClickedAllReceiptHandler != null) {
				p.onClickedAllReceiptHandler.Invoke (this);
			}
		}

		/// <summary>
		/// Each button type is sent to its own handler in Params with the message id. A type
		/// outside these three is ignored.
		/// </summary>
		private void OnClickedItem (long objectId, MessageItem.BUTTON_TYPE buttonType)
		{
			switch (buttonType) {
			case MessageItem.BUTTON_TYPE.Delete:
				DeleteMessage (objectId);
				break;
			case MessageItem.BUTTON_TYPE.Detail:
				OpenDetailPopup (objectId);
				break;
			case MessageItem.BUTTON_TYPE.Receipt:
				ReceiptItem (objectId);
				break;
			}
		}

		private void OpenDetailPopup (long objectId)
		{
			var p = (Params)paramBuffer;
			if (p.onClickedItemDetailHandler != null) {
				p.onClickedItemDetailHandler.Invoke (objectId, this);
			}
		}

		private void ReceiptItem (long objectId)
		{
			var p = (Params)paramBuffer;
			if (p.onClickedItemReceiptHandler != null) {
				p.onClickedItemReceiptHandler.Invoke (objectId, this);
			}
		}

		private void DeleteMessage (long objectId)
		{
			var p = (Params)paramBuffer;
			if (p.onClickedItemDeleteHandler != null) {
				p.onClickedItemDeleteHandler.Invoke (objectId, this);
			}
		}
		#endregion
	}
}
