/*
 * Fills a profile name card from a NameCardView.Param. Refresh copies each text field straight
 * across, loads CDN images only where their download path is present and hides the matching image
 * object otherwise, picks the level sprite, and passes the card data to an embedded CardLargeView.
 * A private isReverse flag tracks which face the card is on: ControlCardEffect flips it,
 * ShowCardEffect and HideCardEffect act only while it is set, and ForceHideCardEffect ignores it.
 * Awake and every Refresh hide the card effect first, so a newly displayed card starts without it
 * whatever the flag holds. Param holds the data, and its Dispose clears the references.
 */
using Ext;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Ext.String;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 명함 뷰.
    /// </summary>
    public class NameCardView : View
    {
        #region 변수

        // 프로필 이미지
        [SerializeField]
        private RawImage profileImage;
        // 네임 이미지
        [SerializeField]
        private RawImage nameImage;
        // 시그니처 이미지
        [SerializeField]
        private RawImage signatureImage;
        // 닉네임
        [SerializeField]
        private Text nickname;
        // 타이틀
        [SerializeField]
        private Text userTitle;
        // 한마디
        [SerializeField]
        private Text condition;
        // 기호
        [SerializeField]
        private Image levelImage;
        /// <summary>
        /// Supplies the sprite for levelImage; Refresh looks the sprite up by the short level icon
        /// value in the param.
        /// </summary>
        [SerializeField]
        private SpritesComponent levelSprites;
        // 국적
        [SerializeField]
        private RawImage nationImage;
        // 국적
        [SerializeField]
        private Text nation;
        // 카드
        [SerializeField]
        private CardLargeView card;
        // 이벤트 카드 이름
        [SerializeField]
        private Text bestCardName;
        // 이벤트 카드 등급
        [SerializeField]
        private Text bestCardGrade;
        // 최고 점수 커버
        [SerializeField]
        private RawImage bestScoreImage;
        // 최고 점수 곡명
        [SerializeField]
        private Text bestScoreTitle;
        // 최고 점수
        [SerializeField]
        private Text bestScoreScore;
        // 가장 많이 플레이 커버
        [SerializeField]
        private RawImage mostPlayImage;
        // 가장 많이 플레이 곡명
        [SerializeField]
        private Text mostPlayTitle;
        // 가장 많이 플레이 수
        [SerializeField]
        private Text mostPlayCount;
        // 유저 레벨
        [SerializeField]
        private UserLevelView userLevel;
        // - 카드 뒷면
        [SerializeField]
        private GameObject cardEffect;

        // 카드 뒷면 여부
        bool isReverse = false;
        #endregion

        #region 프로퍼티 (Unity Editor)



        #endregion

        #region 프로퍼티



        #endregion

        #region 델리게이트



        #endregion

        #region 이벤트



        #endregion

        #region 메서드

        /// <summary>
        /// 최초 표시 시 호출.
        /// </summary>
        public void Awake()
        {
            // 시작할 때 이펙트 숨기기
            card.HideEffect();
        }

        /// <summary>
        /// 카드 이펙트 조작.
        /// </summary>
        public void ControlCardEffect()
        {
            // Each call flips the face, so two calls return the card to the front; the effect
            // state below always follows the new value.
            isReverse = !isReverse;

            // The back face shows the card effect and the front face hides it.
            if (isReverse)
            {
                card.ShowEffect();
            }
            else
            {
                card.HideEffect();
            }
        }

        /// <summary>
        /// 뒷면일 때 카드 이펙트 보여주기.
        /// </summary>
        public void ShowCardEffect()
        {
            // On the front face this does nothing, so callers can call it on any show event
            // without turning the effect on for the front.
            if (isReverse)
            {
                card.ShowEffect();
            }
        }

        /// <summary>
        /// 뒷면일 때 카드 이펙트 숨기기.
        /// </summary>
        public void HideCardEffect()
        {
            // Acts only on the back face; on the front the call is ignored.
            if (isReverse)
            {
                card.HideEffect();
            }
        }

        /// <summary>
        /// 카드 이펙트 강제 숨기기.
        /// </summary>
        public void ForceHideCardEffect()
        {
            // Hides the effect even on the back face and leaves isReverse unchanged, so a later
            // ShowCardEffect on the back face can show it again.
            card.HideEffect();
        }


        /// <summary>
        /// 화면에 표시한다.
        /// </summary>
        /// <param name="p">파라미터</param>
        public void Refresh(Param p)
        {
            // Clears any effect left from a previous card. isReverse is not reset here, so a later
            // ShowCardEffect still shows the effect if the card was on its back face.
            card.HideEffect();
            // 텍스쳐
            if (p.profileImage != null)
            {
                // The profile path alone decides visibility for all three images: the name and
                // signature images are shown and loaded whenever a profile image exists.
                this.profileImage.gameObject.SetActive(true);
                this.nameImage.gameObject.SetActive(true);
                this.signatureImage.gameObject.SetActive(true);
                // Passes null for both optional arguments and false for the last one; every CDN
                // image in this method is loaded with the same call shape.
                this.profileImage.SetCdnTexture(p.profileImage, null, null, false);
                this.nameImage.SetCdnTexture(p.nameImage, null, null, false);
                this.signatureImage.SetCdnTexture(p.signatureImage, null, null, false);
            }
            else
            {
                // Without a profile path all three images are hidden and no download starts, so
                // any texture from an earlier Refresh stays on the hidden objects.
                this.profileImage.gameObject.SetActive(false);
                this.nameImage.gameObject.SetActive(false);
                this.signatureImage.gameObject.SetActive(false);
            }
            // 텍스트
            nickname.text = p.nickname;
            userTitle.text = p.userTitle;
            condition.text = p.condition;

            // The sprite is chosen by levelIcon, not by level.
            Sprite sprite = this.levelSprites.GetSprite<short>(p.levelIcon);
            this.levelImage.sprite = sprite;
            // Resizes the image to the chosen sprite's own pixel size, so level icons of different
            // sizes are not stretched into one box.
            this.levelImage.SetNativeSize();

            // The level view gets the icon and the number but an empty title.
            userLevel.SetData(p.levelIcon, p.level, string.Empty);

            // The flag image and the nation name go together: without an image path the name is
            // cleared too, even if p.nation holds text.
            if (p.nationImage != null)
            {
                this.nationImage.gameObject.SetActive(true);
                this.nationImage.SetCdnTexture(p.nationImage, null, null, false);
                this.nation.text = p.nation;
            }
            else
            {
                this.nationImage.gameObject.SetActive(false);
                this.nation.text = string.Empty;
            }

            // 카드
            if (p.card != null)
            {
                // The child card is refreshed only when card data exists; otherwise it is hidden
                // and keeps whatever it showed before.
                card.gameObject.SetActive(true);
                card.Refresh(p.card);
            }
            else
            {
                card.gameObject.SetActive(false);
            }
            // 최고 기록 - 이벤트 카드
            bestCardName.text = p.bestCardName;
            bestCardGrade.text = p.bestCardGrade;
            // 최고 점수 - 곡
            if (p.bestScoreAlbumImage != null)
            {
                // Both album covers follow the same pattern: the image object is shown only when
                // there is a path, but the title and score or count text below are set either way.
                this.bestScoreImage.gameObject.SetActive(true);
                bestScoreImage.SetCdnTexture(p.bestScoreAlbumImage, null, null, false);
            }
            else
            {
                this.bestScoreImage.gameObject.SetActive(false);
            }
            this.bestScoreTitle.text = p.bestScoreTitle;
            this.bestScoreScore.text = p.bestScoreScore;
            // 가장 많이 플레이 - 곡
            if (p.mostPlayAlbumImage != null)
            {
                this.mostPlayImage.gameObject.SetActive(true);
                mostPlayImage.SetCdnTexture(p.mostPlayAlbumImage, null, null, false);
            }
            else
            {
                this.mostPlayImage.gameObject.SetActive(false);
            }
            this.mostPlayTitle.text = p.mostPlayTitle;
            this.mostPlayCount.text = p.mostPlayCount;
        }
        #endregion

        // 파라미터
        public class Param : IDisposable
        {
            // 프로필 이미지
            public WWWFile.DownloadPath profileImage;
            // 네임 이미지
            public WWWFile.DownloadPath nameImage;
            // 시그니처 이미지
            public WWWFile.DownloadPath signatureImage;
            // 닉네임
            public string nickname;
            // 타이틀
            public string userTitle;
            // 한마디
            public string condition;
            // 레벨 아이콘
            public short levelIcon;
            //레벨
            public short level;
            // 국적 이미지
            public WWWFile.DownloadPath nationImage;
            // 국적
            public string nation;
            // 카드
            public CardLargeView.Param card;
            // 이벤트 카드 이름
            public string bestCardName;
            // 이벤트 카드 등급
            public string bestCardGrade;
            // 최고 점수 커버
            public WWWFile.DownloadPath bestScoreAlbumImage;
            // 최고 점수 곡명
            public string bestScoreTitle;
            // 최고 점수
            public string bestScoreScore;
            // 가장 많이 플레이 커버
            public WWWFile.DownloadPath mostPlayAlbumImage;
            // 가장 많이 플레이 곡명
            public string mostPlayTitle;
            // 가장 많이 플레이 수
            public string mostPlayCount;
            

            /// <summary>
            /// Drops every reference so the param can be reused or released.
            /// </summary>
            public void Dispose()
            {
                profileImage = null;
                nameImage = null;
                signatureImage = null;
                nickname = null;
                userTitle = null;
                condition = null;
                // levelIcon is a value type, so it is reset to zero rather than to null.
                levelIcon = 0;
                nationImage = null;
                nation = null;
                card = null;
                bestCardName = null;
                bestCardGrade = null;
                bestScoreAlbumImage = null;
                bestScoreTitle = null;
                bestScoreScore = null;
                mostPlayAlbumImage = null;
                mostPlayTitle = null;
                mostPlayCount = null;
            }
        }
    }
}
