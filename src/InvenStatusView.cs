/*
 * Shows the detail panel for one card, switching between a filled state and an empty placeholder.
 * Refresh takes a Param and either fills the large card, level view, equip mark and detail button,
 * or hides them and shows the empty base. ShowLayout and HideLayout only run the card's show and
 * hide effects.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// <para>카드에 대한 상세 정보를 보여주는 Container</para>
	/// </summary>
	public class InvenStatusView : View
	{
		[SerializeField]
		private Image emptyBase;

		[SerializeField]
		private Text empty;

		[SerializeField]
		private CardLargeView card;

		[SerializeField]
		private Image markEquip;

		[SerializeField]
		private ExpandButton btnDetail;

		[SerializeField]
		private Text artistName;
		
		[SerializeField]
		private Text themeName;

		/// <summary>
		/// Needs at least two entries: index 0 colours the theme name for a filled slot and index 1
		/// for an empty one.
		/// </summary>
		[SerializeField]
		private Color32[] themeColors;
		
		[SerializeField]
		private CardLevelView level;

		//*********************************************************************
		//PUBLIC METHOD
		//*********************************************************************
		/// <summary>
		/// <para>레이아웃을 보여주기 위해 페이드 인 효과</para>
		/// </summary>
		public void ShowLayout() {
			card.ShowEffect();
		}
		/// <summary>
		/// <para>레이아웃을 숨기기 위해 페이드 아웃 효과</para>
		/// </summary>
		public void HideLayout() {
			card.HideEffect();
		}
		/// <summary>
		/// <para>Refresh the specified param.</para>
		/// </summary>
		/// <param name="param">Parameter.</param>
		public void Refresh(Param param) {
			artistName.text = param.artistName;
			themeName.text = param.themeName;

			// A null cardParam selects the empty state, so levelParam and isEquip are ignored
			// then.
			if(param.cardParam != null) {
				themeName.color = themeColors[0];
				emptyBase.gameObject.SetActive(false);

				card.Active();
				card.Refresh(param.cardParam);
				
				level.Active();
				level.Refresh(param.levelParam);
				
				// markEquip and btnDetail are null-checked; the other serialized fields are used
				// directly.
				if(markEquip != null) {
					markEquip.gameObject.SetActive(param.isEquip);
				}
				
				if(btnDetail != null) {
					btnDetail.gameObject.SetActive(true);
				}
			}
			else {
				themeName.color = themeColors[1];
				emptyBase.gameObject.SetActive(true);
				// In the empty state the artist name text is also copied into the placeholder
				// label.
				empty.text = param.artistName;
				card.Inactive();
				level.Inactive();

				if(markEquip != null) {
					markEquip.gameObject.SetActive(false);
				}
				
				if(btnDetail != null) {
					btnDetail.gameObject.SetActive(false);
				}
			}
		}
		
		//*********************************************************************
		//PUBLIC CLASS
		//*********************************************************************
		public class Param
		{
			public string artistName = string.Empty;
			public string themeName = string.Empty;
			
			public CardLargeView.Param cardParam;
			public CardLevelView.Param levelParam;
			public bool isEquip;
		}
	}
}
