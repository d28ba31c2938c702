/*
 * Draws a recommended offer on top of StoreItem's shared fields. OnRefresh first resets every
 * optional part to its visible, unfaded default. It then turns on the count and time-limit blocks
 * per flag. For a sold-out offer it fades the image, price and time-limit header to 0.6 alpha and
 * shows the sold-out overlay. A set igonre flag skips all of this, leaving only the base drawing.
 */
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;

namespace Quaretra
{
	public class RecommendStoreItem : StoreItem 
	{
		public enum EVENT
		{
			Detail,
		}

		[SerializeField]
		private GameObject objTimeLimit = null;

		[SerializeField]
		private Text headerTimeLimit = null;
		[SerializeField]
		private Text textTimeLimit = null;

		[SerializeField]
		private GameObject objCount = null;

		[SerializeField]
		private Text textCount = null;

		[SerializeField]
		private ExpandButton btnDetail = null;

		[SerializeField]
		private GameObject objSoldOut = null;

		[SerializeField]
		private GameObject objIconSoldOut = null;

		public ExpandButton BtnDetail { get { return btnDetail; } }

		public class Param : StoreItem.Param
		{
			public bool isCount;
			public string count;
			public bool isSoldout;
			public bool isTimeLimit;
			public string timeLimitHeader;
			public bool igonre;
		}

		protected override void OnRefresh()
		{
			Param p = paramBuffer as Param;
			if ( p.igonre )
			{
				return;
			}

			rawImageBox.SetAlpha(1.0f);
			rawImageBox.gameObject.SetActive(true);	
			textPrice.SetAlpha(1.0f);
			textPrice.gameObject.SetActive(true);

			objSoldOut.SetActive(false);
			objIconSoldOut.SetActive(false);
			objTimeLimit.SetActive(false);
			// Resetting first matters because cells are reused; without it, a sold-out or counted
			// look from a previous offer would carry over.
			objCount.SetActive(false);

			if ( p.isCount )
			{
				objCount.SetActive(true);
				textCount.text = p.count;
			}

			headerTimeLimit.SetAlpha(1.0f);
			textTimeLimit.gameObject.SetActive(true);
			if (p.isTimeLimit)
			{
				objTimeLimit.SetActive(true);
				headerTimeLimit.text = p.timeLimitHeader;
			}


			btnDetail.gameObject.SetActive(true);
			if (p.isSoldout)
			{
				rawImageBox.SetAlpha(0.6f);
				textPrice.SetAlpha(0.6f);
				headerTimeLimit.SetAlpha(0.6f);
				objSoldOut.SetActive(true);
				// Sold out hides the count block even when isCount is set.
				objCount.SetActive(false);

				if (p.iconIndex > 0)
				{
					objIconSoldOut.SetActive(true);
				}
				else
				{
					objIconSoldOut.SetActive(false);
				}
			}
		}

		public void RefreshRemainingTime(string text)
		{
			textTimeLimit.text = text;
		}

		public void OnClick(GameObject go)
		{
			DoEvent<EVENT>(EVENT.Detail, go);
		}
	}
}
