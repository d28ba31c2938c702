/*
 * Selection index and cell-press callback shared between the album scroll view and its cells.
 */
using System;
using UnityEngine;

namespace FancyScrollViewExamples
{
    public class FancySrollViewContext
    {
        public Action<SelectMusicAlbumCellView> OnPressedCell;

        public int SelectedIndex;
    }
}
