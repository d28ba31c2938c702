/*
 * Draws one day cell of a reward calendar. A caller takes the view's single reset Param from
 * GetParam, fills it and passes it to Refresh. Refresh sets the day label by state, then the
 * reward icon, then the check, change or past overlay, and last whether the button can be pressed.
 * Clicks raise EVENT.Receipt through the event table that View keeps, so nothing happens unless a
 * handler is bound on this view.
 */
using System;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Ext.String;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class CalendarItemView : View
	{
		public enum EVENT
		{
			Receipt,
		}
		public enum STATE
		{
			Disable,
			Enable,
			Reward,
		}
		public enum MASK
		{
			None,
			Today,
			Check,
			Changed,
		}
		/// <summary>
		/// Settings for one Refresh call. Dispose resets it for reuse rather than freeing anything,
		/// but it leaves isReward, isPast and productTextColor as they were, so a caller filling a
		/// reused buffer sets those each time.
		/// </summary>
		public class Param : IDisposable
		{
			public bool isReward;
			public bool isPast;
			public STATE state;
			public MASK mask;
			public int day;
			public Vector3 scale;
			public IconType iconType;
			public Int16 icon;
			public WWWFile.DownloadPath iconDownloadPath;
			public int iconQuantity;
			public string productText;
			public Color32 productTextColor;

			public Param ()
			{
			}
			public void Dispose()
			{
				state = STATE.Disable;
				mask = MASK.None;
				day = 0;
				scale = new Vector3();
				iconType = IconType.Normal;
				icon = 0;
				iconDownloadPath = null;
				iconQuantity = 0;
				productText = null;
			}
		}



		#region EDITOR
		[SerializeField] ExpandButton button;
		[SerializeField] AnimationClips anim;
		[SerializeField] Text day;
		[SerializeField] RectTransform reward;
		[SerializeField] RawImage rewardImage;
		[SerializeField] Text rewardText;
		[SerializeField] Image badge;
		[SerializeField] Text badgeText;
		[SerializeField] RectTransform check;
		[SerializeField] Image pastBox;
		#endregion EDITOR

		#region PUBLIC
		public ExpandButton Button
		{
			get{ return button; }
		}
		public AnimationClips Anim
		{
			get{ return anim; }
		}
		#endregion

		#region MESSAGE/EVENT
		/// <summary>
		/// Hides the reward panel and check mark so a fresh cell shows neither until RefreshReward
		/// or a mask turns them on.
		/// </summary>
		void Awake ()
		{
			reward.gameObject.SetActive (false);
			check.gameObject.SetActive (false);
		}
		#endregion MESSAGE/EVENT


		Param paramBuffer;
		/// <summary>
		/// Returns the same buffer on every call, reset by Dispose, so a Param kept from an earlier
		/// call is cleared as well.
		/// </summary>
		public Param GetParam()
		{
			if (paramBuffer == null) {
				paramBuffer = new Param ();
			}
			paramBuffer.Dispose ();
			return paramBuffer;
		}
		/// <summary>
		/// A null Param leaves the cell untouched. Each of the three states activates the cell, and
		/// only Enable shows the day number; index only reaches RefreshButton.
		/// </summary>
		public void Refresh(Param p, int index = -1)
		{
			if (p == null) {
				return;		
			}
			switch (p.state) {
			case STATE.Disable:
				gameObject.SetActive (true);
				day.gameObject.SetActive (false);
				break;
			case STATE.Enable:
				gameObject.SetActive (true);
				day.gameObject.SetActive (true);
				day.text = p.day.ToString ();
				break;
			case STATE.Reward:
				gameObject.SetActive (true);
				day.gameObject.SetActive (false);
				break;			
			}
			RefreshReward (p);
			RefreshMask (p);
			RefreshButton (p, index);
		}
		public void PlayCheckEffect()
		{
			check.gameObject.SetActive (true);
			anim.SetClip<int> (ANIM_CHECK);
			anim.Ani.ForcePlay (true);
		}
		void PlayChangeEffect()
		{
			check.gameObject.SetActive (true);
			anim.SetClip<int> (ANIM_CHANGE);
			anim.Ani.ForcePlay (true);
		}
		/// <summary>
		/// Clip indices passed to anim.SetClip; the check and change effects differ only in which
		/// of these they play.
		/// </summary>
		private const int ANIM_CHECK = 0;
		private const int ANIM_CHANGE = 1;
		#region MESSAGE/EVENT
		public void OnClick(GameObject go)
		{			
			DoEvent(EVENT.Receipt, go);
		}
		#endregion MESSAGE/EVENT

		#region SUPPORTS.
		/// <summary>
		/// With no download path the reward panel keeps its last state. Text and badge are hidden
		/// first and only the listed icon types show the text again, so a type such as CardPack
		/// gets an icon with no label; the badge is never shown here.
		/// </summary>
		void RefreshReward(Param p)
		{
			if (p.iconDownloadPath == null) {
				return;
			}
			reward.gameObject.SetActive (true);
			rewardImage.SetCdnTexture (p.iconDownloadPath, null, null, true, true);
			rewardText.gameObject.SetActive (false);
			badge.gameObject.SetActive (false);
			switch(p.iconType)
			{
			case IconType.Normal:
			case IconType.Card:
				rewardText.gameObject.SetActive (true);
				rewardText.text = p.iconQuantity.ToCommaSeparatedStringI (3);
				break;
			case IconType.Package:
				rewardText.gameObject.SetActive (true);
				rewardText.text = p.productText;
				break;
			case IconType.Anniversary:
			case IconType.Profile:
				rewardText.gameObject.SetActive (true);
				rewardText.text = p.productText;
				break;
			}
			rewardText.color = p.productTextColor;
		}
		/// <summary>
		/// Both overlays are cleared first so a reused cell drops its previous mark. Changed shows
		/// the check through its effect, Today shows neither, and the past box appears only with no
		/// mask and isPast set.
		/// </summary>
		void RefreshMask(Param param)
		{
			check.gameObject.SetActive (false);
			pastBox.gameObject.SetActive (false);
			switch (param.mask) {
			case MASK.Check:
				check.gameObject.SetActive (true);
				break;
			case MASK.Changed:
				PlayChangeEffect ();
				break;
			case MASK.None:
				if (param.isPast) {
					pastBox.gameObject.SetActive (true);
				}
				break;
			}
		}
		/// <summary>
		/// Starts disabled. Single items open on the Today mask, and bundle types open only for a
		/// negative index such as the default -1. Check or Changed then wins: a Package with index
		/// -1 and mask Check ends disabled.
		/// </summary>
		void RefreshButton(Param p, int index = -1)
		{
			button.interactable = false;
			switch (p.iconType) {
			case IconType.Normal:
			case IconType.Card:
			case IconType.CardPack:
			case IconType.Profile:
				if (p.mask == MASK.Today)
					button.interactable = true;
				break;
			case IconType.Package:
			case IconType.Birthday:
			case IconType.Anniversary:
				if (index < 0)
					button.interactable = true;
				break;
			}

			if (p.mask == MASK.Check || p.mask == MASK.Changed) {
				button.interactable = false;
			}
		}
		#endregion SUPPORTS.
	}
}
