/*
 * Runs the tutorial step for choosing a nation from a scroll list. OnBuild binds the scroll view's
 * Nation touch event to OnValueChanged, then gives SetSlot the item count, a getter for the
 * current selection and a factory for the cell parameters. When a toggle turns on, its GameObject
 * name is parsed into SelectedIndex, which fires selectCallback and then onClickedNationHandler.
 * SetSelectNation fills the preview and enables OK, and OK itself calls onClickedSelectHandler.
 * OnClose removes the binding that OnBuild added.
 */
using UnityEngine;
using UnityEngine.UI;
using Mina.Extension;
using System.Collections.Generic;

namespace Quaretra
{
    public class TutorialNationPopup : MessagePopup
    {
        // --------------------------------------------------
        public class Param : MessagePopup.Param
        {
            public int itemCount;                       // 스크롤 아이템 갯수
            public int selectedIndex;                   // 선택된 국가 번호

            public List<NationDataWrapper.Data> nationItems;
            public System.Action<TutorialNationPopup, int, GameObject> createItemCallback;  // 편의를 위해 item을 따로 담아놓고 사용 시 할당
            public System.Action<TutorialNationPopup, int> selectCallback;   // 스크롤 시 선택 된 원소에 대한 콜백

            public System.Action<TutorialNationPopup, int> onClickedNationHandler;
            public System.Action<TutorialNationPopup> onClickedSelectHandler;
            public System.Action<TutorialNationPopup> onClickedBackHandler;
        }
        // --------------------------------------------------
        [SerializeField] private NationItemView selectNation;

        [SerializeField] private NationScrollView scrollView;

        [SerializeField] private Text nationName;

        /// <summary>
        /// Stays false until SetSlot has run in OnBuild, so toggles that turn on while the cells
        /// are being created do not change the selection.
        /// </summary>
        private bool isInit = false;

        private NationCellView.NationChangedDelegate nationChangedListener;

        // --------------------------------------------------
        private int selectedIndex = -1;
        /// <summary>
        /// -1 means nothing is selected. Setting the current value again is ignored, so
        /// selectCallback fires only on a real change.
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

            // This binding is removed in OnClose; each OnBuild adds it again.
            scrollView.BindEvent(NationScrollView.TouchEvent.Nation, (int evt, object arg) =>
            {
                OnValueChanged((GameObject)arg);
            });

            Param p = paramBuffer as Param;

            scrollView.Scroller.Delegate = scrollView;

            // The selection getter lets cells read the current selectedIndex when they are built,
            // and any index at or beyond itemCount produces no cell (null).
            scrollView.SetSlot(p.itemCount, () =>
            {
                return selectedIndex;
            }, delegate (int dataIndex, int index) 
            {
                if (index < p.itemCount)
                    return GetNationParam(index);
                else
                    return null;
            });

            isInit = true;
            
            BtnOkEnable = p.selectedIndex == -1 ? false : true;
            // This second assignment decides the result, so OK is always disabled after a build;
            // only SetSelectNation turns it back on.
            BtnOkEnable = false;
            selectNation.ShowSelectImage(false);
        }

        protected override bool OnClickOverride(GameObject go)
        {
            Param p = paramBuffer as Param;
            if (p.onClickedSelectHandler != null)
                p.onClickedSelectHandler(this);

            // Returning false after calling the select handler leaves it to the handler to decide
            // what happens next.
            return false;
        }

        public override void OnBack()
        {
            Param p = paramBuffer as Param;
            if (p.onClickedBackHandler != null)
                p.onClickedBackHandler(this);
        }

        protected override void OnClose()
        {
            scrollView.RemoveEvent(NationScrollView.TouchEvent.Nation);
        }

        // --------------------------------------------------
        private NationCellView.Param GetNationParam(int index)
        {
            return new NationCellView.Param
            { 
                nationParam = GetNationItemParam(index)
            };
        }

        private NationItemView.Param GetNationItemParam(int index)
        {
            // The icon comes from NationDataWrapper by index, cast to short, not from
            // Param.nationItems; a cell is marked selected when its index equals selectedIndex.
            return new NationItemView.Param
            { 
                imagePath = NationDataWrapper.GetData((short)index).IconImagePath,
                selected = (index == selectedIndex) ? true : false,
            };
        }

        // --------------------------------------------------
        // Called By NationCellView
        public void OnClickBack(GameObject go)
        {
            Param p = paramBuffer as Param;
            if (p.onClickedBackHandler != null)
                p.onClickedBackHandler(this);
        }

        // Called By NationCellView
        public void OnValueChanged(GameObject go)
        {
            Toggle tog = go.GetComponent<Toggle>();
        
            // 토글 반복 호출 방지, UI 갱신이 필요하기 때문에 선 갱신 후 콜백호출
            if (tog.isOn && isInit)
                SelectedIndex = int.Parse(go.name);

            Param p = paramBuffer as Param;
            // If isInit is still false, the handler gets the previous SelectedIndex, not the
            // toggle's index.
            if (tog.isOn && p.onClickedNationHandler != null)
                p.onClickedNationHandler(this, SelectedIndex);
        }

        public void SetSelectNation(Ext.Unity3D.Cdn.WWWFile.DownloadPath path)
        {
            var itemParam = new NationItemView.Param();
            itemParam.imagePath = path;
            itemParam.selected = false;
            // The preview item is always drawn unselected; the separate select image is what marks
            // that a choice was made, and OK becomes clickable from this point.
            selectNation.UpdateNation(itemParam, true);

            selectNation.ShowSelectImage(true);

            BtnOkEnable = true;
        }

        public void SetSelectNationName(string name)
        {
            nationName.text = name;
        }
    }
}
