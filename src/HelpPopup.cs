/*
 * Builds a help popup with an accordion menu of help groups and a scrolling content list for the
 * selected help entry. OnBuild reads Param, clones one parent menu item per group and sizes the
 * menu. OnRefresh then fills the content list and title for the current selectedCode through the
 * caller's listeners. Both steps use HelpDataWrapper, whose shared DisplayList is replaced by
 * every UpdateDisplayList call, so each step reselects its group right before reading it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Ext.Unity3D;
using Ext.String;

using Mina;
using Mina.Wrapper;

namespace Quaretra
{
    public class HelpPopup : Popup
    {
        /// <summary>
        /// Supplies the title text for a help code; OnRefresh calls it with the current
        /// selectedCode.
        /// </summary>
        public delegate string ContentsTitleListener(short code);
        /// <summary>
        /// Supplies the view data for one content row of a help code, by slot index.
        /// </summary>
        public delegate HelpListItemView.Param HelpListItemListener(short code, short index);

        /// <summary>
        /// text 에 text 설정 하기 전에 height 값을 조정해야 할 때 사용하는 리스너.
        /// </summary>
        public delegate float HelpTextHeightListener(HelpPopup popup, short code, short index);

        public enum TouchEvent
        {
            ParentMenu
        }


        public class Param : Popup.Param
        {
            public string contentsTitle;
            public int menuCount;                       // Number of button menu
            public int maxChildCount;                   // Child count of one button menu
            public Int16 selectCode;
            public Int16 selectGroup;
            public HelpListItemListener helpListItemListener;
            public HelpTextHeightListener helpTextHeightListener;
            public ContentsTitleListener contentsTitleListener;
            /// <summary>
            /// Called when a child entry inside a parent menu is clicked, with the child index and,
            /// from this class, always true.
            /// </summary>
            public Action<HelpPopup, int, bool> itemClickedCallback;
        }

        [SerializeField]
        ToggleGroup menu;
        [SerializeField]
        HelpParentMenuItemView helpParentItem;
        [SerializeField]
        private RectTransform menuContent;
        
        //  parent menu가 열렸을 때 subMenu의 item들이 있는 곳.
        [SerializeField]
        HelpListView contentsScroll;

        [SerializeField]
        Text contentsTitle;

        [SerializeField]
        Text tempText;

        public HelpListView ContentsScroll
        {
            get { return contentsScroll; }
        }

        public Text TempText
        {
            get { return tempText; }
        }

        Action<HelpPopup, int, bool> itemClickedCallback;

        Int16 selectedGroup;
        Int16 selectedCode;

        List<HelpParentMenuItemView> parentItems;

        readonly int parentMenuHeight = 57;
        readonly int childMenuHeight = 43;

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            itemClickedCallback = p.itemClickedCallback;

            selectedGroup = p.selectGroup;
            selectedCode = p.selectCode;
            CreateRankingItems();

            // Sized for every parent header plus the children of one open group. For example, 5
            // menus and 4 children give 5*57 + 4*43 = 457. The item count in CreateRankingItems
            // comes from HelpControl.menuCount instead.
            float menuHeight = (p.menuCount * parentMenuHeight) + (p.maxChildCount * childMenuHeight);
            menuContent.SetSizeDeltaHeight(menuHeight);
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();

            var p = (Param)paramBuffer;

            //  all data refresh
            HelpDataWrapper.UpdateDisplayList(selectedGroup);
            // The group is selected again here because building the menu items left DisplayList on
            // the last group. The lambdas ignore their own arguments and read selectedCode when
            // they are called, so they follow the latest SetSelectedCode.
            contentsScroll.SetSlot(
                    HelpDataWrapper.GetData(selectedCode).ContentsList.Count,
                    (HelpListItemView view, int index) => p.helpListItemListener((Int16)selectedCode, (short)index),
                    (HelpPopup popup, short code, short index) => p.helpTextHeightListener(this, selectedCode, index)
                );
            contentsTitle.text = p.contentsTitleListener(selectedCode);
        }

        protected override void OnClose()
        {
            base.OnClose();
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
        }

        /// <summary>
        /// Clones the template once per group into the menu ToggleGroup and wires each clone's
        /// toggle, accordion and child clicks. Without a template it does nothing, and parentItems
        /// stays null.
        /// </summary>
        void CreateRankingItems()
        {
            if (helpParentItem == null)
            {
                return;
            }
            parentItems = new List<HelpParentMenuItemView>();
            for (Int16 i = 0; i < HelpControl.menuCount; i++)
            {
                GameObject go = GameObject.Instantiate(helpParentItem.gameObject);
                // The toggle handler parses this name back into the group index, so the name must
                // stay a plain number.
                go.name = i.ToString();
                go.transform.SetParent(menu.transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;

                // set click event
                var itemView = go.GetComponent<HelpParentMenuItemView>();
                var toggle = itemView.GetComponent<Toggle>();
                toggle.onValueChanged.AddListener((isOn) =>
                {
                    itemView.RefreshArrow(isOn);
                    // Only switching on raises ParentMenu; switching off just updates the arrow.
                    if (isOn)
                    {
                        DoEvent(TouchEvent.ParentMenu, Int16.Parse(go.name));
                    }
                });

                parentItems.Add(itemView);

                itemView.GetComponent<UIAccordionElement>().group = menu;

                itemView.SetItem(GetMenuItemParam(i), (idx) => {
                    if (itemClickedCallback != null)
                    {
                        itemClickedCallback(this, idx, true);
                    }
                });

                // The preselected group is opened before SetAccordion, so it starts expanded.
                if (i == selectedGroup)
                {
                    itemView.RefreshArrow(true);
                    itemView.GetComponent<UIAccordionElement>().isOn = true;
                    itemView.ChildItemGroup.transform.localScale = Vector3.one;
                }
                itemView.GetComponent<UIAccordionElement>().SetAccordion();
            }
        }

        /// <summary>
        /// Replaces the shared DisplayList with this group's entries, then copies codes and tab
        /// titles in matching order. The title comes from the first entry, so the group needs at
        /// least one entry.
        /// </summary>
        HelpParentMenuItemView.Param GetMenuItemParam(Int16 groupIndex)
        {
            var itemParam = new HelpParentMenuItemView.Param();

            HelpDataWrapper.UpdateDisplayList(groupIndex);

            itemParam.codes = new List<Int16>();
            for (int i = 0; i < HelpDataWrapper.DisplayList.Count; i++)
            {
                itemParam.codes.Add(HelpDataWrapper.DisplayList[i].Code);
            }
            itemParam.childTitle = new List<string>();
            for (int i = 0; i < HelpDataWrapper.DisplayList.Count; i++)
            {
                itemParam.childTitle.Add(HelpDataWrapper.DisplayList[i].TabTitle);
            }
            itemParam.selectCode = selectedCode;
            itemParam.title = HelpDataWrapper.DisplayList[0].GroupName;
            itemParam.count = HelpDataWrapper.DisplayList.Count;
            return itemParam;
        }

        public void ResetToggle()
        {
            if (parentItems != null)
            {
                for (int i = 0; i < parentItems.Count; i++)
                {
                    parentItems[i].Refresh();
                }
            }
        }

        /// <summary>
        /// Only stores the value; the content list and title pick it up on the next OnRefresh.
        /// </summary>
        public void SetSelectedCode(Int16 code)
        {
            selectedCode = code;
        }

        public void SetSelectedGroup(Int16 code)
        {
            selectedGroup = code;
        }
    }
}
