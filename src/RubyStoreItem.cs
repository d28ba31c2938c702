/*
 * Adds a background sprite to StoreItem's drawing, picked from the sprite set by the Param's
 * backgroundType after the base Refresh has run.
 */
using Quaretra;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;

namespace Quaretra
{
public class RubyStoreItem : StoreItem 
{
	[SerializeField]
	private Image backgroundImage;
		
	[SerializeField]
	private SpritesComponent backgroundSprites;
	
	public class Param : StoreItem.Param
	{
		public short backgroundType;	
	}

	protected override void OnRefresh()
	{
		Param p = paramBuffer as Param;
		backgroundImage.sprite = backgroundSprites.GetSprite(p.backgroundType);
	}
}
}
