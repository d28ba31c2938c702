/*
 * Runs the post-game result screen. It sizes the title bars around the music info, enables the
 * exit, retry and lobby buttons and their effects, and turns button clicks into EVENT values
 * through DoEvent. ChangeRetryCountColor marks the view initialised and enables the three buttons;
 * until that call, the layout callbacks leave the exit and retry effects alone. The animation
 * durations are exposed read-only to other code.
 */
using Ext.Unity3D;
using Ext.Unity3D.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    public class ResultView : SceneView
    {
        public enum EVENT
        {
            HitScore,
            ArtistScore,
            Skip,
            Retry,
            Exit,
            Lobby
        }

        [SerializeField]
        ExpandButton btnExit; // 나가기 버튼
        public ExpandButton BtnExit { get { return btnExit; } }

        [SerializeField]
        ExpandButton btnRetry; // 다시 도전하기 버튼
        public ExpandButton BtnRetry { get { return btnRetry; } }

        [SerializeField]
        ExpandButton btnLobby; // 로비로 가기 버튼
        public ExpandButton BtnLobby { get { return btnLobby; } }

        [SerializeField]
        ExpandButton btnSkip;
        public ExpandButton BtnSkip { get { return btnSkip; } }

        [SerializeField]
        ResultMusicView musicView;
        public ResultMusicView MusicView { get { return musicView; } }

        [SerializeField]
        ResultScoreView scoreView;
        public ResultScoreView ScoreView { get { return scoreView; } }

        [SerializeField]
        Text headLine;

        [SerializeField]
        Image leftBar;

        [SerializeField]
        Image rightBar;

        [SerializeField]
        GameObject exitEffect;
        [SerializeField]
        GameObject retryEffect;

        [SerializeField]
        GameObject comboEffect;

        [SerializeField]
        GameObject perfectEffect;

        [SerializeField]
        GameObject clearedEffect;

        [SerializeField]
        GameObject[] markerParticles;

        /// <summary>
        /// Animation durations default to 2, 3 and 4. They can be overridden in the Inspector and
        /// are only read through the properties.
        /// </summary>
        [SerializeField]
        float scoreAnimTime = 2f;
        public float ScoreAnimTime { get { return scoreAnimTime; } }

        [SerializeField]
        float totalAnimTime = 3f;
        public float TotalAnimTime { get { return totalAnimTime; } }

        [SerializeField]
        float successAnimTime = 4f;
        public float SuccessAnimTime { get { return successAnimTime; } }

        /// <summary>
        /// Fixed widths for the title-bar layout in InitView: the available row width, and the bar
        /// width at or above which the bars are left unchanged.
        /// </summary>
        readonly float maxWidth = 960f;
        readonly float limitedWidth = 310f;

        /// <summary>
        /// Set only by ChangeRetryCountColor and never reset here.
        /// </summary>
        bool isInit = false;
        public Text HeadLine
        {
            get
            {
                return this.headLine;
            }
        }

        public override void OnShowLayout()
        {
            // Before ChangeRetryCountColor has run, the layout callbacks do not touch the exit and
            // retry effects. The other effects and the music stars are always switched.
            if (isInit)
            {
                this.exitEffect.gameObject.SetActive(true);
                this.retryEffect.gameObject.SetActive(true);
            }

            this.comboEffect.gameObject.SetActive(true);
            this.perfectEffect.gameObject.SetActive(true);
            this.clearedEffect.gameObject.SetActive(true);

            musicView.StarBase.SetActive(true);
        }

        public override void OnHideLayout()
        {
            if (isInit)
            {
                this.exitEffect.gameObject.SetActive(false);
                this.retryEffect.gameObject.SetActive(false);
            }
            this.comboEffect.gameObject.SetActive(false);
            this.perfectEffect.gameObject.SetActive(false);
            this.clearedEffect.gameObject.SetActive(false);

            musicView.StarBase.SetActive(false);
        }

        public void SetSceneTitle(string text)
        {
            headLine.text = text;
        }

        public void InitView(int count)
        {
            // The retry label shows the count with a leading minus; for example, count 3 gives
            // "-3".
            btnRetry.Text = string.Format("-{0}", count);

            // Half of the space left after the title, album and difficulty widths. With widths
            // 300, 100 and 60, (960 - 460) * 0.5 = 250, which is below 310, so both bars become
            // 250. With a total of 200 the result is 380, and the bars keep their widths.
            float middle = (maxWidth - (musicView.MusicTitle.preferredWidth + musicView.Album.rectTransform.GetWidth() + musicView.Difficult.rectTransform.GetWidth())) * 0.5f;
            if (middle < limitedWidth)
            {
                leftBar.rectTransform.SetWidth(middle);
                rightBar.rectTransform.SetWidth(middle);
            }

            // Moving the skip button to the last sibling draws it above its siblings in the UI.
            btnSkip.transform.SetAsLastSibling();
        }

        public void HideSkipBtn()
        {
            btnSkip.gameObject.SetActive(false);
        }

        public void HideMarkerParticles()
        {
            for(int i = 0; i < markerParticles.Length; i++)
            {
                markerParticles[i].SetActive(false);
            }
        }

        public void ChangeRetryCountColor()
        {
            // Despite the name, this turns on the exit and retry effects, sets isInit and enables
            // all three buttons, so later layout callbacks also toggle those effects.
            this.exitEffect.SetActive(true);
            this.retryEffect.gameObject.SetActive(true);
            this.isInit = true;
            this.btnExit.interactable = true;
            this.btnRetry.interactable = true;
            this.btnLobby.interactable = true;
        }

        public void OnLobby()
        {
            DoEvent<EVENT>(EVENT.Lobby);
        }

        public void OnExit()
        {
            DoEvent<EVENT>(EVENT.Exit);
        }

        public void OnRetry()
        {
            DoEvent<EVENT>(EVENT.Retry);
        }

        public void OnSkip()
        {
            DoEvent<EVENT>(EVENT.Skip);
        }

        public void OnHitScore()
        {
            DoEvent<EVENT>(EVENT.HitScore);
        }
        
        public void OnArtistScore()
        {
            DoEvent<EVENT>(EVENT.ArtistScore);
        }
    }
}
