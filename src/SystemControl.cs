/*
 * Starts and stops the app's subsystems in a fixed order and drives them every frame. Open closes
 * first, then starts native libraries and the control classes, then hooks a time-sync check onto
 * scene changes; Close shuts them down largely in reverse order. Update advances network and time
 * every frame, and audio, downloads and the scene machine only while open. Suspend and resume
 * pause audio and scenes, and after a long absence outside gameplay the app restarts instead of
 * resuming.
 */
namespace Quaretra {
	public static class SystemControl {
		public static bool IsOpened { get; private set; }
		public static void Open() {
			Close();
			IsOpened = true;

			// 제일 앞쪽에 커널 초기화가 필요하다.
			HockeyAppControl.Open();
			TrackingControl.Open(VersionControl.VersionString);
			OpenFramework();
			DebugControl.Open();
			NetworkControl.Open();
			ViewControl.Open();
			SoundControl.Open();
			SSP.Open();
			SceneControl.Open();
			GameControl.Open();
			ResultControl.Open();

			// 시간체크용 추가처리
			SceneControl.ChangingListener = () => {
				Quaretra.NetworkControl.CheckTimeSync();
			};
		}

		public static void Close() {
			if (IsOpened) {
				IsOpened = false;

				// 할당한애는 꼭!
				if (AssetControl.IsOpened) {
					AssetControl.Close();
				} else {
					AssetControl.CloseAssetStorages();
				}

				// 제일 앞에 세팅된 것의 역순으로 Close 할 수록 안전하다.
				SceneControl.Close();
				SSP.Close();
				NetworkControl.Close();
				ViewControl.Close();
				LocaleControl.Close();
				SoundControl.Close();
				CloseFramework();
				TrackingControl.Close();
				HockeyAppControl.Close();
				DebugControl.Close();
			}
		}

		public static void Start(SceneControl.SCENE_TYPE sceneType) {
			SceneControl.OpenScene(sceneType);
		}

		private static void OpenFramework() {
			SSNative.Setup();
			Quaretra.Network.Cipher.Cipher.open();
			Quaretra.Network.Cipher.CipherSimple.open();
			pthread_win.Setup();

			Mina.MiniAudio.StartUp(UnityEngine.Debug.Log, UnityEngine.Debug.LogWarning, UnityEngine.Debug.LogWarning);

			Mina.Wrapper.BgmPlayer.Create(Ext.String.MakeFileUri.Rebuild(AssetPathControl.PATH_FOLDER_BUILTIN_BGM));
			Mina.Wrapper.SoundFx.Create(Ext.String.MakeFileUri.Rebuild(AssetPathControl.PATH_FOLDER_BUILTIN_SOUNDFX));

			// A negative result is only logged, and startup continues.
			int result = SEQ.seq.seq_open(2, 2, 2);
			if (0 > result) {
				UnityEngine.Debug.LogError(string.Format("seq.seq_open = {0}", result));
			}

			SEQ.SeqContext.OpenJni("com.unity3d.player.UnityPlayer");

			Ext.Unity3D.Cdn.WWWFile.Capacity = 1024;
			Ext.Unity3D.Cdn.WWWFile.MemoryCapacity = 64 * 1024 * 1024; // 64MB
		}

		private static void CloseFramework() {
			Ext.Unity3D.Cdn.WWWFile.Terminate();
			SEQ.SeqContext.CloseJni();
			SEQ.seq.seq_close();
			Mina.Wrapper.SoundFx.Destroy();
			Mina.Wrapper.BgmPlayer.Destroy();
			Mina.MiniAudio.StopAll();
			Mina.MiniAudio.CleanUp();
			Quaretra.Network.Cipher.Cipher.close();
			Quaretra.Network.Cipher.CipherSimple.close();
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
		}

		public static void Update() {
			NetworkControl.Update();
			TimeControl.Update();
			// Network and time advance even before Open; everything after this needs the open
			// state.
			if (false == IsOpened) return;

			try {
				Mina.MiniAudio.Update(UnityEngine.Time.deltaTime);
				// During gameplay the download, background music and headphone updates are
				// skipped.
				if (SceneControl.SceneId != SceneControl.SCENE_TYPE.Ingame) {
					Ext.Unity3D.Cdn.WWWFile.Update();
					Mina.Wrapper.BgmPlayer.Update();

					// 헤드폰 체크
					UserControl.UpdateHeadphone();
				}
				SceneControl.Update();
			} catch (System.Exception e) {
				UnityEngine.Debug.LogWarning(e);
			}

			// Back 버튼 처리
			if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape)) {
				SceneControl.Back();
			}
		}

		/*
		 * Restart 처리
		 */
		public static float RestartDelay = 20.0f * 60.0f;
		/// <summary>
		/// Time of the last suspend. CheckRestart compares the time since then with RestartDelay,
		/// which is 1200 seconds.
		/// </summary>
		static System.DateTime RestartTimer = System.DateTime.UtcNow;

		/** 해당 시간이 지나면 복귀시 애플리케이션 재기동 처리 */
		public static bool IsPaused { get; private set; }

		/** 처리를 일시 중지한다. */
		public static void AppSuspend() {
			if(false == IsPaused) {
				IsPaused = true;
				RestartTimer = System.DateTime.UtcNow;
				Mina.Wrapper.BgmPlayer.PauseAll();
				SceneControl.AppSuspend();
				TrackingControl.EndSession();
			}
		}

		/** 처리를 재개시킨다. */
		public static void AppResume() {
			if(IsPaused) {
				IsPaused = false;

				Mina.MiniAudio.mina_restore();
				Mina.Wrapper.BgmPlayer.ResumeAll();

				// A restart or a pending time sync ends the resume here, so SceneControl stays
				// suspended and no tracking session starts.
				if (CheckRestart()) {
					return;
				}

				if (NetworkControl.CheckTimeSync()) {
					return;
				}

				SceneControl.AppResume();
				TrackingControl.StartSession();
			}
		}

		private static bool CheckRestart() {
			SceneControl.SCENE_TYPE sceneType = SceneControl.SceneId;
			if (sceneType != SceneControl.SCENE_TYPE.Ingame
				&& sceneType != SceneControl.SCENE_TYPE.IngameLoading) {
				// Abs makes a backwards clock change count as elapsed time. Example: resuming 25
				// minutes later gives a span of 1500, which exceeds 1200, so the app restarts.
				// Ingame and IngameLoading never restart this way.
				float span = UnityEngine.Mathf.Abs((float)(System.DateTime.UtcNow - RestartTimer).TotalSeconds);
				if (RestartDelay < span) {
					Reset(); // 다시 전 데이터를 기달리지 않고 종료
					return true;
				}
			}
			return false;
		}

		// 어플리케이션 종료
		public static void Quit() {
			Ext.Unity3D.UnityExtension.Quit();
		}

		/** 어플리케이션 재기동 */
		public static void Reset() {
			Restart.Open();
		}
	}
}
