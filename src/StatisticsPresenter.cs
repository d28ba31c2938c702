/*
 * Fetches the current user's statistics, preloads each entry's textures under the "Statistics"
 * key, then shows one popup cell per non-null entry. A null list closes the presenter with false,
 * and closing the popup closes it with true. CreateParam fills only the cell fields that suit the
 * entry's StatisticsType.
 */
namespace Quaretra
{
    using UnityEngine;
    using Ext;
    using Ext.Unity3D.Cdn;
    using Ext.Collection;
    using System.Collections.Generic;

    public class StatisticsPresenter : IPresenter
    {
        protected override void OnOpen()
        {
            LoadingIndicator.Active();
            StatisticsControl.GetStatistics(
                UserControl.ObjectId,
                (code, list) =>
                {
                    LoadingIndicator.Complete();

                    // The response code is not checked here; only a null list counts as failure.
                    if (list == null)
                    {
                        Close(false);
                        return;
                    }

                    for (int i = 0; i < list.Count; i++)
                    {
                        Statistics statistics = list[i];
                        if (statistics == null) continue;
                        statistics.Preload("Statistics");
                    }

                    // Each entry's Preload and this PreloadTexture call use the same "Statistics"
                    // key. The popup opens only from this completion callback.
                    LoadingIndicator.Active();
                    PreloadControl.PreloadTexture("Statistics", () =>
                    {
                        LoadingIndicator.Complete();
                        OpenPopup(list);
                    });
                });
        }

        private void OpenPopup(List<Statistics> list)
        {
            StatisticsPopup.Param popupParam = new StatisticsPopup.Param();
            popupParam.title = LocaleControl.GetString(5603L, LocaleType.Title, 0);
            popupParam.cellParams = new List<StatisticsCellView.Param>();

            // Null entries are skipped, so the popup can have fewer cells than the list has
            // entries.
            for (int i = 0; i < list.Count; i++)
            {
                Statistics statistics = list[i];

                if (statistics == null) continue;
                popupParam.cellParams.Add(CreateParam(statistics));
            }

            Popup.Open("Popup_Statistics", popupParam, (popup, btn) =>
            {
                Close(true);
            });
        }

        private StatisticsCellView.Param CreateParam(Statistics statistics)
        {
            StatisticsCellView.Param param;
            param = new StatisticsCellView.Param();
            param.type = statistics.Type;
            param.headerPath = statistics.HeaderPath;
            param.updatedTime = statistics.UpdatedTime;

            // Score-style types store Count as the score along with the album and music name. The
            // card-level type stores the card and its names. Accumulated types store Count as a
            // count. Any other type keeps only type, header path and updated time.
            switch (statistics.Type)
            {
                case StatisticsType.BestScore:
                case StatisticsType.MostPlayedMusic:
                case StatisticsType.HighestComboCount:
                    param.score = statistics.Count;
                    param.albumPath = statistics.AlbumPath;
                    param.musicName = statistics.MusicName;
                    break;
                case StatisticsType.HighestCardLevel:
                    param.cardParam = ViewControl.GetCardSmallParam(statistics.Card);
                    param.artistName = statistics.ArtistName;
                    param.themeName = statistics.ThemeName;
                    break;
                case StatisticsType.AccruePlayCount:
                case StatisticsType.AccureCardIntensify:
                case StatisticsType.AccrueFullCombo:
                case StatisticsType.AccrueSuperPerfect:
                case StatisticsType.AccrueOneMiss:
                    param.count = statistics.Count;
                    break;
            }

            return param;
        }
    }
}
