/*
 * Runs the in-game loading screen, which has two layouts that replace each other: a general layout
 * with album art, background, names, difficulty sprite and loading text, and a sync layout with
 * just a title. The progress gauge is separate from both: Start resets it and hides it,
 * StartProgress resets it and shows it, UpdateProgress only moves it forward, and HideProgress
 * hides it. IsDone, required by IWaitable, returns false while the album image is disabled.
 */
using Ext;
using Ext.Unity3D.Cdn;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class IngameLoadingView : SceneView, IWaitable
    {
        /// <summary>
        /// Carries every value ShowGeneralLayout puts on screen; the two paths are CDN downloads
        /// rather than textures already loaded.
        /// </summary>
        public class Param
        {
            public WWWFile.DownloadPath albumPath;
            public WWWFile.DownloadPath backgroundPath;
            public string albumName;
            public string musicName;
            public int difficultIndex;
            public string loadingText;
        }
        // --------------------------------------------------
        [Header("General")]
        [SerializeField] private Image generalBase;
        [SerializeField] private RawImage album;
        [SerializeField] private RawImage albumBackground;
        [SerializeField] private Text albumName;
        [SerializeField] private Text musicName;
        [SerializeField] private Image difficult;
        [SerializeField] private Ext.Unity3D.UI.SpritesComponent difficultSprites;
        [SerializeField] private Text loadingText;

        [Header("Sync")]
        [SerializeField] private GameObject syncBase;
        [SerializeField] private Text syncTitle;

        [Header("Loading Gauge")]
        [SerializeField] private Image loadingGauge;

        /// <summary>
        /// The highest progress shown since the last StartProgress, kept so the gauge never moves
        /// backwards.
        /// </summary>
        private float progressPrev;

        // --------------------------------------------------
        private void Start()
        {
            loadingGauge.fillAmount = 0f;
            loadingGauge.gameObject.SetActive(false);
        }

        // --------------------------------------------------
        public void ShowGeneralLayout(Param p)
        {
            generalBase.gameObject.SetActive(true);

            syncBase.SetActive(false);

            // Both textures come from CDN download paths through WWWManaged.SetCdnTexture, not
            // from assets already loaded.
            Ext.Unity3D.Cdn.WWWManaged.SetCdnTexture(albumBackground, p.backgroundPath);
            Ext.Unity3D.Cdn.WWWManaged.SetCdnTexture(album, p.albumPath);
            albumName.text = p.albumName;
            musicName.text = p.musicName;
            // difficultIndex picks a sprite from difficultSprites, and SetNativeSize below resizes
            // the image to fit that new sprite.
            difficult.sprite = difficultSprites.GetSprite(p.difficultIndex);
            loadingText.text = p.loadingText;

            difficult.SetNativeSize();
        }

        public void ShowSyncLayout(string title)
        {
            generalBase.gameObject.SetActive(false);

            syncBase.SetActive(true);
            syncTitle.text = title;
        }

        public void StartProgress()
        {
            loadingGauge.fillAmount = 0f;
            // progressPrev must be reset here as well. Otherwise a new load would stay stuck at
            // the last load's final value, because UpdateProgress ignores any value at or below
            // progressPrev.
            progressPrev = 0f;
            loadingGauge.gameObject.SetActive(true);
        }

        public void HideProgress()
        {
            loadingGauge.gameObject.SetActive(false);
        }

        public void UpdateProgress(float progress)
        {
            // Values are clamped to 0..1 and applied only when they are higher than before. For
            // example, a call with 0.4 and then 0.3 leaves the gauge at 0.4, and 1.5 becomes 1.
            progress = Mathf.Clamp01(progress);
            if (progressPrev < progress)
            {
                progressPrev = progress;
                loadingGauge.fillAmount = progress;
            }
        }

        public void HideLoadingText()
        {
            loadingText.gameObject.SetActive(false);
        }

        // --------------------------------------------------
        public bool IsDone
        {
            get
            {
                // 조건1: 앨범 썸네일이 로드된 상태
                if (album != null && !album.enabled)
                    return false;

                return true;
            }
        }
    }
}
