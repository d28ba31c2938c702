/*
 * Draws one conditional store offer from a Param: a CDN image, a price with an optional price
 * symbol, a sold-out overlay, and count and time-limit labels shown or hidden by flags. The
 * remaining-time text is set separately through RefreshRemainingTime, so it can change without a
 * full Refresh. OnDetail raises the Detail event with the given GameObject.
 */
using System;
using Quaretra;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
public class ConditionStoreItem : View 
{
	public enum EVENT
	{
		Detail,
	}
	
	public delegate Param OnEventListener(ConditionStoreItem view, int dataIndex);
	private OnEventListener onEventListener = null;
	
	protected Param paramBuffer;
	
	[SerializeField]
	private RawImage image = null;

	[SerializeField]
	private Text price = null;
	
	[SerializeField]
	private Text priceSymbol = null;

	[SerializeField]
	private Text timeLimit = null;
	
	[SerializeField]
	private Text count = null;

	[SerializeField]
	private GameObject soldOut = null;
	
	public class Param : IDisposable
	{
		public WWWFile.DownloadPath imagePath;
		public string price;
		public string priceSymbol;
		public bool isCouting;
		public bool isTimeLimit;
		public bool isSoldOut;
		public string count;
		
		/// <summary>
		/// Clears only the reference fields. The three flags keep their values, so GetParam hands
		/// back a buffer whose flags still hold the previous settings.
		/// </summary>
		public void Dispose()
		{
			imagePath = null;
			price = null;
			priceSymbol = null;
			count = null;
		}
	}
	
	public Param GetParam()
	{
		if(null == paramBuffer)
			paramBuffer = new Param();
		else
			paramBuffer.Dispose();
		
		return paramBuffer;
	}

	public void Refresh(Param p)
	{
		image.SetCdnTexture(p.imagePath);
		price.text = p.price;
		if ( null != priceSymbol )
		{
			priceSymbol.text = p.priceSymbol;
		}

		if (p.isSoldOut)
		{
			soldOut.SetActive(true);
		}
		else
		{
			soldOut.SetActive(false);
		}

		count.gameObject.SetActive(p.isCouting ? true : false);
		timeLimit.gameObject.SetActive(p.isTimeLimit ? true : false);
		count.text = p.count;
	}
	
	public void RefreshRemainingTime(string text)
	{
		timeLimit.text = text;
	}
	
	public void OnDetail(GameObject go)
	{
		DoEvent<EVENT>(EVENT.Detail, go);
	}
}
}
