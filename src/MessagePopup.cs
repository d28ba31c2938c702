/*
 * Base popup that writes the text from its Param into a fixed set of Text slots under messageBase.
 * OnBuild first hides every slot. It then fills slots from the messages array when it has entries,
 * and otherwise puts the single message into slot 0. Subclasses such as MessageContentsPopup call
 * base.OnBuild before reading the texts' heights.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class MessagePopup : Popup
	{
		public class Param : Popup.Param
		{
			public string message;
			public string[] messages;
		}

		[SerializeField]
		protected RectTransform messageBase;
		[SerializeField]
		protected Text[] messages;

		public string MessageString
		{
			get
			{
				return GetMessageString(0);
			}

			set
			{
				SetMessageString(0, value);
			}
		}

		public int MessageCount
		{
			get
			{
				return null != messages ? messages.Length : 0;
			}
		}

		public bool MessageVisible
		{
			get
			{
				return null != (Object)messageBase ? messageBase.gameObject.activeSelf : false;
			}

			set
			{
				if ((Object)messageBase != null)
				{
					messageBase.gameObject.SetActive(value);
				}
			}
		}

		protected override void OnBuild()
		{
			base.OnBuild ();
			var p = (Param)paramBuffer;

			ClearMessages ();
			// With a messages array the block is shown even if every entry is empty. With only
			// message, it shows only when slot 0 ends up non-empty.
			if (null != p.messages && 0 < p.messages.Length)
			{
				for (int i = 0; i < p.messages.Length; i++)
				{
					SetMessageString (i, p.messages [i]);
				}

				MessageVisible = true;
			}
			else
			{
				MessageString = p.message;
				MessageVisible = !string.IsNullOrEmpty(MessageString);

			}
		}

		public Text GetMessageText(int index)
		{
			if (messages != null)
			{
				if (0 <= index && index < messages.Length)
				{
					return messages[index];
				}
			}

			return null;
		}

		public string GetMessageString(int index)
		{
			if (messages != null)
			{
				if (0 <= index && index < messages.Length)
				{
					var msgText = messages[index];
					if (msgText != null)
					{
						return msgText.text;
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Out-of-range indexes and null slots are skipped silently, so a messages array longer
		/// than the slots loses its extra entries. A slot that is set is shown only when its text
		/// is non-empty.
		/// </summary>
		public void SetMessageString(int index, string value)
		{
			if (messages != null)
			{
				if (0 <= index && index < messages.Length)
				{
					var msgText = messages[index];
					if (msgText != null)
					{
						msgText.text = value;
						msgText.gameObject.SetActive(!string.IsNullOrEmpty(msgText.text));
					}
				}
			}
		}

		public void ClearMessages()
		{
			if (messages != null)
			{
				for (int i = 0; i < messages.Length; i++)
				{
					var textUI = messages[i];
					if (textUI != null)
					{
						textUI.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
