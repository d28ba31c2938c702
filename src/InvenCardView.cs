/*
 * Draws one inventory card slot from a Param. A filled slot shows the card and at most one status
 * mark, and an empty slot shows the empty image and the artist name. Refresh is the only entry
 * point, and on every call it switches the card, the empty image and the mark together.
 */
using UnityEngine;
using UnityEngine.UI;

using Ext.Unity3D.UI;

namespace Quaretra
{
public class InvenCardView : View
{
	/// <summary>
	/// A null cardParam is what marks the slot as empty, and artistName is shown only in that case.
	/// </summary>
	public class Param
	{
		public CardSmallView.Param cardParam = null;
		public bool isNew = false;
		public bool isLock = false;
		public bool isEquip = false;
		public bool isFavorite = false;
		public string artistName = string.Empty;
	}

	/// <summary>
	/// Used as the key into markSprites through GetSprite&lt;MarkType&gt;.
	/// </summary>
	public enum MarkType
	{
		New,
		Lock,
		Favorite,
		Equip,
		None
	}

	[SerializeField]
	private Button button;

	[SerializeField]
	private Image empty;
	[SerializeField]
	private Text artistName;

	[SerializeField]
	private CardSmallView card;

	[SerializeField]
	private Image mark;
	[SerializeField]
	private SpritesComponent markSprites;

	public Button Button { get { return button; } }
	public bool MarkVisible
	{
		// Reports false when no mark Image is assigned, and the setter then does nothing.
		get { return mark != null ? mark.gameObject.activeSelf : false; }
		set { if(mark != null) mark.gameObject.SetActive(value); }
	}


	//================================
	// 구현
	//================================

	public void Refresh(Param param)
	{
		// The param object itself is dereferenced, so it must not be null.
		if(param.cardParam != null)
		{
			if(empty != null)
				empty.gameObject.SetActive(false);

			card.Active();
			card.Refresh(param.cardParam);

			// Only one mark is shown, picked in the order Favorite, Equip, Lock, New. For example,
			// a card that is both locked and new shows the Lock sprite.
			if(param.isFavorite)
			{
				MarkVisible = true;
				mark.sprite = markSprites.GetSprite<MarkType>(MarkType.Favorite);
			}
			else if(param.isEquip)
			{
				MarkVisible = true;
				mark.sprite = markSprites.GetSprite<MarkType>(MarkType.Equip);
			}
			else if(param.isLock)
			{
				MarkVisible = true;
				mark.sprite = markSprites.GetSprite<MarkType>(MarkType.Lock);
			}
			else if(param.isNew)
			{
				MarkVisible = true;
				mark.sprite = markSprites.GetSprite<MarkType>(MarkType.New);
			}
			else
			{
				MarkVisible = false;
			}
		}
		else
		{
			if(empty != null)
				empty.gameObject.SetActive(true);
			if(artistName != null)
				artistName.text = param.artistName;
			
			card.Inactive();
			MarkVisible = false;
		}
	}
}

} // namespace Quaretra
