/*
 * Refresh fills the album header, the artist tabs and the three card sections (normal, prism and
 * signature) from one Param. It can also reset the card scroll. The tabs and arrows only report
 * clicks through DoEvent, so changing artist or theme means building a new Param and calling
 * Refresh again.
 */
using System.Collections.Generic;

using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Card book album detail: the album and theme (with arrows between themes), the theme's
	/// artists as tabs (each named with its index) and the selected artist's card slots.
	/// </summary>
	public class CardBookDetailView : View
	{
		public enum EventType
		{
			Artist,
			Left,
			Right,
		}

		public class ArtistParam
		{
			public string artistName;
			public bool isNew;
		}

		/// <summary>
		/// Each of the three card lists goes through CardBookCardCellView.Fill, so a null or short
		/// list hides that section's leftover slots.
		/// </summary>
		public class Param
		{
			public WWWFile.DownloadPath albumPath;
			public string albumCategory;
			public string albumName;
			public string themeName;
			public int themeCount;
			public int themeIndex;
			public List<ArtistParam> artistParams;
			public string artistName;
			public string normalHeader;
			public List<CardBookCardCellView.Param> normalCardParams;
			public string prismHeader;
			public List<CardBookCardCellView.Param> prismCardParams;
			public string signatureHeader;
			public List<CardBookCardCellView.Param> signatureCardParams;
		}
		#region EDITOR
		[SerializeField] RawImage album;
		[SerializeField] Text albumCategory;
		[SerializeField] Text albumName;
		[SerializeField] Text themeName;
		[SerializeField] GameObject arrows;
		[SerializeField] ExpandButton[] artists;
		[SerializeField] GameObject[] artistNews;
		[SerializeField] Text artistName;
		[SerializeField] Text normalHeader;
		[SerializeField] CardBookCardCellView[] normalCards;
		[SerializeField] Text prismHeader;
		[SerializeField] CardBookCardCellView[] prismCards;
		[SerializeField] Text signatureHeader;
		[SerializeField] CardBookCardCellView[] signatureCards;
		[SerializeField] ScrollRect cardScroll;
		#endregion

		/// <summary>
		/// isFirst 0 (an album just opened) also scrolls the cards back to the top.
		/// </summary>
		public void Refresh(Param param, int isFirst)
		{
			WWWManaged.SetCdnTexture(album, param.albumPath);
			albumCategory.text = param.albumCategory;
			albumName.text = param.albumName;
			themeName.text = param.themeName;
			// The theme arrows appear only with more than one theme. A themeCount of 1 hides them,
			// and 3 shows them.
			arrows.SetActive(1 < param.themeCount);
			for (int i = 0; i < artists.Length; ++i)
			{
				bool has = param.artistParams != null && i < param.artistParams.Count;
				artists[i].gameObject.SetActive(has);
				// Every tab, hidden or not, is renamed to its index, so the GameObject that
				// OnClickedArtist passes on identifies the tab by name.
				artists[i].gameObject.name = i.ToString();
				if (has)
				{
					artists[i].Text = param.artistParams[i].artistName;
					// artistNews is read in step with artists and must be at least as long.
					artistNews[i].SetActive(param.artistParams[i].isNew);
				}
			}
			artistName.text = param.artistName;
			normalHeader.text = param.normalHeader;
			CardBookCardCellView.Fill(normalCards, param.normalCardParams);
			prismHeader.text = param.prismHeader;
			CardBookCardCellView.Fill(prismCards, param.prismCardParams);
			signatureHeader.text = param.signatureHeader;
			CardBookCardCellView.Fill(signatureCards, param.signatureCardParams);
			// Any non-zero isFirst keeps the current scroll position. A missing ScrollRect skips
			// the reset.
			if (isFirst == 0 && cardScroll != null)
			{
				// In a Unity ScrollRect, a vertical normalized position of 1 is the top.
				cardScroll.verticalNormalizedPosition = 1f;
			}
		}

		public void OnClickedArtist(GameObject go) { DoEvent(EventType.Artist, go); }
		public void OnClickedLeft() { DoEvent(EventType.Left); }
		public void OnClickedRight() { DoEvent(EventType.Right); }
	}
}
