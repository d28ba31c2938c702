/*
 * Shows the album header of the song select screen. Refresh copies a Param's prepared strings into
 * the album title, song count, unlockable count, star total and ticket count. It also tints the
 * star total heading and picks the star icon by difficulty. The scroll view, difficulty views and
 * song list are exposed for other code to drive. UpdateUnlcokTicket changes only the ticket text.
 */
using System;
using System.Collections.Generic;
using FancyScrollViewExamples;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;
using Ext.Unity3D;

namespace Quaretra
{
	/// <summary>
	/// 選曲画面のメインView
	/// </summary>
	public class SelectMusicMainView : View
	{
		[SerializeField]
		private FancyAlbumScrollView scrollView;
		public FancyAlbumScrollView ScrollView
		{
			get{return scrollView;}
		}

		[SerializeField]
		private List<SelectMusicDifficultView> difficultView;
		public List<SelectMusicDifficultView> DifficultView
		{
			get{return difficultView;}
		}

		[SerializeField]
		private SelectMusicListView musicListView;
		public SelectMusicListView MusicListView
		{
			get{return musicListView;}
		}

		[SerializeField]
		private Color easyTextColor;
		[SerializeField]
		private Color normalTextColor;
		[SerializeField]
		private Color hardTextColor;

		[SerializeField]
		private Text albumTitle;
		[SerializeField]
		private Text albumMusicCount;

		[SerializeField]
		private Text ableMusicCountTitle;
		[SerializeField]
		private Text ableMusicCount;

		[SerializeField]
		private Text albumStarCountTitle;
		[SerializeField]
		private Text albumStarCount;

		[SerializeField]
		private Text unlockTicketCount;

		[SerializeField]
		private Image star;
		[SerializeField]
		private SpritesComponent starSprites;

		/// <summary>
		/// 表示項目一式
		/// </summary>
		public class Param : IDisposable
		{
			/// <summary>
			/// アルバムのタイトル
			/// </summary>
			public string albumTitle;
			/// <summary>
			/// アルバム内の曲数
			/// </summary>
			public string albumMusicCount;

			/// <summary>
			/// アンロックできる曲数のタイトル
			/// </summary>
			public string ableMusicCountTitle;
			/// <summary>
			/// アンロックできる曲数
			/// </summary>
			public string ableMusicCount;

			/// <summary>
			/// アルバム内の星合計数のタイトル
			/// </summary>
			public string albumStarCountTitle;
			/// <summary>
			/// アルバム内の星合計数
			/// </summary>
			public string albumStarCount;

			/// <summary>
			/// アンロックチケットの数
			/// </summary>
			public string unlockTicketCount;

			/// <summary>
			/// 難易度
			/// </summary>
			public int difficult;


			/// <summary>
			/// Nulls every string and sets difficult to 0 so the object can be filled again.
			/// </summary>
			public void Dispose()
			{
				albumTitle = null;
				albumMusicCount = null;
				ableMusicCountTitle = null;
				ableMusicCount = null;
				albumStarCountTitle = null;
				albumStarCount = null;
				unlockTicketCount = null;

				difficult = 0;
			}
		}

		/// <summary>
		/// 画面の表示を更新する
		/// </summary>
		/// <param name="p"></param>
		public void Refresh(SelectMusicMainView.Param p)
		{
			// Texts are assigned exactly as given, so any number formatting is done by whoever
			// fills the Param.
			albumTitle.text = p.albumTitle;
			albumMusicCount.text = p.albumMusicCount;

			ableMusicCountTitle.text = p.ableMusicCountTitle;
			ableMusicCount.text = p.ableMusicCount;

			albumStarCountTitle.text = p.albumStarCountTitle;
			albumStarCount.text = p.albumStarCount;

			unlockTicketCount.text = p.unlockTicketCount;

			// Difficulties 0, 1 and 2 select the easy, normal and hard colors. Any other value
			// leaves the heading in its previous color.
			switch(p.difficult)
			{
				case 0:
					albumStarCountTitle.color = easyTextColor;
					break;
				case 1:
					albumStarCountTitle.color = normalTextColor;
					break;
				case 2:
					albumStarCountTitle.color = hardTextColor;
					break;
			}

			// Unlike the switch, the icon always indexes starSprites with p.difficult, so the
			// value must be a valid sprite index.
			star.sprite = starSprites.GetSprite(p.difficult);
		}

		public void UpdateUnlcokTicket(string text)
		{
			// Updates the ticket count without rebuilding a full Param or touching the other
			// fields.
			this.unlockTicketCount.text = text;
		}
	}
}
