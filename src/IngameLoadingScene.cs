/*
 * Runs the loading screen between song selection and gameplay. OnOpen frees cached images, sets
 * the static IngameView feature switches for either the auto-sync mode or a normal game, and
 * enters a waiting state. Once the view's intro finishes, or 5 seconds pass, it starts the
 * stage-start network call and a cancellable coroutine. That coroutine runs an ordered list of
 * loading steps, and each step fills part of the shared static Datas object: merged atlas
 * textures, sprite lists, sound effects, music, the parsed sequence and notes, and the score and
 * fever tables. Progress is kept as a begin/next range plus a sub-task fraction, which a state
 * task pushes to the view. When every step has finished and the network reply has arrived, the
 * scene fades to black and opens the ingame scene.
 */
using Mina;
using Mina.Wrapper;
using Ext;
using Ext.Async;
using Ext.String;
using Ext.Collection.AntiGC;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using SEQ;
using SEQ.Native;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Quaretra {

public partial class IngameLoadingScene : Scene {
    /// <summary>
    /// Static, so the results outlive this scene instance. Later loading steps read what earlier
    /// ones stored here: the sequencer uses LoadedContext, and note capacity uses
    /// LoadedContext.Info.
    /// </summary>
    public static IngameLoadingDatas Datas = new IngameLoadingDatas();

    #region Fields

    /// <summary>
    /// Assigned in OnOpen by casting SceneViewComponent. Every state method uses it, so OnOpen must
    /// run first.
    /// </summary>
    private IngameLoadingView sceneView;
    /// <summary>
    /// Start of the current step's progress range. SetupProgress sets it to whatever Progress
    /// showed at that moment.
    /// </summary>
    private float progressBegin;
    /// <summary>
    /// End of the current step's progress range. It is the value the bar reaches when
    /// progressSubTask is 1.
    /// </summary>
    private float progressNext;
    /// <summary>
    /// Fraction of the current step completed. UpdateSubProgress clamps it to 0..1.
    /// </summary>
    private float progressSubTask;
    /// <summary>
    /// Set true at once outside Game mode. In Game mode only the StageStart callback sets it, and
    /// only for result 1000. OnLoading_N_FinalCleanup waits on it before the scene can move on.
    /// </summary>
    private bool isNetworkDone;

    //로딩 시 텍스쳐 시작 인덱스
    int cardTextureStart = 0;
    /// <summary>
    /// Index in loadTextureList where grade textures begin. It is recorded by the request step and
    /// read by the bind step to classify each entry.
    /// </summary>
    int gradeTextureStart = 0;
    /// <summary>
    /// Index where sign textures begin. Every entry from here up to, but not including, the last
    /// one (the background) is treated as a sign.
    /// </summary>
    int signTextureStart = 0;

    //유니티 자체적으로 로딩 되는 시간은 어찌할 방법이 없으므로 idle 딜레이 처리. 
    private float waitTimer;

    #endregion

    #region Properties

    /// <summary>
    /// Linear interpolation between the range ends. Example: begin 0.2, next 0.35, subtask 0.5
    /// gives 0.2 + 0.5 * 0.15 = 0.275.
    /// </summary>
    private float Progress {
      get { return progressBegin + progressSubTask * (progressNext - progressBegin); }
    }

    #endregion

    #region Methods

    protected override void OnOpen () {
        this.sceneView = (IngameLoadingView)this.SceneViewComponent;

        SleepTimeoutWrapper.SetNeverSleep();

        //여기서 이미지 확실하게 메모리에 내리기.
        WWWFile.RemoveUnusedRamCacheAll();

        // Forces a full collection right after the image RAM cache is cleared, so the released
        // memory is reclaimed before new textures load.
        System.GC.Collect();
        BgmPlayer.StopAll();

        // AutoSync selects the fixed auto-sync song and turns off HUD, card data, bonuses, score,
        // mission and rave features. It keeps judgement and note display on and marks the run as
        // invincible and custom.
        if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
            // 싱크 게임
            GameControl.SelectedMusicCode = GameControl.AutoSyncMusic;

            IngameView.EnableHud = false;
            IngameView.EnableMiss = true;
            IngameView.EnableJudgement = true;
            IngameView.EnableCoolbomb = true;
            IngameView.EnableCoolbombLong = true;
            IngameView.EnableNoteGuide = true;
            IngameView.EnableCardData = false;
            IngameView.EnableCardBonus = false;
            IngameView.EnableCardAction = true;
            IngameView.EnableCardChange = false;
            IngameView.EnableTopScore = false;
            IngameView.EnableMission = false;
            IngameView.EnableRaveAndGauge = false;
            IngameView.EnableRaveFx = false;
            IngameView.EnableRaveParticle = false;
            IngameView.EnableThemeBonus = false;
            IngameView.EnableAnalytics = true;
            IngameView.EnableNetwork = true;

            // IsTutorialPlay is not assigned in this branch, so SetStateWaiting reads whatever
            // value it already held.
            IngameView.IsSyncMode = true;
            IngameView.IsInvincible = true;
            IngameView.IsCustomMode = true;
            IngameView.IsLogin = LoginControl.IsLogined;
        }
        else {
            // 일반 게임
            IngameView.EnableHud = true;
            IngameView.EnableMiss = true;
            IngameView.EnableJudgement = true;
            IngameView.EnableCoolbomb = true;
            IngameView.EnableCoolbombLong = true;
            IngameView.EnableNoteGuide = true;
            IngameView.EnableCardData = true;
            IngameView.EnableCardBonus = true;
            IngameView.EnableCardAction = true;
            IngameView.EnableCardChange = true;
            IngameView.EnableTopScore = true;
            IngameView.EnableMission = true;
            IngameView.EnableRaveAndGauge = true;
            IngameView.EnableRaveFx = true;
            IngameView.EnableRaveParticle = true;
            IngameView.EnableThemeBonus = true;
            IngameView.EnableAnalytics = true;
            IngameView.EnableNetwork = true;

            IngameView.IsSyncMode = false;
            // Both flags follow tutorial completion: while the tutorial is unfinished the run is
            // invincible and counts as a tutorial play.
            IngameView.IsInvincible = !TutorialControl.IsCompleted;
            IngameView.IsTutorialPlay = !TutorialControl.IsCompleted;
            IngameView.IsCustomMode = false;
            IngameView.IsLogin = LoginControl.IsLogined;
        }
        
        // Called last because SetStateWaiting reads the IngameView flags set above.
        SetStateWaiting();
    }

    protected override void OnClose () {
        // Turns SceneControl.IsUpdateGC on as this scene closes.
        SceneControl.IsUpdateGC = true;
    }

    /// <summary>
    /// Shows the layout for the play mode, sends the results packet, then registers a polled task.
    /// That task moves to loading once the view hierarchy is done or 5 seconds have passed.
    /// </summary>
    private void SetStateWaiting () {
        this.SetState(StateType.Waiting);

        // Game mode fills the general layout from the selected music's album art, names,
        // difficulty index and background. Modes other than Game and AutoSync show no layout here.
        if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.Game ) {
            MusicDataWrapper.Data musicData = GameControl.SelectedMusic;

            IngameLoadingView.Param param = new IngameLoadingView.Param();
            param.albumPath = musicData.Album.ImageLargePath;
            param.albumName = musicData.Album.Name;
            param.musicName = musicData.MusicName;
            param.difficultIndex = (int)GameControl.SelectedDifficult;
            param.backgroundPath = musicData.BackgroundImagePath;
            param.loadingText = "Now Loading...";

            sceneView.ShowGeneralLayout(param);
        }
        else if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
            String loadingText = String.Empty;

            // The locale text id is chosen by IsTutorialPlay.
            if ( IngameView.IsTutorialPlay ) { // in tutorial play
                loadingText = LocaleControl.GetString( 20102040L );
            }
            else { // in after tutorial play
                loadingText = LocaleControl.GetString( 20102041L );
            }

            sceneView.ShowSyncLayout( loadingText );
        }
        
    
        //비동기 로딩 팝업이 뜰때까지 시간을 벌기 위해 우선 패킷부터 보낸다.
        GameControl.OpenResults();

        // Reference time for the 5-second timeout checked in the task below.
        this.waitTimer = UnityEngine.Time.time;

        //singlemode일 경우에만 팝업 호출
        //단, 5초 후에 timeout 처리한다. 
        this.AddStateTask(() => {
            // Example: if the hierarchy is still not done after 3.2 s, the task keeps waiting; at
            // 5.01 s the timeout sets isOK.
            bool isOK = false;
            if(sceneView.IsDoneHierarchy == true) {
                isOK = true;//로딩 애니 끝났으면 화면 전환
            }
            else {
                if(5.0f < (UnityEngine.Time.time - this.waitTimer)) {
                    isOK = true;//못불러오면 5초뒤에 그냥 진행
                }
            }

            // Outside Game mode the task proceeds on its first run, whatever the timer or
            // hierarchy state.
            if(isOK == true || GameControl.PlayMode != GameControl.PLAYMODE_TYPE.Game) {
                Fade.Close();
                LoadingIndicator.Complete();

                this.SetStateLoadingAndNetwork();//원래 단계인 error 처리 가능 로딩 시작.
            }
        });
    }

    /// <summary>
    /// Starts the network request and the loading coroutine side by side. It also registers the
    /// task that feeds Progress to the view.
    /// </summary>
    private void SetStateLoadingAndNetwork () {
        this.SetState(StateType.LoadingAndNetwork);

        // Loading
        this.ClearProgress();
        // ClearProgress runs before the view starts its bar, so the bar begins at 0.
        this.sceneView.StartProgress();

        // Network
        if ( GameControl.PlayMode != GameControl.PLAYMODE_TYPE.Game ) {
            // Only Game mode contacts the server. Every other mode treats the network part as
            // already finished.
            this.isNetworkDone = true;
        }
        else {

            this.isNetworkDone = false;
            // Any result other than 1000 is handed to ApiExceptControl.Except and leaves
            // isNetworkDone false. The final loading step then keeps waiting until the scene
            // changes and the signal cancels.
            GameControl.StageStart(result => {
                if (result != 1000) {
                    ApiExceptControl.Except(0, null);
                    return;
                }
                isNetworkDone = true;
            }, GameControl.PlayMode == GameControl.PLAYMODE_TYPE.Game && TutorialControl.IsCompleted);
        }

        // The signal counts as cancelled as soon as the current scene is no longer IngameLoading.
        // Every loading step checks it after each yield.
        var signal = new CancellableSignal(
           () => ( SceneControl.SceneId != SceneControl.SCENE_TYPE.IngameLoading ),
           executeIfHolding:1
        );
        // The coroutine is driven by CoroutineTaskManager rather than by this scene's state tasks.
        CoroutineTaskManager.AddTask( OnLoading( signal ) );

        // Update Progress View
        this.AddStateTask(() => this.sceneView.UpdateProgress(this.Progress));

    }

    /// <summary>
    /// Resets the range so the first SetupProgress starts from 0.
    /// </summary>
    private void ClearProgress () {
      this.progressBegin = 0.0f;
      this.progressNext = 0.0f;
      this.progressSubTask = 0.0f;
    }

    private void SetupProgress ( float progressNext ) {
      // The new range starts from the interpolated value currently shown. Example: begin 0.2, next
      // 0.35, sub 1 gives Progress 0.35; SetupProgress(0.37) then sets begin 0.35, next 0.37, sub
      // 0.
      this.progressBegin = this.Progress;
      this.progressNext = progressNext;
      this.progressSubTask = 0.0f;
    }

    private void UpdateSubProgress ( float subProgress ) {
      // Clamping lets callers pass ratios above 1, such as elapsed time over a duration, without
      // overshooting the range end.
      this.progressSubTask = UnityEngine.Mathf.Clamp01(subProgress);
    }

    private IEnumerator OnLoading ( CancellableSignal signal ) {
        // One WaitForEndOfFrame instance is created here and reused by every step for its yields.
        var wfef = new UnityEngine.WaitForEndOfFrame( );

        if ( CancellableSignal.IsCanceled( signal ) ) yield break;

        // Holds the whole load while the network client reports a pause. The cancel check still
        // runs every frame.
        while (true == Network.Client.instance.isPaused) {
            yield return 0;
            if ( CancellableSignal.IsCanceled( signal ) ) yield break;
        }


        // time_start and delayManual feed CalculateATS and the final cleanup wait. atsValue starts
        // at 0.025 and serves as the first step's previous value.
        float time_start = UnityEngine.Time.time;
        float delayManual = 4.0f;
        float atsValue = 0.025f;

            MusicDataWrapper.Data music = GameControl.SelectedMusic;
        Album album = InventoryControl.GetAlbum( music.AlbumCode );

        // Texture
        List<WWWFile.Result> loadTextureList = new List<WWWFile.Result>( 32 );

        {
            // Queue of steps. Each step pairs a progressEnd target with a factory that creates its
            // enumerator only when the step is dequeued. Steps run strictly in insertion order, so
            // each one can rely on Datas fields and index fields filled by the steps before it.
            var sd = new LinkedList<LoadingData>( );
            sd.AddLast(new LoadingData(0.0250f,() => OnLoading_0_Texture_Request(wfef, signal, music, album, loadTextureList)));
            sd.AddLast(new LoadingData(0.2000f,() => OnLoading_1_LoadScene(wfef, signal)));
            sd.AddLast(new LoadingData(0.3500f,() => OnLoading_2_Texture_WaitAndBind(wfef, signal, loadTextureList)));
            sd.AddLast(new LoadingData(0.3700f,() => OnLoading_ArtistTexture(wfef, signal, album)));
            sd.AddLast(new LoadingData(0.3750f,() => OnLoading_3_CardTexture_RandomSorting(wfef, signal, album)));
            sd.AddLast(new LoadingData(0.6000f,() => OnLoading_5_SoundFx(wfef, signal )));
            sd.AddLast(new LoadingData(0.7000f,() => OnLoading_6_Bgm(wfef, signal, music)));
            sd.AddLast(new LoadingData(0.7250f,() => OnLoading_7_SeqContext(signal, music)));
            sd.AddLast(new LoadingData(0.7500f,() => OnLoading_8_SeqSequencer(signal)));
            sd.AddLast(new LoadingData(0.7600f,() => OnLoading_9_NoteCapacity(signal)));
            sd.AddLast(new LoadingData(0.7750f,() => OnLoading_10_PlayNotes(wfef, signal)));
            // The special-note step is queued only outside AutoSync, and its progressEnd of 0 is
            // passed to CalculateATS as its target.
            if ( GameControl.PlayMode != GameControl.PLAYMODE_TYPE.AutoSync )
            {
                sd.AddLast(new LoadingData(0.0000f,() => OnLoading_10_2_SpecialNotes(signal)));
            }
            sd.AddLast(new LoadingData(0.7900f,() => OnLoading_11_LongNotes(wfef, signal)));
            sd.AddLast(new LoadingData(0.8000f,() => OnLoading_12_IngameData(wfef, signal, album)));
			// Queued in every mode. The step itself does work only in AutoSync mode.
			sd.AddLast(new LoadingData(0.9000f,() => OnLoading_13_AutoSyncObject(wfef, signal)));
            sd.AddLast(new LoadingData(0.9500f,() => OnLoading_N_FinalCleanup(wfef, signal, time_start, delayManual)));

            IEnumerator enumerator = null;
            // For each step: dequeue it, compute its progress end, set up the range, then drive
            // its enumerator. Each value the step yields is forwarded outward, so the step's frame
            // waits become waits of this coroutine.
            while ( 0 < sd.Count )
            {
                var d = sd.First.Value;
                sd.RemoveFirst( );

                float prog_target = d.progressEnd;
                float prog_prev = atsValue;
                // The last step, final cleanup, always uses 0.95 as its previous value instead of
                // the running atsValue.
                if (0 == sd.Count) prog_prev = 0.95f;
                // The result becomes this step's range end and also the previous value for the
                // next step.
                atsValue = MathHelper.CalculateATS(
                    time_start, delayManual,
                    prog_target, prog_prev);

                SetupProgress( atsValue );

                // The factory is invoked only now, so arguments such as the texture list reflect
                // what earlier steps did to them.
                enumerator = d.func.Invoke( );
                while ( enumerator.MoveNext( ) )
                {
                    yield return enumerator.Current;

                    // Checked after every forwarded yield, so a scene change stops loading in the
                    // middle of a step.
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;

                    while (true == Network.Client.instance.isPaused) {
                        yield return 0;
                        if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                    }
                }

                if ( CancellableSignal.IsCanceled( signal ) ) yield break;

                while (true == Network.Client.instance.isPaused) {
                    yield return 0;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                }
            }
        }
        SetupProgress( 0.95f );
        while ( false == isNetworkDone )
        {
            yield return 0;

            if ( CancellableSignal.IsCanceled( signal ) ) yield break;

            float target = 0.99f;
            float prev = atsValue;
            atsValue = MathHelper.CalculateATS(
                time_start, delayManual,
                target, atsValue);

            SetupProgress( atsValue );

            do {
                yield return 0;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }
        // The range ends at 1.0; one more frame lets the view update before the state changes.
        SetupProgress( 1.0f );
        yield return 0;

        if ( CancellableSignal.IsCanceled( signal ) ) yield break;

        // Reached only if no cancel check fired during the whole loading sequence.
        this.SetStateGoToIngame();
    }

    // load: 모든 텍스쳐 로드 요청
    private IEnumerator OnLoading_0_Texture_Request ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, MusicDataWrapper.Data music, Album album, List<WWWFile.Result> loadTextureList ) {

        // Stores the mission goal value for the selected music and difficulty before any texture
        // requests start.
        Datas.LoadedMissionValue = GameControl.GetGoalsValue( music, GameControl.SelectedDifficult );
        // Album Atlas Texture
        // 1~4
        WWWFile.DownloadPath ipath = null;
        // Artist textures come first, one per album member, at indices 0 to MemberCount-1. These
        // become the "a" sprites. Each request allows up to 16 retries and is followed by a frame
        // wait.
        for ( int i = 0; i < album.Data.MemberCount; ++i ) {
            ArtistDataWrapper.Data artistData = album.Artists[i];
            ipath = artistData.IngameArtistPath;
            loadTextureList.Add( 
                WWWFile.LoadFrom_File_or_Location(
                    ipath.Type(),
                    ipath.FilePath(),
                    ipath.Version(),
                    ipath.Locations(),
                    maxRetryCount: 16
                )
            );

            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }
        // Card Atlas Texture
        // 5~8
        cardTextureStart = loadTextureList.Count;
        // Card textures start at cardTextureStart. AutoSync requests one per AutoSyncCards entry
        // without frame waits; a normal game requests one per album member. Example with 4
        // members: artists 0-3, cards 4-7, grades 8-11, signs 12-15, background 16. If
        // AutoSyncCards has a different length, the later start indices shift accordingly.
        if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
            for ( int i = 0; i < GameControl.AutoSyncCards.Length; ++i ) {
                short cardCode = GameControl.AutoSyncCards[i];
                CardDataWrapper.Data data = CardDataWrapper.GetData( cardCode );
                ipath = data != null ? data.SmallImagePath : null;
                loadTextureList.Add(
                    WWWFile.LoadFrom_File_or_Location(
                        ipath.Type(),
                        ipath.FilePath(),
                        ipath.Version(),
                        ipath.Locations(),
                        maxRetryCount: 16
                    )
                );
            }
        }
        else {
            for ( int i = 0; i < album.Data.MemberCount; ++i ) {
                Card card = album.Cards[i];
                // An empty card slot falls back to that artist's empty image, so every slot still
                // produces an entry.
                ipath = card != null ? card.Data.SmallImagePath : album.Artists[i].EmptyImagePath;
                loadTextureList.Add(
                    WWWFile.LoadFrom_File_or_Location(
                        ipath.Type(),
                        ipath.FilePath(),
                        ipath.Version(),
                        ipath.Locations(),
                        maxRetryCount: 16
                    )
                );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }
        // Grade Atlas Texture
        // 9~12
        gradeTextureStart = loadTextureList.Count;
        // In AutoSync each card's grade image is its theme's grade C image; a normal game uses the
        // owned card's actual grade.
        if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
            for ( int i = 0; i < GameControl.AutoSyncCards.Length; ++i ) {
                short cardCode = GameControl.AutoSyncCards[i];
                CardDataWrapper.Data data = CardDataWrapper.GetData( cardCode );
                ipath = data != null ? data.ThemeTypeSmallData.GetImagePath( CardGrade.C ) : null;
                loadTextureList.Add(
                    WWWFile.LoadFrom_File_or_Location(
                        ipath.Type(),
                        ipath.FilePath(),
                        ipath.Version(),
                        ipath.Locations(),
                        maxRetryCount: 16
                    )
                );
            }
        }
        else {
            for ( int i = 0; i < album.Data.MemberCount; ++i ) {
                Card card = album.Cards[i];
                ipath = card != null ? card.Data.ThemeTypeSmallData.GetImagePath( card.Grade ) : null;
                loadTextureList.Add(
                    WWWFile.LoadFrom_File_or_Location(
                        ipath.Type(),
                        ipath.FilePath(),
                        ipath.Version(),
                        ipath.Locations(),
                        maxRetryCount: 16
                    )
                );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }
        // Sign Atlas Texture
        // 13~16
        signTextureStart = loadTextureList.Count;
        // Sign textures always come from album.Cards, in AutoSync mode as well.
        for ( int i = 0; i < album.Data.MemberCount; ++i ) {
            Card card = album.Cards[i];
            ipath = card != null ? card.Data.ArtistData.SignImageSmallPath : null;
            loadTextureList.Add(
                WWWFile.LoadFrom_File_or_Location(
                    ipath.Type(),
                    ipath.FilePath(),
                    ipath.Version(),
                    ipath.Locations(),
                    maxRetryCount: 16
                )
            );

            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }
        // Album Atlas Texture (Album Background)
        {
            // The background is always added last, because the bind step treats the final list
            // index as the background. AutoSync loads the AUTO_SYNC extra resource by location
            // only. Both branches allow no retries.
            if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
                ExtraResourceDataWrapper.Data data = ExtraResourceDataWrapper.GetData(ExtraResourceCodes.AUTO_SYNC);
                ipath = data != null ? data.DownloadPath : null;
                loadTextureList.Add( 
                    WWWFile.LoadFrom_Location(
                        ipath.Type(),
                        ipath.Locations(),
                        maxRetryCount: 0
                    )
                );
            }
            else {
                ipath = music.BackgroundImagePath;
                loadTextureList.Add( 
                    WWWFile.LoadFrom_File_or_Location(
                        ipath.Type(), 
                        ipath.FilePath(), 
                        ipath.Version(), 
                        ipath.Locations(),
                        maxRetryCount: 0
                    )
                );
            }
        }
    }

    // load: Async Wait Scene (OnLoading_0_Texture_Request과 병렬)
    private IEnumerator OnLoading_1_LoadScene ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal )
    {
        // Loaded additively while the texture downloads from step 0 continue in the background.
        // Step 2 needs this scene's atlas, so this step must finish first.
        var asyncOper = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( "IngameLoadingAsyncResources", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        do {
            yield return wfef;
            if ( CancellableSignal.IsCanceled( signal ) ) yield break;
        }
        // Waits until the load reports done and the network is not paused.
        while ( Network.Client.instance.isPaused == true || 
                 false == asyncOper.isDone);

        // Looks up the loaded object by name and stores its resource component for the atlas and
        // sprite steps.
        Datas.LoadedIngameResources = UnityEngine.GameObject.Find( "IngameLoadingAsyncResources" ).GetComponent<IngameLoadingAsyncResources>( );
    }

    // bind: 텍스쳐 영역별 atlas에 집어넣기
    private IEnumerator OnLoading_2_Texture_WaitAndBind ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, List<WWWFile.Result> loadTextureList ) {


        // Recounted on every pass: it counts entries already handled (null) plus entries handled
        // during this pass.
        int curLoadCount = 0;

        // update atlas
        UIAtlas atlas = Datas.LoadedIngameResources.IngameAtlas4;
        // The atlas pixels are copied into a managed array once, patched for each texture, and
        // written back to the texture a single time at the end.
        UnityEngine.Texture2D cardAtlasTexture = atlas.texture as UnityEngine.Texture2D;
        var atlasPixels = cardAtlasTexture.GetPixels32();
        int atlasWidth = cardAtlasTexture.width;
        int atlasHeight = cardAtlasTexture.height;
        int x = 0;
        int y = 0;

        // Pixel size of each region copied into the atlas: artist, card, grade and sign.
        int artistW = 476;
        int artistH = 155;

        int cardW = 85;
        int cardH = 120;

        int gradeW = 120;
        int gradeH = 160;

        int signW = 44;
        int signH = 37;


        // Each pass scans the whole list. A finished download is copied, closed and set to null,
        // and null entries count as done on later passes. Unfinished entries are skipped until a
        // later pass. The loop ends when every entry is null.
        do {
            curLoadCount = 0;

        for ( int i = 0; i < loadTextureList.Count; ++i ) {
            WWWFile.Result ret = loadTextureList[i];
            if ( ret == null ) {
                curLoadCount++;
            }
            else if ( ret.Value.IsDone == false ) {
            }
            else {

                // A failed download is closed and counted without copying, so its atlas region
                // keeps its previous pixels.
                if(true == ret.Value.IsSucceed) {
                    var texture = ret.Value.Texture;

                    // Ranges are tested from the highest start down: background, then sign, grade,
                    // card, and finally artist. Example with 4 members: i=13 becomes sign sprite
                    // "s01" (13 - 12).
                    if(i == loadTextureList.Count - 1) {
                        //backgorund Texture
                        Datas.LoadedBG = texture;
                    }
                    else if(signTextureStart <= i) {
                        // The sprite name is a prefix letter plus the two-digit offset within the
                        // kind. The sprite steps later look up the same names.
                        string atlasName = "s" + String.Format("{0:D2}", i - signTextureStart);
                        UIAtlas.Sprite atlassprite = atlas.GetSprite(atlasName);
                      
                        var rect = atlassprite.outer;
                        x = UnityEngine.Mathf.RoundToInt(rect.xMin);
                        // GetPixels32 rows run from the bottom, so the region's bottom row is
                        // atlasHeight minus the sprite's yMax.
                        y = atlasHeight - UnityEngine.Mathf.RoundToInt(rect.yMax);
                        var pixel = (UnityEngine.Color32[])(texture.GetPixels32( 0 ));

                        ImageMerger.SetPixels32_src32(
                            dstPixel: atlasPixels, dstWidth: atlasWidth, targetX: x, targetY: y, targetW: signW, targetH: signH,
                            srcPixel: pixel, offsetX: 0, offsetY: 0, srcWidth: texture.width
                        );
                    }
                    else if ( gradeTextureStart <= i ) {
                        string atlasName = "g" + String.Format("{0:D2}", i - gradeTextureStart );
                        UIAtlas.Sprite atlassprite = atlas.GetSprite( atlasName );
                      
                        var rect = atlassprite.outer;
                        x = UnityEngine.Mathf.RoundToInt(rect.xMin);
                        y = atlasHeight - UnityEngine.Mathf.RoundToInt(rect.yMax);
                        var pixel = (UnityEngine.Color32[])(texture.GetPixels32( 0 ));

                        ImageMerger.SetPixels32_src32(
                            dstPixel: atlasPixels, dstWidth: atlasWidth, targetX: x, targetY: y, targetW: gradeW, targetH: gradeH,
                            srcPixel: pixel, offsetX: 0, offsetY: 0, srcWidth: texture.width
                        );
                    }
                    else if ( cardTextureStart <= i ) {
                        string atlasName = "c" + String.Format("{0:D2}", i - cardTextureStart );
                        UIAtlas.Sprite atlassprite = atlas.GetSprite( atlasName );
                      
                        var rect = atlassprite.outer;
                        x = UnityEngine.Mathf.RoundToInt(rect.xMin);
                        y = atlasHeight - UnityEngine.Mathf.RoundToInt(rect.yMax);
                        var pixel = (UnityEngine.Color32[])(texture.GetPixels32( 0 ));

                        ImageMerger.SetPixels32_src32(
                            dstPixel: atlasPixels, dstWidth: atlasWidth, targetX: x, targetY: y, targetW: cardW, targetH: cardH,
                            srcPixel: pixel, offsetX: 0, offsetY: 0, srcWidth: texture.width
                        );
                    }
                    else {
                        // Artist textures start at index 0, so their own index is the sprite
                        // offset.
                        string atlasName = "a" + String.Format("{0:D2}", i );
                        UIAtlas.Sprite atlassprite = atlas.GetSprite( atlasName );
                      
                        var rect = atlassprite.outer;
                        x = UnityEngine.Mathf.RoundToInt(rect.xMin);
                        y = atlasHeight - UnityEngine.Mathf.RoundToInt(rect.yMax);
                        var pixel = (UnityEngine.Color32[])(texture.GetPixels32( 0 ));

                        ImageMerger.SetPixels32_src32(
                            dstPixel: atlasPixels, dstWidth: atlasWidth, targetX: x, targetY: y, targetW: artistW, targetH: artistH,
                            srcPixel: pixel, offsetX: 0, offsetY: 0, srcWidth: texture.width
                        );
                    }
                }

                loadTextureList[i].Close( );
                loadTextureList[i] = null;
                curLoadCount++;
                // Example: with 17 entries and 5 handled, the sub-progress is 5/17 ≈ 0.29.
                this.UpdateSubProgress( (float)curLoadCount / (float)loadTextureList.Count );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }

        }

        this.UpdateSubProgress( (float)curLoadCount / (float)loadTextureList.Count);

        do {
            yield return wfef;
            if ( CancellableSignal.IsCanceled( signal ) ) yield break;
        } while ( Network.Client.instance.isPaused == true );

        } while ( curLoadCount != loadTextureList.Count );

        // 최종 set
        cardAtlasTexture.SetPixels32(atlasPixels);
        // Apply uploads the patched pixels once, after every region has been written.
        cardAtlasTexture.Apply();

        loadTextureList.Clear( );

        // The texture list entries are already closed and cleared, so unused assets can be
        // released here.
        UnityExtension.UnloadUnusedAndGC();
    }

    /// <summary>
    /// Collects the "a00", "a01", … atlas sprites, one per album artist. These match the regions
    /// filled in the bind step.
    /// </summary>
    private IEnumerator OnLoading_ArtistTexture ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, Album album ) {
        // card texture loaded
        int count = album.Artists.Count;
        Datas.LoadedArtistAtlasSprites.Clear();
        StringBuilder sbCard = new StringBuilder( 16 );
        sbCard.Append( 'a' );
        for ( int i = 0; i < count; ++i ) {
            sbCard.Length = 1;
            sbCard.Append( i.ToString( "D2" ) );
            string cardSprName = sbCard.ToString( );
            var spr = Datas.LoadedIngameResources.IngameAtlas4.GetSprite( cardSprName );
            Datas.LoadedArtistAtlasSprites.Add( spr );
            // Reports i/count before the frame wait, so the last artist reports (count-1)/count
            // rather than 1.
            this.UpdateSubProgress( (float)i / (float)count );

            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }
    }

    // load: 카드 정보 생성
    private IEnumerator OnLoading_3_CardTexture_RandomSorting ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, Album album ) {
        int cardCount;

        // themebonus code, level
        Datas.LoadedRaveBonus = album.ThemeLevel;

        // card data
        Datas.LoadedCardList.Clear( );
        // One entry per album slot. Every list built below uses the same slot index.
        cardCount = album.Data.MemberCount;
        for ( int i = 0; i < cardCount; ++i ) {
            Card c = album.Cards[i];
            if ( c != null ) {
                IngameView.IngameCard id = new IngameView.IngameCard( );
                id.Grade = (int)c.Grade;
                id.Level = c.Level;
                id.Score = c.Score;
                id.Energy = c.Energy;
                id.IsPrism = c.IsPrism;
                id.IsSign = c.IsSign;
                // True only when the album has theme data and the card's theme code equals it.
                id.IsRaveBonusEffect = album.ThemeData != null ? ( album.ThemeData.Code == c.Data.ThemeData.Code ? true : false ) : false;
              
                Datas.LoadedCardList.Add( id );
            }
            else {
                // A null entry keeps later slots at their own index.
                Datas.LoadedCardList.Add( null );
            }
        }

        // card random index list
        Datas.LoadedCardRandomList.Clear( );
        // Holds the slot indices 0..cardCount-1. List.Sort reorders them with a comparer that
        // returns a random -1, 0 or 1.
        for ( int i = 0; i < cardCount; ++i ) {
            Datas.LoadedCardRandomList.Add( i );
        }
        Datas.LoadedCardRandomList.Sort( ( l, r ) => UnityEngine.Random.Range( -1, 2 ) );

        // card atlas sprite
        {
            // Card, grade and sign sprites are collected by the same "c", "g" and "s" names that
            // the bind step wrote to.
            StringBuilder sbCard = new StringBuilder( 16 );
            sbCard.Append( 'c' );
            Datas.LoadedCardAtlasSprites.Clear( );
            for ( int i = 0; i < cardCount; ++i ) {
                sbCard.Length = 1;
                sbCard.Append( i.ToString( "D2" ) );
                string cardSprName = sbCard.ToString( );
                var spr = Datas.LoadedIngameResources.IngameAtlas4.GetSprite( cardSprName );
                Datas.LoadedCardAtlasSprites.Add( spr );
                this.UpdateSubProgress( (float)i / (float)cardCount );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }

        //tier atlas sprite
        {
            StringBuilder sbCard = new StringBuilder( 16 );
            sbCard.Append( 'g' );
            Datas.LoadedTierAtlasSprites.Clear( );
            for ( int i = 0; i < cardCount; ++i ) {
                sbCard.Length = 1;
                sbCard.Append( i.ToString( "D2" ) );
                string cardSprName = sbCard.ToString( );
                var spr = Datas.LoadedIngameResources.IngameAtlas4.GetSprite( cardSprName );
                Datas.LoadedTierAtlasSprites.Add( spr );
                this.UpdateSubProgress( (float)i / (float)cardCount );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }

        // sign atlas sprite
        {
            StringBuilder sbCard = new StringBuilder( 16 );
            sbCard.Append( 's' );
            Datas.LoadedSignAtlasSprites.Clear( );
            for ( int i = 0; i < cardCount; ++i ) {
                sbCard.Length = 1;
                sbCard.Append( i.ToString( "D2" ) );
                string cardSprName = sbCard.ToString( );
                var spr = Datas.LoadedIngameResources.IngameAtlas4.GetSprite( cardSprName );
                Datas.LoadedSignAtlasSprites.Add( spr );
                this.UpdateSubProgress( (float)i / (float)cardCount );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }
    }

    // load: 인게임 이펙트 / 타격음
    private void OnLoading_5_SoundFx_Func ( String soundId )
    {

        // Opens one built-in sound effect from the sound folder, plays it with the given
        // parameters and keeps it in LoadedIngameSfxs.
        MiniAudio ma = MiniAudio.OpenOneshot( MakeFileUri.Rebuild(AssetPathControl.PATH_FOLDER_BUILTIN_SOUNDFX + soundId ), false );
        ma.Play( 0.0f, 0.5f, 0.0f, false );
        Datas.LoadedIngameSfxs.Add( ma );
    }
    private IEnumerator OnLoading_5_SoundFx ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, params object[] param ) {

        // A new array is created on every load. The sounds are added in the order listed below,
        // each followed by a frame wait.
        Datas.LoadedIngameSfxs = new FastArray<MiniAudio>( 11 );

        Action[] funcs = {
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_RAVE_1_INGAME ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_RAVE_2_INGAME ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_RAVE_3_INGAME ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_RAVE_4_INGAME ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_MISS_INGAME ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_PAUSE ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_RESUME_BEEP ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_BUTTON_NORMAL ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_BUTTON_CANCEL ),
            () => OnLoading_5_SoundFx_Func( AssetPathControl.SOUND_GAMEOVER_INGAME ),
        };
        for ( int i = 0; i < funcs.Length; ++i ) {
            funcs[ i ]( );
            this.UpdateSubProgress( (float)( i + 1 ) / (float)funcs.Length );

            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }
    }

    // load: 인게임 BGM(음원)
    private IEnumerator OnLoading_6_Bgm ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, MusicDataWrapper.Data music ) {

        // AutoSync plays the bundled sync audio from streaming assets; other modes use the
        // installed download of the selected music.
        string audioUri;
        if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
            audioUri =  MakeFileUri.Rebuild(string.Format( "{0}/sync/sync.a.bytes", UnityEngine.Application.streamingAssetsPath ));
        }
        else {
            audioUri = WWWFile.DownloadPath.GetFileInstalledUri(music.SoundDownloadPath);
        }

        bool isAudioLoadCompleted = false;
        Exception audioLoadingException = null;
        // Opening the audio runs on a worker thread, so this coroutine keeps yielding frames. Any
        // exception is captured there and logged on the main thread afterwards.
        var audioLoadingThread = new Thread( delegate( ) {
            try {
                Datas.LoadedAudio = Mina.MiniAudio.OpenOneshot( audioUri, false );
            }
            catch ( Exception e ) {
                audioLoadingException = e;
            }

            isAudioLoadCompleted = true;
        } );
        audioLoadingThread.Start( );

        // dummy loading
        float dummyAudioLoadingStartTime = UnityEngine.Time.time;
        const float dummyAudioLoadingTime = 3.0f;

        while ( false == isAudioLoadCompleted ) {
            this.UpdateSubProgress( UnityEngine.Mathf.Clamp01(( UnityEngine.Time.time - dummyAudioLoadingStartTime ) / dummyAudioLoadingTime) );
            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }

        if ( null != audioLoadingException ) {
            UnityEngine.Debug.LogError( audioLoadingException );
        }
    }

    // load: 인게임 악보(컨텍스트)
    private IEnumerator OnLoading_7_SeqContext ( CancellableSignal signal, MusicDataWrapper.Data music ) {
        
        // Errors are only logged. Later steps then work with whatever LoadedContext holds.
        try {
            Datas.LoadedContext = new SeqContext( );
            string uri;
            if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {
                uri = MakeFileUri.Rebuild(string.Format( "{0}/sync/sync.seq", UnityEngine.Application.streamingAssetsPath ));
            }
            else {
                // Uses the installed sequence file for the selected difficulty.
                uri = WWWFile.DownloadPath.GetFileInstalledUri(music.SeqDownloadPath(GameControl.SelectedDifficult));
            }
            Datas.LoadedContext.OpenFromUri( uri );
        }
        catch ( Exception e ) {
            UnityEngine.Debug.LogError( e );
        }
        yield break;
    }

    // load: 인게임 악보(재생)
    private IEnumerator OnLoading_8_SeqSequencer ( CancellableSignal signal ) {
        
        try {
            Datas.LoadedSequencer = new SeqSequencer( );
            // Opens the sequencer on the context parsed by the previous step, so it must run after
            // OnLoading_7_SeqContext.
            Datas.LoadedSequencer.Open( Datas.LoadedContext, 0, 256 );
        }
        catch ( Exception e ) {
            UnityEngine.Debug.LogError( e );
        }

        //여기서 확실하게 unmanaged 메모리 확보.
        yield break;
    }

    // load: 인게임 악보 (메모리 할당)
    unsafe private void OnLoading_9_NoteCapacity_UnsafeCode ( ) {
        // Dereferencing copies the info and first tempo structs into Datas by value.
        Datas.LoadedSequenceInfo = *Datas.LoadedContext.Info;
        Datas.LoadedTempo = *Datas.LoadedContext.GetTempo( 0 );

        // Note containers are sized from the event count. The long-note list gets half that count,
        // but at least 4: 3 events give 4, 1000 events give 500.
        Datas.LoadedNotes = new FastArray<Note>( Datas.LoadedSequenceInfo.eventCount );
        Datas.LoadedBottomNotes = new CachedList<Note>( Datas.LoadedSequenceInfo.eventCount );
        Datas.LoadedLongNotes = new CachedList<LongNoteInfo>( UnityEngine.Mathf.Max( 4, Datas.LoadedSequenceInfo.eventCount / 2 ) );
        Datas.LoadedSingleNotes = new FastArray<Note>( Datas.LoadedSequenceInfo.eventCount );
        // The Resize call makes LoadedNotes.Count equal the event count, which the long-note step
        // iterates over.
        Datas.LoadedNotes.Resize( Datas.LoadedSequenceInfo.eventCount );
    }
    private IEnumerator OnLoading_9_NoteCapacity ( CancellableSignal signal ) {

        // Reset before the note steps run. The score and fever tables in step 12 are sized from
        // this count.
        Datas.LoadedPlayNoteCount = 0;
        try {
            OnLoading_9_NoteCapacity_UnsafeCode( );
        }
        catch ( Exception e ) {
            UnityEngine.Debug.LogError( e );
        }
        yield break;
    }

    // load: 인게임 악보 (처리)
    private void OnLoading_10_PlayNotes_UnsafeCode_Step1( bool[] usedChannels ) {
        // Marks which of the 13 channels take notes: all 13, the seven even channels, or channels
        // 0, 4, 8 and 12.
        if ( Datas.LoadedSequenceInfo.type == 113 ) { // All Sensor Mode
            usedChannels[0] = usedChannels[1] = usedChannels[2] = usedChannels[3] = usedChannels[4] = usedChannels[5] = usedChannels[6] = usedChannels[7] = usedChannels[8] =
                usedChannels[9] = usedChannels[10] = usedChannels[11] = usedChannels[12] = true;
        }
        else if ( Datas.LoadedSequenceInfo.type == 107 ) { // Double Sensor Mode
            usedChannels[0] = usedChannels[2] = usedChannels[4] = usedChannels[6] = usedChannels[8] = usedChannels[10] = usedChannels[12] = true;
        }
        else { // standard
            usedChannels[0] = usedChannels[4] = usedChannels[8] = usedChannels[12] = true;
        }
    }
    /// <summary>
    /// Converts every sequence event with the current note sync and calibration offsets.
    /// </summary>
    private IEnumerator OnLoading_10_PlayNotes ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal ) {
        bool[] usedChannels = new bool[13];
        OnLoading_10_PlayNotes_UnsafeCode_Step1( usedChannels );

        float noteSync = IngameView.NoteSyncSec;
        float cali = IngameView.CalibrationSec;

        for ( int i = 0, imax = Datas.LoadedSequenceInfo.eventCount; i < imax; ++i ) {

            OnLoading_10_PlayNotes_UnsafeCode_Step2( usedChannels, i, noteSync, cali );

            // Yields only every 20 events. Example: 45 events yield at i = 0, 20 and 40.
            if ( i % 20 == 0 ) {
                this.UpdateSubProgress( (float)i / (float)imax );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }
    }

    /// <summary>
    /// Picks a difficulty-based number of distinct single notes and gives each a special type drawn
    /// from the seven configured rates.
    /// </summary>
    private IEnumerator OnLoading_10_2_SpecialNotes ( CancellableSignal signal ) {

        var selectNoteInstance = new List<Note>();

        var specialRateCount = new int[7];
        var specialRate = new int[] {
            GameControl.SpecialNoteRate1
            , GameControl.SpecialNoteRate2
            , GameControl.SpecialNoteRate3
            , GameControl.SpecialNoteRate4
            , GameControl.SpecialNoteRate5
            , GameControl.SpecialNoteRate6
            , GameControl.SpecialNoteRate7
        };

        // Notes Capacity //
        int noteCapacity = 0;
        // Any difficulty other than HARD and NORMAL uses the easy count.
        switch ( GameControl.SelectedDifficult ) {
        case Difficult.HARD:
            noteCapacity = GameControl.SpecialNoteCountHard;
            break;
        case Difficult.NORMAL:
            noteCapacity = GameControl.SpecialNoteCountNormal;
            break;
        default:
            noteCapacity = GameControl.SpecialNoteCountEasy;
            break;
        }

        // Notes Instance //
        UnityEngine.Random.seed = (int) DateTime.Now.Ticks;
        int retryCount = 0;
        // Only Count-2 distinct single notes can be picked, so the quota cannot exceed that.
        noteCapacity = Math.Min( noteCapacity, Math.Max( 0, Datas.LoadedSingleNotes.Count - 2 ) );
        for ( int noteCount = 0; noteCount < noteCapacity; ++noteCount ) {
            // The integer range excludes both the first and the last single note. Example: with 10
            // notes, indices 1-8 can be picked, 8 choices. A repeated pick is retried without
            // counting toward the quota.
            int select = UnityEngine.Random.Range( 1, Datas.LoadedSingleNotes.Count - 1 );
            Note selectNote = Datas.LoadedSingleNotes[select];
            if (selectNoteInstance.Contains( selectNote )) {
                --noteCount;
                ++retryCount;
                continue;
            }
            selectNoteInstance.Add( selectNote );
        }

        Probability probability = new Probability();
        // Each chosen note's special index is drawn from the weights in specialRate.
        probability.PushProbability( specialRate );
        foreach (Note note in selectNoteInstance )
        {
            int index = probability.CreateProbability( );
            note.SetSpecial( index );
            specialRateCount[ index ]++;
        }

        selectNoteInstance.Clear( );

        yield break;
    }

    // load: 인게임 악보 (롱노트)
    private IEnumerator OnLoading_11_LongNotes ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal ) {

       // Scans every note and builds long-note info from each note that starts a long note.
       for ( int i = 0, imax = Datas.LoadedNotes.Count; i < imax; ++i ) {
            Note noteLongStart = Datas.LoadedNotes[i];
            if ( noteLongStart.IsLongStart ) {
                LongNoteInfo.Create( noteLongStart, Datas.LoadedNotes );
            }

            // Yields every 10 notes, with progress i/imax.
            if ( i % 10 == 0 ) {
                this.UpdateSubProgress( (float)i / (float)imax );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
        }
    }

    // load: 게임 데이터 (점수,fever table)
    private IEnumerator OnLoading_12_IngameData ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, Album album ) {

        // score
        short memberCount = album.Data.MemberCount;
        Difficult difficult = GameControl.SelectedDifficult;
        // A positive album bonus becomes the starting grade value; zero or negative starts at 0.
        int startGradeValue = ( 0 < album.Bonus ? album.Bonus : 0 );

        Datas.LoadedScore = new ScoreData( Datas.LoadedPlayNoteCount, memberCount, difficult, startGradeValue );

        // Fixed sub-progress marks, 0.45 after the score and 0.9 after the fever table, since each
        // part is built in one call.
        this.UpdateSubProgress( 0.45f );

        do {
            yield return wfef;
            if ( CancellableSignal.IsCanceled( signal ) ) yield break;
        } while ( Network.Client.instance.isPaused == true );

        // Fever Table
        Datas.LoadedFeverTable = new FeverTableData( Datas.LoadedPlayNoteCount );

        this.UpdateSubProgress( 0.9f );

        do {
            yield return wfef;
            if ( CancellableSignal.IsCanceled( signal ) ) yield break;
        } while ( Network.Client.instance.isPaused == true );
    }

    // load: 인게임 싱크모드 오브젝트 (Scene 로딩)
    private IEnumerator OnLoading_13_AutoSyncObject ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal ) {
        // Only AutoSync loads this scene. In other modes the step ends at once.
        if ( GameControl.PlayMode == GameControl.PLAYMODE_TYPE.AutoSync ) {

            var asyncOper = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync( "IngameLoadingAsyncAutoSyncObj", UnityEngine.SceneManagement.LoadSceneMode.Additive);

            do {
                this.UpdateSubProgress( asyncOper.progress );

                do {
                    yield return wfef;
                    if ( CancellableSignal.IsCanceled( signal ) ) yield break;
                } while ( Network.Client.instance.isPaused == true );
            }
            while ( !asyncOper.isDone );

            Datas.LoadedIngameAutoSyncObj = UnityEngine.GameObject.Find( "IngameLoadingAsyncAutoSyncObj" ).GetComponent<IngameLoadingAsyncAutoSyncObj>( );
            // Scaled to zero so the loaded object is not visible yet.
            Datas.LoadedIngameAutoSyncObj.transform.localScale = UnityEngine.Vector3.zero;
            Datas.LoadedIngameAutoSync = Datas.LoadedIngameAutoSyncObj.Obj;
            // Passes true when the built-in language is Korean.
            Datas.LoadedIngameAutoSync.SetLanguage( LocaleControl.LanguageBuiltInType == Language.koKR );
        }
    }

    private IEnumerator OnLoading_N_FinalCleanup ( UnityEngine.WaitForEndOfFrame wfef, CancellableSignal signal, float time_start, float delayManual ) {

        float checkFinalTime = UnityEngine.Time.time;
        // Waits out whatever remains of delayManual since loading began, with a floor of 0.2 s.
        // Example: start 10.0, now 12.5, delay 4 gives 1.5 s; after 5 s have passed it gives 0.2
        // s.
        float finalDeltaRemain = UnityEngine.Mathf.Max(delayManual - (checkFinalTime - time_start), 0.2f);
        float finalDelta = 0.0f;
        do {
            finalDelta = UnityEngine.Time.time - checkFinalTime;
            UpdateSubProgress( finalDelta / finalDeltaRemain );
            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        } while ( finalDeltaRemain > finalDelta );

        // After the timed fill, the step holds until the stage-start reply has set isNetworkDone.
        while ( ! isNetworkDone ) {
            do {
                yield return wfef;
                if ( CancellableSignal.IsCanceled( signal ) ) yield break;
            } while ( Network.Client.instance.isPaused == true );
        }
        yield return wfef;
    }

    /// <summary>
    /// Hides the loading text and shows a full bar. It then fades to black over 0.7 s and opens the
    /// Ingame scene in the fade's completion callback.
    /// </summary>
    private void SetStateGoToIngame () {
        this.SetState((int)StateType.GoToIngame);

        sceneView.HideLoadingText();
        this.sceneView.UpdateProgress( 1.0f );

        // Go to IngameScene
        Fade.Out(UnityEngine.Color.black, 0.7f, delegate ()
        {
            SceneControl.OpenScene(SceneControl.SCENE_TYPE.Ingame, null, null,false);
        });
    }

    #endregion

    #region StateType

    /// <summary>
    /// The states run in declared order: Waiting, then LoadingAndNetwork, then GoToIngame.
    /// </summary>
    public enum StateType {
      Waiting = 0,  // Popup 보여줌
      LoadingAndNetwork,  // Loading, Network
      GoToIngame, // Loading End, Go To IngameScene
    }

    #endregion
    /// <summary>
    /// One queued loading step: the progress target passed to CalculateATS, and the factory that
    /// creates the step's enumerator when it is dequeued.
    /// </summary>
    struct LoadingData {
        public float progressEnd;
        public Func<IEnumerator> func;
        public LoadingData( float p, Func<IEnumerator> f ) {
            this.progressEnd = p;
            this.func = f;
        }
    }
}
}
