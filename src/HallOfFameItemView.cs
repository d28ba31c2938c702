/*
 * Each hall of fame row asks a listener for its data by the row's data index and draws either the
 * top-score holder or an empty state. SetItem is called when the scroller hands out the cell. The
 * scroller calls RefreshCellView to redraw a reused cell with whatever dataIndex it now holds.
 */
using System;

using Ext.Unity3D.Cdn;
using EnhancedUI.EnhancedScroller;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Hall of fame row: the song and the user who holds its top score (isEntry false when none).
	/// </summary>
	public class HallOfFameItemView : EnhancedScrollerCellView
	{
		public delegate Param OnEventListener(HallOfFameItemView view, int dataIndex);

		public class Param
		{
			public WWWFile.DownloadPath albumPath;
			public string musicTitle;
			public bool isEntry;
			public WWWFile.DownloadPath nationPath;
			public WWWFile.DownloadPath profilePath;
			public string nickname;
			public string score;
			public CardSmallView.Param cardParam;
		}
		#region EDITOR
		[SerializeField] RawImage album;
		[SerializeField] Text musicTitle;
		[SerializeField] GameObject entry;
		[SerializeField] GameObject empty;
		[SerializeField] RawImage nation;
		[SerializeField] RawImage profile;
		[SerializeField] Text nickname;
		[SerializeField] Text score;
		[SerializeField] CardSmallView card;
		[SerializeField] Button button;
		#endregion

		private OnEventListener onEventListener;
		private bool isInstantiate;

		public override void RefreshCellView()
		{
			if (onEventListener != null)
			{
				// The listener receives this cell along with its current dataIndex, so the data
				// follows the row even after the cell is recycled.
				Refresh(onEventListener(this, dataIndex));
			}
		}

		/// <summary>
		/// The first call binds the listener and the click; later calls on a reused cell only refresh.
		/// </summary>
		public void SetItem(OnEventListener listener, Action<GameObject> callback)
		{
			// On a cell that has already been set up, the listener and callback passed now are not
			// stored, and the first ones stay bound.
			if (isInstantiate)
			{
				RefreshCellView();
				return;
			}
			isInstantiate = true;
			onEventListener = listener;
			RefreshCellView();
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(() =>
			{
				if (callback != null)
				{
					// The click passes the whole row's GameObject, not the button.
					callback(gameObject);
				}
			});
		}

		public void Refresh(Param param)
		{
			WWWManaged.SetCdnTexture(album, param.albumPath);
			musicTitle.text = param.musicTitle;
			entry.SetActive(param.isEntry);
			empty.SetActive(!param.isEntry);
			// Without an entry, only the empty state is shown. The entry's widgets are not updated
			// but stay hidden under the entry object.
			if (param.isEntry)
			{
				nation.gameObject.SetActive(param.nationPath != null);
				if (param.nationPath != null)
				{
					WWWManaged.SetCdnTexture(nation, param.nationPath);
				}
				profile.gameObject.SetActive(param.profilePath != null);
				if (param.profilePath != null)
				{
					WWWManaged.SetCdnTexture(profile, param.profilePath);
				}
				nickname.text = param.nickname;
				score.text = param.score;
				// The nation, profile and card each hide themselves when their data is null
				// instead of showing stale content.
				card.gameObject.SetActive(param.cardParam != null);
				if (param.cardParam != null)
				{
					card.Refresh(param.cardParam);
				}
			}
		}
	}
}
