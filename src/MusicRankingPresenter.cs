/*
 * Opens the ranking popup for the selected music and answers its requests for row data from what
 * MusicRankingControl holds. viewDifficult is the shared state: the popup reads it through a
 * lambda, and the Easy, Normal and Hard handlers change it and then refetch whichever list the
 * popup is showing, ranking or hall of fame. Rows are built on demand through listener callbacks,
 * so the popup never holds the ranking data itself. Clicking an entry looks up its user, fetches
 * that user's statistics, preloads their textures and opens a name card popup. The ranking popup
 * stays hidden until the name card closes.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Mina.Wrapper;
using Ext.String;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Entity;

namespace Quaretra {
	public class MusicRankingPresenter : IPresenter {
		/// <summary>
		/// Opening parameters; difficult is the difficulty shown first.
		/// </summary>
		public class    Param : IPresenter.Param {
			public Difficult    difficult;
		}

        // ----------------------------------------------

        private Difficult   viewDifficult;
        private long        profileCode = -1;
        /// <summary>
        /// Handed to the popup as rankingCount, the number of ranking rows it asks for.
        /// </summary>
        private readonly    int maxRankingCount = 100;

        #region function

        // initalize
        public MusicRankingPresenter() : base() {}

        // set message
        protected override void OnOpen() {
            // Completed in the popup's load callback below, once the scene popup exists.
            LoadingIndicator.Active();

            // paramBuffer must hold a MusicRankingPresenter.Param, or this cast throws.
            Param p = (   Param)this.paramBuffer;
            MusicRankingPopup.Param     param   = new MusicRankingPopup.Param();
            param   = GetMusicRankingParam();
            // Setting this after building param still takes effect, because the popup's difficulty
            // lambda reads viewDifficult only when it is called.
            viewDifficult = p.difficult;

            // The result callback does nothing. The second delegate runs once the popup scene has
            // loaded: it stops the loading indicator and binds each popup event to its handler.
            Popup.OpenByScene("Popup_Music_Ranking", param , delegate(Popup pop, Popup.Result btn) {    }, delegate(Popup popup) {
                LoadingIndicator.Complete();

                // TheFirst opens the name card of the top entry, ranking index 0.
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.TheFirst,          delegate(int key, object arg) { OnTheFirst(      (MusicRankingPopup)popup); });

                // The Update events refetch without a button sound; the MusicRanking and
                // HallOfFame events below do the same fetch but play a sound first.
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.UpdateMusicRanking,delegate(int key, object arg) { OnUpdateMusicRanking((MusicRankingPopup)popup); });
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.UpdateHallOfFame,  delegate(int key, object arg) { OnUpdateHallOfFame(  (MusicRankingPopup)popup); });
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.MusicRanking,      delegate(int key, object arg) { OnMusicRanking(      (MusicRankingPopup)popup); });
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.HallOfFame,        delegate(int key, object arg) { OnHallOfFame(        (MusicRankingPopup)popup); });

                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.Easy,              delegate(int key, object arg) { OnEasy(           (MusicRankingPopup)popup); });
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.Normal,            delegate(int key, object arg) { OnNormal(         (MusicRankingPopup)popup); });
                popup.BindEvent<MusicRankingPopup.Event>(MusicRankingPopup.Event.Hard,              delegate(int key, object arg) { OnHard(           (MusicRankingPopup)popup); });
            });

        }

        //set param
        private MusicRankingPopup.Param GetMusicRankingParam() {
            MusicRankingPopup.Param param   = new MusicRankingPopup.Param();
            // Music data comes from GameControl.SelectedMusicCode, which the fetches in
            // OnUpdateMusicRanking also use.
            MusicDataWrapper.Data   data    = MusicDataWrapper.GetData(GameControl.SelectedMusicCode);

            param.title                 = LocaleControl.GetString(31300001L);
            param.albumPath             = data.Album.ImageSmallPath;
            param.musicTitle            = data.MusicName;

            param.difficult             = new MusicRankingPopup.DifficultLestener(() => viewDifficult);
            param.hallOfFameTitle       = LocaleControl.GetString(31300008L);

            param.hallOfFamePopupTitle  = LocaleControl.GetString(31300002L);
            param.musicRankingPopupTitle = LocaleControl.GetString(31300001L);

            // The popup passes a zero-based row index. It is narrowed to short, and
            // GetMusicRankingData shows it as ranking index + 1.
            param.musicRankingListener  = (int ranking) => GetMusicRankingData((short)ranking);
            // Hall-of-fame rows are keyed by music display index rather than by ranking;
            // GetHallOfFameData maps each index to a music.
            param.hallOfFameListener    = (int code) => GetHallOfFameData((short)code);

            // Passed as functions, so the popup reads the current time and the ranking end time
            // each time it calls them, not values fixed at open.
            param.timeFunc              = () => TimeControl.CurrentTime;
            param.endTimeFunc           = () => MusicRankingControl.RankingEndTime;
            param.rankingCount          = maxRankingCount;
            // The music count is handed to the popup along with the hall-of-fame listener, which
            // is keyed by music display index.
            param.musicCount            = MusicDataWrapper.GetMusicDataCount();

            param.itemClickedCallback       = delegate(MusicRankingPopup pop, GameObject go) {
                // Item GameObjects are named by their zero-based row index, and row n shows ranking
                // n + 1 (ranking 0 is the top entry, shown apart and opened by TheFirst). A name
                // that is not a number throws here.
                short ranking = short.Parse(go.name);
                ShowNameCard(pop, (short)(ranking + 1), MusicRankingPopup.STATE.MusicRanking);
            };

            // A hall-of-fame item's name is its music display index, passed on unchanged, with no
            // +1 as for ranking rows.
            param.hallOfFameClickedCallback = delegate(MusicRankingPopup pop, GameObject go) {
                short code = short.Parse(go.name);
                ShowNameCard(pop, code, MusicRankingPopup.STATE.HallOfFame);
            };
            return param;
        }


        /// <summary>
        /// Fetches the top-hundred ranking for the selected music at viewDifficult. The indicator
        /// is completed whatever the result. Any result other than 1000 returns without refreshing,
        /// so the popup keeps what it showed before.
        /// </summary>
        private void OnUpdateMusicRanking(MusicRankingPopup popup) {
            LoadingIndicator.Active();
            MusicRankingControl.GetRankTopHundred(GameControl.SelectedMusicCode, viewDifficult, delegate(int result) {
                LoadingIndicator.Complete();
                if(result != 1000) {
                    return;
                }
                popup.Refresh();
            });
        }

        /// <summary>
        /// Same pattern as OnUpdateMusicRanking, but the hall of fame is fetched by difficulty
        /// alone, with no music code.
        /// </summary>
        private void OnUpdateHallOfFame(MusicRankingPopup popup) {
            LoadingIndicator.Active();
            MusicRankingControl.GetHallOfFame(viewDifficult, delegate(int result) {
                LoadingIndicator.Complete();
                if(result != 1000) {
                    return;
                }
                popup.Refresh();
            });
        }

        private void OnMusicRanking(MusicRankingPopup popup) {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            OnUpdateMusicRanking(popup);
        }

        private void OnHallOfFame(MusicRankingPopup popup) {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            OnUpdateHallOfFame(popup);
        }

        /// <summary>
        /// viewDifficult must be set before the fetch, because both fetch paths read it. Any state
        /// other than MusicRanking is treated as the hall of fame.
        /// </summary>
        private void OnEasy(MusicRankingPopup popup) {
            viewDifficult = Difficult.EASY;
            if(popup.State == MusicRankingPopup.STATE.MusicRanking) {
                OnMusicRanking(popup);
            }else{
                OnHallOfFame(popup);
            }
        }

        /// <summary>
        /// Same as OnEasy, for NORMAL.
        /// </summary>
        private void OnNormal(MusicRankingPopup popup) {
            viewDifficult = Difficult.NORMAL;
            if(popup.State == MusicRankingPopup.STATE.MusicRanking) {
                OnMusicRanking(popup);
            }else{
                OnHallOfFame(popup);
            }
        }

        /// <summary>
        /// Same as OnEasy, for HARD.
        /// </summary>
        private void OnHard(MusicRankingPopup popup) {
            viewDifficult = Difficult.HARD;
            if(popup.State == MusicRankingPopup.STATE.MusicRanking) {
                OnMusicRanking(popup);
            }else{
                OnHallOfFame(popup);
            }
        }

        private void OnTheFirst(MusicRankingPopup popup) {
            ShowNameCard(popup, 0, MusicRankingPopup.STATE.MusicRanking);
        }

        /// <summary>
        /// Plays the normal sound and continues only when an entry exists at this ranking or
        /// display index. An empty row gets the small sound and opens nothing.
        /// </summary>
        private void ShowNameCard(MusicRankingPopup popup, short ranking, MusicRankingPopup.STATE state) {
            RankingUserInfo info = GetRankingUserInfoData(ranking, state);
            if(info != null) {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            } else {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
                return;
            }

            long userObjectId = info.objectId;
            GetStatistics(popup, ranking, state, userObjectId);
        }

        /// <summary>
        /// ranking is a zero-based index into MusicRankingControl's ranking data; for example,
        /// index 0 is displayed as ranking 1. When no user exists there, only ranking and isEntry =
        /// false are set, and the row shows as empty.
        /// </summary>
        private MusicRankingItemView.Param GetMusicRankingData(short ranking) {
            RankingUserInfo userInfo = MusicRankingControl.GetMusicRankingData(ranking);

            MusicRankingItemView.Param param      = new MusicRankingItemView.Param();
            param.ranking      = (short)(ranking + 1);

            if(userInfo != null) { // EntryExist
                // An icon path is set only when the matching code is present; otherwise it stays
                // null.
                param.nationPath   = userInfo.nationCode.HasValue   ? NationDataWrapper.GetData(userInfo.nationCode.Value).IconImagePath  : null;
                param.profilePath  = userInfo.profileCode.HasValue  ? ProfileDataWrapper.GetData(userInfo.profileCode.Value).IconImagePath : null;
                param.nickname     = userInfo.nickname;
                param.score        = userInfo.score.ToCommaSeparatedStringI();
                // A favorite card counts only when it exists and its objectId is nonzero;
                // otherwise the row shows no card.
                if(userInfo.favoriteCard != null && userInfo.favoriteCard.objectId != 0) {
                    Card cardItem      = new Card(userInfo.favoriteCard);
                    param.cardParam = GetSmallCardViewData(cardItem, cardItem.Data.ArtistCode);
                }else{
                    param.cardParam    = null;
                }

                param.isEntry      = true;

            } else {                                    // no Entry
                param.isEntry      = false;
            }


            return param;
        }


        /// <summary>
        /// code is a music display index. It is resolved to music data, and the hall-of-fame entry
        /// is then looked up by that music's code.
        /// </summary>
        private HallOfFameItemView.Param GetHallOfFameData(short code) {
            MusicDataWrapper.Data   musicData = MusicDataWrapper.GetMusicDataAsDisplayIndex(code);
            HallOfFameInfo          info      = MusicRankingControl.GetHallOfFameData(musicData.Code);
            HallOfFameItemView.Param     param     = new HallOfFameItemView.Param();

            if(musicData != null) {
                param.albumPath    = musicData.Album.ImageSmallPath;
                param.musicTitle   = musicData.MusicName;
            }
            // A missing info or a null user is handled as an empty entry.
            if(info != null && info.user != null) {
                param.nationPath   = info.user.nationCode.HasValue   ? NationDataWrapper.GetData(info.user.nationCode.Value).IconImagePath  : null;
                param.profilePath  = info.user.profileCode.HasValue  ? ProfileDataWrapper.GetData(info.user.profileCode.Value).IconImagePath : null;
                param.nickname     = info.user.nickname;
                param.score        = info.user.score.ToCommaSeparatedStringI();
                if(info.user.favoriteCard != null && info.user.favoriteCard.objectId != 0) {
                    Card cardItem      = new Card(info.user.favoriteCard);
                    param.cardParam = GetSmallCardViewData(cardItem, cardItem.Data.ArtistCode);
                }else{
                    param.cardParam    = null;
                }
                param.isEntry      = true;
            } else {
                param.isEntry      = false;

            }

            return param;
        }

        /// <summary>
        /// A non-null card supplies its own grade image, sign, photo and level. A null card falls
        /// back to the artist's empty image, with no sign, no grade and level 0. Neither branch
        /// sets the cover.
        /// </summary>
        private CardSmallView.Param GetSmallCardViewData(Card cardItem, short atristCode) {
            CardSmallView.Param param = new CardSmallView.Param();

            if(cardItem != null) {
                param.gradePath = ThemeTypeDataWrapper.GetData(cardItem.Data.ThemeTypeSmallCode).GetImagePath(cardItem.Grade);
                param.signPath  = cardItem.SignImageSmallPath;
                param.photoPath = cardItem.Data.SmallImagePath;
                param.level     = cardItem.Level;
                param.isCover   = false;
            } else {
                ArtistDataWrapper.Data artistData = ArtistDataWrapper.GetData(atristCode);
                param.photoPath = artistData.EmptyImagePath;
                param.photoPath = artistData.EmptyImagePath;
                param.signPath = null;
                param.gradePath = null;
                param.level = 0;
                param.isCover = false;
            }

            return param;
        }

        /// <summary> ランキング、殿堂のランキングから対象のUserInfoデータを取得   </summary>
        private RankingUserInfo GetRankingUserInfoData(short ranking, MusicRankingPopup.STATE state) {
            RankingUserInfo info = new RankingUserInfo();

            switch(state) {
                case MusicRankingPopup.STATE.MusicRanking:
                    info = MusicRankingControl.GetMusicRankingData(ranking);
                    break;
                case MusicRankingPopup.STATE.HallOfFame:
                    MusicDataWrapper.Data musicData = MusicDataWrapper.GetMusicDataAsDisplayIndex(ranking);
                    HallOfFameInfo hallOfFameInfo = MusicRankingControl.GetHallOfFameData(musicData.Code);
                    if (hallOfFameInfo != null && hallOfFameInfo.user != null) {
                        info = MusicRankingControl.GetHallOfFameData(musicData.Code).user;

                    } else {
                        info = null;
                    }
                    break;
            }

            return info;
        }

        /// <summary>
        /// Looks the user up again from the cached data and returns null if the entry is gone;
        /// GetStatistics then opens no name card.
        /// </summary>
        private NameCardView.Param GetNameCardParam(short ranking, MusicRankingPopup.STATE state, List<NameCardStatistics> statisticsList) {
            RankingUserInfo     info = new RankingUserInfo();

            info = GetRankingUserInfoData(ranking, state);

            if(info == null) {
                return null;
            }

            NameCardView.Param  param  = new NameCardView.Param();

            // Profile images and the nation fields are set only when their codes are present;
            // otherwise they keep their defaults.
            ProfileDataWrapper.Data profileData     = info.profileCode.HasValue ? ProfileDataWrapper.GetData(info.profileCode.Value) : null;
            if(profileData != null) {
                param.profileImage  = profileData.IconImagePath;
                param.nameImage     = profileData.artistData.NameCardNameImagePath;
                param.signatureImage = profileData.artistData.NameCardSignImagePath;
            }

            param.nickname      = info.nickname;
            // The user's level selects both the title and the star type from the same level data.
            param.userTitle     = UserLevelDataWrapper.GetData(info.level).Title;
            param.condition     = info.conditionMessage;
            param.levelIcon     = UserLevelDataWrapper.GetData(info.level).StarType;
            param.level         = info.level;

            NationDataWrapper.Data  nationData  = info.nationCode.HasValue  ? NationDataWrapper.GetData(info.nationCode.Value) : null;
            if(nationData != null) {
                param.nationImage   = nationData.IconImagePath;
                param.nation         = nationData.Name;
            }


            // Each statistic fills the fields of its own type, and null entries are skipped. If a
            // type appears twice, the later entry overwrites the earlier one.
            for(int i = 0; i < statisticsList.Count; i++)
            {
                NameCardStatistics statistics = statisticsList[i];
                if(statistics == null) continue;

                if(statisticsList[i].Type == StatisticsType.HighestCardLevel) {
                    if(statisticsList[i].Card != null) {
                        Card itemCard = statisticsList[i].Card;
                        param.card = ViewControl.GetCardLargeParam(itemCard, true);
                        param.bestCardName  = itemCard.Data.ArtistData.Name;
                        // The card's grade is inserted into a localized format string.
                        param.bestCardGrade = string.Format(LocaleControl.GetString(30800015L), itemCard.Grade.ToString());
                    }else{
                        param.card          = null;
                    }
                }

                if(statisticsList[i].Type == StatisticsType.BestScore) {
                    // An entry without an album path gets the same placeholder text for its title
                    // and its score.
                    if(statisticsList[i].AlbumPath != null) {
                        param.bestScoreScore         = statisticsList[i].Count.ToCommaSeparatedStringI();
                        param.bestScoreAlbumImage    = statisticsList[i].AlbumPath;
                        param.bestScoreTitle         = statisticsList[i].MusicName;
                    }else{
                        param.bestScoreAlbumImage    = null;
                        param.bestScoreTitle         = LocaleControl.GetString(20403123);
                        param.bestScoreScore         = LocaleControl.GetString(20403123);
                    }
                }

                if(statisticsList[i].Type == StatisticsType.MostPlayedMusic) {
                    if(statisticsList[i].AlbumPath != null) {
                        // The comma-separated play count is inserted into a localized format
                        // string.
                        param.mostPlayCount         = string.Format(LocaleControl.GetString(30800014L), statisticsList[i].Count.ToCommaSeparatedStringI());
                        param.mostPlayAlbumImage    = statisticsList[i].AlbumPath;
                        param.mostPlayTitle         = statisticsList[i].MusicName;
                    }else{
                        param.mostPlayAlbumImage    = null;
                        param.mostPlayTitle         = LocaleControl.GetString(20403123);
                        param.mostPlayCount         = LocaleControl.GetString(20403123);
                    }
                }
            }

            return param;
        }

        /// <summary>
        /// Hides the ranking popup before any network work; it is shown again only from the name
        /// card popup's result callback.
        /// </summary>
        private void GetStatistics(MusicRankingPopup popup, short ranking, MusicRankingPopup.STATE state, long userObjectId) {
            LoadingIndicator.Active();
            popup.Hide();

            // Each non-null statistic queues its preloads under the "MusicRanking" key.
            // PreloadTexture with that same key then calls back, and only after that is the name
            // card built and opened.
            MusicRankingControl.GetStatistics(userObjectId,delegate(int code, List<NameCardStatistics> list) {
                LoadingIndicator.Complete();
                // Preload
                var urls = new List<WWWFile.DownloadPath>();
                for(int i = 0; i <list.Count; i++)
                {
                    NameCardStatistics statistics = list[i];
                    if(statistics == null) continue;
                    statistics.Preload("MusicRanking");
                }
                LoadingIndicator.Active();
                PreloadControl.PreloadTexture("MusicRanking", delegate() {
                    NameCardPopup.Param nameCardParam = new NameCardPopup.Param();
                    nameCardParam.nameCardParam = GetNameCardParam(ranking, state, list);
                    if(nameCardParam.nameCardParam == null) return;

                    // Closing the name card in any way re-shows the ranking popup. The loading
                    // indicator started before the preload is completed once the name card has
                    // loaded.
                    Popup.OpenByScene("Popup_NameCard", (Popup.Param)nameCardParam, delegate(Popup pop, Popup.Result btn) {
                        popup.Show();
                    }, delegate(Popup nameCardpopup) {
                        LoadingIndicator.Complete();
                    });
                    return;
                });
            });
        }
        #endregion
    }
}
