/*
 * Shows the card upgrade screen. Initialize activates the view and sets its fixed texts. Refresh
 * passes each part of a Param to the status, ability and material card views and sets the execute
 * button's price. The three On methods report button presses through DoEvent as a TouchEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.String;

namespace Quaretra
{
	public class InvenUpgradeView : View
	{
		public enum TouchEvent
		{
			Material, Detail, Execute
		}
		
		[SerializeField]
		private InvenStatusView statusView;
		
		[SerializeField]
		private CardAbilityView abilityView;
		
		[SerializeField]
		private InvenCardView materialCard;
		
		[SerializeField]
		private Text guide;

		[SerializeField]
		private Text notice;
		
		[SerializeField]
		private ExpandButton btnExecute;
		
		//*********************************************************************
		//PUBLIC METHOD
		//*********************************************************************
		public void Initialize(string guideText, string noticeText, string executeText) {
			// Activates the view before its texts are set, so callers need not call Active
			// separately.
			base.Active();

			guide.text = guideText;
			notice.text = noticeText;
			btnExecute.Text = executeText;
		}

		public void Refresh(Param param) {
			statusView.Refresh(param.statusParam);
			abilityView.Refresh(param.abilityParam);
			materialCard.Refresh(param.materialParam);

			// The price text comes from the ToCommaSeparatedStringI(3) extension on the raw int.
			btnExecute.Price = param.price.ToCommaSeparatedStringI(3);
			// Zero or a negative price disables the execute button; for example, price 0 leaves it
			// grey, and 1500 enables it.
			btnExecute.interactable = 0 < param.price ? true : false;
		}

		//*********************************************************************
		//PUBLIC CALLBACK METHOD
		//*********************************************************************
		public void OnMaterial() {
			DoEvent<TouchEvent>(TouchEvent.Material);
		}

		public void OnDetail() {
			DoEvent<TouchEvent>(TouchEvent.Detail);
		}

		public void OnExecute() {
			DoEvent<TouchEvent>(TouchEvent.Execute);
		}

		//*********************************************************************
		//STRUCT
		//*********************************************************************
		public struct Param
		{
			public InvenStatusView.Param statusParam;
			public CardAbilityView.Param abilityParam;
			public InvenCardView.Param materialParam;
			public int price;
		}
	}
}
