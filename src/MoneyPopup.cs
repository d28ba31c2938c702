/*
 * Message popup that shows one currency icon chosen by the param type, plus an optional price
 * object and an optional cancel button. OnBuild hides all icons and the price first, then turns on
 * only the chosen ones.
 */
using UnityEngine;
using Ext.Unity3D;

namespace Quaretra
{
	public class MoneyPopup : MessagePopup
	{
		[SerializeField]
		private GameObject ruby;
		[SerializeField]
		private GameObject diamond;
		[SerializeField]
		private GameObject rhythmPoint;
		[SerializeField]
		private GameObject headphone;
		[SerializeField]
		private GameObject unlockTicket;
		[SerializeField]
		private GameObject priceObject;

		/// <summary>
		/// With the cancel button shown, OK sits at local x 104 beside it. Without the cancel
		/// button, OK moves to 0.
		/// </summary>
		private readonly int BasicBtnOkPosX = 104;

		public enum TYPE {
			Ruby,
			Diamond,
			RhythmPoint,
			Headphone,
			UnlockTicket
		}

		public class Param : MessagePopup.Param
		{
			public TYPE type;
			public bool isPriceActive;
			/// <summary>
			/// This defaults to true, so a Param that never sets it shows the cancel button.
			/// </summary>
			public bool useBtnCancel = true;
		}

		protected override void OnBuild()
		{
			base.OnBuild ();
			Param p = (Param)paramBuffer;

			ruby.gameObject.SetActive (false);
			diamond.gameObject.SetActive (false);
			rhythmPoint.gameObject.SetActive (false);
			headphone.gameObject.SetActive (false);
			unlockTicket.gameObject.SetActive (false);
			priceObject.gameObject.SetActive (false);

			BtnCancelVisible = p.useBtnCancel;
			if (p.useBtnCancel) {
				btnOk.CachedRectTransform.SetLocalPositionX ( BasicBtnOkPosX );
			} else {
				btnOk.CachedRectTransform.SetLocalPositionX ( 0 );
			}

			switch (p.type) {
			case TYPE.Ruby:
				ruby.gameObject.SetActive (true);
				break;
			case TYPE.Diamond:
				diamond.gameObject.SetActive (true);
				break;
			case TYPE.RhythmPoint:
				rhythmPoint.gameObject.SetActive (true);
				break;
			case TYPE.Headphone:
				headphone.gameObject.SetActive (true);
				break;
			case TYPE.UnlockTicket:
				unlockTicket.gameObject.SetActive (true);
				break;
			}
			if (p.isPriceActive) {
				priceObject.gameObject.SetActive (true);
			}
		}

	}
}
