/*
 * Refresh loads the album, title and difficulty sprite, stores the star count and hides every
 * star; StartAnim later turns on the first starCount stars, raising StarSound with each star's
 * object name.
 */
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Result screen song panel: album, title, difficulty and the stars won, which StartAnim
	/// shows one by one (StarSound per star).
	/// </summary>
	public class ResultMusicView : View
	{
		public enum EVENT
		{
			StarSound,
		}

		public class Param
		{
			public WWWFile.DownloadPath albumPath;
			public string musicTitle;
			public int starCount;
			public int difficult;
		}
		#region EDITOR
		[SerializeField] RawImage album;
		[SerializeField] Text musicTitle;
		[SerializeField] Image difficult;
		[SerializeField] Ext.Unity3D.UI.SpritesComponent difficultSprites;
		[SerializeField] GameObject starBase;
		[SerializeField] GameObject[] stars;
		#endregion

		/// <summary>
		/// Kept from Refresh so StartAnim can run later without the Param.
		/// </summary>
		private int starCount;

		public GameObject StarBase { get { return starBase; } }
		public Text MusicTitle { get { return musicTitle; } }
		public RawImage Album { get { return album; } }
		public Image Difficult { get { return difficult; } }

		public void Refresh(Param param)
		{
			WWWManaged.SetCdnTexture(album, param.albumPath);
			musicTitle.text = param.musicTitle;
			difficult.sprite = difficultSprites.GetSprite(param.difficult);
			starCount = param.starCount;
			for (int i = 0; i < stars.Length; ++i)
			{
				stars[i].SetActive(false);
			}
		}

		public void StartAnim()
		{
			// All stars turn on within one call; a count larger than the array, such as 5 with 3
			// star objects, shows 3 and raises 3 sounds.
			for (int i = 0; i < stars.Length && i < starCount; ++i)
			{
				stars[i].SetActive(true);
				DoEvent(EVENT.StarSound, stars[i].name);
			}
		}
	}
}
