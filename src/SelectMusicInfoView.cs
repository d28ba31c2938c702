/*
 * Shows the detail panel for the selected song. refresh copies one Param into the title,
 * difficulty icon, star row, glow images, top and own ranking rows, bonus texts and the start or
 * lock button. The star, ranking button and card views are exposed so other code can drive them
 * directly. UnlockMusicComplete switches the buttons after an unlock without needing a new Param.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Ext.Unity3D.UI;
using Ext.Unity3D;

namespace Quaretra
{
	/// <summary>
	/// 選曲画面で選択された曲の情報を表示するView
	/// </summary>
	public class SelectMusicInfoView : View
	{
		[SerializeField]
		private Text title;
		[SerializeField]
		private Star stars;
		public Star Stars
		{
			get{return this.stars;}
		}
		[SerializeField]
		private Image[] blurs;

		[SerializeField]
		private Text topRank;
		[SerializeField]
		private Text topNickname;
		[SerializeField]
		private Text topScore;

		[SerializeField]
		private Text meRank;
		[SerializeField]
		private Text meNickname;
		[SerializeField]
		private Text meScore;

		[SerializeField]
		private Text bonusScoreHeader;
		[SerializeField]
		private Text bonusScore;

		[SerializeField]
		private Text themeBonusHeader;
		[SerializeField]
		private Text themeBonus;

		[SerializeField]
		private ExpandButton startButton;
		[SerializeField]
		private ExpandButton lockButton;

		[SerializeField]
		private Color[] blurColors;

		/// <summary>
		/// ランキング表示ボタン
		/// </summary>
		[SerializeField]
		private ExpandButton rankingButton;
		public ExpandButton RankingButton
		{
			get{return this.rankingButton;}
		}

		[SerializeField]
		private SelectMusicCardView cardView;
		public SelectMusicCardView CardView
		{
			get{return cardView;}
		}

		[SerializeField]
		private Image difficult;
		[SerializeField]
		private SpritesComponent difficultSprites;
		[SerializeField]
		private Animation changeAnim;

		private readonly float normalMaxTitleWidth = 345f;
		private readonly float othersMaxTitleWidth = 372f;

		/// <summary>
		/// 表示項目一式
		/// </summary>
		public class Param : IDisposable
		{
			public string title;
			public int star;

			public string topRank;
			public string topNickname;
			public string topScore;

			public string meRank;
			public string meNickname;
			public string meScore;

			public int headphoneCount;
			public string bonusScoreHeader;
			public string themeBonusHeader;
			public string bonusScore;
			public string themeBonus;

			public int difficult;
			public bool isLock;

			#region IDisposable

			/// <summary>
			/// Resets every field to its default so the same Param object can be filled again for
			/// the next song.
			/// </summary>
			public void Dispose()
			{
				this.title = null;
				this.star = 0;
				this.topRank = null;
				this.topNickname = null;
				this.topScore = null;

				this.meRank = null;
				this.meNickname = null;
				this.meScore = null;

				this.headphoneCount = 0;
				this.bonusScoreHeader = null;
				this.themeBonusHeader = null;
				this.bonusScore = null;
				this.themeBonus = null;

				this.difficult = 0;
				this.isLock = false;
			}

			#endregion
		}

		public void refresh(SelectMusicInfoView.Param p)
		{
			// The size fitter is switched on before the new title is assigned, so the text rect
			// resizes to fit the new string.
			this.title.GetComponent<ContentSizeFitter>().enabled = true;
			this.title.text = p.title;

			// p.difficult indexes difficultSprites here and blurColors below, so it must be a
			// valid index into both. SetNativeSize then sizes the icon to the chosen sprite.
			this.difficult.sprite = difficultSprites.GetSprite(p.difficult);
			difficult.SetNativeSize();

			this.stars.Refresh(p.star, false, p.difficult);
			// Shows one glow image per earned star and hides the rest. For example, with p.star 2
			// and three blurs, blurs 0 and 1 are shown in blurColors[p.difficult] and blur 2 is
			// hidden; a star count above the array length shows them all.
			for(int i = 0; i < this.blurs.Length; i++)
			{
				if(i < p.star)
				{
					this.blurs[i].gameObject.SetActive(true);
					this.blurs[i].color = blurColors[p.difficult];
				}
				else
				{
					this.blurs[i].gameObject.SetActive(false);
				}
			}

			this.topRank.text = p.topRank;
			this.topNickname.text = p.topNickname;
			this.topScore.text = p.topScore;

			this.meRank.text = p.meRank;
			this.meNickname.text = p.meNickname;
			this.meScore.text = p.meScore;

			bonusScoreHeader.text = p.bonusScoreHeader;
			themeBonusHeader.text = p.themeBonusHeader;
			this.bonusScore.text = p.bonusScore;
			this.themeBonus.text = p.themeBonus;

			// The start button shows the headphone count as a negative number, so a count of 3
			// becomes "-3".
			startButton.Text = string.Format("-{0}", p.headphoneCount);

			// Exactly one of the lock and start buttons is visible, chosen by isLock.
			lockButton.gameObject.SetActive(p.isLock);
			startButton.gameObject.SetActive(!p.isLock);
		}
		/// <summary>
		/// ランキングボタンのテキストを設定する
		/// </summary>
		/// <param name="text"></param>
		public void SetRankingButtonText(string text)
		{
			rankingButton.Text = text;
		}

		public void UnlockMusicComplete()
		{
			// Plays the change animation and leaves the buttons as refresh would for an unlocked
			// song. All other displayed fields keep their current values.
			changeAnim.ForcePlay(true);
			lockButton.gameObject.SetActive(false);
			startButton.gameObject.SetActive(true);
		}
	}
}
