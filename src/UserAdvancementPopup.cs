/*
 * Shows the user advancement popup: a sliding window of star-rank status views, a list of missions
 * and a reward. OnBuild refreshes the three sections in order. RefreshMissions sets isAllComplete,
 * which decides whether OK or the pay-to-finish-now button is shown. An OK click raises the Reward
 * event and keeps the popup open, while the immediately and help buttons only raise their own
 * events.
 */
using UnityEngine;
using UnityEngine.UI;
using Mina.Extension;
using Ext.String;
using Ext.Unity3D.Cdn;

namespace Quaretra
{
    public class UserAdvancementPopup : Popup
    {
        /// <summary>
        /// These views show a run of consecutive levels, and statusCenterIndex is the slot where
        /// the current star type sits whenever the window is not pinned to either end.
        /// </summary>
        [SerializeField] private UserAdvancementStatusView[] status;
        [SerializeField] private int statusCenterIndex = 3;
        [SerializeField] private int maxCount = 10;

        [SerializeField] private Text missionHeader;
        [SerializeField] private UserAdvancementMissionView[] missions;

        [SerializeField] private Text rewardHeader;
        [SerializeField] private ProductView rewardProduct;

        [SerializeField] private ExpandButton btnImmediately;

        private bool isAllComplete = false;

        // --------------------------------------------------
        public class Param : Popup.Param
        {
            public int starType;
            public string starTitle;
            public System.Collections.Generic.List<string> rangeList;

            public string missionHeader;
            public System.Collections.Generic.List<UserAdvancementMissionView.Param> missionParams;

            public string progressText;

            public string rewardHeader;
            public ProductView.Param productParam;

            public string btnImmediatelyText;
            public int price;
        }

        public enum EventType
        {
            Reward,    
            Immediately,
            Help,
        }

        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            Param p = paramBuffer as Param;

            // Reset here because RefreshMissions overwrites it; the button choice below needs the
            // value computed during this build.
            isAllComplete = false;

            RefreshStatus(p.starType, p.starTitle, p.rangeList);
            RefreshMissions(p.missionHeader, p.progressText, p.missionParams);
            RefreshReward(p.rewardHeader, p.productParam);

            // This must come after RefreshMissions, since that call is what sets isAllComplete.
            if (isAllComplete)
            {
                btnOk.gameObject.SetActive(true);
                btnImmediately.gameObject.SetActive(false);
            }
            else
            {
                btnOk.gameObject.SetActive(false);
                btnImmediately.gameObject.SetActive(true);

                btnImmediately.Text = p.btnImmediatelyText;
                // The price is shown as a comma-separated string built from the integer in Param.
                btnImmediately.Price = p.price.ToCommaSeparatedStringI();
            }
        }

        protected override bool OnClickOverride(GameObject go)
        {
            Param p = paramBuffer as Param;
            Result r = retBuffer as Result;

            // On OK, the Reward event is raised with the popup as its argument, and false is
            // returned; any other result returns true.
            if (r.isOk)
            {
                this.DoEvent(EventType.Reward, this);
                return false;
            }

            return true;
        }

        public void OnImmediately()
        {
            this.DoEvent(EventType.Immediately, null);
        }
        
        public void OnHelp()
        {
            this.DoEvent(EventType.Help, null);
        }

        private void RefreshStatus(int starType, string starTitle, System.Collections.Generic.List<string> levels)
        {
            int backIndex = 0;

            // For example, with 10 levels, 7 views and a center index of 3, frontMaxIndex is 10 -
            // 4 = 6. Star type 2 shows levels 0–6, star type 5 shows 2–8, and star type 8 (at or
            // above 6) shows 3–9, so the window never runs past the last level.
            int frontMaxIndex = levels.Count - (status.Length - statusCenterIndex);

            if (starType < statusCenterIndex)
                backIndex = 0;
            else if (starType >= frontMaxIndex)
                backIndex = (frontMaxIndex - statusCenterIndex);
            else
                backIndex = starType - statusCenterIndex;

            for (int i = 0; i < status.Length; ++i)
            {
                UserAdvancementStatusView view = status[i];

                // A null slot is skipped without moving backIndex forward, so the views after it
                // carry on from the same level.
                if (view == null)
                    continue;

                // levels must hold at least status.Length entries, or this index goes out of
                // range.
                string range = levels[backIndex];
                view.Refresh(backIndex++, starType, starTitle, range);
            }
        }

        private void RefreshMissions(string header, string progress, System.Collections.Generic.List<UserAdvancementMissionView.Param> missionParams)
        {
            missionHeader.text = header;

            // Starts true and is cleared by any incomplete mission; missionParams must have at
            // least missions.Length entries, and the missions of null view slots are not checked.
            isAllComplete = true; 

            for (int i = 0; i < missions.Length; ++i)
            {
                UserAdvancementMissionView view = missions[i];
                if (view == null)
                    continue;

                UserAdvancementMissionView.Param param = missionParams[i];

                if (param.isCompleted == false)
                    isAllComplete = false;

                view.Refresh(progress, param);
            }
        }

        private void RefreshReward(string header, ProductView.Param rewardParam)
        {
            rewardHeader.text = header;
            rewardProduct.Refresh(rewardParam);
        }
    }
}
