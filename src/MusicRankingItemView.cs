/*
 * Draws one row of a music ranking list inside an EnhancedScroller. The row pulls its data on
 * demand: RefreshCellView calls the stored listener with its dataIndex and passes the returned
 * Param to Refresh, which sets the rank badge and switches between the filled entry layout and the
 * empty one. SetItem must run once before refreshes have any effect, because it is what stores the
 * listener and wires the button.
 */
namespace Quaretra {
	using UnityEngine;
	using UnityEngine.UI;
	using EnhancedUI.EnhancedScroller;
	using Ext.Unity3D.UI;
	using Ext.Unity3D.Cdn;
	using Ext;
	using System;
	using Ext.String;

	public class MusicRankingItemView :
		EnhancedScrollerCellView {
		public class Param : IDisposable {
			public short ranking;
			public WWWFile.DownloadPath nationPath;
			public WWWFile.DownloadPath profilePath;
			public string nickname;
			public string score;
			public CardSmallView.Param cardParam;
			public bool isEntry;

			public Param() {

			}
			/// <summary>
			/// Resets every field to its default so the Param can be reused or released without
			/// keeping references to paths, strings or the card data.
			/// </summary>
			public void Dispose() {
				this.ranking = 0;
				this.nationPath = null;
				this.profilePath = null;
				this.nickname = null;
				this.score = null;
				this.cardParam = null;
				this.isEntry = false;
			}
		}

		[SerializeField]
		private bool isInstantiate;
		[SerializeField]
		private ExpandButton button;
		[SerializeField]
		private CardSmallView card;
		[SerializeField]
		private Image rankingImage;
		[SerializeField]
		private SpritesComponent rankingSprites;
		[SerializeField]
		private Text rankingText;
		[SerializeField]
		private RawImage nation;
		[SerializeField]
		private RawImage profile;
		[SerializeField]
		private Text nickname;
		[SerializeField]
		private Text score;
		[SerializeField]
		private GameObject entry;
		[SerializeField]
		private GameObject noEntry;

		private OnEventListener onEventListener;
		public delegate Param OnEventListener(MusicRankingItemView view, int dataIndex);

		/// <summary>
		/// Only the first call stores the handler and binds the button; after that the flag stays
		/// true, so a recycled cell just refreshes with its new dataIndex and ignores any handler
		/// or callback passed later.
		/// </summary>
		public void SetItem(OnEventListener handler, Action<GameObject> callback = null) {
			if (this.isInstantiate) {
				this.RefreshCellView();
				return;
			}
			this.isInstantiate = true;
			this.onEventListener = handler;
			this.RefreshCellView();
			this.button.onClick.RemoveAllListeners();
			this.button.onClick.AddListener(() => {
				if (callback != null) {
					callback(this.gameObject);
				}
			});
		}
		public void Refresh(Param p) {
			// Ranks 1 to 3 show a badge sprite at index ranking minus one, so ranking 2 uses
			// sprite 1; any higher rank shows the number as text instead.
			if (p.ranking <= 3) {
				this.rankingImage.sprite = this.rankingSprites.GetSprite(p.ranking - 1);
				this.rankingImage.gameObject.SetActive(true);
				this.rankingText.gameObject.SetActive(false);
			} else {
				this.rankingText.text = p.ranking.ToString();
				this.rankingImage.gameObject.SetActive(false);
				this.rankingText.gameObject.SetActive(true);
			}
			// An entry fills the card, flag, profile image, nickname and score and shows the entry
			// panel; a non-entry shows only the noEntry panel and leaves the other widgets as they
			// were.
			if (p.isEntry) {
				if (p.cardParam != null) {
					this.card.Refresh(p.cardParam);
					this.card.gameObject.SetActive(true);
				} else {
					this.card.gameObject.SetActive(false);
				}

				WWWManaged.SetCdnTexture(this.nation, p.nationPath);
				WWWManaged.SetCdnTexture(this.profile, p.profilePath);
				this.nickname.text = p.nickname;
				this.score.text = p.score;

				this.entry.SetActive(true);
				this.noEntry.SetActive(false);
			} else {
				this.entry.SetActive(false);
				this.noEntry.SetActive(true);
			}
		}

		public override void RefreshCellView() {
			// Without a listener the cell keeps whatever it last showed.
			if (this.onEventListener != null) {
				this.Refresh(this.onEventListener(this, dataIndex));
			}
		}
	}
}
