/*
 * Plays a credits screen. When BGM is enabled it fades the credit track in while fading every
 * other playing BGM out, waits for the credit animation to stop, then closes itself and reverses
 * the crossfade. The fades are frame-driven coroutines that share static lists and a static
 * Generation counter. Each fade remembers the generation it started with and stops once the
 * counter moves on, so the increment in OnClose halts the fades begun in PlayCreditBGM before
 * OnClose reuses the same lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ext.Async;
using Ext.Collection.AntiGC;

using Mina;
using Mina.Wrapper;

using Ext.Unity3D;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	public class CreditPopup : Popup
	{
		[SerializeField]
		private Animation anim;

		/// <summary>
		/// Tracks faded out on open are kept per instance so OnClose can fade the same ones back
		/// in; the array is emptied after that.
		/// </summary>
		private FastArray<MiniAudio> PrevBgms = new FastArray<MiniAudio>( 4 );
		private static LinkedList<MiniAudio> PrevBgmsFO = new LinkedList<MiniAudio>();
		private static LinkedList<MiniAudio> PrevBgmsFI = new LinkedList<MiniAudio>();
		private static int Generation = 0;

		protected override void OnBuild()
		{
			base.OnBuild();

			var param = paramBuffer;

			if ( SoundControl.isBGM )
			{
				PlayCreditBGM();
			}

			// The signal reports canceled once Unity treats this popup as destroyed, so
			// EndAnimation stops instead of touching a dead object.
			var signal = new CancellableSignal( () => this == null );
			CoroutineTaskManager.AddTask( EndAnimation( signal, param ) );
		}

		#region BGM
		protected override void OnClose()
		{
			if ( SoundControl.isBGM )
			{
				// Bumping the counter makes any fade still running from PlayCreditBGM exit at its
				// next frame check, before the shared lists below are cleared and refilled.
				++Generation;

				PrevBgmsFO.Clear();

				int index = -1;
				if ( -1 != ( index = BgmPlayer.FindIndex( AssetPathControl.BGM_CREDIT ) ) )
				{
					PrevBgmsFO.AddLast( BgmPlayer.GetAt( index ) );
					// The credit track is closed once it reaches zero volume, unlike the tracks
					// faded out in PlayCreditBGM.
					CoroutineTaskManager.AddTask( FadeOutAudio( PrevBgmsFO, 0.0334f, true, Generation ) );
				}

				PrevBgmsFI.Clear();

				for ( int i = 0, iCount = PrevBgms.Count; i < iCount; ++i )
				{
					PrevBgmsFI.AddLast( PrevBgms[i] );
				}

				if ( 0 < PrevBgmsFI.Count )
				{
					CoroutineTaskManager.AddTask( FadeInAudio( PrevBgmsFI, 0.0334f, Generation ) );
				}

				PrevBgms.Clear();
			}
		}

		private void PlayCreditBGM()
		{
			var mAudio = BgmPlayer.Play( AssetPathControl.BGM_CREDIT, true, 0f, true, true );

			PrevBgmsFO.Clear();
			PrevBgmsFI.Clear();

			for ( int i = 0, iCount = BgmPlayer.Count; i < iCount; ++i )
			{
				var temp = BgmPlayer.GetAt( i );
				if ( temp == mAudio )
				{
					continue;
				}

				// Other tracks are faded out with isAutoClose false, so they stay open and can be
				// faded back in by OnClose.
				PrevBgms.Add( temp );
				PrevBgmsFO.AddLast( temp );
			}

			if ( 0 < PrevBgmsFO.Count )
			{
				CoroutineTaskManager.AddTask( FadeOutAudio( PrevBgmsFO, 0.0334f, false, Generation ) );
			}

			PrevBgmsFI.AddLast( mAudio );
			CoroutineTaskManager.AddTask( FadeInAudio( PrevBgmsFI, 0.0334f, Generation ) );
		}
		#endregion BGM

		/// <summary>
		/// Polls once per frame and closes the popup as soon as the animation stops playing, unless
		/// the popup was destroyed first.
		/// </summary>
		private IEnumerator EndAnimation( CancellableSignal signal, Param param )
		{
			var wfef = new WaitForEndOfFrame();

			do
			{
				yield return wfef;

				if ( CancellableSignal.IsCanceled( signal ) )
				{
					yield break;
				}
			}
			while ( anim.isPlaying );

			Close();
		}

		/// <summary>
		/// Each frame lowers every listed track's volume by speed, clamped to 0..1, and drops a
		/// track once it hits zero, is null or mina_is_valid returns nonzero. At 0.0334 a track at
		/// full volume takes 30 frames: after 29 steps it sits near 0.031, and the 30th step clamps
		/// it to 0.
		/// </summary>
		private static IEnumerator FadeOutAudio( LinkedList<MiniAudio> audioList, float speed, bool isAutoClose, int gen )
		{
			if ( gen != Generation )
				yield break;

			var wfef = new WaitForEndOfFrame();

			while ( 0 < audioList.Count )
			{
				var node = audioList.First;
				while ( node != null )
				{
					MiniAudio mAudio = node.Value;

					if ( mAudio != null && 0 == MiniAudio.mina_is_valid( mAudio.Handle, mAudio.UniqueKey ) )
					{
						float volume = MiniAudio.GetVolume( mAudio.Handle );
						volume = Mathf.Clamp01( volume - speed );

						MiniAudio.SetVolume( mAudio.Handle, volume );

						if ( 0f < volume )
						{
							node = node.Next;
							continue;
						}
						else
						{
							if ( isAutoClose )
								mAudio.Close();
						}
					}

					// The next node is taken before Remove so the walk carries on from it.
					var nodeTemp = node;
					node = node.Next;
					audioList.Remove( nodeTemp );
				}

				yield return wfef;

				if ( gen != Generation )
					yield break;
			}
		}

		/// <summary>
		/// Works like FadeOutAudio but raises volume by speed and drops a track once it reaches 1,
		/// without closing anything.
		/// </summary>
		private static IEnumerator FadeInAudio( LinkedList<MiniAudio> audioList, float speed, int gen )
		{
			if ( gen != Generation )
				yield break;

			var wfef = new WaitForEndOfFrame();

			while ( 0 < audioList.Count )
			{
				var node = audioList.First;
				while ( node != null )
				{
					MiniAudio mAudio = node.Value;

					if ( mAudio != null && 0 == MiniAudio.mina_is_valid( mAudio.Handle, mAudio.UniqueKey ) )
					{
						float volume = MiniAudio.GetVolume( mAudio.Handle );
						volume = Mathf.Clamp01( volume + speed );

						MiniAudio.SetVolume( mAudio.Handle, volume );

						if ( 1f > volume )
						{
							node = node.Next;
							continue;
						}
					}

					var nodeTemp = node;
					node = node.Next;
					audioList.Remove( nodeTemp );
				}

				yield return wfef;

				if ( gen != Generation )
					yield break;
			}
		}

		public void SpeedUp()
		{
			// Doubling the credit clip's speed makes EndAnimation see it stop, and close the
			// popup, sooner; SpeedDown restores normal speed.
			var state = anim[ "credit" ];
			state.speed = 2f;
		}

		public void SpeedDown()
		{
			var state = anim[ "credit" ];
			state.speed = 1f;
		}
	}
}
