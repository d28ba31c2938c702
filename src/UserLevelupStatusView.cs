/*
 * Fills a level-up summary. It passes the star type, level and title to the embedded UserLevelView
 * and then resets that view's icon and text positions. It also writes three header/value pairs,
 * with each integer formatted by ToCommaSeparatedStringI. Param is a struct that carries all of
 * these values.
 */
using Ext;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Ext.Unity3D.UI;
using Ext.String;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// 유저 레벨업 상황 뷰.
    /// </summary>
    public class UserLevelupStatusView : View
    {
        #region 변수

        // 레벨
        [SerializeField]
        private UserLevelView level;
        [SerializeField]
        private float padding;
        [SerializeField]
        private Text headphoneHeader;
        [SerializeField]
        private Text headphone;
        [SerializeField]
        private Text inventoryHeader;
        [SerializeField]
        private Text inventory;
        [SerializeField]
        private Text scheduleHeader;
        [SerializeField]
        private Text schedule;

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
            level.SetData(param.starType, param.level, param.title);
            level.ResetIconTextPosition();

            // Each header is plain text from the caller; only the numbers are formatted.
            this.headphoneHeader.text = param.headphoneHeader;
            this.headphone.text = param.headphone.ToCommaSeparatedStringI();

            this.inventoryHeader.text = param.inventoryHeader;
            this.inventory.text = param.inventory.ToCommaSeparatedStringI();

            this.scheduleHeader.text = param.scheduleHeader;
            this.schedule.text = param.schedule.ToCommaSeparatedStringI();
        }

        #endregion
        
        /// <summary>
        /// Passed by value; the two short fields go to UserLevelView.SetData unchanged.
        /// </summary>
        public struct Param
        {
            public short starType;
            public short level;
            public string title;
            public string headphoneHeader;
            public int headphone;
            public string inventoryHeader;
            public int inventory;
            public string scheduleHeader;
            public int schedule;
        }
    }
}
