/*
 * CreateDots grows a pool of toggles cloned from the template and hides the surplus; SetIndex
 * lights only the dot at the index.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Page dots: one per page, the current one lit.
	/// </summary>
	public class PageIndicatorView : View
	{
		[SerializeField] Toggle dotTemplate;
		[SerializeField] RectTransform dotRoot;

		private readonly List<Toggle> dots = new List<Toggle>();

		public int Index { get; private set; }

		public void CreateDots(int count)
		{
			while (dots.Count < count)
			{
				dots.Add(Instantiate(dotTemplate, dotRoot));
			}
			for (int i = 0; i < dots.Count; ++i)
			{
				dots[i].gameObject.SetActive(i < count);
			}
		}

		public void SetIndex(int index)
		{
			Index = index;
			for (int i = 0; i < dots.Count; ++i)
			{
				// An index outside the pool, such as -1, leaves every dot off.
				dots[i].isOn = i == index;
			}
		}
	}
}
