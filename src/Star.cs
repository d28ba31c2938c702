/*
 * Draws a row of star images for a count and a difficulty. The first count stars get the
 * difficulty's lit sprite, full opacity and their light effect; the rest get the off sprite at low
 * opacity with the effect hidden. The small flag chooses between fixed sizes and each sprite's
 * native size.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Ext.Unity3D;
using Ext.Unity3D.UI;

namespace Quaretra
{
	/// <summary>
	/// 星の表示View
	/// </summary>
	public class Star : View
	{
		[SerializeField]
		private List<Image> stars;

		[SerializeField]
		private Ext.Unity3D.UI.SpritesComponent starSprites;

		/// <summary>
		/// 光の演出
		/// </summary>
		[SerializeField]
		private ParticleSystem[] starEffects;

		[SerializeField]
		private Color[] starColors;

		/// <summary>
		/// 星なし
		/// </summary>
		private const int STAR_OFF = 0;
		/// <summary>
		/// ブロンズ
		/// </summary>
		private const int STAR_ON_BRONZE = 1;
		/// <summary>
		/// シルバー
		/// </summary>
		private const int STAR_ON_SILVER = 2;
		/// <summary>
		/// ゴールド
		/// </summary>
		private const int STAR_ON_GOLD = 3;


		/// <summary>
		/// 星が付いてる時のサイズ
		/// </summary>
		[SerializeField]
		private Vector2 starOnSize;

		/// <summary>
		/// 星が付いてない時のサイズ
		/// </summary>
		[SerializeField]
		private Vector2 starOffSize;

		public void Refresh(int count, bool small, int difficult)
		{
			if(stars != null)
			{
				int len = stars.Count;
				for(int i = 0; i < len; ++i)
				{
					Image star = stars[i];
					if(star != null)
					{
						// A star at index i is lit when i < count. So count 0 lights none, and a
						// count above the list size lights all of them.
						if(i + 1 <= count)
						{
							//星の色をセットする（BRONZE = 1だから0,1,2を、1,2,3にする)
							int difficultIndex = difficult + 1;
							star.sprite = starSprites.GetSprite(difficultIndex);
							if(small)
							{
								star.rectTransform.SetSize(starOnSize);
							}
							star.SetAlpha(1.0f);
							if(starEffects != null && i < starEffects.Length && starEffects[i] != null)
							{
								starEffects[i].gameObject.SetActive(true);
								// The effect color changes only when starColors has an entry for
								// this difficulty; otherwise the effect keeps its previous color.
								if(difficult < starColors.Length)
								{
									starEffects[i].startColor = starColors[difficult];
								}
							}
						}
						else
						{
							star.sprite = starSprites.GetSprite(STAR_OFF);
							if(small)
							{
								star.rectTransform.SetSize(starOffSize);
							}
							star.SetAlpha(0.1f);
							if(starEffects != null && i < starEffects.Length && starEffects[i] != null)
							{
								starEffects[i].gameObject.SetActive(false);
							}
						}
                      
						// In the large layout each image takes its new sprite's native size,
						// instead of starOnSize or starOffSize.
						if(!small)
						{
							star.SetNativeSize();
						}
					}
				}
			}
		}
	}
}
