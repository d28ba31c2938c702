using Ext.Unity3D;
using Ext.Unity3D.UI;
using Mina.Wrapper;

namespace Quaretra
{
    /// <summary>
    /// Store screen view: owns the tab buttons, per-tab item lists and selection effects, and
    /// forwards user actions to the scene through DoEvent with an EVENT value.
    /// </summary>
    public class StoreView : SceneView
    {
        /// <summary>
        /// HeadlineView
        /// </summary>
        [UnityEngine.SerializeField]
        HeadlineView headlineView;
        /// <summary>
        /// 뒤로 가기 버튼
        /// </summary>
        [UnityEngine.SerializeField]
        ExpandButton btnBack;

        /// <summary>
        /// 추천 메뉴
        /// </summary>
        [UnityEngine.SerializeField]
        StoreRecommendView recommendView;

        /// <summary>
        /// 루비 메뉴
        /// </summary>
        [UnityEngine.SerializeField]
        StoreRubyView rubyView;

        /// <summary>
        /// 카드팩 메뉴
        /// </summary>
        [UnityEngine.SerializeField]
        StoreCardPackView cardPackView;

        /// <summary>
        /// 다이아 아이템 스크롤뷰
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.UI.ScrollRect diamondScroll;
        /// <summary>
        /// 다이아 아이템 컨테이너뷰
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform diamondContainer;

        /// <summary>
        /// 리듬포인트 아이템 스크롤뷰
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.UI.ScrollRect rhythmPointScroll;
        /// <summary>
        /// 리듬포인트 아이템 컨테이너뷰
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform rhythmPointContainer;

        /// <summary>
        /// 헤드폰 아이템 스크롤뷰
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.UI.ScrollRect headphoneScroll;
        /// <summary>
        /// 헤드폰 아이템 컨테이너뷰
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform headphoneContainer;

        /// <summary>
        /// 탭들
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.GameObject tabs;

        /// <summary>
        /// 상품들
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.GameObject items;

        /// <summary>
        /// 텍스트 기본 컬러
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.Color basicTextColor;

        /// <summary>
        /// 텍스트 선택된 컬러
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.Color selectTextColor;

        /// <summary>
        /// 상점 타입
        /// </summary>
        StoreScene.TYPE type;

        /// <summary>
        /// 상점 메뉴
        /// </summary>
        [UnityEngine.SerializeField]
        System.Collections.Generic.List<Menu> menus;

        /// <summary>
        /// 메뉴 붉은 원
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.UI.Image mark;

        /// <summary>
        /// 카테고리 선택 이펙트
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform recommendEffect;
        /// <summary>
        /// Each category has its own selection effect; OnShowLayout and OnHideLayout toggle only
        /// the one matching the current type.
        /// </summary>
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform diamondEffect;
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform rhythmPointEffect;
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform cardPackEffect;
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform headphoneEffect;
        [UnityEngine.SerializeField]
        UnityEngine.RectTransform rubyEffect;

        /// <summary>
        /// 스크롤 위치 값
        /// </summary>
        readonly float scrollSpaceValue = 178;

        /// <summary>
        /// 아이템간 간격 값
        /// </summary>
        readonly float itemSpaceValue = 355;

        /// <summary>
        /// 스크롤 사이즈 값
        /// </summary>
        readonly float scrollbarSize = 0.15f;

        /// <summary>
        /// 화면상 표현되는 한줄 최대 아이템갯수
        /// </summary>
        readonly int maxItemCount = 9;

        /// <summary>
        /// 이벤트
        /// </summary>
        public enum EVENT
        {
            /// <summary>
            /// 뒤로 가기
            /// </summary>
            Back,
            /// <summary>
            /// 추천탭 표시
            /// </summary>
            TabRecommend = 1,
            /// <summary>
            /// 다이아몬드탭 표시
            /// </summary>
            TabDiamond,
            /// <summary>
            /// 루비탭 표시
            /// </summary>
            TabRuby,
            /// <summary>
            /// 리듬포인트탭 표시
            /// </summary>
            TabRhythmPoint,
            /// <summary>
            /// 카드팩탭 표시
            /// </summary>
            TabCardPack,
            /// <summary>
            /// 헤드폰탭 표시
            /// </summary>
            TabHeadphone,
            /// <summary>
            /// 추천 탭 아이템 구매
            /// </summary>
            BuyRecommend,
            /// <summary>
            /// 다이아 탭 아이템 구매
            /// </summary>
            BuyDiamondItem,
            /// <summary>
            /// 리듬포인트탭 아이템 구매
            /// </summary>
            BuyRhythmPoint,
            /// <summary>
            /// 카드팩탭 아이템 구매
            /// </summary>
            BuyCardPack,
            /// <summary>
            /// 헤드폰탭 아이템 구매
            /// </summary>
            BuyHeadphone,
        }
        /// <summary>
        /// 추천창
        /// </summary>
        public StoreRecommendView RecommendView { get { return recommendView; } }

        /// <summary>
        /// 루비창
        /// </summary>
        public StoreRubyView RubyView { get { return rubyView; } }

        /// <summary>
        /// 카드팩창
        /// </summary>
        public StoreCardPackView CardPackView { get { return cardPackView; } }

        /// <summary>
        /// 다이아 스크롤뷰
        /// </summary>
        public UnityEngine.UI.ScrollRect DiamondScroll { get { return diamondScroll; } }
        /// <summary>
        /// 다이아 컨테이너
        /// </summary>
        public UnityEngine.RectTransform DiamondContainer { get { return diamondContainer; } }

        /// <summary>
        /// 리듬포인트 스크롤뷰
        /// </summary>
        public UnityEngine.UI.ScrollRect RhythmPointScroll { get { return rhythmPointScroll; } }
        /// <summary>
        /// 리듬포인트 컨테이너
        /// </summary>
        public UnityEngine.RectTransform RhythmPointContainer { get { return rhythmPointContainer; } }

        /// <summary>
        /// 헤드폰 스크롤뷰
        /// </summary>
        public UnityEngine.UI.ScrollRect HeadphoneScroll { get { return headphoneScroll; } }
        /// <summary>
        /// 헤드폰 컨테이너
        /// </summary>
        public UnityEngine.RectTransform HeadphoneContainer { get { return headphoneContainer; } }

        /// <summary>
        /// 출력 끄기
        /// </summary>
        public override void Hide()
        {
            // Base visibility is switched first, then the headline, tabs, item area and back
            // button are turned off with it.
            base.Hide();

            headlineView.Hide();
            this.tabs.gameObject.SetActive(false);
            this.items.gameObject.SetActive(false);
            this.btnBack.gameObject.SetActive(false);
        }

        /// <summary>
        /// 출력 켜기
        /// </summary>
        public override void Show()
        {
            // Mirrors Hide: everything Hide turns off is turned back on here.
            base.Show();

            headlineView.Show();
            this.tabs.gameObject.SetActive(true);
            this.items.gameObject.SetActive(true);
            this.btnBack.gameObject.SetActive(true);
        }

        /// <summary>
        /// 버튼 텍스트, 공지 텍스트 세팅
        /// </summary>
        /// <param name="args"></param>
        public void SetHeadline(string args)
        {
            headlineView.SetHeadline(args, 0);
        }

        /// <summary>
        /// Arguments are passed through unchanged to the headline's subtitle.
        /// </summary>
        public void SetSceneTitle(params string[] args)
        {
            headlineView.SetSubTitle(args);
        }

        /// <summary>
        /// 초기화
        /// </summary>
        public void Initialize()
        {
            // Back text and the empty-recommendation message are read at initialization, so they
            // reflect the locale in effect at that moment.
            btnBack.Text = Quaretra.ViewControl.GetBackText();
            recommendView.NotExist.text = LocaleControl.GetString(20403116);
        }

        /// <summary>
        /// 뒤로 가기
        /// </summary>
        /// <param name="go"></param>
        public void OnBack(UnityEngine.GameObject go)
        {
            DoEvent(EVENT.Back, go);
        }

        /// <summary>
        /// 다이아 아이템 갱신
        /// </summary>
        /// <param name="shopItems"></param>
        /// <param name="itemParams"></param>
        public void RefreshDiamondItem(System.Collections.Generic.List<StoreItem> shopItems, DiamondStoreItem.Param[] itemParams, ref float posY, ref float itemHeight)
        {
            // Every pooled slot is deactivated first, so slots beyond the number of params stay
            // hidden; a null params array hides all of them.
            for (int i = 0; i < shopItems.Count; i++)
            {
                StoreItem item = shopItems[i];
                item.Inactive();

                if (itemParams != null && i < itemParams.Length)
                {
                    item.Active();
                    item.Refresh(itemParams[i]);

                    // posY and itemHeight end up holding the values of the last active slot,
                    // measured from the slot's grandparent; if no slot is active, the caller's
                    // values stay unchanged.
                    posY = item.transform.parent.parent.localPosition.y;
                    itemHeight = item.RectTransBox.GetHeight();
                }
            }

            //위치 및 사이즈 조절
            if (itemParams != null && 0 < itemParams.Length)
            {
                // Layout is only recalculated for a non-empty list. With 4 items: scroll X = 178 *
                // 2 = 356 and container width = 355 * 1 = 355.
                diamondScroll.transform.SetLocalPositionX(scrollSpaceValue * GetScrollValue(itemParams.Length, true));
                diamondContainer.SetSizeDeltaWidth(itemSpaceValue * GetContainerValue(itemParams.Length, true));
                // Resetting to 0 scrolls back to the left edge after every refresh.
                diamondScroll.horizontalNormalizedPosition = 0;
                diamondScroll.horizontalScrollbar.size = scrollbarSize;
            }

            if (itemParams != null)
            {
                // Both branches set Clamped, so the movement type is the same whatever the item
                // count.
                if (itemParams.Length <= 6)
                {
                    SetScrollMovementType(diamondScroll, UnityEngine.UI.ScrollRect.MovementType.Clamped);
                }else
                {
                    SetScrollMovementType(diamondScroll, UnityEngine.UI.ScrollRect.MovementType.Clamped);
                }
            }
        }

        /// <summary>
        /// 리듬 포인트 정보 갱신
        /// </summary>
        /// <param name="shopItems"></param>
        /// <param name="itemParams"></param>
        public void RefreshRhythmPointItem(System.Collections.Generic.List<StoreItem> shopItems, StoreItem.Param[] itemParams, ref float posY, ref float itemHeight)
        {
            // Same flow as RefreshDiamondItem but with the base StoreItem.Param, so Refresh uses
            // its non-generic overload.
            for (int i = 0; i < shopItems.Count; i++)
            {
                StoreItem item = shopItems[i];
                item.Inactive();

                if (itemParams != null && i < itemParams.Length)
                {
                    item.Active();
                    item.Refresh(itemParams[i]);

                    // Holds the last active slot's grandparent Y and height; left unchanged when
                    // no params are given.
                    posY = item.transform.parent.parent.localPosition.y;
                    itemHeight = item.RectTransBox.GetHeight();
                }
            }

            //위치 및 사이즈 조절
            if (itemParams != null && 0 < itemParams.Length)
            {
                // With 7 items: scroll X = 178 * ceil((9 - 7) * 0.5) = 178, and container width =
                // 355 * trunc(8 * 0.5) = 1420.
                rhythmPointScroll.transform.SetLocalPositionX(scrollSpaceValue * GetScrollValue(itemParams.Length, true));
                this.RhythmPointContainer.SetSizeDeltaWidth(itemSpaceValue * GetContainerValue(itemParams.Length, true));
                rhythmPointScroll.horizontalNormalizedPosition = 0;
                rhythmPointScroll.horizontalScrollbar.size = scrollbarSize;
            }

            if (itemParams != null)
            {
                if (itemParams.Length <= 6)
                {
                    SetScrollMovementType(rhythmPointScroll, UnityEngine.UI.ScrollRect.MovementType.Clamped);
                }else
                {
                    SetScrollMovementType(rhythmPointScroll, UnityEngine.UI.ScrollRect.MovementType.Clamped);
                }
            }
        }

        /// <summary>
        /// 헤드폰 정보 갱신
        /// </summary>
        public void RefreshHeadphoneItem(System.Collections.Generic.List<StoreItem> shopItems, StoreItem.Param[] itemParams, ref float posY, ref float itemHeight)
        {
            // Same flow as the diamond and rhythm point refreshes, applied to the headphone scroll
            // and container.
            for (int i = 0; i < shopItems.Count; i++)
            {
                StoreItem item = shopItems[i];
                item.Inactive();

                if (itemParams != null && i < itemParams.Length)
                {
                    item.Active();
                    item.Refresh(itemParams[i]);

                    posY = item.transform.parent.parent.localPosition.y;
                    itemHeight = item.RectTransBox.GetHeight();
                }
            }

            //위치 및 사이즈 조절
            if (itemParams != null && 0 < itemParams.Length)
            {
                // Position and width are only recalculated for a non-empty list; an empty array
                // leaves the previous layout in place.
                this.headphoneScroll.transform.SetLocalPositionX(scrollSpaceValue * GetScrollValue(itemParams.Length, true));
                this.HeadphoneContainer.SetSizeDeltaWidth(itemSpaceValue * GetContainerValue(itemParams.Length, true));
                this.headphoneScroll.horizontalNormalizedPosition = 0;
                this.headphoneScroll.horizontalScrollbar.size = scrollbarSize;
            }

            if (itemParams != null)
            {
                if (itemParams.Length <= 6)
                {
                    SetScrollMovementType(headphoneScroll, UnityEngine.UI.ScrollRect.MovementType.Clamped);
                }
                else
                {
                    SetScrollMovementType(headphoneScroll, UnityEngine.UI.ScrollRect.MovementType.Clamped);
                }
            }
        }

        /// <summary>
        /// 스크롤 갯수에 대한 Scroll 이동 위치 값 구하기
        /// </summary>
        /// <param name="itemCount"></param>
        /// <returns></returns>
        private float GetScrollValue(int itemCount, bool doubleRow)
        {
            // Returns a multiplier of scrollSpaceValue. In two-row mode, fewer than 6 items always
            // gives 2; from 6 up it is ceil((9 - count) / 2), so 6 gives 2, 9 gives 0 and 11 gives
            // -1.
            float retval = 0f;

            if (doubleRow)
            {
                if (itemCount >= 6)
                {
                    retval = (float)System.Math.Ceiling((maxItemCount - itemCount) * 0.5f);
                }
                else
                {
                    retval = 2;
                }
            }
            else
            {
                // In single-row mode the value is 9 - count, which goes negative above
                // maxItemCount.
                retval = maxItemCount - itemCount;
            }
            return retval;
        }

        /// <summary>
        /// 스크롤 갯수에 대한 Scroll Container 길이 값 구하기
        /// </summary>
        /// <param name="itemCount"></param>
        /// <returns></returns>
        private float GetContainerValue(int itemCount, bool doubleRow)
        {
            // Returns a multiplier of itemSpaceValue. Counts are not treated alike: an even count
            // gives trunc((n - 1) / 2), so 6 gives 2, while an odd count gives (n + 1) / 2, so 5
            // gives 3.
            float retval = 0f;

            if (doubleRow)
            {
                if (itemCount % 2 == 0)
                {
                    retval = (float)System.Math.Truncate((itemCount - 1) * 0.5f);
                }
                else
                {
                    retval = (float)System.Math.Truncate((itemCount + 1) * 0.5f);
                }
            }
            else
            {
                // In single-row mode the value is count - 1, so 1 item gives 0.
                retval = itemCount - 1;
            }
            return retval;
        }

        /// <summary>
        /// 현재 상점 타입
        /// </summary>
        public StoreScene.TYPE Type { get { return type; } }

        /// <summary>
        /// 상점 메뉴
        /// </summary>
        public System.Collections.Generic.List<Menu> Menus { get { return menus; } }

        /// <summary>
        /// 메뉴 붉은 원
        /// </summary>
        /// <param name="value"></param>
        public void SetMark(bool value)
        {
            mark.gameObject.SetActive(value);
        }

        /// <summary>
        /// 현재 선택된 메뉴
        /// </summary>
        public Menu SelectedMenu
        {
            // The menus list must be serialized in the same order as the StoreScene.TYPE values;
            // the enum is cast straight to an index.
            get { return this.menus[(int)this.type]; }
        }

        /// <summary>
        /// 선택된 카테고리 이펙트 켜기
        /// </summary>
        public override void OnShowLayout()
        {
            // Types without a case here leave every effect unchanged.
            switch (this.type)
            {
                case StoreScene.TYPE.Recommend: recommendEffect.gameObject.SetActive(true); break;
                case StoreScene.TYPE.Diamond: diamondEffect.gameObject.SetActive(true); break;
                case StoreScene.TYPE.RhythmPoint: rhythmPointEffect.gameObject.SetActive(true); break;
                case StoreScene.TYPE.CardPack: cardPackEffect.gameObject.SetActive(true); break;
                case StoreScene.TYPE.Headphone: headphoneEffect.gameObject.SetActive(true); break;
                case StoreScene.TYPE.Ruby: rubyEffect.gameObject.SetActive(true); break;
            }
        }
        public override void OnHideLayout()
        {
            switch (this.type)
            {
                case StoreScene.TYPE.Recommend: recommendEffect.gameObject.SetActive(false); break;
                case StoreScene.TYPE.Diamond: diamondEffect.gameObject.SetActive(false); break;
                case StoreScene.TYPE.RhythmPoint: rhythmPointEffect.gameObject.SetActive(false); break;
                case StoreScene.TYPE.CardPack: cardPackEffect.gameObject.SetActive(false); break;
                case StoreScene.TYPE.Headphone: headphoneEffect.gameObject.SetActive(false); break;
                case StoreScene.TYPE.Ruby: rubyEffect.gameObject.SetActive(false); break;
            }
        }

        /// <summary>
        /// 상점 메뉴
        /// </summary>
        [System.Serializable]
        public class Menu
        {
            /// <summary>
            /// 버튼
            /// </summary>
            public ExpandButton button;
            /// <summary>
            /// 아이템 갯수에 따른 이미지베이스 오브젝트(1 Item / 4 Item / 8 Item)
            /// </summary>
            public UnityEngine.GameObject ItemsBase;
            /// <summary>
            /// 아이템들
            /// </summary>
            public System.Collections.Generic.List<StoreItem> Items;
        }

        /// <summary>
        /// 상태 세팅
        /// </summary>
        /// <param name="type"></param>
        public void SetState(StoreScene.TYPE type)
        {
            // Type is stored before the loop because SelectedMenu reads it; the selected menu is
            // matched by reference.
            this.type = type;

            foreach (Menu menu in menus)
            {
                if (this.SelectedMenu == menu)
                {
                    // The selected menu shows its item base as a cyan button with the selected
                    // text colour; all other menus are hidden and drawn blue with the basic
                    // colour.
                    menu.ItemsBase.SetActive(true);
                    menu.button.SetButtonType(ExpandButton.ButtonType.Cyan, false);
                    menu.button.TextColor = selectTextColor;
                }
                else
                {
                    menu.ItemsBase.SetActive(false);
                    menu.button.SetButtonType(ExpandButton.ButtonType.Blue, false);
                    menu.button.TextColor = basicTextColor;
                }
            }
        }

        /// <summary>
        /// 스크롤 Type에 따른 컨테이너 움직임/잠금 설정
        /// </summary>
        /// <param name="scroll"></param>
        /// <param name="type"></param>
        public void SetScrollMovementType(UnityEngine.UI.ScrollRect scroll, UnityEngine.UI.ScrollRect.MovementType type)
        {
            scroll.movementType = type;
        }

        /// <summary>
        /// 추천 상품탭
        /// </summary>
        public void OnTabRecommend()
        {
            // The click sound plays before the tab event is raised; no GameObject is passed with
            // tab events.
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            DoEvent(EVENT.TabRecommend, null);
        }

        /// <summary>
        /// 다이아 상품탭
        /// </summary>
        public void OnTabDiamond()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            DoEvent(EVENT.TabDiamond, null);
        }

        /// <summary>
        /// 루비 상품탭
        /// </summary>
        public void OnTabRuby()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            DoEvent(EVENT.TabRuby, null);
        }

        /// <summary>
        /// 리듬포인트 상품탭
        /// </summary>
        public void OnTabRhythmPoint()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            DoEvent(EVENT.TabRhythmPoint, null);
        }

        /// <summary>
        /// 카드팩 상품탭
        /// </summary>
        public void OnTabCardPack()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            DoEvent(EVENT.TabCardPack, null);
        }

        /// <summary>
        /// 헤드폰 상품탭
        /// </summary>
        public void OnTabHeadphone()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            DoEvent(EVENT.TabHeadphone, null);
        }

        /// <summary>
        /// Buttons on Diamond Items
        /// </summary>
        /// <param name="go"></param>
        public void OnDiamond(UnityEngine.GameObject go)
        {
            DoEvent(EVENT.BuyDiamondItem, go);
        }

        /// <summary>
        /// Buttons on Item
        /// </summary>
        /// <param name="go"></param>
        public void OnRhythmPoint(UnityEngine.GameObject go)
        {
            DoEvent(EVENT.BuyRhythmPoint, go);
        }

        /// <summary>
        /// Buttons on Item
        /// </summary>
        /// <param name="go"></param>
        public void OnHeadphone(UnityEngine.GameObject go)
        {
            DoEvent(EVENT.BuyHeadphone, go);
        }
    }
}
