/*
 * Base drawing for a store item. Refresh stores the given Param, loads its image from the CDN,
 * sets the price, and picks an icon plus one effect and one particle object. It then calls
 * OnRefresh, where subclasses cast paramBuffer to their own Param subtype and draw their extra
 * fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;

namespace Quaretra
{
	
public class StoreItem : View 
{
	protected Param paramBuffer;

	[SerializeField]
	protected RawImage rawImageBox = null;

	[SerializeField]
	private RectTransform rectTransBox;

	[SerializeField]
	protected Text textPrice = null;
	
	[SerializeField]
	private Image icon = null;

	[SerializeField]
	private SpritesComponent iconSprites = null;

	[SerializeField]
	private GameObject[] effects = null;

	[SerializeField]
	private GameObject[] particles = null;

	public class Param : IDisposable
	{
		public WWWFile.DownloadPath itemPath;
		public string price;
		public int iconIndex;
		public int effectIndex;
		
		public virtual void Dispose()
		{
			itemPath = null;
			price = null;
			iconIndex = 0;
			effectIndex = 0;
		}
	}
	
	/// <summary>
	/// Reuses one buffer, cleared on each later call; Refresh replaces it with whatever Param it is
	/// given.
	/// </summary>
	public virtual Param GetParam()
	{
		if(null == paramBuffer)
			paramBuffer = new Param();
		else
			paramBuffer.Dispose();
		
		return paramBuffer;
	}

	public RectTransform RectTransBox { get { return rectTransBox; } }

	public void Refresh(Param p)
	{
		paramBuffer = p;

		rawImageBox.SetCdnTexture(p.itemPath, null, null, true);
		textPrice.text = p.price;
		if (null != icon)
		{
			// An iconIndex of 0 hides the icon; any other value is used to look up a sprite.
			if (0 == p.iconIndex)
			{
				icon.gameObject.SetActive(false);
			}
			else
			{
				icon.sprite = iconSprites.GetSprite(p.iconIndex);
				icon.gameObject.SetActive(true);
			}
		}

		if (null != effects && effects.Length > 0)
		{
			for (int i = 0; i < effects.Length; i++)
			{
				// effectIndex counts from one: 0 turns every effect off, and 2 turns on only
				// element 1.
				bool isActive = (p.effectIndex - 1) == i;
				effects[i].gameObject.SetActive(isActive);
			}
		}
		if (null != particles && particles.Length > 0)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				bool isActive = (p.effectIndex - 1) == i;
				particles[i].gameObject.SetActive(isActive);
			}
		}

		OnRefresh();
	}
	
	protected virtual void OnRefresh()
	{}
}
}
