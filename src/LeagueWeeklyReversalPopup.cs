/*
 * Shows two item views and plays an animation, holding the OK and back buttons locked until the
 * animation ends. OnBuild fills both views, locks input, starts the animation and queues a
 * coroutine. The coroutine checks once per frame and unlocks when the animation stops playing.
 */
using UnityEngine;
using System.Collections;
using Ext.Async;
using Ext.Unity3D;

namespace Quaretra
{
	public class LeagueWeeklyReversalPopup : MessagePopup
	{
		[SerializeField]
		private Animation anim;
		[SerializeField]
		private	LeagueWeeklyReversalItemView topItem;
		[SerializeField]
		private	LeagueWeeklyReversalItemView bottomItem;

		public class Param : MessagePopup.Param
		{
			public LeagueWeeklyReversalItemView.Param topParam;
			public LeagueWeeklyReversalItemView.Param bottomParam;
		}

		protected override void OnBuild()
		{
			base.OnBuild ();
			Param p = (Param)paramBuffer;
			topItem.Refresh (p.topParam);
			bottomItem.Refresh (p.bottomParam);
			BtnOkEnable = false;
			paramBuffer.backBtnLock = true;
			anim.ForcePlay (true);
			// The signal cancels once Unity has destroyed this component, because the overloaded
			// == makes a destroyed object equal null. The coroutine then exits without touching
			// the fields or unlocking.
			CoroutineTaskManager.AddTask (OnTask (new CancellableSignal (new CancellableSignal.BooleanFunction (() => {
				return this == null;
			}))));
		}

		private IEnumerator OnTask (CancellableSignal signal)
		{
			WaitForEndOfFrame wfef = new WaitForEndOfFrame ();
			while (true) {
				yield return wfef;
				if (CancellableSignal.IsCanceled (signal)){
					yield break;
				}
				if(anim.isPlaying == false){
					break;
				}
			}
			BtnOkEnable = true;
			paramBuffer.backBtnLock = false;

			yield break;
		}
	}
}
