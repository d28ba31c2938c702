using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One sign-in channel button of the platform popup, with its deselected (greyed) cover.
	/// </summary>
	public class FlatformChannelItem : MonoBehaviour
	{
		[SerializeField] Text text;
		[SerializeField] GameObject deselect;

		public void InitText(string value)
		{
			text.text = value;
		}

		public void ShowDeselect(bool isShow)
		{
			deselect.SetActive(isShow);
		}
	}
}
