/*
 * Runs scene changes as a static state machine. OpenScene records the target, updates a
 * back-navigation stack and starts an async load of an intermediate scene named "Next". Each
 * Update then runs the changing callbacks, loads the real scene, binds its root GameObject to a
 * Scene object built from the factory table, and fires the completion callbacks. Only one change
 * runs at a time; one further request can wait and is replayed once loading completes. Hide and
 * show calls are counted, and the suspend and resume flags hold back per-frame scene work until
 * the app returns.
 */
using Ext.Unity3D;
/** 씬 호출 클래스 */
namespace Quaretra {
	public static class SceneControl {
		public delegate void OnOpenComplete();
		public delegate void OnOpenCompleteListener();
		public delegate void OnOpenChanging();
		public delegate void OnOpenChangingListener();

		/// <summary>
		/// Enum order must match SceneName, because scene names are looked up by (int)SceneId; None
		/// maps to the first entry.
		/// </summary>
		public enum SCENE_TYPE {
			None,
			Splash,
			Title,
			Lobby,
			Inventory,
			MyRoom,
			CardBook,
			SelectMusic,
			IngameLoading,
			Ingame,
			Result,
			Profile,
			Store,
			LeagueWeekly
		}

		// 씬 라벨링
		public static readonly string[] SceneName = {
			"Application",
			"SplashScene",
			"TitleScene",
			"LobbyScene",
			"InventoryScene",
			"MyRoomScene",
			"CardBookScene",
			"SelectMusicScene",
			"IngameLoadingScene",
			"IngameScene",
			"ResultScene",
			"ProfileScene",
			"StoreScene",
			"LeagueWeeklyScene"
		};

		public static bool IsOpened { get; private set; }
		public static void Open() {
			Close();

			IsOpened = true;

			ClearValues();

			// 화면쪽 리셋
			IsEnableBackButton = true;
		}

		/// <summary>
		/// Generation rises even when already closed. An open scene has its object destroyed, its
		/// instance closed, its ids reset to None and any waiting request dropped, while sceneStack
		/// is left as it is.
		/// </summary>
		public static void Close() {
			++Generation;
			if (IsOpened) {
				IsOpened = false;
				if (SceneObject) {
					UnityEngine.Object.Destroy( SceneObject ); 
				}
				PrevSceneId = SceneId = SceneControl.SCENE_TYPE.None;
				SceneObject = null;
				if (null != SceneInstance) {
					SceneInstance.Close();
					SceneInstance = null;
				}
				ClearValues();
				WaitScene = null;
			}
		}

		/// <summary>
		/// Resets only per-change state; SceneId, SceneObject, WaitScene and sceneStack are not
		/// touched here.
		/// </summary>
		private static void ClearValues() {
			IsUpdateGC = true;
			IsSceneChanging = false;
			HideCount = 0;
			Callback = null;
			ChangingCallback = null;
			AsyncManager = null;
			AsyncManagerNext = null;
			ChangingListener = null;
			CompleteListener = null;
			IsUpdateGC_ = false;
			IsSuspended = false;
			IsResumeStart = false;
		}


		/*
		// Scene stack
		*/
		private static bool IsUpdateGC_ = false;
		/// <summary>
		/// Back-navigation history, most recent scene on top. Opening Lobby resets it to just
		/// Lobby, and opening Ingame empties it.
		/// </summary>
		public static System.Collections.Generic.Stack<SceneControl.SCENE_TYPE> sceneStack = new System.Collections.Generic.Stack<SceneControl.SCENE_TYPE>();


		/*
		 * 시스템
		 */
		private delegate Scene FactoryFunc();

		// factory methods for Game CS
		private static System.Collections.Generic.Dictionary<SCENE_TYPE, FactoryFunc> SingleFactory = new System.Collections.Generic.Dictionary<SCENE_TYPE, FactoryFunc>() {
			{SCENE_TYPE.Splash, () => new SplashScene()},
			{SCENE_TYPE.Title, () => new TitleScene()},
			{SCENE_TYPE.Lobby, () => new LobbyScene()},
			{SCENE_TYPE.Inventory, () => new InventoryScene()},
			{SCENE_TYPE.MyRoom, () => new MyRoomScene()},
			{SCENE_TYPE.CardBook, () => new CardBookScene()},
			{SCENE_TYPE.SelectMusic, () => new SelectMusicScene()},
			{SCENE_TYPE.IngameLoading, () => new IngameLoadingScene()},
			{SCENE_TYPE.Ingame, () => new IngameScene()},
			{SCENE_TYPE.Result, () => new ResultScene()},
			{SCENE_TYPE.Profile, () => new ProfileScene()},
			{SCENE_TYPE.Store, () => new StoreScene()},
			{SCENE_TYPE.LeagueWeekly, () => new LeagueWeeklyScene()}
		};

		/// <summary>
		/// Key sent to BroadcastTunnel.Notify with false when ShowScene brings the scene back.
		/// </summary>
		public const int SCREEN_LOCK = 7775;

		// 씬이 변경된 후 호출되는 콜백함수들
		public static OnOpenCompleteListener CompleteListener = null;
		// 로딩이 시작되기 전에 호출되는 콜백함수들
		public static OnOpenChangingListener ChangingListener = null;
		/*
		 * Property들
		 */
		// 현재 씬의 식별id
		public static SCENE_TYPE PrevSceneId { get; private set; }
		public static SCENE_TYPE SceneId { get; private set; }
		// 현재 씬의 객체
		public static UnityEngine.GameObject SceneObject { get; private set; }

		public static Scene SceneInstance { get; private set; }

		// 씬이 열린 후 호출되는 콜백함수
		public static OnOpenComplete Callback { get; private set; }
		// 씬이 변경되기 직전에 호출되는 콜백함수
		public static OnOpenChanging ChangingCallback { get; private set; }
		// 현재 씬에 대한 AsyncManaager
		public static UnityEngine.AsyncOperation AsyncManager { get; private set; }
		/// <summary>
		/// Load of the intermediate "Next" scene. While this or AsyncManager is non-null a change
		/// is running, and new OpenScene calls are stored as the waiting request.
		/// </summary>
		public static UnityEngine.AsyncOperation AsyncManagerNext { get; private set; }
		// 씬이 변경중인가?
		public static bool IsSceneChanging { get; private set; }

		public static bool IsUpdateGC {
			get {
				return IsUpdateGC_;
			}
			set {
				IsUpdateGC_ = value;
			}
		}

		/// <summary>
		/// Rises on every Close and on every OpenScene call, including calls that are only queued.
		/// </summary>
		public static int Generation { get; private set; }

		public class WaitData {
			public SCENE_TYPE SceneId;
			public OnOpenComplete Callback;
			public OnOpenChanging Changing;

			public WaitData(SCENE_TYPE sceneId, OnOpenComplete callback, OnOpenChanging changing) {
				SceneId = sceneId;
				Callback = callback;
				Changing = changing;
			}
		}
		/// <summary>
		/// Single slot for a request made during a change; Update replays it once loading is done.
		/// </summary>
		private static WaitData WaitScene = null;

		/// <summary>
		/// A second request while the slot is full is logged and dropped, so only the first pending
		/// target survives.
		/// </summary>
		static void OpenSceneWait(SCENE_TYPE sceneId, OnOpenComplete callback = null, OnOpenChanging changing = null) {
			if (null != WaitScene) {
				UnityEngine.Debug.LogError("OPEN_SCENE_DUPLICATED_EXCEPTION#1:" + sceneId + ", WAIT:" + WaitScene.SceneId + ", CURRENT:" + SceneId);
				return;
			}
			WaitScene = new WaitData(sceneId, callback, changing);
		}

		// 씬을 연다(비동기 방식)
        public static void OpenScene(SCENE_TYPE sceneId, OnOpenComplete callback = null, OnOpenChanging changing = null, bool isBackButton = false) {
			// Generation rises before the busy checks, so a queued open counts twice: once here
			// and once when Update replays it.
			++Generation;

        	// 화면이 변경되는 중이라면 호출하지 않고 기다린다.
			if (null != AsyncManagerNext) {
				OpenSceneWait(sceneId, callback, changing);
				return;
			}

			// 이전에 만들어진 씬가 시나리오가 끝나기 전에 호출하려 한다면 기다린다.
			if (null != AsyncManager) {
				OpenSceneWait(sceneId, callback, changing);
				return;
			}

			// 이전 wait정보가 처리되기 전에 또 들어왔다오류.
			if (null != WaitScene) {
				UnityEngine.Debug.LogError("OPEN_SCENE_DUPLICATED_EXCEPTION#2:" + sceneId + ", WAIT:" + WaitScene.SceneId + ", CURRENT:" + SceneId);
				return;
			}

			// back button이라면 갔던 씬을 다시 가고 한번 된 씬은 다시 추가 안되게
			if ((int)sceneId == (int)SCENE_TYPE.None || SCENE_TYPE.Splash == sceneId || SCENE_TYPE.Title == sceneId) {
				// pass니까 그냥 통과
			} else if (sceneId == SCENE_TYPE.Lobby) {
				// 게임 시작전 스택 클리어하기
				sceneStack.Clear();
				// Opening Lobby leaves only Lobby on the stack, so later back presses bottom out
				// there.
				sceneStack.Push(SceneControl.SCENE_TYPE.Lobby);
			} else if (SCENE_TYPE.Ingame == sceneId) {
				// 게임 시작전 스택 클리어하기
				sceneStack.Clear();
				// 게임 시작씬은 스택에 넣지 않는다.
			} else {
				// SCENE 추가 하기
				if (isBackButton == false) {
					// 증복 씬 체크
					if(sceneStack.Contains(sceneId) == false) {
						// Forward opens push only scenes not yet on the stack, so a revisited
						// scene keeps its first position.
						sceneStack.Push(sceneId);
					}
				} else {
					// 증복 씬 체크
					if(sceneStack.Contains(sceneId) == true) {
						// Pops the current scene off the top if it is there; the Count check
						// keeps Peek from throwing on an empty stack at this point.
						while(sceneStack.Count > 0 && sceneId == sceneStack.Peek()) {
							sceneStack.Pop();
						}
					}

					// back button
					if (sceneStack.Count > 0) {
						// Example: the stack holds Lobby, Inventory, SelectMusic (top). Back with
						// Inventory pops only SelectMusic here and targets Inventory. Back with
						// SelectMusic first pops it in the loop above, then pops Inventory here,
						// and targets Lobby.
						sceneStack.Pop();
					}
					// An emptied stack falls back to Lobby.
					if (sceneStack.Count == 0) {
						sceneId = SceneControl.SCENE_TYPE.Lobby;
						sceneStack.Clear();
						sceneStack.Push(SceneControl.SCENE_TYPE.Lobby);
					} else {
						SceneControl.SCENE_TYPE peekScene = sceneStack.Peek();
						// Going back onto Result is replaced by Lobby with a fresh stack.
						if (peekScene == SceneControl.SCENE_TYPE.Result) {
							sceneId = SceneControl.SCENE_TYPE.Lobby;
							sceneStack.Clear();
							sceneStack.Push(SceneControl.SCENE_TYPE.Lobby);
						} else {
							sceneId = sceneStack.Peek();
						}
					}	
				}
			}

			// PrevSceneId changes only when the target differs, so reopening the same scene keeps
			// the earlier previous id.
			if (sceneId != SceneId) {
				PrevSceneId = SceneId;
			}
			SceneId = sceneId;
			// The old Scene instance is closed before loading starts, so Update calls no scene
			// logic during the change.
			if (null != SceneInstance) {
				SceneInstance.Close();
				SceneInstance = null;
			}
			Callback = callback;
			ChangingCallback = changing;
			IsSceneChanging = true;
			// Loading the intermediate scene first gives Update a step between the two scenes to
			// run the changing callbacks and clear caches.
			AsyncManagerNext = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Next");
		}

		/** 새로운 씬로딩 처리(시스템 내부함수) */
		static void OnNextScene() {
			// Runs once the intermediate scene has loaded. The per-call changing callback fires
			// once and is dropped, while the listener stays for later changes.
			if (null != ChangingCallback) {
				ChangingCallback();
			}
			ChangingCallback = null;
			if (null != ChangingListener) {
				ChangingListener();
			}

			// 씬이 바뀐다면 캐시에서 ram잡고 있는 애들은 밀어내자
			UnityEngine.PlayerPrefs.Save();
			Ext.Unity3D.Cdn.WWWFile.RemoveUnusedRamCacheAll();

			PresenterFactory.Clear();
			PreloadControl.Clear();

			// Starts the real scene's load by its SceneName entry; Update handles its completion.
			AsyncManager = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(SceneName[(int)SceneId]);
		}

		/** 터치이벤트 통제 : Scene 변경 중에 사용자의 입력을 막아둔다 */
		public static void TouchLock(bool isLock) {
			Startup.Instance.TouchLock(isLock);
		}

		/** 씬 개체가 생성되고 로딩작업이 끝났으면 호출함 */
		public static void Update() {
        	// 씬 변경
        	if (null == SceneObject) {
				// Phase one: when the intermediate load finishes, OnNextScene starts the real load
				// and unused assets are freed. The method returns early every frame while this
				// load runs.
				if (null != AsyncManagerNext) {
					if (AsyncManagerNext.isDone) {
						AsyncManagerNext = null;
						OnNextScene();
						Ext.Unity3D.UnityExtension.UnloadUnusedAndGC();
					}
					return;
				}

				if (null != AsyncManager) {
					if (AsyncManager.isDone) {
						// Phase two: the scene's root GameObject must carry the same name as the
						// Unity scene. If no such object is found, no Scene instance is made.
						SceneObject = UnityEngine.GameObject.Find(SceneName[(int)SceneId]);
						if (SceneObject) {
							var nguiView = SceneObject.GetComponent<com.quaretra.project.ngui.NGUIView>();
							var sceneView = SceneObject.GetComponent<SceneView>();

							if (sceneView != null) {
								// With a SceneView, cameras inside the scene are destroyed and its
								// canvases render through the shared 2D camera instead.
								UnityEngine.Camera[] cameras = SceneObject.GetComponentsInChildren<UnityEngine.Camera>();
								foreach (UnityEngine.Camera camera in cameras) {
									if (camera && camera.gameObject) {
										UnityEngine.Object.Destroy( camera.gameObject );
									}
								}
							}

							// A hide requested during the change applies to the new scene at once.
							if (0 < HideCount) {
								SceneObject.transform.HideTransform();
							}

							if (sceneView != null) {
								Ext.Unity3D._2DSystem.Camera.enabled = true;
								if (sceneView != null && sceneView.Canvases != null) {
									foreach (UnityEngine.Canvas UICanvas in sceneView.Canvases) {
										UICanvas.renderMode = UnityEngine.RenderMode.ScreenSpaceCamera;
										UICanvas.worldCamera = Ext.Unity3D._2DSystem.Camera;
										UnityEngine.UI.CanvasScaler SceneCanvasScaler = UICanvas.GetComponent<UnityEngine.UI.CanvasScaler>();
										if (SceneCanvasScaler) {
											SceneCanvasScaler.screenMatchMode = UnityEngine.UI.CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
										}
									}
								}
							} else {
								Ext.Unity3D._2DSystem.Camera.enabled = false;
							}

							// SceneId indexes the factory table, which covers every type except
							// None.
							SceneInstance = SingleFactory[SceneId]();
							SceneInstance.Open(nguiView, sceneView);

							ViewControl.UpdateScene(SceneId);
						}
					}
				}
			}

			// Resume is applied here, on the first Update after AppResume set the flag. While
			// suspended, everything below is held back, including completion callbacks and queued
			// opens.
			if (IsResumeStart) {
				IsSuspended = false;
				IsResumeStart = false;

				if (null != SceneInstance) {
					SceneInstance.AppResume();
				}
			} else if (IsSuspended) {
				return;
			}

			// Scene Loading 완료 체크
			bool isLoadingDone = false;
			// Completion fires the per-call Callback first, then clears it, then calls
			// CompleteListener. Clearing AsyncManager ends the change.
			if (null != AsyncManager && AsyncManager.isDone) {
				isLoadingDone = true;
				if (null != Callback) {
					Callback();
				}
				Callback = null;
				if (null != CompleteListener) {
					CompleteListener();
				}
				AsyncManager = null;
				IsSceneChanging = false;
			}

			if (null != SceneInstance) {
				SceneInstance.Update();
			}

			// WaitScene is cleared before the replay so OpenScene does not reject it as a
			// duplicate; the replay uses forward navigation.
			if (isLoadingDone) {
				if (null != WaitScene) {
					WaitData data = WaitScene;
					WaitScene = null;

					SceneControl.OpenScene(data.SceneId, data.Callback, data.Changing);
				}
			}
		}

		public static bool IsHideScene { get { return 0 < HideCount; } }

		public static int HideCount { get; private set; }

		/** Hide 처리. Scene및 ViewControl에서도 처리한다. */
		public static void HideScene() {
			// Hides nest: only the first call hides the scene and layout, and each ShowScene
			// undoes one level.
			++HideCount;
			if (HideCount == 1) {
				if (SceneObject) {
					SceneObject.transform.HideTransform();
				}
				ViewControl.HideSceneLayout();
			}
		}

		/** Hide 처리 초기화. Scene및 ViewControl에서도 처리한다. 팝업 관리를 토한 예외처리 */

		public static void ReSetHideCount()
		{
			// Sets the count to zero without showing anything; the next ShowScene then shows the
			// scene.
			HideCount = 0;
		}
		/** Show 처리. Scene및 ViewControl에서도 처리한다. */
		public static void ShowScene() {
			// The clamp ignores extra calls at zero, but those calls still show the scene again.
			if(0 < HideCount) {
				--HideCount;
			}
			if(0 > HideCount) {
				HideCount = 0;
			}
			if (HideCount == 0) {
				if (SceneObject && SceneObject.transform) {
					SceneObject.transform.ShowTransform();
					// The lock release is sent only when a scene object exists.
					Ext.Event.BroadcastTunnel<int, bool>.Notify(SCREEN_LOCK, false);
				}
				ViewControl.ShowSceneLayout();
			}
		}

		public static bool IsCurrentScene(SCENE_TYPE scene) {
			if (SceneId == scene)
				return true;
			return false;
		}

		public static bool IsSuspended { get; private set; }
		public static bool IsResumeStart { get; private set; }

		public static bool IsEnableBackButton { get; set; }
		public static void Back() {
			// webview가 활성화 되어 있는 경우, webview에 대한 뒤로가기 먼저 처리
			Webview.WebviewRoot root = Webview.WebviewManager.GetRoot();
			// An open webview takes the back press first: it navigates back if it can, otherwise
			// it closes.
			if ((root != null) && root.IsShow) {
				if (root.CanGoBack) {
					root.Back();
				}
				else {
					root.Hide();
				}
				return;
			}
			// 뒤로가기가 막혀있는 경우, 화면 처리하지 않음
			if (IsEnableBackButton == false) {
				return;
			}

			// Back is ignored while a wait, fade or loading indicator is up; a focused popup gets
			// it before the scene.
			if (Wait.IsActive == false && Fade.IsActive == false && LoadingIndicator.IsActive == false) {
				if (Popup.Focused) {
					Popup.Focused.OnBack();
				}
				else if (null != SceneInstance) {
					SceneInstance.Back();
				}
			}
		}

		public static void AppSuspend() {
			// 두번 호출 될 수 있다.
			if(IsSuspended == true) return;

			// Repeat suspends are ignored, so the scene is told only once.
			IsSuspended = true;
			if (null != SceneInstance) {
				SceneInstance.AppSuspend();
			}
		}

		public static void AppResume() {
			// 이런 호출은 없지만 한번 resume을 하지 않으면 그냥 return
			if(IsSuspended == false) return;

			// Only a flag is set here; the next Update clears the suspended state and calls the
			// scene's AppResume.
			IsResumeStart = true;
		}
	}
}
