/*
 * Drives the inventory screen as a set of sub-views under one headline: the card list
 * (collectView) stays active in every layout, while exactly one of the main, info, sell, level-up
 * or upgrade panels is made active by the matching Show*Layout method. Each of those methods first
 * calls HideAll, then activates its panel and the card list, sets the list's auto-equip and sell
 * flags, and passes its arguments to the headline subtitle. Show and Hide cascade to every
 * sub-view and the back button, and the two button handlers turn clicks into events through
 * DoEvent.
 */
using UnityEngine;

namespace Quaretra {
    public class InventoryView : SceneView {
        /// <summary>
        /// Events raised by this view itself; leaving the screen uses the shared SystemEvent.Back
        /// instead (see OnBack).
        /// </summary>
        public enum EventType {
            Help // 도움말
        }

        [SerializeField]
        HeadlineView headlineView; // 상단 뷰

        [SerializeField]
        InvenMainView mainView; // 메인 뷰
        public InvenMainView MainView { get { return mainView; } }

        [SerializeField]
        InvenInfoView infoView; // 정보 표시 뷰
        public InvenInfoView InfoView { get { return infoView; } }

        [SerializeField]
        InvenSellView sellView; // 판매 뷰
        public InvenSellView SellView { get { return sellView; } }

        [SerializeField]
        InvenLevelupView levelupView; // 카드 레벨업 확인 뷰
        public InvenLevelupView LevelupView { get { return levelupView; } }

        [SerializeField]
        InvenUpgradeView upgradeView; // 카드 업그레이드 확인 뷰
        public InvenUpgradeView UpgradeView { get { return upgradeView; } }

        [SerializeField]
        InvenCollectView collectView; // 카드 목록 뷰
        public InvenCollectView CollectView { get { return collectView; } }

        [SerializeField]
        InvenCategoryView categoryView; // 검색 옵션 뷰
        public InvenCategoryView CategoryView { get { return categoryView; } }

        [SerializeField]
        ExpandButton btnBack; // 인벤토리 나가기 버튼

        /// <summary>
        /// 레이아웃 보여질때
        /// </summary>
        public override void OnShowLayout() {
            // Only the info panel reacts to the layout show and hide callbacks; the other
            // sub-views are left as they are.
            infoView.ShowLayout();
        }

        public override void OnHideLayout() {
            infoView.HideLayout();
        }

        /// <summary>
        /// 숨기기
        /// </summary>
        public override void Hide() {
            // Base hiding comes first. Then every sub-view is hidden along with the back button,
            // including the card list and search options that HideAll leaves alone.
            base.Hide();
            headlineView.Hide();

            mainView.Hide();
            infoView.Hide();
            sellView.Hide();
            levelupView.Hide();
            upgradeView.Hide();
            collectView.Hide();
            categoryView.Hide();

            this.btnBack.gameObject.SetActive(false);
        }

        /// <summary>
        /// 보여주기
        /// </summary>
        public override void Show() {
            base.Show();
            headlineView.Show();

            mainView.Show();
            infoView.Show();
            sellView.Show();
            levelupView.Show();
            upgradeView.Show();
            collectView.Show();
            categoryView.Show();

            this.btnBack.gameObject.SetActive(true);
        }

        /// <summary>
        /// 초기화
        /// </summary>
        /// <param name="backText">버튼 텍스트</param>
        /// <param name="titleText">타이틀</param>
        public void Initialize(string backText, string titleText) {
            // Activates the scene, then sets the back-button label and the headline title, passing
            // 0 as the second headline argument.
            Active();

            this.btnBack.Text = backText;
            headlineView.SetHeadline(titleText, 0);
        }

        /// <summary>
        /// 일반 인벤토리
        /// </summary>
        public void ShowMainLayout() {
            HideAll();
            mainView.Active();
            collectView.Active();

            // The only layout with auto-equip on. The subtitle call here passes no arguments.
            collectView.IsAutoEquip = true;
            collectView.IsSell = true;

            headlineView.SetSubTitle();
        }

        /// <summary>
        /// 카드 정보보기
        /// </summary>
        public void ShowInfoLayout(params string[] args) {
            HideAll();
            infoView.Active();
            collectView.Active();

            // The info, level-up and upgrade layouts share the same flags: no auto-equip, selling
            // allowed.
            collectView.IsAutoEquip = false;
            collectView.IsSell = true;

            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// 카드 판매
        /// </summary>
        public void ShowSellLayout(params string[] args) {
            HideAll();
            sellView.Active();
            collectView.Active();

            // The sell layout is the only one that sets IsSell to false, while its own sell panel
            // is active.
            collectView.IsAutoEquip = false;
            collectView.IsSell = false;

            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// 카드 강화
        /// </summary>
        public void ShowLevelupLayout(params string[] args) {
            HideAll();
            levelupView.Active();
            collectView.Active();

            collectView.IsAutoEquip = false;
            collectView.IsSell = true;

            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// 카드 업그레이드
        /// </summary>
        public void ShowUpgradeLayout(params string[] args) {
            HideAll();
            upgradeView.Active();
            collectView.Active();

            collectView.IsAutoEquip = false;
            collectView.IsSell = true;

            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// 도움말 버튼 클릭시
        /// </summary>
        public void OnHelp() {
            // Raises the help event for a listener; the view does not show help itself.
            this.DoEvent<EventType>(EventType.Help);
        }

        /// <summary>
        /// 인벤토리 뷰를 나갈 때
        /// </summary>
        public void OnBack() {
            this.DoEvent<SystemEvent>(SystemEvent.Back);
        }

        // 선택된 뷰만 표시함
        void HideAll() {
            // Inactivates only the five exclusive panels. collectView and categoryView are
            // untouched, so each Show*Layout re-activates collectView itself and sets its flags
            // afresh.
            mainView.Inactive();
            infoView.Inactive();
            sellView.Inactive();
            levelupView.Inactive();
            upgradeView.Inactive();
        }
    }
}
