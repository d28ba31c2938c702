using UnityEngine;

namespace Quaretra {
    /// <summary>
    /// 위클리 리그 View
    /// </summary>
    public class LeagueWeeklyView : SceneView {
        /// <summary>
        /// Weekly league screen; only the headline and the ready effect are owned here, and the
        /// info sub-views are exposed for controllers to fill.
        /// </summary>
        public enum EVENT {
            Back,
            TheFirst,
            Help,
            RewardInfo,
            Ready
        }

        [SerializeField]
        HeadlineView headlineView; // 상단 뷰

        [SerializeField]
        LeagueWeeklyLeagueInfoView leagueInfoView; // 리그 정보 뷰
        public LeagueWeeklyLeagueInfoView LeagueInfoView { get { return leagueInfoView; } }

        [SerializeField]
        LeagueWeeklyMyInfoView myInfoView; // 나의 정보 뷰
        public LeagueWeeklyMyInfoView MyInfoView { get { return myInfoView; } }

        [SerializeField]
        RectTransform readyEffect;

        /// <summary>
        /// The ready effect follows the layout's visibility so it is not left running while the
        /// layout is hidden.
        /// </summary>
        public override void OnShowLayout() {
            this.readyEffect.gameObject.SetActive(true);
        }

        public override void OnHideLayout() {
            this.readyEffect.gameObject.SetActive(false);
        }

        public void SetHeadline(string args) {
            headlineView.SetHeadline(args, 0);
        }

        public void SetSceneTitle(params string[] args) {
            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// 뒤로가기 버튼 클릭시
        /// </summary>
        public void OnBack(GameObject go) {
            // Back passes the pressed GameObject along with the event; the other buttons send no
            // object.
            DoEvent<EVENT>(EVENT.Back, go);
        }

        /// <summary>
        /// 일 등 보러 가기 버튼 클릭시
        /// </summary>
        public void OnTheFirst() {
            DoEvent<EVENT>(EVENT.TheFirst);
        }

        /// <summary>
        /// 도움말 버튼 클릭시
        /// </summary>
        public void OnHelp() {
            DoEvent<EVENT>(EVENT.Help);
        }

        /// <summary>
        /// 보상 정보 버튼 클릭시
        /// </summary>
        public void OnRewardInfo() {
            DoEvent<EVENT>(EVENT.RewardInfo);
        }

        /// <summary>
        /// 준비 버튼 클릭시
        /// </summary>
        public void OnReady() {
            DoEvent<EVENT>(EVENT.Ready);
        }
    }
}
