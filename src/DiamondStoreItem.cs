/*
 * Extends StoreItem with a price symbol text, filled from the Param after the base Refresh has
 * drawn the shared fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
public class DiamondStoreItem : StoreItem 
{
	[SerializeField]
	private Text priceSymbol;
	
	public class Param : StoreItem.Param
	{
		public string priceSymbol;
		
		public override void Dispose()
		{
			base.Dispose();

			priceSymbol = null;
		}
	}
	
	protected override void OnRefresh()
	{
		Param p = paramBuffer as Param;
		
		if(null != priceSymbol)
			priceSymbol.text = p.priceSymbol;
	}
}
}
