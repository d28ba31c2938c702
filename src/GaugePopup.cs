/*
 * Shows a progress gauge with album art, album and music titles and an optional tip view. When
 * Param supplies a progress callback, a coroutine polls it each frame, fills the gauge and moves a
 * marker to match. On reaching full it calls Complete, which swaps the Cancel button for Ok and
 * shows the title from Param. Without a callback the gauge is left untouched, and progress can be
 * shown only through SetPercent and Complete called from outside.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Ext.String;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Quaretra
{
    public class GaugePopup : Popup
    {
		#region Param
		public new class Param : Popup.Param
		{
			public ProgressCallback progressCallback;
            public string percent;
            public float delayTime;
            public float displayTerm;
            public Func<string> tip;
            public WWWFile.DownloadPath albumPath;
            public string albumTitle;
            public string musicTitle;
		}

        public new class Result : Popup.Result
        {
			public bool isComplete;

			/// <summary>
			/// Resets isComplete to false after the base result is cleared.
			/// </summary>
			public override void Clear()
			{
				base.Clear();
				isComplete = false;
			}
        }
        #endregion

        /// <summary>
        /// Returns progress for the given popup; OnProgress clamps the value to 0..1 before use.
        /// </summary>
        public delegate float ProgressCallback( GaugePopup pop );
        /// <summary>
        /// How far the marker travels in local X at full progress; the marker sits at widthValue
        /// times the fill amount.
        /// </summary>
        private readonly float widthValue = 560f;

        [SerializeField]
        private Image gauge;

        [SerializeField]
        private Text percent;

        [SerializeField]
        private TipView tip;

        [SerializeField]
        private Text albumTitle;

        [SerializeField]
        private Text musicTitle;

        [SerializeField]
        private RawImage albumImage;

        [SerializeField]
        private GameObject gaugeValue;
        
        protected override void OnBuild()
        {
            base.OnBuild();

	        var param = ( Param )paramBuffer;
            
	        /* 버튼 관련된건 OnBuild에서 초기화 설정해줘야함*/
	        BtnCancelVisible = true;
	        // Cancel is shown while progress runs, and Complete later swaps it for Ok.
	        BtnOkVisible = false;

	        if ( param.progressCallback != null )
	        {
		        // The gauge starts empty so the frames before the first callback result show no
		        // progress.
		        gauge.fillAmount = 0f;
	            CoroutineTaskManager.AddTask( OnProgress( param.progressCallback ) );
	        }
	        else
	        {
		        
	        }

            WWWManaged.SetCdnTexture( albumImage, param.albumPath );
            albumTitle.text = param.albumTitle;
            musicTitle.text = param.musicTitle;

            // The tip view runs only when a tip provider is given; otherwise it is hidden.
            if ( param.tip != null )
            {
                tip.gameObject.SetActive( true );
                tip.Setup( param.delayTime, param.displayTerm, param.tip );
            }
            else
            {
                tip.gameObject.SetActive( false );
            }
        }
	    
        protected override void OnClose()
        {
            base.OnClose();
        }

        #region Method
        /// <summary>
        /// Sets the percent label directly; OnProgress never updates it, so callers drive this text
        /// themselves.
        /// </summary>
        public void SetPercent( string text )
        {
            percent.text = text;
        }

        /// <summary>
        /// Called by OnProgress once the gauge is full and also callable directly; it sets the
        /// percent label to the ToPercentStringF text of 1f.
        /// </summary>
        public void Complete()
        {    
            var param = ( Param )paramBuffer;
	         
            const float value = 1f;
	        
	        // Title 변경
             TitleString = param.title;
            
            // Do 관련 셋팅 처리
            ResetIconTitlePosition();
            BtnCancelVisible = false;
            BtnOkVisible = true;

            
            percent.text = value.ToPercentStringF();
        }
        #endregion

        private IEnumerator OnProgress( ProgressCallback callback )
        {
            var wfef = new WaitForEndOfFrame();

            do
            {
                // Event 처리와 Draw를 위해 WaitForEndOfFrame
                yield return wfef;

                // 파괴나 닫힐때 처리 종료
                if ( !IsOpened )
                {
                    yield break;
                }

                // A callback result of 0.25 gives fillAmount 0.25 and a marker X of 560 × 0.25 =
                // 140; a result of 1.3 clamps to 1 and ends the loop.
                gauge.fillAmount = Mathf.Clamp01( callback( this ) );
                gaugeValue.transform.SetLocalPositionX( widthValue * gauge.fillAmount );
            }
            while ( gauge.fillAmount < 1f );

            Complete();
        }
    }
}
