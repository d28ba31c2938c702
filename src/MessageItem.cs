/*
 * One row in the message list. SetData copies a Params into the labels and buttons, picks the
 * receive or delete button, and starts a countdown if the message has not expired. Update then
 * rewrites the remaining-time text each frame and reports Delete through the stored callback once
 * expiry passes. The detail, receive and delete button handlers report the message's ObjectId and
 * the button type through the same callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using Ext.Unity3D.UI;

namespace Quaretra
{
	public class MessageItem : EnhancedScrollerCellView
	{
		public enum BUTTON_TYPE{Detail, Receipt, Delete}

		public class Params
		{
			public long objectId;
			public int type;
			public string daysText;
			public string hoursText;
			public string minutesText;
			public string secondsText;
			public string expiredText;
			public string receiveText;
			public string deleteText;
			public string subject;
			public string sender;
			public bool isReceipt;
			public bool isOdd;
			public DateTime expiredTime;
			/// <summary>
			/// Called once in SetData to decide whether the message has expired; it must not be
			/// null.
			/// </summary>
			public Func<DateTime> timeFunc;
			public Action<long, BUTTON_TYPE> clickedCallback;
		}
		
		[SerializeField]
		private Button btnDetail;
		
		[SerializeField]
		private Image imageType;
		
		[SerializeField]
		private FlowTitle title;
		
		[SerializeField]
		private Text sender;
		
		[SerializeField]
		private Text remainingTime;
		
		[SerializeField]
		private Text expiredTime;
		
		[SerializeField]
		private ExpandButton btnReceipt;
		
		[SerializeField]
		private ExpandButton btnDelete;

		[SerializeField]
		private SpritesComponent typeSprites;
		
		/// <summary>
		/// Every button handler and the expiry check report through this callback.
		/// </summary>
		private Action<long, BUTTON_TYPE> clickedCallback;
		
		private DateTime expiredDateTime;
		/// <summary>
		/// True while a countdown is running; Update does nothing when it is false.
		/// </summary>
		private bool timeCheck;
		private string daysText;
		private string hoursText;
		private string minutesText;
		private string secondsText;
		
		private bool isDestroy = false;
		
		/// <summary>
		/// Identifies the message in every callback call.
		/// </summary>
		public long ObjectId {
			get; private set;
		}
		
		public void SetData(Params p) {
			this.ObjectId = p.objectId;

			this.imageType.sprite = typeSprites.GetSprite(p.type);

			title.SetText(p.subject);
			this.sender.text = p.sender;
			this.expiredTime.text = p.expiredText;
			this.btnReceipt.Text = p.receiveText;
			this.btnDelete.Text = p.deleteText;

			this.btnReceipt.gameObject.SetActive(false);
			this.btnDelete.gameObject.SetActive(false);

			// Exactly one of the two action buttons is shown: receive when isReceipt is true,
			// otherwise delete.
			if(p.isReceipt) {
				this.btnReceipt.gameObject.SetActive(true);
			}
			else {
				this.btnDelete.gameObject.SetActive(true);
			}
			btnDetail.interactable = true;
			
			this.expiredDateTime = p.expiredTime;
			this.daysText = p.daysText;
			this.hoursText = p.hoursText;
			this.minutesText = p.minutesText;
			this.secondsText = p.secondsText;
			
			var currentTime = p.timeFunc();
			// The countdown only starts while the item is unexpired; otherwise the expired label
			// is shown.
			if(currentTime < p.expiredTime) {
				this.timeCheck = true;
				this.remainingTime.gameObject.SetActive(true);
				this.expiredTime.gameObject.SetActive(false);
			}
			else {
				this.timeCheck = false;
				this.remainingTime.gameObject.SetActive(false);
				this.expiredTime.gameObject.SetActive(true);
				if(clickedCallback != null) { clickedCallback(ObjectId, BUTTON_TYPE.Delete); }
			}

			clickedCallback = p.clickedCallback;
		}
		
		private void Update() {
			if(this.timeCheck) {
				if(!isDestroy) {
					// The countdown reads TimeControl.CurrentTime, while SetData uses the Params'
					// timeFunc.
					var currentTime = TimeControl.CurrentTime;
					TimeSpan time = this.expiredDateTime - currentTime;
					
					// The largest non-zero unit picks the format: 2 days 5 hours shows only "2"
					// plus daysText; 0 days 3 hours 10 minutes shows hours and minutes; under an
					// hour shows minutes and seconds; under a minute shows seconds.
					if(0 < time.Days) {
						this.remainingTime.text = string.Format("{0}{1}", time.Days, daysText);
					}
					else if(0 < time.Hours) {
						this.remainingTime.text = string.Format("{0}{1} {2}{3}", time.Hours, hoursText, time.Minutes, minutesText);
					}
					else if(0 < time.Minutes) {
						this.remainingTime.text = string.Format("{0}{1} {2}{3}", time.Minutes, minutesText, time.Seconds, secondsText);
					}
					else {
						this.remainingTime.text = string.Format("{0}{1}", time.Seconds, secondsText);
					}
					
					// Once the time is past expiry the countdown stops, so Delete is reported only
					// once per SetData.
					if(this.expiredDateTime < currentTime) {
						this.timeCheck = false;
						if(clickedCallback != null) { clickedCallback(ObjectId, BUTTON_TYPE.Delete); }
					}
				}
			}
		}

		private void OnDestroy() {
			// Sets the flag that makes Update skip its countdown work.
			isDestroy = true;
		}

		public void OnClickedDetail() {
			if(clickedCallback != null) { clickedCallback(ObjectId, BUTTON_TYPE.Detail); }
		}
		
		public void OnClickedReceipt() {
			if(clickedCallback != null) { clickedCallback(ObjectId, BUTTON_TYPE.Receipt); }
		}
		
		public void OnClickedDelete() {
			if(clickedCallback != null) { clickedCallback(ObjectId, BUTTON_TYPE.Delete); }
		}
	}
}
