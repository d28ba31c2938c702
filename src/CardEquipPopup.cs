using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// Compares the equipped card with the selected one; the equip button sends Equip and the
	/// presenter decides.
	/// </summary>
	public class CardEquipPopup : Popup
	{
		public enum EventType
		{
			Equip,
		}

		public class Param : Popup.Param
		{
			public string btnEquipText;
			public InvenStatusView.Param equippedCardParam;
			public InvenStatusView.Param selectedCardParam;
		}

		[SerializeField] InvenStatusView equippedCard;
		[SerializeField] InvenStatusView selectedCard;
		[SerializeField] ExpandButton btnEquip;

		protected override void OnBuild()
		{
			base.OnBuild();

			var p = (Param)paramBuffer;
			btnEquip.Text = p.btnEquipText;
			equippedCard.Refresh(p.equippedCardParam);
			selectedCard.Refresh(p.selectedCardParam);
		}

		public void OnEquip()
		{
			PlaySound(SoundType.Equip);
			DoEvent(EventType.Equip, this);
		}
	}
}
