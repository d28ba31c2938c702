/*
 * Shows the level-up screen: the card's status and ability, a fixed list of material slots, and an
 * execute button with a price. Refresh fills every slot from the Param and enables execute only
 * when at least one slot holds a card. Taps go to DoEvent, and material taps carry the tapped
 * object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Ext.String;

namespace Quaretra
{

public class InvenLevelupView : View
{
	public struct Param
	{
		public InvenStatusView.Param statusParam;
		public CardAbilityView.Param abilityParam;
		/// <summary>
		/// Read by the same index as materialCards, so it needs at least as many entries as there
		/// are slots.
		/// </summary>
		public List<InvenCardView.Param> materialParams;
		public int price;
	}

	public enum TouchEvent
	{
		Material,
		Detail,
		Execute
	}

	[SerializeField]
	private InvenStatusView statusView;
	[SerializeField]
	private CardAbilityView abilityView;
	[SerializeField]
	private List<InvenCardView> materialCards;

	[SerializeField]
	private Text notice;

	[SerializeField]
	private ExpandButton btnExecute;


	//=========================================
	// 구현
	//=========================================

	public void Initialize(string noticeText, string executeText)
	{
		Active();

		notice.text = noticeText;
		btnExecute.Text = executeText;
	}

	//-----------------------------------------
	// Game -> InventoryLevelupController
	public void Refresh(Param param)
	{
		bool isEnable = false;

		statusView.Refresh(param.statusParam);
		abilityView.Refresh(param.abilityParam);

		for(int i = 0; i < materialCards.Count; ++i)
		{
			InvenCardView card = materialCards[i];
			// Skipping an unassigned slot still advances i, which keeps cards and params aligned.
			if(card == null)
				continue;

			// 슬롯비우기는 카드가 사라지는 것이 아닌 Param을 바꾸는 것이므로 Param을 추가하도록 한다
			InvenCardView.Param cardParam = param.materialParams[i];
			// One filled slot is enough to enable execute. For example, slots that are empty,
			// filled and empty enable it.
			if(cardParam != null && cardParam.cardParam != null)
				isEnable = true;

			card.Refresh(cardParam);
		}

		// The price is shown even when execute stays disabled.
		btnExecute.Price = param.price.ToCommaSeparatedStringI();
		btnExecute.interactable = isEnable;
	}

	//-----------------------------------------
	// 터치 이벤트
	//-----------------------------------------
	public void OnMaterial(GameObject go)
	{
		DoEvent(TouchEvent.Material, go);
	}

	//-----------------------------------------
	public void OnDetail()
	{
		DoEvent(TouchEvent.Detail, null);
	}

	//-----------------------------------------
	public void OnExecute()
	{
		DoEvent(TouchEvent.Execute, null);
	}
}

} // namespace Quaretra
