/*
 * Runs the tutorial step for choosing a profile picture from a scroll list. OnBuild binds the
 * Profile touch event to OnValueChanged and sets up the slots using the item count, the current
 * selection and a cell factory. Turning a toggle on sets SelectedIndex from the toggle's
 * GameObject name, then calls selectCallback and onClickedProfileHandler. SetSelectProfile shows
 * the chosen image at selectedSize and enables OK, and OK calls onClickedSelectHandler. This popup
 * does not override OnBack.
 */
using UnityEngine;
using UnityEngine.UI;
using Mina.Extension;
using System.Collections.Generic;

namespace Quaretra
{
    public class TutorialProfilePopup : MessagePopup
    {
        [SerializeField] private ProfileItemView selectProfile;
        [SerializeField] private Image selectBoder;
        [SerializeField] private ProfileScrollView scrollView;

        /// <summary>
        /// This size is applied only to the preview drawn in SetSelectProfile, not to the cells in
        /// the list.
        /// </summary>
        [SerializeField] private Vector2 selectedSize;

        [SerializeField] private Text selectedName;

        // --------------------------------------------------
        public class Param : MessagePopup.Param
        {
            public int itemCount;                       // 스크롤 아이템 갯수
            public int selectedIndex;                   // 선택된 프로필 번호

            public List<ProfileDataWrapper.Data> profileItems;
            public System.Action<TutorialProfilePopup, int, GameObject> createItemCallback;  // 편의를 위해 item을 따로 담아놓고 사용 시 할당
            public System.Action<TutorialProfilePopup, int> selectCallback;   // 스크롤 시 선택 된 원소에 대한 콜백

            public System.Action<TutorialProfilePopup, int> onClickedProfileHandler;
            public System.Action<TutorialProfilePopup> onClickedSelectHandler;
        }
        // --------------------------------------------------
        private bool isInit = false;

        private ProfileCellView.ProfileChangedDelegate profileChangedListener;

        // --------------------------------------------------
        private int selectedIndex = -1;
        /// <summary>
        /// Starts at -1 for no selection; writing the same value again is ignored, so
        /// selectCallback runs once per change.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (selectedIndex == value)
                    return;

                Param p = paramBuffer as Param;
                selectedIndex = value;
                if (p != null && p.selectCallback != null)
                    p.selectCallback(this, selectedIndex);
            }
        }

        // --------------------------------------------------
        protected override void OnBuild()
        {
            base.OnBuild();

            // The binding and OnClose both use ProfileScrollView.TouchEvent.Profile; both must
            // name the same event for the unbind to work.
            scrollView.BindEvent(ProfileScrollView.TouchEvent.Profile, (int evt, object arg) =>
            {
                OnValueChanged((GameObject)arg);
            });

            Param p = paramBuffer as Param;

            scrollView.Scroller.Delegate = scrollView;

            // Slots at or beyond itemCount get null; the selection getter lets each cell mark
            // itself selected when it is built.
            scrollView.SetSlot(p.itemCount, () =>
            {
                return selectedIndex;
            }, delegate (int dataIndex, int index)
            {
                if (index < p.itemCount)
                    return GetProfileParam(index);
                else
                    return null;
            });

            isInit = true;

            BtnOkEnable = p.selectedIndex == -1 ? false : true;
            // Overrides the previous line, so OK always starts disabled until SetSelectProfile is
            // called.
            BtnOkEnable = false;
            selectProfile.ShowSelectImage(false);
        }

        protected override bool OnClickOverride(GameObject go)
        {
            Param p = paramBuffer as Param;
            if (p.onClickedSelectHandler != null)
                p.onClickedSelectHandler(this);

            // Returns false after calling the select handler, so the handler controls what happens
            // next.
            return false;
        }

        protected override void OnClose()
        {
            scrollView.RemoveEvent(ProfileScrollView.TouchEvent.Profile);
        }

        // --------------------------------------------------
        private ProfileCellView.Param GetProfileParam(int index)
        {
            return new ProfileCellView.Param
            {
                profileParam = GetProfileItemParam(index)
            };
        }

        private ProfileItemView.Param GetProfileItemParam(int index)
        {
            return new ProfileItemView.Param
            {
                imagePath = (paramBuffer as Param).profileItems[index].IconImagePath,
                selected = (index == selectedIndex) ? true : false,
            };
        }

        // Called By ProfileCellView
        public void OnValueChanged(GameObject go)
        {
            Toggle tog = go.GetComponent<Toggle>();

            // 토글 반복 호출 방지, UI 갱신이 필요하기 때문에 선 갱신 후 콜백호출
            if (tog.isOn && isInit)
                SelectedIndex = int.Parse(go.name);

            Param p = paramBuffer as Param;
            if (tog.isOn && p.onClickedProfileHandler != null)
                p.onClickedProfileHandler(this, SelectedIndex);
        }

        public void SetSelectProfile(Ext.Unity3D.Cdn.WWWFile.DownloadPath path)
        {
            var itemParam = new ProfileItemView.Param();
            itemParam.imagePath = path;
            itemParam.selected = false;
            itemParam.size = selectedSize;
            // Unlike the list cells, the preview gets an explicit size before the update; the
            // select image and the enabled OK button show that a choice was made.
            selectProfile.UpdateProfile(itemParam, true);

            selectProfile.ShowSelectImage(true);

            BtnOkEnable = true;
        }

        public void SetSelectName(string name)
        {
            selectedName.text = name;
        }
    }
}
