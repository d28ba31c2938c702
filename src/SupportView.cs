/*
 * A settings tab that shows six texts: five on ExpandButtons and one on an email label. Each
 * button click is turned into one TouchEvent raised through DoEvent. Callers fetch the shared
 * Param from GetParam, fill its fields and pass it to Refresh, which copies every field onto its
 * control.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Support tab of the settings popup: customer centre, terms, privacy, help, credit and account
	/// switch buttons.
	/// </summary>
	public class SupportView : View
	{
		public enum TouchEvent
		{
			Customer,
			Terms,
			Privacy,
			Help,
			Credit,
			SwitchAccount,
		}

		public class Param
		{
			public string customerText;
			public string termsText;
			public string privacyText;
			public string helpText;
			public string creditText;
			public string emailText;
		}
		#region EDITOR
		[SerializeField] ExpandButton btnCustomer;
		[SerializeField] ExpandButton btnTerms;
		[SerializeField] ExpandButton btnPrivacy;
		[SerializeField] ExpandButton btnHelp;
		[SerializeField] ExpandButton btnCredit;
		[SerializeField] Text email;
		#endregion

		private Param paramBuffer;

		/// <summary>
		/// One buffer is reused for every refresh.
		/// </summary>
		public Param GetParam()
		{
			if (paramBuffer == null)
			{
				paramBuffer = new Param();
			}
			return paramBuffer;
		}

		public void Refresh(Param param)
		{
			// Because the same buffer is reused, a field the caller does not set this time keeps
			// its value from the previous fill, and a field never set is null.
			btnCustomer.Text = param.customerText;
			btnTerms.Text = param.termsText;
			btnPrivacy.Text = param.privacyText;
			btnHelp.Text = param.helpText;
			btnCredit.Text = param.creditText;
			email.text = param.emailText;
		}

		public void OnClickedCustomer() { DoEvent(TouchEvent.Customer); }
		public void OnClickedTerms() { DoEvent(TouchEvent.Terms); }
		public void OnClickedPrivacy() { DoEvent(TouchEvent.Privacy); }
		public void OnClickedHelp() { DoEvent(TouchEvent.Help); }
		public void OnClickedCredit() { DoEvent(TouchEvent.Credit); }
		public void OnClickedSwitchAccount() { DoEvent(TouchEvent.SwitchAccount); }
	}
}
