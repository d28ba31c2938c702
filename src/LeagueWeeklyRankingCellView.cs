/*
 * A ranking row used inside the weekly ranking scroller. Each refresh asks a listener for the
 * Param of its dataIndex, and the row's button reports whether that row is the user.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;

namespace Quaretra
{
	public class LeagueWeeklyRankingCellView : RankingView
	{
		public class Param : RankingView.Param
		{
			/// <summary>
			/// Set to true for the player's own row; read back through isUser on click.
			/// </summary>
			public bool isUser = false;
			
			public override void Dispose()
			{
				base.Dispose();
				isUser = false;
			}
		}
		
		public delegate Param OnEventListener(LeagueWeeklyRankingCellView view, int dataIndex);
		
		private OnEventListener onEventListener;
		private bool isUser = false;

		protected override void OnRefresh()
		{
			// Caches isUser from the latest Param so the button's click handler reports the row
			// currently shown.
			var param = (Param)paramBuffer;

			isUser = param.isUser;
		}
		
		public override void RefreshCellView()
		{
			// Without a listener, meaning SetItem has not run yet, nothing is refreshed.
			if(onEventListener != null)
			{
				this.Refresh(this.onEventListener(this, this.dataIndex));
			}
		}
		
		public void SetItem(OnEventListener handler, Action<GameObject, bool> callback = null)
		{
			// After the first call, later calls only refresh; the handler and click callback from
			// the first call stay in place.
			if(isInstantiate)
			{
				RefreshCellView();
				return;
			}
			isInstantiate = true;
			
			onEventListener = handler;
			RefreshCellView();
			
			Button.onClick.RemoveAllListeners();
			// Removing old listeners first leaves exactly one click handler on the button.
			Button.onClick.AddListener(() =>
			                           {
				if(callback != null)
				{
					callback(gameObject, isUser);
				}
			});
		}
	}
}
