/*
 * Shows a scrollable list of albums and keeps the selected album index in a context object that is
 * shared with the cells. Awake gives the position controller the inherited UpdatePosition as its
 * callback and installs a context whose press callback is OnPressedCell. UpdateData then supplies
 * the list and its count. The selection can change through a pressed cell, NextAlbum,
 * PreviousAlbum, InitAlbum or SetSelectedIndex. All but SetSelectedIndex scroll the controller and
 * redraw the cells through UpdateContents, and all but InitAlbum pass the new index to
 * onEventListener.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Quaretra;
using UnityEngine.UI;

namespace FancyScrollViewExamples
{
    public class FancyAlbumScrollView : FancyScrollView<AlbumDataWrapper.Data, FancySrollViewContext>
    {
        [SerializeField] ScrollPositionController scrollPositionController = default;      

        [SerializeField] float scrollSpeed = 0.2f;

        [SerializeField] float SelectSpeed = 0.2f;

        /// <summary>
        /// Copy of the list count from UpdateData, used by NextAlbum's upper bound. It stays 0
        /// until UpdateData runs, so NextAlbum returns at once before then.
        /// </summary>
        int dataCount;

        public delegate void OnEventListener(int albumIndex);

        public OnEventListener onEventListener;

        /// <summary>
        /// Counts OnEnable calls, so the first enable skips UpdateContents.
        /// </summary>
        int firstShow;

        /// <summary>
        /// Stays false until the first SetSelectedIndex call, which therefore never plays the
        /// sound.
        /// </summary>
        bool isFirstInit;

        protected override void Awake()
        {
            scrollPositionController.OnUpdatePosition(UpdatePosition);

            SetContext(new FancySrollViewContext { OnPressedCell = OnPressedCell });

            firstShow = 0;

            base.Awake();
        }

        public void UpdateData(List<AlbumDataWrapper.Data> data)
        {
            dataCount = data.Count;

            cellData = data;

            // The controller gets the new item count before UpdateContents redraws the cells.
            scrollPositionController.SetDataCount(cellData.Count);

            UpdateContents();
        }

        void OnPressedCell(SelectMusicAlbumCellView cell)
        {   
            // The pressed cell's DataIndex becomes the selection, so the redraw below moves the
            // selection border to it.
            scrollPositionController.ScrollTo(cell.DataIndex, scrollSpeed, false);

            context.SelectedIndex = cell.DataIndex;
            
            UpdateContents();

            if (onEventListener != null)
            {
                onEventListener.Invoke(context.SelectedIndex);
            }
        }

        /// <summary>
        /// 선택한 앨범의 인덱스를 리턴한다.
        /// </summary>
        public int GetSelectedIndex()
        {
            return context.SelectedIndex;
        }

        /// <summary>
        /// 외부에서 강제로 선택된 앨범을 바꿀때 사용한다.
        /// </summary>
        /// <param name="index"></param>
        public void SetSelectedIndex(int index, bool isSound = true)
        {
            // Keeps the previous index so the sound only plays on a real change.
            int tmp = context.SelectedIndex;

            context.SelectedIndex = index;

            // Example: the first call ever only sets isFirstInit. A later call from index 2 to 3
            // with isSound true plays the sound, and a call to 3 while 3 is already selected does
            // not.
            if(isFirstInit)
            {
                if(tmp != index)
                {
                    if(isSound)
                    {
                        scrollPositionController.PlaySoundEffect();
                    }
                }
            }
            else
            {
                isFirstInit = true;
            }

            if (onEventListener != null)
            {
                onEventListener.Invoke(context.SelectedIndex);
            }
        }

        /// <summary>
        /// 화면 초기화시에 최초 위치에 그려지는 앨범의 인덱스
        /// </summary>
        /// <param name="index"></param>
        public void InitAlbum(int index)
        {
            context.SelectedIndex = index;

            // A duration of 0 jumps straight to the album. This path does not notify
            // onEventListener.
            scrollPositionController.ScrollTo(context.SelectedIndex, 0f, false);


            UpdateContents();
        }

        public void OnEnable()
        {
            // The first enable is skipped, and every later re-enable redraws the cells against the
            // current selection.
            if(firstShow > 0)
                UpdateContents();

            firstShow++;
        }

        /// <summary>
        /// 다음 앨범
        /// </summary>
        public void NextAlbum()
        {
            // With 5 albums the valid indices are 0 to 4, so at index 4 nothing scrolls and no one
            // is notified.
            if (context.SelectedIndex >= dataCount - 1)
                return;

            context.SelectedIndex += 1;

            scrollPositionController.ScrollTo(context.SelectedIndex, SelectSpeed, true);

            UpdateContents();

            if (onEventListener != null)
            {
                onEventListener.Invoke(context.SelectedIndex);
            }
        }

        /// <summary>
        /// 이전 앨범
        /// </summary>
        public void PreviousAlbum()
        {
            // At index 0 this returns without scrolling or notifying.
            if (context.SelectedIndex <= 0)
                return;

            context.SelectedIndex -= 1;
                        
            scrollPositionController.ScrollTo(context.SelectedIndex, SelectSpeed, true);

            UpdateContents();

            if (onEventListener != null)
            {
                onEventListener.Invoke(context.SelectedIndex);
            }
        }        
    }

}
