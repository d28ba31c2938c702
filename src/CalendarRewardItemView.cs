/*
 * Shows one reward icon with its quantity or product label, using the same reset-and-refill Param
 * buffer as the calendar day cell. Refresh ignores a null Param and then lays out the label, whose
 * font size and height change with the icon type and isMaxCountReward.
 */
using System;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.String;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class CalendarRewardItemView : View
	{
		public class Param : IDisposable
		{
			public Vector3 scale;
			public IconType iconType;
			public WWWFile.DownloadPath iconDownloadPath;
			public int iconQuantity;
			public string productText;
			public bool isMaxCountReward;
			
			public Param ()
			{
			}
			public void Dispose()
			{
				scale = new Vector3();
				iconType = IconType.Normal;
				iconDownloadPath = null;
				iconQuantity = 0;
				productText = null;
				isMaxCountReward = false;
			}
		}
		
		#region EDITOR
		RectTransform reward;
		[SerializeField] RawImage rewardImage;
		[SerializeField] Text rewardText;
		
		/// <summary>
		/// Label font sizes set in the editor; the smaller two serve max-count rewards and the
		/// CardPack and Profile labels.
		/// </summary>
		[SerializeField] int defaultFontSize = 22;
		[SerializeField] int smallFontSize = 20;
		[SerializeField] int profileSmallFontSize = 19;
		#endregion EDITOR
		
		Param paramBuffer;
		public Param GetParam()
		{
			if (paramBuffer == null) {
				paramBuffer = new Param ();
			}
			paramBuffer.Dispose ();
			return paramBuffer;
		}
		public void Refresh(Param p, int index = -1)
		{
			if (p == null) {
				return;		
			}
			RefreshReward (p);
		}
		
		#region SUPPORTS.
		/// <summary>
		/// Without a download path nothing changes. For example, a Card reward with
		/// isMaxCountReward uses smallFontSize (20 by default) at y -42, otherwise defaultFontSize
		/// at y -56; CardPack and Profile use 19 or 20 at -45 or -59, and Profile also drops the
		/// image by 3. Other types leave the label as it was.
		/// </summary>
		void RefreshReward(Param p)
		{
			if (p.iconDownloadPath == null) {
				return;
			}
			rewardImage.SetCdnTexture (p.iconDownloadPath, null, null, true, true);
			rewardImage.transform.localScale = p.scale;
			switch(p.iconType)
			{
			case IconType.Normal:
			case IconType.Card:				
				rewardText.text = p.iconQuantity.ToCommaSeparatedStringI (3);
				rewardText.fontSize = p.isMaxCountReward ?smallFontSize: defaultFontSize;
				rewardText.rectTransform.SetLocalPositionY (p.isMaxCountReward ?-42: -56);
				break;
			case IconType.CardPack:
				rewardText.text = p.productText;
				rewardText.fontSize = p.isMaxCountReward ? profileSmallFontSize : smallFontSize;
				rewardText.rectTransform.SetLocalPositionY (p.isMaxCountReward ? -45 : -59);
				break;
			case IconType.Profile:
				rewardText.text = p.productText;

				rewardImage.rectTransform.SetLocalPositionY (p.isMaxCountReward ? -3 : 0); 
				rewardText.fontSize = p.isMaxCountReward ? profileSmallFontSize : smallFontSize;
				rewardText.rectTransform.SetLocalPositionY (p.isMaxCountReward ? -45 : -59);
				break;
			}
		}
		#endregion SUPPORTS.
	}
}
