/*
 * Builds a guide of an album's Normal cards, grouped by theme, and shows it in a popup. OnOpen
 * scans every entry of CardDataWrapper.Map and groups the matching cards into GuideInfo rows,
 * using Contains to search the guide list held in the Param by theme code. It sorts the rows by
 * theme Index and the cards in each row by artist Index. It then queues the small card images and
 * theme-type icons under the "CardThemeGuide" key, and builds the popup only after that preload
 * completes. Any button on the popup closes the presenter.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace Quaretra
{
    public class CardThemeGuidePresenter : IPresenter
    {
        /// <summary>
        /// Passed in through paramBuffer. album is dereferenced without a null check, so the caller
        /// must set it. guideList may be null or already filled, and new rows are appended to
        /// whatever it holds.
        /// </summary>
        public class Param : IPresenter.Param
        {
            public Album album;
            public List<GuideInfo> guideList;
        }

        /// <summary>
        /// One row of the guide: a theme and the album's Normal cards that carry that theme's code.
        /// </summary>
        public class GuideInfo
        {
            public ThemeDataWrapper.Data theme;
            public List<CardDataWrapper.Data> cards;
        }

        protected override void OnOpen()
        {
            Param param = paramBuffer as Param;

            short albumCode = param.album.Data.Code;

            // Created here so the loop can append to it. Contains makes the same check, so it does
            // not matter which one runs first.
            if (param.guideList == null)
                param.guideList = new List<GuideInfo>();

            var enumerator = CardDataWrapper.Map.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var card = enumerator.Current.Value;
                // Only Normal cards of this album are listed; every other card type is skipped.
                if (card.AlbumCode == param.album.Data.Code && card.Type == CardType.Normal)
                {
                    GuideInfo info;

                    // Contains does a linear scan of the rows collected so far. The first card of
                    // a theme creates its row, and later cards with the same ThemeCode are
                    // appended to it.
                    if (true == Contains(card.ThemeCode, out info))
                    {
                        info.cards.Add(card);
                    }
                    else
                    {
                        info = new GuideInfo();
                        // The row takes its theme from the first card seen. Later cards are
                        // matched by comparing their ThemeCode with theme.Code, so both must
                        // describe the same theme for grouping to work.
                        info.theme = card.ThemeData;
                        info.cards = new List<CardDataWrapper.Data>();
                        info.cards.Add(card);

                        param.guideList.Add(info);
                    }
                }
            }

            // Sorts rows by theme Index in ascending order, so indexes 3, 1, 2 come out as 1, 2,
            // 3. Equal indexes return 0, and List.Sort is not stable, so the order of such rows is
            // not fixed.
            param.guideList.Sort((GuideInfo l, GuideInfo r) =>
            {
                if (l.theme.Index < r.theme.Index)
                    return -1;
                else if (l.theme.Index > r.theme.Index)
                    return 1;

                return 0;
            });

            for (int i = 0; i < param.guideList.Count; ++i)
            {
                var info = param.guideList[i];

                if (info != null)
                {
                    // Applies the same ascending comparison to each card's ArtistData.Index, which
                    // puts the cards within a row in artist order.
                    info.cards.Sort((CardDataWrapper.Data l, CardDataWrapper.Data r) =>
                    {
                        if (l.ArtistData.Index < r.ArtistData.Index)
                            return -1;
                        else if (l.ArtistData.Index > r.ArtistData.Index)
                            return 1;

                        return 0;
                    });
                }
            }

            for (int i = 0; i < param.guideList.Count; ++i)
            {
                var info = param.guideList[i];

                // Every card queues its small image. The theme-type icon, requested at grade N, is
                // queued only when ThemeTypeSmallData is present.
                for(int j = 0; j < info.cards.Count; ++j)
                {
                    var card = info.cards[j];
                    PreloadControl.AddDownloadPath("CardThemeGuide", card.SmallImagePath);

                    var themeTypePath = card.ThemeTypeSmallData;
                    if(themeTypePath != null)
                    {
                        PreloadControl.AddDownloadPath("CardThemeGuide", themeTypePath.GetImagePath(CardGrade.N));
                    }
                }
            }

            // The indicator stays up until the preload callback runs. The popup is built inside
            // that callback, so the queued textures are loaded before any cell is created.
            LoadingIndicator.Active();
            PreloadControl.PreloadTexture("CardThemeGuide", () =>
            {
                LoadingIndicator.Complete();

                CardThemeGuidePopup.Param popupParam = new CardThemeGuidePopup.Param();
                popupParam.title = LocaleControl.GetString(5003, LocaleType.Title);
                popupParam.btnOkText = LocaleControl.GetString(5003, LocaleType.Button);
                popupParam.albumName = param.album.Data.Name;
                popupParam.cellParams = new List<CardThemeGuideCellView.Param>();
                for (int i = 0; i < param.guideList.Count; ++i)
                {
                    GuideInfo info = param.guideList[i];

                    CardThemeGuideCellView.Param cellParam = new CardThemeGuideCellView.Param();
                    cellParam.themeName = info.theme.Name;
                    cellParam.cardParams = new List<CardSmallView.Param>();
                    for (int j=0; j< info.cards.Count; ++j)
                    {
                        // Each card is displayed at grade N, the same grade as the icons preloaded
                        // above.
                        cellParam.cardParams.Add(ViewControl.GetCardSmallParam(info.cards[j], CardGrade.N, false));
                    }

                    popupParam.cellParams.Add(cellParam);
                }
                
                // Every button result closes the presenter with true. No open callback is passed.
                Popup.Open("Popup_Card_Theme_Guide", popupParam, 
                (Popup popup, Popup.Result btn) =>
                {
                    Close(true);
                },
                null);
            });
        }

        /// <summary>
        /// Returns true and the first row whose theme.Code equals code, or false with info set to
        /// null. It reads the same Param from paramBuffer that OnOpen uses.
        /// </summary>
        private bool Contains(short code, out GuideInfo info)
        {
            Param param = paramBuffer as Param;

            if (param.guideList == null)
                param.guideList = new List<GuideInfo>();

            for (int i = 0; i < param.guideList.Count; ++i)
            {
                if (param.guideList[i].theme.Code == code)
                {
                    info = param.guideList[i];
                    return true;
                }
            }

            info = null;
            return false;
        }
    }

}
