/*
 * Fills a row of member card slots. For each of the first memberCount slots it shows a
 * CardLargeView refreshed with that slot's param, or an empty card labelled with the artist name
 * when the param is null. The four lists share indices, so memberCount above any list's count
 * throws ArgumentOutOfRangeException. Slots at or beyond memberCount are left as they were.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
    /// <summary>
    /// SelectMusicCardView.cs
    /// </summary>
    public class SelectMusicCardView : View
    {
        [SerializeField] List<CardLargeView> cardList = default;

        [SerializeField] List<SelectMusicEmptyCardView> emptyCardList = default;
        
        public class Param : IDisposable
        {
            public int memberCount;
            public List<CardLargeView.Param> cardParams;
            public List<string> artistName;

            public void Dispose()
            {
                // Only cardParams is cleared; artistName keeps its reference.
                cardParams = null;
            }
        }

        public void Refresh(Param p)
        {
            for (int index = 0; index < p.memberCount; ++index)
            {
                if (p.cardParams[index] != null)
                {
                    cardList[index].Refresh(p.cardParams[index]);
                    cardList[index].gameObject.SetActive(true);
                    emptyCardList[index].gameObject.SetActive(false);
                }
                else
                {
                    cardList[index].gameObject.SetActive(false);
                    emptyCardList[index].SetName(p.artistName[index]);
                    emptyCardList[index].gameObject.SetActive(true);

                }
                             
            }
        }
    }
}
