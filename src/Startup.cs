/*
 * Persistent root object that opens SystemControl on the chosen start scene, drives
 * SystemControl.Update every frame, forwards pause and resume, and closes systems when destroyed.
 * It also sets the EventSystem drag threshold and touch lock. Update and OnDestroy act only on the
 * instance registered as Instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Ext.Unity3D.UI;

namespace Quaretra
{
	public class Startup : MonoBehaviour
	{
		public static Startup Instance { get; private set; } = null;
		/// <summary>
		/// イベントシステム
		/// </summary>
		[SerializeField]
		EventSystem eventSystem = null;
		/// <summary>
		/// 起動時のシーン
		/// </summary>
		public SceneControl.SCENE_TYPE StartSceneType = SceneControl.SCENE_TYPE.Splash;
		// iOS 16以降でドラッグ判定の調整（本来であればシーン内で対応すべき事かと。値自体変更禁止）
		private readonly int DragVal = 20;
		// セレクト時はドラッグとタップ判定の調整（値は逆に変更制御）
		private readonly int SelectMusicDragVal = 5;
		void Awake()
		{
			// DontDestroyOnLoad runs before the enabled check, so a disabled copy still survives
			// scene loads but never becomes Instance.
			DontDestroyOnLoad(gameObject);
			if (!enabled) {
				return;
			}
			Instance = this;
			// エディタ上のデバッグ用Canvasを取り除く
			var workCanvas = transform.Find("WorkCanvas");
			if (workCanvas != null) {
				GameObject.Destroy(workCanvas.gameObject);
			}
		}
		void Start()
		{
			// SCENE_TYPE.None leaves SystemControl unopened here.
			if (StartSceneType == SceneControl.SCENE_TYPE.None) {
				return;
			}
			SystemControl.Open();
			SystemControl.Start(StartSceneType);
		}
		void Update()
		{
			// Instanceが破棄された時点で値がnullになるのでシーンを切り替える時には格納しないこと
			if (Instance != this) {
				return;
			}
			SystemControl.Update();
		}
		void OnDestroy()
		{
			// During a restart, destruction clears neither Instance nor SystemControl.
			if (Restart.IsRestarting) {
				return;
			}
			if (Instance != this) {
				return;
			}
			Instance = null;
			SystemControl.Close();
		}
		/// <summary>
		/// システムの停止
		/// </summary>
		public void Close()
		{
			// Subsystems close in a fixed order, ending with SystemControl.
			SceneControl.Close();
			AssetControl.Close();
			ViewControl.Close();
			NetworkControl.Close();
			SystemControl.Close();
		}
		/// <summary>
		/// ドラッグ値の切り替え
		/// </summary>
		/// <param name="isSelectMusicScene">楽曲選択シーンなら true</param>
		public void SetDragThreshold(bool isSelectMusicScene)
		{
			// Music selection uses a 5 pixel threshold; every other scene uses 20.
			if (isSelectMusicScene == true) {
				eventSystem.pixelDragThreshold = SelectMusicDragVal;
			}
			else {
				eventSystem.pixelDragThreshold = DragVal;
			}
		}
		public void TouchLock(bool isLock)
		{
			// Disabling the EventSystem stops all UI input until unlocked.
			eventSystem.enabled = !isLock;
		}
		void OnApplicationPause(bool pause)
		{
			if (pause) {
				SystemControl.AppSuspend();
			} else {
				SystemControl.AppResume();
			}
		}
	}
}
