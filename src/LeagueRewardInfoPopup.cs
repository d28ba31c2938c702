/*
 * Lays out league reward items in a two-column scrolling list, inserts header rows where the
 * caller asks, and switches between tabs. OnBuild clones the item template into alternating column
 * bases. It lets createItemCallback fill each item and decide whether a header goes before it,
 * then sizes the contents and scroll padding from the final layout. OnRefresh re-runs both
 * callbacks on the existing objects for the selected tab and sets the scroll position. OnClickTab
 * changes the tab and refreshes, and OnClose destroys the clones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mina.Wrapper;
using Ext.Unity3D;

namespace Quaretra
{
    public class LeagueRewardInfoPopup : Popup
    {
        public class Param : Popup.Param
        {
            /// <summary>
            /// Fills one item for a tab; returning false makes OnBuild insert a header before that
            /// item.
            /// </summary>
            public delegate bool CallbackCreateItem(Popup pop, int tabIndex, int index, GameObject item);

            public int itemCount;
            public int selectedTap;
            public int index;
            public int classGradeMax;
            public int leagueListCount;
            
            public CallbackCreateItem createItemCallback;
            public Action<Popup, int, int, GameObject> createHeaderCallback;
        }
        public enum TouchEvent
        {
            ClickTab,
            ClickTabLock,
        }

        [SerializeField]
        Scrollbar scrollBar;

        [SerializeField]
        ToggleGroup toggleGroup;
        [SerializeField]
        Toggle[] toggles;

        [SerializeField]
        Button[] tabLocks;

        [SerializeField]
        GameObject headerItemBase;
        [SerializeField]
        GameObject headerItemType;

        List<GameObject> headerItems;

        [SerializeField]
        GameObject[] itemBases;

        GameObject[] items;

        [SerializeField]
        GameObject itemType;

        [SerializeField]
        Vector2 itemInterval;
        [SerializeField]
        float headerIntervalY;

        [SerializeField]
        float defaultContentsHeight;
        [SerializeField]
        float defaultItemBasePosY;

        bool isInit;

        const float headerHeight = 56.0f;

        [SerializeField]
        UnityEngine.UI.Image scrollBottomBackground;

        /// <summary>
        /// Normalized distance from either end within which scroll positions snap to that end;
        /// OnBuild recomputes it.
        /// </summary>
        float scrollPadding = 0.1f;

        public Toggle[] Toggles
        {
            get { return toggles; }
        }

        public Button[] TabLocks
        {
            get { return tabLocks; }
        }

        public int SelectedTab { get; private set; }

        protected override void OnBuild()
        {
            base.OnBuild();

            var p = (Param)paramBuffer;

            headerItems = new List<GameObject>();

            items = new GameObject[p.itemCount];

            toggles[p.selectedTap].isOn = true;

            // Without an item template the layout is skipped and isInit stays false, so OnRefresh
            // does nothing.
            if(itemType == null)
            {
                return; // tool fail safe
            }

            headerItemType.SetActive(false);
            itemType.SetActive(false);

            int idx;

            int headerCount = 0;

            int row = 0;   

            GameObject itemBase;

            Vector2 pos = Vector2.zero;

            for(int i = 0; i < p.itemCount; ++i)
            {
                // Even indices go to the first column base and odd ones to the second, on row i /
                // 2. For example, item 5 lands in column 1, row 2.
                idx = i % 2;

                row = i / 2;
                                
                itemBase = itemBases[idx];

                // The offset grows by itemInterval.y per row and headerIntervalY per header so
                // far. With 100 and 50, row 2 after one header sits at y = -250.
                pos.y = -getItemIntervalY(row, headerCount);

                GameObject item = GameObject.Instantiate(itemType);
                if(item != null)
                {
                    item.gameObject.name = i.ToString();
                    item.transform.SetParent(itemBase.transform);
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = pos;
                    item.SetActive(true);
                }

                items[i] = item;

                bool isJump = p.createItemCallback(this, SelectedTab, i, item);

                // A header pushes this item, and every later one, down by one header interval; the
                // header takes the y the item had before the push.
                if (!isJump)
                {
                    ++headerCount;

                    pos.x = 0.0f;
                    pos.y = -getItemIntervalY(row, headerCount);

                    item.transform.localPosition = pos;

                    GameObject header = GameObject.Instantiate(headerItemType);
                    if(header != null)
                    {
                        pos.y += headerIntervalY;

                        header.gameObject.name = "Header" + headerCount;
                        header.transform.SetParent(headerItemBase.transform);
                        header.transform.localScale = Vector3.one;
                        header.transform.localPosition = new Vector2(pos.x, pos.y);
                        header.SetActive(true);
                    }
                    
                    headerItems.Add(header);

                    p.createHeaderCallback(this, SelectedTab, i, header);
                }
            }

            float contentsHeight = defaultContentsHeight;
            // Uses the last row and the final header count, so the height covers every item and
            // header on top of the default height.
            float intervalHeight = getItemIntervalY(row, headerCount);

            contentsHeight += intervalHeight;

            ContentsHeight = contentsHeight;

            // Four item rows as a fraction of the contents height, for example 100 / 2000 * 4 =
            // 0.2.
            scrollPadding = itemInterval.y / ContentsHeight * 4.0f;

            foreach (GameObject basePos in itemBases)
            {
                basePos.transform.SetLocalPositionY(defaultItemBasePosY);
            }

            isInit = true;

            if(p.itemCount <= 0)
            {
                return;
            }
        }

        float getItemIntervalY(float row, int headerCount)
        {
            float y = (row * itemInterval.y) + (headerCount * headerIntervalY);

            return y;
        }

        /// <summary>
        /// Converts p.index into a ScrollRect position, where 1 is the top. The row part is
        /// rowIndex over half the item count. The header part is 56 per header up to the index,
        /// divided by the scrollable height. For example, ContentsHeight 1466, index 7,
        /// leagueListCount 4 and 16 items give rowIndex 3 and header 112 / 1000. That yields 0.375
        /// + 0.112 = 0.487, so value is 0.513.
        /// </summary>
        private void SetScrollPosition(Param p)
        {
            int rowIndex = p.index % 2 == 0 ? p.index / 2 : (p.index - 1) / 2;

            float headerHeightIndex = 0.0f;

            // Counts one header per leagueListCount items before the index, plus the first header.
            headerHeightIndex = headerHeight * ((p.index / p.leagueListCount) + 1);

            float scrollerHeight = ContentsHeight - 466.0f;

            float headerNormalizedPos = headerHeightIndex / scrollerHeight;

            float rowOffset = (scrollerHeight / ((float)p.itemCount * 0.5f)) * (float)rowIndex;

            float normalizedPos = (1.0f / scrollerHeight) * rowOffset + headerNormalizedPos;

            float value = 1.0f - normalizedPos;

            // Values within scrollPadding of either end snap to the bottom or the top.
            if (value < scrollPadding)
            {
                value = 0;
            }
            else if (value > (1 - scrollPadding))
            {
                value = 1;
            }

            scroller.verticalNormalizedPosition = value;
        }

        public void Update()
        {
            // Checked every frame, the bottom background shows whenever the list is not scrolled
            // fully down.
            if(scroller.verticalNormalizedPosition <= 0)
            {
                if (scrollBottomBackground.gameObject.activeInHierarchy)
                {
                    scrollBottomBackground.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!scrollBottomBackground.gameObject.activeInHierarchy)
                {
                    scrollBottomBackground.gameObject.SetActive(true);
                }
            }
        }

        protected override void OnRefresh()
        {
            base.OnRefresh();
            
            if (!isInit)
            {
                return;
            }            

            var p = (Param)paramBuffer;
            
            for (int i = 0; i < items.Length; ++i)
            {
                // The callback's return value is ignored here, so the header layout from OnBuild
                // stays as built.
                p.createItemCallback(this, SelectedTab, i, items[i]);
            }

            for (int i = 0; i < headerItems.Count; ++i)
            {
                // Each header gets the index of an evenly spaced item; for example, 16 items and 4
                // headers give 0, 4, 8 and 12.
                int index = i * (p.itemCount / headerItems.Count);
                p.createHeaderCallback(this, SelectedTab, index, headerItems[i]);
            }
            
            // Only the tab named in Param scrolls to p.index; any other tab starts at the top.
            if (p.selectedTap == SelectedTab)
            {
                SetScrollPosition(p);
            }
            else
            {
                scroller.verticalNormalizedPosition = 1.0f;
            }
        }

        protected override void OnClose()
        {
            base.OnClose();

            foreach(GameObject item in items)
            {
                if(item != null)
                {
                    GameObject.Destroy(item);
                }
            }

            items = null;

            foreach (GameObject header in headerItems)
            {
                if (header != null)
                {
                    GameObject.Destroy(header);
                }
            }

            headerItems = null;
        }

        public void OnClickTab(GameObject go)
        {
            for (int i = 0; i < toggles.Length; ++i)
            {
                if (go == toggles[i].gameObject)
                {
                    // Clicking the tab that is already selected does nothing. Otherwise the list
                    // refreshes for the new tab before the event is raised.
                    if (i != SelectedTab)
                    {
                        SelectedTab = i;
                        Refresh();
                        DoEvent(TouchEvent.ClickTab, SelectedTab);
                    }
                    break;
                }
            }
        }

        public void OnClickTabLock(GameObject go)
        {      
            for (int i = 0; i < tabLocks.Length; ++i)
            {
                if (tabLocks[i] != null)
                {
                    if (go == tabLocks[i].gameObject)
                    {
                        DoEvent(TouchEvent.ClickTabLock, i);
                        break;
                    }
                }
            }
        }

        public void JumpToIndex(int index)
        {
            // The coroutine applies the position one frame later.
            StartCoroutine(wait(index));
        }

        private System.Collections.IEnumerator wait(int index)
        {
            yield return null;
            
            var p = (Param)paramBuffer;

            if(p.itemCount <= 0)
            {
                yield break;
            }

            // The position is linear in the item index; for example, index 4 of 16 gives 0.75. It
            // then snaps near the ends and is written to the scrollbar, not the ScrollRect.
            float pos = 1.0f - ((float)index / (float)p.itemCount);

            if (pos < scrollPadding)
            {
                pos = 0;
            }
            else if (pos > (1.0f - scrollPadding))
            {
                pos = 1.0f;
            }
            
            scrollBar.value = pos;
        }
    }
}
