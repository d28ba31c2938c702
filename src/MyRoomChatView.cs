using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// My room speech feed: every refresh term it asks for the next line and adds it as a notice
	/// or speech bubble, until the feed answers null.
	/// </summary>
	public class MyRoomChatView : View
	{
		public class Param
		{
			public ChatType speechType;
			public string text;
			public float height;

			public Param(ChatType speechType, string text)
			{
				this.speechType = speechType;
				this.text = text;
			}
		}
		#region EDITOR
		[SerializeField] Text notice;
		[SerializeField] Text speech;
		[SerializeField] RectTransform bubble;
		[SerializeField] float padding = 20f;
		#endregion

		private Coroutine routine;

		public void Initialize()
		{
			if (routine != null)
			{
				StopCoroutine(routine);
				routine = null;
			}
			notice.gameObject.SetActive(false);
			bubble.gameObject.SetActive(false);
		}

		public void SetData(float refreshTime, Func<MyRoomChatView, Param> next)
		{
			Initialize();
			routine = StartCoroutine(Feed(refreshTime, next));
		}

		/// <summary>
		/// Shows one line and returns the bubble's height for it.
		/// </summary>
		public float SetData(ChatType type, string text)
		{
			bool isNotice = type == ChatType.Notice;
			notice.gameObject.SetActive(isNotice);
			bubble.gameObject.SetActive(!isNotice);
			var label = isNotice ? notice : speech;
			label.text = text;
			float height = label.preferredHeight + padding;
			if (!isNotice)
			{
				bubble.sizeDelta = new Vector2(bubble.sizeDelta.x, height);
			}
			return height;
		}

		private IEnumerator Feed(float refreshTime, Func<MyRoomChatView, Param> next)
		{
			while (next(this) != null)
			{
				yield return new WaitForSeconds(refreshTime);
			}
			routine = null;
		}
	}
}
