using System.Collections.Generic;

using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Achievement list. A receive button sends Button with that row's button, named with the
	/// row index.
	/// </summary>
	public class AchievementPopup : Popup
	{
		public enum EventType
		{
			Button,
		}

		public class Param : Popup.Param
		{
			public List<AchievementCellView.Param> cellParams;
		}

		[SerializeField] AchievementCellView cellTemplate;
		[SerializeField] RectTransform cellRoot;

		private readonly List<AchievementCellView> cells = new List<AchievementCellView>();

		protected override void OnBuild()
		{
			base.OnBuild();

			Refresh(((Param)paramBuffer).cellParams);
		}

		/// <summary>
		/// Rebuilds the rows from the params, reusing the rows made before.
		/// </summary>
		public void Refresh(List<AchievementCellView.Param> cellParams)
		{
			((Param)paramBuffer).cellParams = cellParams;
			int count = cellParams != null ? cellParams.Count : 0;
			while (cells.Count < count)
			{
				var cell = Instantiate(cellTemplate, cellRoot);
				var button = cell.BtnReceive;
				button.onClick.AddListener(() => DoEvent(EventType.Button, button.gameObject));
				cells.Add(cell);
			}
			for (int i = 0; i < cells.Count; ++i)
			{
				cells[i].gameObject.SetActive(i < count);
				if (i < count)
				{
					cells[i].BtnReceive.gameObject.name = i.ToString();
					cells[i].Refresh(cellParams[i]);
				}
			}
		}
	}
}
