/*
 * Fills one statistics cell: it loads the header image, then shows at most one of three groups
 * chosen by param.type. The groups are a record with score and album cover, a card with artist and
 * theme, or a plain count. Each group's helper returns whether real data was present, and Refresh
 * uses that result to print either the update date or "-". Param is a struct, so callers pass a
 * copy.
 */
using Ext;
using Ext.Async;
using Ext.String;
using Ext.Unity3D.Cdn;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 통계셀 뷰.
    /// </summary>
    public class StatisticsCellView : View
    {
        #region 변수

        // 헤더
        [SerializeField]
        private RawImage header;
        [SerializeField]
        private RectTransform recordBase;
        [SerializeField]
        private Text score;
        [SerializeField]
        private RectTransform albumBase;
        [SerializeField]
        private RawImage album;
        [SerializeField]
        private Image albumEmpty;
        [SerializeField]
        private FlowTitle musicName;
        [SerializeField]
        private RectTransform cardBase;
        [SerializeField]
        private CardSmallView card;
        [SerializeField]
        private FlowTitle themeName;
        [SerializeField]
        private Text artistName;
        [SerializeField]
        private RectTransform numberBase;
        [SerializeField]
        private Text count;
        [SerializeField]
        private Text updateTime;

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
        /// 화면에 표시한다.
        /// </summary>
        /// <param name="param">파라미터</param>
        public void Refresh(Param param)
        {
            // 헤더
            header.SetCdnTexture(param.headerPath);
            // All three groups are hidden first, so only the group chosen below is visible when a
            // cell is reused for another type.
            recordBase.gameObject.SetActive(false);
            cardBase.gameObject.SetActive(false);
            numberBase.gameObject.SetActive(false);

            // Stays false for a type not listed, which leaves every group hidden and shows the
            // date as "-".
            bool isExist = false;
            switch (param.type)
            {
                case StatisticsType.BestScore:
                case StatisticsType.MostPlayedMusic:
                case StatisticsType.HighestComboCount:
                    isExist = RefreshRecord(param);
                    break;
                case StatisticsType.HighestCardLevel:
                    isExist = RefreshCard(param);
                    break;
                case StatisticsType.AccruePlayCount:
                case StatisticsType.AccureCardIntensify:
                case StatisticsType.AccrueFullCombo:
                case StatisticsType.AccrueSuperPerfect:
                case StatisticsType.AccrueOneMiss:
                    isExist = RefreshNumber(param);
                    break;
            }
            // The date uses a year.month.day pattern with a trailing dot; without data the column
            // shows "-".
            updateTime.text = (isExist) ? param.updatedTime.ToString("yyyy.MM.dd.") : "-";
        }

        /// <summary>
        /// 레코드 그룹을 갱신한다.
        /// </summary>
        /// <param name="param">파라미터</param>
        private bool RefreshRecord(Param param)
        {
            // The score is written even when there is no album, so a record without a cover still
            // shows its number.
            recordBase.gameObject.SetActive(true);

            // 점수
            this.score.text = param.score.ToCommaSeparatedStringI();

            // 커버
            if (param.albumPath != null)
            {
                this.albumEmpty.gameObject.SetActive(false);
                this.albumBase.gameObject.SetActive(true);
                album.SetCdnTexture(param.albumPath);
                musicName.SetText(param.musicName);
            }
            else
            {
                this.albumEmpty.gameObject.SetActive(true);
                this.albumBase.gameObject.SetActive(false);
                musicName.SetText("-");
            }

            // A record counts as present only when it has an album path, whatever the score is.
            return param.albumPath != null;
        }

        /// <summary>
        /// Growth group: shows the card with its artist and theme, or "-" placeholders when there
        /// is no card.
        /// </summary>
        private bool RefreshCard(Param param)
        {
            cardBase.gameObject.SetActive(true);

            // 카드
            if (param.cardParam != null)
            {
                card.gameObject.SetActive(true);
                card.Refresh(param.cardParam);
                artistName.text = param.artistName;
                themeName.SetText(param.themeName);
            }
            else
            {
                card.gameObject.SetActive(false);
                artistName.text = "-";
                themeName.SetText("-");
            }

            // Presence depends solely on cardParam.
            return param.cardParam != null;
        }

        /// <summary>
        /// Cumulative count group; the count is formatted and written even when it is zero.
        /// </summary>
        private bool RefreshNumber(Param param)
        {
            numberBase.gameObject.SetActive(true);

            count.text = param.count.ToCommaSeparatedStringI();

            // Only a positive count counts as data, so a count of 0 is still written but leaves
            // the date as "-".
            return 0 < param.count;
        }

        #endregion

        /// <summary>
        /// Holds the data for all three groups; Refresh reads only the fields of the group that
        /// type selects.
        /// </summary>
        public struct Param
        {
            public StatisticsType type;
            public WWWFile.DownloadPath headerPath;
            // 기록
            public int score;
            /// <summary>
            /// Null means there is no record, which selects the empty-album image in RefreshRecord.
            /// </summary>
            public WWWFile.DownloadPath albumPath;
            public string musicName;
            // 성장
            public CardSmallView.Param cardParam;
            public string artistName;
            public string themeName;
            // 수치
            public int count;
            // 공통
            public DateTime updatedTime;
        }
    }
}
