using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Loading tips: after delayTime the text from the tip function shows, and a new one is taken
	/// every displayTerm seconds until Stop.
	/// </summary>
	public class TipView : View
	{
		#region EDITOR
		[SerializeField] Text text;
		#endregion

		private Coroutine routine;

		public void Setup(float delayTime, float displayTerm, Func<string> tip)
		{
			Stop();
			text.text = string.Empty;
			if (tip != null)
			{
				routine = StartCoroutine(Play(delayTime, displayTerm, tip));
			}
		}

		public void Stop()
		{
			if (routine != null)
			{
				StopCoroutine(routine);
				routine = null;
			}
		}

		private IEnumerator Play(float delayTime, float displayTerm, Func<string> tip)
		{
			if (0f < delayTime)
			{
				yield return new WaitForSeconds(delayTime);
			}
			do
			{
				text.text = tip();
				yield return new WaitForSeconds(displayTerm);
			}
			while (0f < displayTerm);
			routine = null;
		}
	}
}
