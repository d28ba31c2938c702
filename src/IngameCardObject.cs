/*
 * Displays one card. Rebuild refreshes the cached UI nodes, and Refresh fills the sprites, tier,
 * sign and star level, or shows the empty-tier look when cardTier is -1.
 */
using UnityEngine;
using com.quaretra.project.ngui;

namespace Quaretra
{
	public class IngameCardObject : NGUIView
	{
		public static readonly Vector3 DefaultSize = new Vector3(85f, 120f, 1f);

		public UICache			Parent;

		public UICache			Prism;
		public UICache			Fill;

		public UICache			Tier;
		public UICache			TierEmpty;

		public UICache			Particle;

		public UICache			Sign;

		public UINumber			Level;
		public UICache			LevelSign;

		public void Rebuild()
		{
			Parent.Rebuild(Parent.gameObject);
			Prism.Rebuild(Prism.gameObject, false);
			Fill.Rebuild(Fill.gameObject);
			Tier.Rebuild(Tier.gameObject, false);
			TierEmpty.Rebuild(TierEmpty.gameObject, false);
			Particle.Rebuild(Particle.gameObject, false);
			Sign.Rebuild(Sign.gameObject, false);
			LevelSign.Rebuild(LevelSign.gameObject, false);
		}

		/// <summary>
		/// Fill, Tier and Sign sprites are all indexed by cardNumber; cardTier only picks between
		/// the filled and the empty layout. Fill is re-centred on each call.
		/// </summary>
		public void Refresh(IngameRenderer renderer, int cardNumber, int cardTier, bool isPrism, bool isSign, int starCount)
		{
			Fill.sprite.sprite = renderer.CardAtlasSprites[cardNumber];
			Fill.transform.localPosition = Vector3.zero;

			if (cardTier != -1)
			{
				Prism.gameObject.SetActive(isPrism);
				Particle.gameObject.SetActive(isPrism);
				Tier.sprite.sprite = renderer.TierAtlasSprites[cardNumber];
				Tier.sprite.MakePixelPerfect();
				Tier.gameObject.SetActive(true);
				TierEmpty.gameObject.SetActive(false);
				if(isSign)
				{
					Sign.gameObject.SetActive(true);
					Sign.sprite.sprite = renderer.SignAtlasSprites[cardNumber];
				}
				else
				{
					Sign.gameObject.SetActive(false);
				}
				Level.gameObjectCache.SetActive(true);
				Level.Value = (uint)starCount;
				LevelSign.gameObject.SetActive(true);
			}
			else
			{
				Prism.gameObject.SetActive(false);
				Particle.gameObject.SetActive(false);
				Tier.gameObject.SetActive(false);
				TierEmpty.gameObject.SetActive(true);
				Sign.gameObject.SetActive(false);
				Level.gameObjectCache.SetActive(false);
				LevelSign.gameObject.SetActive(false);
			}
		}
	}
}
