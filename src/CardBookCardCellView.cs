using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// One card slot of the card book detail, with its new mark.
	/// </summary>
	public class CardBookCardCellView : View
	{
		public class Param
		{
			public CardSmallView.Param cardParam;
			public bool isNew;
		}
		#region EDITOR
		[SerializeField] CardSmallView card;
		[SerializeField] GameObject newMark;
		#endregion

		public void Refresh(Param param)
		{
			card.Refresh(param.cardParam);
			newMark.SetActive(param.isNew);
		}

		/// <summary>
		/// Shows the first params on the cells in order and hides the cells left over.
		/// </summary>
		public static void Fill(CardBookCardCellView[] cells, System.Collections.Generic.List<Param> list)
		{
			for (int i = 0; i < cells.Length; ++i)
			{
				bool has = list != null && i < list.Count;
				cells[i].gameObject.SetActive(has);
				if (has)
				{
					cells[i].Refresh(list[i]);
				}
			}
		}
	}
}
