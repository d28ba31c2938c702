/*
 * Shows the signed-in user's name card with play statistics, and lets the user change profile
 * image, nation, nickname and condition message. OnOpen binds every view event, copies the current
 * profile and nation codes into the selection fields, hides the scene and requests statistics. On
 * success it fills the name card, sets titles and preloads textures, and only then initializes the
 * views and shows the scene in MainFront. The STATE value set through SetState drives what OnBack
 * and SetSceneTitle do. Expand and flip animations lock back and touch input until a queued state
 * task sees the card animation stop.
 */
namespace Quaretra
{
    using Ext.String;
    using Mina.Control;
    using Mina.Extension;
    using Mina.Wrapper;
    using System.Collections.Generic;
    using UnityEngine;

    public class ProfileScene : Scene
    {
        /// <summary>
        /// Stored through SetState and read back by casting this.State, so OnBack and SetSceneTitle
        /// depend on these values. The load sequence runs RequstStatistics, LoadingData, Wait,
        /// WaitDone, then MainFront.
        /// </summary>
        public enum STATE
        {
            RequstStatistics,
            FailRequstStatistics,
            LoadingData,
            Wait,
            WaitDone,
            MainFront,
            MainFrontExpand,
            MainBack,
            MainBackExpand,
            Profile,
            Nation
        }

        /// <summary>
        /// Sorting order given to the first canvas while the card is expanded; ORIGINAL_SORT_VALUE
        /// restores it when the card collapses.
        /// </summary>
        private readonly int FRONT_SORT_VALUE = 14;
        private readonly int ORIGINAL_SORT_VALUE = 1;

        /// <summary>
        /// Cast from SceneViewComponent in OnOpen; every handler reads it, so none of them may run
        /// before OnOpen.
        /// </summary>
        private ProfileView sceneView;
        /// <summary>
        /// Filled in SetStateLoadingData. SetSceneTitle pairs subtitle 1 with subtitle 2 for the
        /// Profile state and with subtitle 3 for the Nation state.
        /// </summary>
        protected string sceneTitleText;
        protected string sceneSubTitleText1;
        protected string sceneSubTitleText2;
        protected string sceneSubTitleText3;

        /// <summary>
        /// -1 means nothing is selected. Seeded from UserControl in OnOpen and again on each entry
        /// to the profile screen. Card touches change it, but the user's profile changes only
        /// through OnCahngeProfile.
        /// </summary>
        private long selectedProfileCode = -1;
        /// <summary>
        /// Same role as selectedProfileCode, for nations. It is changed by nation touches and
        /// committed by OnCahngeNation.
        /// </summary>
        private short selectedNationCode = -1;
        /// <summary>
        /// Toggled by OnExpand. OnReverse also reads it to choose between MainFrontExpand and
        /// MainFront.
        /// </summary>
        private bool isExpand;
        private bool isReverse;
        /// <summary>
        /// Set while an expand or flip animation runs. OnBack returns at once while it is true.
        /// </summary>
        private bool isBackLock;
        /// <summary>
        /// When false, the next OnCardTouch plays no sound and sets it back to true.
        /// OnChangeArtistList clears it around the scroll rebuild, so a card touch fired during
        /// that rebuild stays silent.
        /// </summary>
        private bool isProfileSound = true;

        public ProfileScene() : base() { }

        /// <summary>
        /// Order matters here. The view is cast before any binding, and the selection codes are
        /// seeded before any touch handler can compare against them. HideScene keeps the scene
        /// invisible until SetStateWaitDone calls ShowScene after the data has loaded.
        /// </summary>
        protected override void OnOpen()
        {
            Capabilities.Add("topView", null);
            BgmPlayer.PlaySingle(AssetPathControl.BGM_SELECT_MUSIC);

            this.sceneView = (ProfileView)this.SceneViewComponent;

            this.sceneView.BindEvent<ProfileView.EVENT>(ProfileView.EVENT.Back, (evt, arg) =>
            {
                this.OnBack();
            });
            this.sceneView.BindEvent<ProfileView.EVENT>(ProfileView.EVENT.Expand, (evt, arg) =>
            {
                this.OnExpand();
            });
            this.sceneView.BindEvent<ProfileView.EVENT>(ProfileView.EVENT.Reverse, (evt, arg) =>
            {
                this.OnReverse();
            });
            this.sceneView.BindEvent<ProfileView.EVENT>(ProfileView.EVENT.ProfileChange, (evt, arg) =>
            {
                this.OnProfileChange();
            });
            this.sceneView.BindEvent<ProfileView.EVENT>(ProfileView.EVENT.NicknameChange, (evt, arg) =>
            {
                this.OnNicknameChange();
            });
            this.sceneView.BindEvent<ProfileView.EVENT>(ProfileView.EVENT.ConditionChange, (evt, arg) =>
            {
                this.OnConditionChange();
            });
            // Scroll views pass the touched cell's GameObject as the argument. Its name is parsed
            // as a number by OnCardTouch and OnNationTouch.
            this.sceneView.SelectProfileView.SelectProfileScrollView.BindEvent<ProfileScrollView.TouchEvent>(ProfileScrollView.TouchEvent.Profile, (evt, arg) =>
            {
                this.OnCardTouch((GameObject)arg);
            });
            this.sceneView.SelectProfileView.SelectNationScrollView.BindEvent<NationScrollView.TouchEvent>(NationScrollView.TouchEvent.Nation, (evt, arg) =>
            {
                this.OnNationTouch((GameObject)arg);
            });
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.Profile, (evt, arg) =>
            {
                this.OnProfile();
            });
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.Nation, (evt, arg) =>
            {
                this.OnNation();
            });
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.ChangeProfile, (evt, arg) =>
            {
                this.OnCahngeProfile();
            });
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.ChangeNation, (evt, arg) =>
            {
                this.OnCahngeNation();
            });
            // The argument is the chosen artist list position. OnChangeArtistList subtracts one,
            // so position 0 (the "ALL" entry) becomes the unfiltered value -1.
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.ArtistList, (evt, arg) =>
            {
                this.OnChangeArtistList((int)arg);
            });
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.Buy, (evt, arg) =>
            {
                this.OnBuyProfile();
            });
            this.sceneView.SelectProfileView.BindEvent<ProfileSelectView.TouchEvent>(ProfileSelectView.TouchEvent.Unavailable, (evt, arg) =>
            {
                this.OnUnavailableProfile();
            });

            this.selectedProfileCode = UserControl.ProfileCode;
            this.selectedNationCode = UserControl.NationCode;

            // The card starts without its effect. This runs before the name card is first filled
            // in RefreshNameCard.
            this.sceneView.MainView.NameCardView.ForceHideCardEffect();

            LoadingIndicator.Complete();
            Fade.Close();
            SceneControl.HideScene();

            // Starts the load chain: RequestMyStatistics, then SetStateLoadingData, SetStateWait,
            // and SetStateWaitDone.
            this.RequestMyStatistics();
        }

        /// <summary>
        /// Enters RequstStatistics so that back is ignored while the request is pending. Only a
        /// result of 1000 continues the load chain. Any other result moves to FailRequstStatistics,
        /// where OnBack is allowed, and the popup's button then calls OnBack to leave for the
        /// previous scene.
        /// </summary>
        private void RequestMyStatistics()
        {
            this.SetState(STATE.RequstStatistics);

            this.GetMyStatistics((result) =>
            {
                if (result == 1000)
                {
                    // The name card is refreshed here, before the views are initialized, because
                    // statisticsList has just been filled by the request.
                    this.RefreshNameCard();
                    this.SetStateLoadingData();
                }
                else
                {
                    this.SetState(STATE.FailRequstStatistics);
                    this.OpenFailRequestStatisticsPopup(() => OnBack());
                }
            });
        }

        /// <summary>
        /// Shows the loading indicator around ProfileControl.GetStatistics for the user's ObjectId.
        /// Only the result code goes back to the caller; the second callback argument is dropped.
        /// RefreshNameCard later reads the statistics from ProfileControl.statisticsList.
        /// ProfileControl.Open is called before the request.
        /// </summary>
        private void GetMyStatistics(System.Action<int> callback)
        {
            ProfileControl.Open();
            LoadingIndicator.Active();
            ProfileControl.GetStatistics(UserControl.ObjectId, (result, arg2) =>
            {
                LoadingIndicator.Complete();
                callback?.Invoke(result);
            });
        }

        protected override void OnClose()
        {
        }

        /// <summary>
        /// The back lock is checked first, so back does nothing during an expand or flip animation.
        /// States that return inside the switch skip the title reset and the cancel sound. Every
        /// other state falls through to SetSceneTitle and plays the cancel sound once the switch
        /// has acted.
        /// </summary>
        protected override void OnBack()
        {
            if (this.isBackLock == true)
            {
                return;
            }

            switch ((STATE)this.State)
            {
                // 돌아가기 불가.
                case STATE.RequstStatistics:
                // Back is ignored until loading reaches WaitDone.
                case STATE.LoadingData:
                case STATE.Wait:
                    return;

                case STATE.FailRequstStatistics:
                case STATE.WaitDone:
                case STATE.MainFront:
                case STATE.MainBack:
                    LoadingIndicator.Active();
                    // Sets up the background, and only in its callback opens the previous scene.
                    ViewControl.SetupBackground(() => this.SetStateOpenScene(SceneControl.PrevSceneId, true));
                    break;

                case STATE.MainFrontExpand:
                case STATE.MainBackExpand:
                    // OnExpand toggles isExpand back to false, so back from an expanded card
                    // collapses it instead of leaving the scene.
                    this.OnExpand();
                    break;

                case STATE.Profile:
                case STATE.Nation:
                    // Returning from a selection screen sets WaitDone rather than MainFront. A
                    // second back is then handled by the WaitDone case and leaves the scene.
                    this.sceneView.ShowMainView();
                    this.SetState(STATE.WaitDone);
                    break;
            }

            // Runs after the state change so that the subtitle follows the new state. For the
            // Profile and Nation cases it clears the subtitle.
            this.SetSceneTitle();

            SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
        }

        /// <summary>
        /// Loads the headline and the three subtitle strings, applies them, then continues straight
        /// into SetStateWait.
        /// </summary>
        private void SetStateLoadingData()
        {
            this.SetState(STATE.LoadingData);

            // 제목 설정
            this.sceneTitleText     = LocaleControl.GetString(30800001L);
            this.sceneSubTitleText1 = LocaleControl.GetString(30800002L);
            this.sceneSubTitleText2 = LocaleControl.GetString(30800003L);
            this.sceneSubTitleText3 = LocaleControl.GetString(30800004L);

            this.sceneView.SetHeadline(this.sceneTitleText);
            this.SetSceneTitle();

            this.SetStateWait();
        }

        /// <summary>
        /// When the user has a profile (code above -1), it queues that profile's icon and its
        /// artist's name-card name and sign images in the "Profile" preload group. PreloadTexture
        /// is called either way, and the chain continues only through its completion callback into
        /// SetStateWaitDone.
        /// </summary>
        private void SetStateWait()
        {
            this.SetState(STATE.Wait);

            if (UserControl.ProfileCode > -1)
            {
                ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(UserControl.ProfileCode);

                PreloadControl.AddDownloadPath("Profile", profileData.IconImagePath);
                PreloadControl.AddDownloadPath("Profile", profileData.artistData.NameCardNameImagePath);
                PreloadControl.AddDownloadPath("Profile", profileData.artistData.NameCardSignImagePath);
            }

            LoadingIndicator.Active();

            PreloadControl.PreloadTexture("Profile", () =>
            {
                LoadingIndicator.Complete();
                this.SetStateWaitDone();
            });
        }

        /// <summary>
        /// Initializes the scene view and the main view with the three button labels. It then
        /// starts collapsed: event trigger off and state MainFront, which matches isExpand being
        /// false. ShowScene makes the scene visible for the first time since OnOpen hid it.
        /// </summary>
        private void SetStateWaitDone()
        {
            this.SetState(STATE.WaitDone);

            // 초기화
            this.sceneView.Initialize();

            ProfileMainView.Param param = new ProfileMainView.Param();
            param.profileChangeText = LocaleControl.GetString(20404049L);
            param.nicknameChangeText = LocaleControl.GetString(20404050L);
            param.conditionChangeText = LocaleControl.GetString(20404051L);

            this.sceneView.MainView.Initialize(param);
            // The event trigger is off while the card is collapsed; OnExpand turns it on only when
            // the card is expanded.
            this.sceneView.SetEventTrigger(false);

            // 초기 상태를 메인 중간 상태로 설정
            this.SetState(STATE.MainFront);
            this.sceneView.ShowMainView();

            // 씬 활성화
            SceneControl.ShowScene();
        }

        /// <summary>
        /// Builds the name card from UserControl and from ProfileControl.statisticsList, and is
        /// called again after every nickname, condition, profile or nation change and after a
        /// purchase. When ProfileData or NationData is null, the name, signature and nation fields
        /// are left unset.
        /// </summary>
        private void RefreshNameCard()
        {
            NameCardView.Param param = new NameCardView.Param();

            param.profileImage = UserControl.ProfileImagePath;

            if (UserControl.ProfileData != null)
            {
                param.nameImage = UserControl.ProfileData.artistData.NameCardNameImagePath;
                param.signatureImage = UserControl.ProfileData.artistData.NameCardSignImagePath;
            }

            param.nickname = UserControl.Nickname;
            // The title comes from the level table entry for the user's current level.
            param.userTitle = UserLevelDataWrapper.GetData(UserControl.Level).Title;
            param.condition = UserControl.ConditionMessage;
            param.levelIcon = UserControl.LevelData.StarType;
            param.level = UserControl.Level;

            if (UserControl.NationData != null)
            {
                param.nationImage = UserControl.NationImagePath;
                param.nation = UserControl.NationData.Name;
            }

            // Null entries are skipped. Each remaining entry is checked against three statistic
            // types, and entries of any other type are ignored. If two entries share a type, the
            // later one overwrites the card fields.
            List<NameCardStatistics> statistics = ProfileControl.statisticsList;

            for (int i = 0; i < statistics.Count; i++)
            {
                NameCardStatistics stat = statistics[i];

                if (stat == null)
                {
                    continue;
                }

                // 보유카드
                if (statistics[i].Type == StatisticsType.HighestCardLevel)
                {
                    // With no card, param.card is set to null so the card slot shows nothing.
                    if (statistics[i].Card != null)
                    {
                        var card = statistics[i].Card;

                        param.card = ViewControl.GetCardLargeParam(card, true);
                        param.bestCardName = card.Data.ArtistData.Name;
                        param.bestCardGrade = string.Format(LocaleControl.GetString(30800015L), card.Grade.ToString());
                    }
                    else
                    {
                        param.card = null;
                    }
                }

                // 최고스코어
                if (statistics[i].Type == StatisticsType.BestScore)
                {
                    // A null AlbumPath counts as no record, and the same placeholder string fills
                    // both the title and the score.
                    if (statistics[i].AlbumPath != null)
                    {
                        param.bestScoreScore = statistics[i].Count.ToCommaSeparatedStringI(3);
                        param.bestScoreAlbumImage = statistics[i].AlbumPath;
                        param.bestScoreTitle = statistics[i].MusicName;
                    }
                    else
                    {
                        param.bestScoreAlbumImage = null;
                        param.bestScoreTitle = LocaleControl.GetString(20403123L);
                        param.bestScoreScore = LocaleControl.GetString(20403123L);
                    }
                }

                // 최다플레이
                if (statistics[i].Type == StatisticsType.MostPlayedMusic)
                {
                    if (statistics[i].AlbumPath != null)
                    {
                        // The count is comma-formatted and placed into a localized template.
                        param.mostPlayCount = string.Format(LocaleControl.GetString(30800014L), statistics[i].Count.ToCommaSeparatedStringI(3));
                        param.mostPlayAlbumImage = statistics[i].AlbumPath;
                        param.mostPlayTitle = statistics[i].MusicName;
                    }
                    else
                    {
                        param.mostPlayAlbumImage = null;
                        param.mostPlayTitle = LocaleControl.GetString(20403123L);
                        param.mostPlayCount = LocaleControl.GetString(20403123L);
                    }
                }
            }

            this.sceneView.MainView.NameCardView.Refresh(param);
        }

        /// <summary>
        /// Profile gives subtitles 1 and 2, and Nation gives subtitles 1 and 3. Every other state
        /// passes an empty array, which clears the subtitle.
        /// </summary>
        private void SetSceneTitle()
        {
            switch ((STATE)this.State)
            {
                case STATE.Profile:
                    this.sceneView.SetSceneTitle(new string[] { this.sceneSubTitleText1, this.sceneSubTitleText2 });
                    break;

                case STATE.Nation:
                    this.sceneView.SetSceneTitle(new string[] { this.sceneSubTitleText1, this.sceneSubTitleText3 });
                    break;

                default:
                    this.sceneView.SetSceneTitle(new string[] { });
                    break;
            }
        }

        /// <summary>
        /// Toggles isExpand and locks back and touch input before starting the animation. The
        /// Expand completion callback moves the first canvas between the two sorting orders. The
        /// queued task acts only when NameCardAnim is not playing. It then sets MainFrontExpand
        /// with the event trigger on, or MainFront with it off, and releases both locks.
        /// </summary>
        private void OnExpand()
        {
            this.isExpand = !this.isExpand;
            this.isBackLock = true;
            SceneControl.TouchLock(true);
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            this.sceneView.MainView.Expand(this.isExpand, () =>
            {
                if (this.isExpand == true)
                {
                    // Raising the canvas to FRONT_SORT_VALUE draws the expanded card above the
                    // other canvases.
                    this.sceneView.Canvases[0].sortingOrder = FRONT_SORT_VALUE;
                }
                else
                {
                    this.sceneView.Canvases[0].sortingOrder = ORIGINAL_SORT_VALUE;
                }
            });

            this.AddStateTask(() =>
            {
                if (this.sceneView.MainView.NameCardAnim.isPlaying == false)
                {
                    if (this.isExpand == true)
                    {
                        this.SetState(STATE.MainFrontExpand);
                        this.sceneView.SetEventTrigger(true);
                    }
                    else
                    {
                        this.SetState(STATE.MainFront);
                        this.sceneView.SetEventTrigger(false);
                    }
                    this.isBackLock = false;
                    SceneControl.TouchLock(false);
                }
            });
        }

        /// <summary>
        /// Flips the card with the same lock pattern as OnExpand. Once the animation stops, the
        /// task returns to the expanded or collapsed main state according to isExpand. The event
        /// trigger is left as it was.
        /// </summary>
        private void OnReverse()
        {
            this.isReverse = !this.isReverse;
            this.sceneView.MainView.Reverse(this.isReverse);
            this.isBackLock = true;
            SceneControl.TouchLock(true);
            SoundFx.Play(AssetPathControl.SOUND_SLIDE_SCROLL);

            this.AddStateTask(() =>
            {
                if (this.sceneView.MainView.NameCardAnim.isPlaying == false)
                {
                    if (this.isExpand == true)
                    {
                        this.SetState(STATE.MainFrontExpand);
                    }
                    else
                    {
                        this.SetState(STATE.MainFront);
                    }

                    this.isBackLock = false;
                    SceneControl.TouchLock(false);
                }
            });
        }

        /// <summary>
        /// On first use it initializes the select view with artist names and button labels. Each
        /// time, it queues every profile icon in the "ProfileChange" group and preloads them, so
        /// the scroll list does not load its images piece by piece. After loading it enters the
        /// Profile state and resets the selection to the current profile. It also resets the artist
        /// filter and option, and rebuilds the scroll list.
        /// </summary>
        private void OnProfileChange()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            if (this.sceneView.SelectProfileView.IsProfileInitialize == false)
            {
                List<string> names = new List<string>();
                // "ALL" sits first, so artist code i appears at list position i + 1.
                // OnChangeArtistList undoes this offset.
                names.Add("ALL");
                // Artists are looked up by codes 0 through Map.Count - 1.
                for (short i = 0; i < ArtistDataWrapper.Map.Count; i++)
                {
                    names.Add(ArtistDataWrapper.GetData(i).Name);
                }

                ProfileSelectView.Param param = new ProfileSelectView.Param();
                param.names = names;
                param.selectText = LocaleControl.GetString(30800013L);
                param.buyText = LocaleControl.GetString(30800007L);
                param.profileText = LocaleControl.GetString(30800010L);
                param.nationText = LocaleControl.GetString(30800011L);

                this.sceneView.SelectProfileView.Initialize(param);
            }

            // 처음화면 분산 로딩 문제 차단 프리로딩 & 캐싱 처리
            List<ProfileDataWrapper.Data> profileDataList = new List<ProfileDataWrapper.Data>();
            foreach (KeyValuePair<long, ProfileDataWrapper.Data> kv in ProfileDataWrapper.Map)
            {
                ProfileDataWrapper.Data profileData = kv.Value;
                profileDataList.Add(profileData);
            }
            for (int i = 0; i < profileDataList.Count; ++i)
            {
                PreloadControl.AddDownloadPath("ProfileChange", profileDataList[i].IconImagePath);
            }

            LoadingIndicator.Active();

            PreloadControl.PreloadTexture("ProfileChange", () =>
            {
                LoadingIndicator.Complete();

                this.SetState(STATE.Profile);
                this.SetSceneTitle();
                this.sceneView.ShowProfileSelectView();
                // Passes false because this method already played the button sound.
                this.OnProfile(false);

                // Reset to the committed profile, so a touched but unconfirmed selection is
                // dropped when the screen is entered again.
                this.selectedProfileCode = UserControl.ProfileCode;
                this.sceneView.SelectProfileView.SetSelectOption(0);
                this.sceneView.SelectProfileView.SelectProfileScrollView.Scroller.Delegate = this.sceneView.SelectProfileView.SelectProfileScrollView;

                // -1 is the same value that OnChangeArtistList produces for the "ALL" entry, and
                // it goes together with SetSelectOption(0) above.
                ProfileDataWrapper.UpdateDisplayList(-1);

                // The scroll list is sized to the total number of profiles in the map.
                this.SetProfileScroll(profileDataList.Count);
                this.sceneView.SelectProfileView.RefreshProfile(this.GetSelectViewProfileParam((int)this.selectedProfileCode));
            });
        }

        /// <summary>
        /// itemCount is captured for both callbacks. The first callback finds the selected
        /// profile's position in DisplayList, or -1 if it is not shown. For example, display codes
        /// [5, 9, 12] with 9 selected give 1. The second callback returns cell data for indexes
        /// below itemCount and null for anything beyond.
        /// </summary>
        private void SetProfileScroll(int count)
        {
            var itemCount = count;

            this.sceneView.SelectProfileView.SelectProfileScrollView.SetSlot(
                    itemCount,
                    () =>
                    {
                        var profileCode = (int)this.selectedProfileCode;

                        for (int i = 0; i < ProfileDataWrapper.DisplayList.Count; i++)
                        {
                            var pData = ProfileDataWrapper.GetData(ProfileDataWrapper.DisplayList[i].Code);
                            if (pData.Code == profileCode)
                            {
                                return i;
                            }
                        }

                        return -1;
                    },
                    (dataIndex, index) =>
                    {
                        if (index < itemCount)
                        {
                            return this.GetProfileParam(index);
                        }
                        else
                        {
                            return null;
                        }
                    });
        }

        /// <summary>
        /// Same slot setup as SetProfileScroll. Here the selected position is found by matching
        /// selectedNationCode against NationDataWrapper.DisplayList codes.
        /// </summary>
        private void SetNationScroll(int count)
        {
            var itemCount = count;

            this.sceneView.SelectProfileView.SelectNationScrollView.SetSlot(
                    itemCount,
                    () =>
                    {
                        int nationCode = this.selectedNationCode;

                        for (int i = 0; i < NationDataWrapper.DisplayList.Count; i++)
                        {
                            var nData = NationDataWrapper.GetData(NationDataWrapper.DisplayList[i].Code);
                            if (nData.Code == nationCode)
                            {
                                return i;
                            }
                        }

                        return -1;
                    },
                    (dataIndex, index) =>
                    {
                        if (index < itemCount)
                        {
                            return this.GetNationParam(index);
                        }
                        else
                        {
                            return null;
                        }
                    });
        }

        /// <summary>
        /// Wraps the item parameters in the cell parameter type that the profile scroll view
        /// expects.
        /// </summary>
        private ProfileCellView.Param GetProfileParam(int index)
        {
            return new ProfileCellView.Param()
            {
                profileParam = this.GetProfileItemParam(index)
            };
        }

        /// <summary>
        /// Maps a display position to a profile code through GetDisplayData, and marks the cell
        /// selected when that code equals selectedProfileCode. Greying follows these rules:
        /// reward-only and sold profiles are grey unless purchased. Other profiles are grey only
        /// while the user's level is below the required level. For example, a required level of 10
        /// at user level 7 is grey, and at level 10 it is not.
        /// </summary>
        private ProfileItemView.Param GetProfileItemParam(int index)
        {
            ProfileItemView.Param param = new ProfileItemView.Param();

            long code = ProfileDataWrapper.GetDisplayData((short)index).Code;
            ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(code);

            param.imagePath = profileData.IconImagePath;
            // Only the cell holding the selected profile is marked selected.
            param.selected = (code == this.selectedProfileCode) ? true : false;

            // Reward-only is checked first and returns early, so price and level rules never apply
            // to it.
            if (profileData.IsOnlyReward)
            {
                if (UserControl.IsPurchasedProfile((int)code))
                {
                    param.isStencilGray = false;
                }
                else
                {
                    param.isStencilGray = true;
                }
                return param;
            }

            if (profileData.Sell)
            {
                if (UserControl.IsPurchasedProfile((int)code))
                {
                    param.isStencilGray = false;
                }
                else
                {
                    param.isStencilGray = true;
                }
            }
            else
            {
                if (UserControl.Level < profileData.UserLevel)
                {
                    param.isStencilGray = true;
                }
                else
                {
                    param.isStencilGray = false;
                }
            }

            return param;
        }

        /// <summary>
        /// Wraps the item parameters in the cell parameter type that the nation scroll view
        /// expects.
        /// </summary>
        private NationCellView.Param GetNationParam(int index)
        {
            return new NationCellView.Param()
            {
                nationParam = this.GetNationItemParam(index)
            };
        }

        /// <summary>
        /// The cell index itself is used as the nation code, both to look up the icon and to
        /// compare with selectedNationCode.
        /// </summary>
        private NationItemView.Param GetNationItemParam(int index)
        {
            return new NationItemView.Param()
            {
                imagePath = NationDataWrapper.GetData((short)index).IconImagePath,
                selected = (index == this.selectedNationCode) ? true : false
            };
        }

        /// <summary>
        /// Opens the nickname popup seeded with the current nickname. Only an OK result shows the
        /// toast and rebuilds the card from UserControl; a cancel changes nothing here.
        /// </summary>
        private void OnNicknameChange()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            // 닉네임 변경 팝업 설정
            ChangeNicknamePresenter.Param param = new ChangeNicknamePresenter.Param();
            param.nickname = UserControl.Nickname;

            PresenterFactory.Open(PresenterFactory.Type.ChangeNickname, param, (IPresenter.Result result) =>
            {
                // 닉네임 변경 완료
                if (result.isOk == true)
                {
                    Toast.Active(LocaleControl.GetString(30800016L), ViewControl.ToastTouchable, ViewControl.ToastTime);
                    this.RefreshNameCard();
                }
            });
        }

        /// <summary>
        /// Same flow as OnNicknameChange, for the condition message.
        /// </summary>
        private void OnConditionChange()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            // 컨디션 변경 팝업 설정
            ChangeConditionPresenter.Param param = new ChangeConditionPresenter.Param();
            param.message = UserControl.ConditionMessage;

            PresenterFactory.Open(PresenterFactory.Type.ChangeCondition, param, (IPresenter.Result result) =>
            {
                // 컨디션 변경 완료
                if (result.isOk == true)
                {
                    Toast.Active(LocaleControl.GetString(30800017L), ViewControl.ToastTouchable, ViewControl.ToastTime);
                    this.RefreshNameCard();
                }
            });
        }

        /// <summary>
        /// The sound is skipped once after OnChangeArtistList has cleared isProfileSound. Touching
        /// the profile that is already selected returns without refreshing the detail panel. The
        /// change stays local until OnCahngeProfile commits it.
        /// </summary>
        private void OnCardTouch(GameObject go)
        {
            if (this.isProfileSound)
            {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
            }
            else
            {
                this.isProfileSound = true;
            }

            // int.Parse throws if the cell name is not numeric. The parsed display position is
            // then turned into a profile code; for example, a cell named "2" whose display entry
            // has code 17 selects 17.
            int index = int.Parse(go.name);
            index = (int)(ProfileDataWrapper.GetDisplayData((short)index).Code);

            if (selectedProfileCode == index)
            {
                return;
            }

            this.selectedProfileCode = index;

            this.sceneView.SelectProfileView.RefreshProfile(this.GetSelectViewProfileParam((int)this.selectedProfileCode));
        }

        private void OnNationTouch(GameObject go)
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);

            // Unlike profile cells, the parsed name is used directly as the nation code and stored
            // as a short.
            int index = int.Parse(go.name);

            if (selectedNationCode == index)
            {
                return;
            }

            this.selectedNationCode = (short)index;

            this.sceneView.SelectProfileView.RefreshNation(this.GetSelectViewNationParam(this.selectedNationCode));
        }

        /// <summary>
        /// Switches the select view to the profile page and sets the Profile state and subtitle.
        /// OnProfileChange calls it with isSound false to avoid a second click sound.
        /// </summary>
        private void OnProfile(bool isSound = true)
        {
            if (isSound)
            {
                SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            }

            this.SetState(STATE.Profile);
            this.SetSceneTitle();
            this.sceneView.SelectProfileView.SetShowView(ProfileSelectView.View.ProfileView);
        }

        /// <summary>
        /// On first use, every nation icon is preloaded in the "Nation" group. The scroll delegate,
        /// slots, detail panel and page are set up only after that load, and the Nation state is
        /// set only then. Later calls just switch state, subtitle and page.
        /// </summary>
        private void OnNation()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            if (this.sceneView.SelectProfileView.IsNationInitialize == false)
            {
                // 처음화면 분산 로딩 문제 차단 프리로딩 & 캐싱 처리
                List<NationDataWrapper.Data> nationDataList = new List<NationDataWrapper.Data>();
                foreach (KeyValuePair<short, NationDataWrapper.Data> kv in NationDataWrapper.Map)
                {
                    NationDataWrapper.Data nationData = kv.Value;
                    nationDataList.Add(nationData);
                }
                for (int i = 0; i < nationDataList.Count; ++i)
                {
                    PreloadControl.AddDownloadPath("Nation", nationDataList[i].IconImagePath);
                }

                LoadingIndicator.Active();

                PreloadControl.PreloadTexture("Nation", () =>
                {
                    LoadingIndicator.Complete();
                    this.sceneView.SelectProfileView.SelectNationScrollView.Scroller.Delegate = this.sceneView.SelectProfileView.SelectNationScrollView;
                    this.SetNationScroll(nationDataList.Count);
                    this.sceneView.SelectProfileView.RefreshNation(this.GetSelectViewNationParam(this.selectedNationCode));
                    this.sceneView.SelectProfileView.SetShowView(ProfileSelectView.View.NationView);

                    this.SetState(STATE.Nation);
                    this.SetSceneTitle();
                });
            }
            else
            {
                this.SetState(STATE.Nation);
                this.SetSceneTitle();
                this.sceneView.SelectProfileView.SetShowView(ProfileSelectView.View.NationView);
            }
        }

        /// <summary>
        /// Commits selectedProfileCode through UserControl.ChangeProfile. On 1000 it refreshes the
        /// detail panel, whose button shows Current once UserControl.ProfileCode equals the
        /// selection, then refreshes the card and plays the select animation. Any other code only
        /// closes the loading indicator.
        /// </summary>
        private void OnCahngeProfile()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(this.selectedProfileCode);

            LoadingIndicator.Active();

            UserControl.ChangeProfile(profileData, (code) =>
            {
                LoadingIndicator.Complete();
                if (code == 1000)
                {
                    this.sceneView.SelectProfileView.RefreshProfile(this.GetSelectViewProfileParam((int)this.selectedProfileCode));
                    this.RefreshNameCard();
                    this.sceneView.SelectProfileView.PlaySelectAnim();
                }
            });
        }

        /// <summary>
        /// Nation counterpart of OnCahngeProfile, without a select animation.
        /// </summary>
        private void OnCahngeNation()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            NationDataWrapper.Data nationData = NationDataWrapper.GetData(this.selectedNationCode);

            LoadingIndicator.Active();

            UserControl.ChangeNation(nationData, (code) =>
            {
                LoadingIndicator.Complete();
                if (code == 1000)
                {
                    this.sceneView.SelectProfileView.RefreshNation(this.GetSelectViewNationParam(this.selectedNationCode));
                    this.RefreshNameCard();
                }
            });
        }

        /// <summary>
        /// The list position becomes an artist code: 0 ("ALL") gives -1, and 3 gives artist code 2.
        /// The scroll list is then re-sized to the filtered DisplayList, with card-touch sound
        /// muted for the duration.
        /// </summary>
        private void OnChangeArtistList(int code)
        {
            isProfileSound = false;
            ProfileDataWrapper.UpdateDisplayList((short)(code - 1));
            this.SetProfileScroll(ProfileDataWrapper.DisplayList.Count);
            isProfileSound = true;
        }

        /// <summary>
        /// Opens the purchase popup for the selected profile. On OK it refreshes the card and
        /// re-runs OnProfileChange, which preloads again, resets the selection to the current
        /// profile and clears the artist filter.
        /// </summary>
        private void OnBuyProfile()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            ProfileBuyPresenter.Param param = new ProfileBuyPresenter.Param();
            param.profileCode = this.selectedProfileCode;

            PresenterFactory.Open(PresenterFactory.Type.ProfileBuy, param, (IPresenter.Result result) =>
            {
                if (result.isOk == true)
                {
                    this.RefreshNameCard();
                    this.OnProfileChange();
                }
            });
        }

        /// <summary>
        /// Shows why the selected profile is locked, using its Desc3 text. No result callback is
        /// given.
        /// </summary>
        private void OnUnavailableProfile()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

            ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(this.selectedProfileCode);

            ProfileUnavailablePresenter.Param param = new ProfileUnavailablePresenter.Param();
            param.profileCode = profileData.Code;
            param.text = profileData.Desc3;

            PresenterFactory.Open(PresenterFactory.Type.ProfileUnavailable, param, null);
        }

        /// <summary>
        /// The index is a profile code, and -1 gives null. Reward-only profiles are Current if
        /// equipped, Select if purchased, and otherwise Unavailable with Desc3 as the guide. Sold
        /// profiles show their price and are Select if purchased, Unavailable if the level is too
        /// low, and otherwise Buy. Others depend only on level. For example, a sold, unpurchased
        /// profile needing level 5 at user level 8 gives Buy.
        /// </summary>
        private ProfileSelectView.ProfileParam GetSelectViewProfileParam(int index)
        {
            if (index > -1)
            {
                ProfileDataWrapper.Data profileData = ProfileDataWrapper.GetData(index);
                ProfileSelectView.ProfileParam profilParam = new ProfileSelectView.ProfileParam();

                profilParam.profilePath = profileData.IconImagePath;
                profilParam.artistName = profileData.artistData.Name;
                profilParam.version = profileData.Desc;
                profilParam.description = profileData.Desc2;
                // These default to empty, so branches that never set them leave nothing on screen.
                profilParam.price = string.Empty;
                profilParam.guide = string.Empty;

                if (profileData.IsOnlyReward)
                {
                    if (UserControl.ProfileCode == index)
                    {
                        profilParam.buttonState = ProfileSelectView.ButtonState.Current;
                    }
                    else
                    {
                        if(UserControl.IsPurchasedProfile(index))
                        {
                            profilParam.buttonState = ProfileSelectView.ButtonState.Select;
                        }
                        else
                        {
                            profilParam.guide = profileData.Desc3;
                            profilParam.buttonState = ProfileSelectView.ButtonState.Unavailable;
                        }
                    }

                    return profilParam;
                }

                if (profileData.Sell == true)
                {
                    profilParam.price = profileData.Price.ToCommaSeparatedStringI(3);
                    if(UserControl.IsPurchasedProfile(index))
                    {
                        profilParam.buttonState = ProfileSelectView.ButtonState.Select;
                    }
                    else
                    {
                        if (profileData.UserLevel > UserControl.Level)
                        {
                            profilParam.guide = profileData.Desc3;
                            profilParam.buttonState = ProfileSelectView.ButtonState.Unavailable;
                        }
                        else
                        {
                            // 가격 타입
                            switch (profileData.PaymentType)
                            {
                                // Only diamond payment types add the extra guide line; other
                                // payment types leave the guide empty.
                                case ItemCategory.PaidDiamond:
                                case ItemCategory.FreeDiamond:
                                    profilParam.guide = LocaleControl.GetString(30800009L);
                                    break;
                            }

                            profilParam.buttonState = ProfileSelectView.ButtonState.Buy;
                        }
                    }
                }
                else
                {
                    if (profileData.UserLevel > UserControl.Level)
                    {
                        profilParam.guide = profileData.Desc3;
                        profilParam.buttonState = ProfileSelectView.ButtonState.Unavailable;
                    }
                    else
                    {
                        profilParam.buttonState = ProfileSelectView.ButtonState.Select;
                    }
                }

                // The equipped profile shows Current whatever branch ran before, even Unavailable.
                if (UserControl.ProfileCode == index)
                {
                    profilParam.buttonState = ProfileSelectView.ButtonState.Current;
                }

                return profilParam;
            }

            return null;
        }

        /// <summary>
        /// The index is a nation code, and -1 gives null. Nations have no lock or price, so the
        /// button is either Current for the equipped nation or Select.
        /// </summary>
        private ProfileSelectView.NationParam GetSelectViewNationParam(int index)
        {
            if (index > -1)
            {
                NationDataWrapper.Data nationData = NationDataWrapper.GetData((short)index);
                ProfileSelectView.NationParam nationParam = new ProfileSelectView.NationParam();

                nationParam.nationPath = nationData.IconImagePath;
                nationParam.nationName = nationData.Name;

                if (UserControl.NationCode == index)
                {
                    nationParam.buttonState = ProfileSelectView.ButtonState.Current;
                }
                else
                {
                    nationParam.buttonState = ProfileSelectView.ButtonState.Select;
                }

                return nationParam;
            }

            return null;
        }

        /// <summary>
        /// Builds a one-button notice from a single locale entry in the built-in language, taking
        /// its title, message and button text. Whichever way the popup closes, the optional
        /// callback runs.
        /// </summary>
        private Popup OpenFailRequestStatisticsPopup(System.Action callback = null)
        {
            MessagePopup.Param param = new MessagePopup.Param();
            param.title = LocaleControl.GetString(6033L, LocaleControl.LanguageBuiltInType, LocaleType.Title);
            param.message = LocaleControl.GetString(6033L, LocaleControl.LanguageBuiltInType, LocaleType.Message);
            param.btnOkText = LocaleControl.GetString(6033L, LocaleControl.LanguageBuiltInType, LocaleType.Button);

            return Popup.Open("Popup_Notice_1Btn", param, (Popup pop, Popup.Result btn) =>
            {
                callback?.Invoke();
            });
        }
    }
}
