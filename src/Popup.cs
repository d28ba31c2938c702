using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Quaretra
{
	/// <summary>
	/// Base for popups. Open finds the popup's prefab by name (OpenByScene loads the scene of that
	/// name), builds it from its Param and reports its Result once through the callback when it
	/// closes. Open popups form a stack whose top is Focused; ViewControl listens to show, hide and
	/// sound through the static listeners.
	/// </summary>
	public class Popup : View
	{
		public class Param
		{
			public string title;
			public string btnOkText;
			public string btnCancelText;
			public string icon;
			public bool useBtnClose = true;
			public bool useBlind;
			public bool backBtnLock;
			public bool btnOkIsImage;
			public bool backBtnIsOk;
		}

		public class Result
		{
			public bool isOk;
			public bool isUserAction;

			public virtual void Clear()
			{
				isOk = false;
				isUserAction = false;
			}
		}

		public delegate void OnResultCallback(Popup popup, Result result);
		public delegate void OnOpenCallback(Popup popup);

		public enum SoundType
		{
			Select,
			Close,
			Cancel,
			Small,
			Equip,
			ReceiveWind,
			ReceiveCard,
			OpenNormalCard,
			OpenPremiumCard,
			CardJackpot,
			CardTurnA,
			CardTurnS,
			CardTurnR,
			CardLevelupCombine1,
			CardLevelupCombine2,
			CardLevelupCombine3,
			CardLevelupCombine4,
			CardLevelupCombine5,
			CardLevelupResult,
			Reward,
			UserLevelup,
		}

		public static event Action PopupShowListener;
		public static event Action PopupHideListener;
		public static event Action<SoundType> SoundPlayListener;

		/// <summary>
		/// While false (in game), Open and OpenByScene open nothing.
		/// </summary>
		public static bool Active = true;

		private static readonly List<Popup> openList = new List<Popup>();

		/// <summary>
		/// The most recently opened popup that is still open and shown; null when there is none.
		/// </summary>
		public static Popup Focused
		{
			get
			{
				for (int i = openList.Count - 1; 0 <= i; --i)
				{
					var popup = openList[i];
					if (popup && popup.IsShownSelf)
					{
						return popup;
					}
				}
				return null;
			}
		}

		public static bool IsShown
		{
			get { return null != Focused; }
		}

		[SerializeField]
		protected Text title;
		[SerializeField]
		protected Image icon;
		[SerializeField]
		protected ExpandButton btnOk;
		[SerializeField]
		protected ExpandButton btnCancel;
		[SerializeField]
		protected ExpandButton btnClose;
		[SerializeField]
		protected GameObject btnOkImage;
		[SerializeField]
		protected GameObject blind;
		[SerializeField]
		protected RectTransform contents;
		[SerializeField]
		protected ScrollRect scroller;
		[SerializeField]
		protected float iconTitleOffset = 0f;

		protected Param paramBuffer = null;
		protected Result retBuffer = null;
		private OnResultCallback resultCallback = null;
		private string sceneName = null;

		public bool IsOpened { get; private set; }
		private bool IsShownSelf { get; set; }

		public string TitleString
		{
			get { return title != null ? title.text : string.Empty; }
			set
			{
				if (title != null)
				{
					title.text = value;
					title.gameObject.SetActive(!string.IsNullOrEmpty(value));
				}
			}
		}

		public string BtnOkString
		{
			get { return btnOk != null ? btnOk.Text : string.Empty; }
			set { if (btnOk != null) btnOk.Text = value; }
		}

		public bool BtnOkEnable
		{
			get { return btnOk != null && btnOk.interactable; }
			set { if (btnOk != null) btnOk.interactable = value; }
		}

		public bool BtnOkVisible
		{
			get { return btnOk != null && btnOk.gameObject.activeSelf; }
			set { if (btnOk != null) btnOk.gameObject.SetActive(value); }
		}

		public bool BtnCancelVisible
		{
			get { return btnCancel != null && btnCancel.gameObject.activeSelf; }
			set { if (btnCancel != null) btnCancel.gameObject.SetActive(value); }
		}

		public bool BtnCloseVisible
		{
			get { return btnClose != null && btnClose.gameObject.activeSelf; }
			set { if (btnClose != null) btnClose.gameObject.SetActive(value); }
		}

		/// <summary>
		/// Height of the contents rect; 0 when the popup has none.
		/// </summary>
		public float ContentsHeight
		{
			get { return contents != null ? contents.sizeDelta.y : 0f; }
			set { if (contents != null) contents.sizeDelta = new Vector2(contents.sizeDelta.x, value); }
		}

		#region OPEN
		public static Popup Open(string name, Param param, OnResultCallback callback = null, OnOpenCallback openCallback = null)
		{
			if (!Active)
			{
				Debug.LogWarning("Popup.Open(" + name + "): popups are inactive, nothing opened");
				return null;
			}
			var prefab = Resources.Load<GameObject>(name);
			if (prefab == null)
			{
				Debug.LogWarning("Popup.Open(" + name + "): no popup prefab of that name, nothing opened");
				return null;
			}
			var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
			go.name = name;
			var popup = go.GetComponent<Popup>();
			if (popup == null)
			{
				Debug.LogWarning("Popup.Open(" + name + "): the prefab holds no Popup, nothing opened");
				UnityEngine.Object.Destroy(go);
				return null;
			}
			popup.Build(param, callback);
			if (openCallback != null)
			{
				openCallback(popup);
			}
			return popup;
		}

		/// <summary>
		/// Loads the scene of that name additively and opens the popup it holds; openCallback runs
		/// once it is built. The scene is unloaded when the popup closes.
		/// </summary>
		public static void OpenByScene(string name, Param param, OnResultCallback callback, OnOpenCallback openCallback)
		{
			if (!Active)
			{
				Debug.LogWarning("Popup.OpenByScene(" + name + "): popups are inactive, nothing opened");
				return;
			}
			global::Ext.Unity3D.CoroutineTaskManager.AddTask(LoadScene(name, param, callback, openCallback));
		}

		public static void OpenByScene<T>(string name, T param, OnResultCallback callback, OnOpenCallback openCallback) where T : Param
		{
			OpenByScene(name, (Param)param, callback, openCallback);
		}

		private static IEnumerator LoadScene(string name, Param param, OnResultCallback callback, OnOpenCallback openCallback)
		{
			var op = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
			while (op != null && !op.isDone)
			{
				yield return null;
			}
			Popup popup = null;
			var scene = SceneManager.GetSceneByName(name);
			if (scene.IsValid())
			{
				var roots = scene.GetRootGameObjects();
				for (int i = 0; i < roots.Length && popup == null; ++i)
				{
					popup = roots[i].GetComponentInChildren<Popup>(true);
				}
			}
			if (popup == null)
			{
				Debug.LogWarning("Popup.OpenByScene(" + name + "): no popup in a scene of that name, nothing opened");
				if (scene.IsValid())
				{
					SceneManager.UnloadSceneAsync(name);
				}
				yield break;
			}
			popup.sceneName = name;
			popup.Build(param, callback);
			if (openCallback != null)
			{
				openCallback(popup);
			}
		}

		/// <summary>
		/// Closes every open popup, newest first; each reports isOk as given.
		/// </summary>
		public static void CloseAll(bool isOk = false)
		{
			for (int i = openList.Count - 1; 0 <= i; --i)
			{
				if (i < openList.Count)
				{
					var popup = openList[i];
					if (popup && popup.retBuffer != null)
					{
						popup.retBuffer.isOk = isOk;
					}
					popup.Close();
				}
			}
		}
		#endregion

		#region LIFE CYCLE
		protected virtual void Awake()
		{
			OnAwake();
		}

		protected virtual void OnAwake()
		{}

		private void Build(Param param, OnResultCallback callback)
		{
			paramBuffer = param ?? new Param();
			retBuffer = AllocResultType();
			retBuffer.Clear();
			resultCallback = callback;
			IsOpened = true;
			openList.Add(this);
			OnBuild();
			Show();
			OnRefresh();
		}

		/// <summary>
		/// Sets the common parts from the Param; popups call base.OnBuild first.
		/// </summary>
		protected virtual void OnBuild()
		{
			var p = paramBuffer;
			TitleString = p.title;
			if (icon != null)
			{
				icon.gameObject.SetActive(!string.IsNullOrEmpty(p.icon));
			}
			ResetIconTitlePosition();
			if (btnOk != null)
			{
				BtnOkVisible = p.btnOkText != null || p.btnOkIsImage;
				btnOk.Text = p.btnOkIsImage ? string.Empty : p.btnOkText;
			}
			if (btnOkImage != null)
			{
				btnOkImage.SetActive(p.btnOkIsImage);
			}
			if (btnCancel != null)
			{
				BtnCancelVisible = p.btnCancelText != null;
				btnCancel.Text = p.btnCancelText;
			}
			BtnCloseVisible = p.useBtnClose;
			if (blind != null)
			{
				blind.SetActive(p.useBlind);
			}
		}

		protected virtual void OnRefresh()
		{}

		protected virtual void OnClose()
		{}

		public void Refresh()
		{
			OnRefresh();
		}

		protected virtual Result AllocResultType()
		{
			return new Result();
		}

		public Result GetResult()
		{
			return retBuffer;
		}

		/// <summary>
		/// Places the title beside the icon when it shows, centred otherwise.
		/// </summary>
		public void ResetIconTitlePosition()
		{
			if (title == null)
			{
				return;
			}
			bool withIcon = icon != null && icon.gameObject.activeSelf;
			var rt = title.rectTransform;
			rt.anchoredPosition = new Vector2(withIcon ? iconTitleOffset : 0f, rt.anchoredPosition.y);
		}

		public override void Show()
		{
			base.Show();
			if (!IsShown)
			{
				global::Ext.Event.BroadcastTunnel<int, bool>.Notify(ViewControl.SCREEN_LOCK_POPU, true);
			}
			IsShownSelf = true;
			if (PopupShowListener != null)
			{
				PopupShowListener();
			}
		}

		public override void Hide()
		{
			base.Hide();
			bool wasShown = IsShownSelf;
			IsShownSelf = false;
			// The scene comes back (and the popup screen lock goes) only when no other popup is
			// still showing.
			if (wasShown && !IsShown)
			{
				global::Ext.Event.BroadcastTunnel<int, bool>.Notify(ViewControl.SCREEN_LOCK_POPU, false);
				if (PopupHideListener != null)
				{
					PopupHideListener();
				}
			}
		}

		/// <summary>
		/// Closes the popup and reports its result through the callback, once.
		/// </summary>
		public void Close()
		{
			if (!IsOpened)
			{
				return;
			}
			IsOpened = false;
			OnClose();
			openList.Remove(this);
			Hide();
			var callback = resultCallback;
			resultCallback = null;
			if (callback != null)
			{
				callback(this, retBuffer);
			}
			if (sceneName != null)
			{
				SceneManager.UnloadSceneAsync(sceneName);
			}
			else
			{
				UnityEngine.Object.Destroy(gameObject);
			}
		}

		/// <summary>
		/// Closes with an OK result.
		/// </summary>
		public void Ok()
		{
			retBuffer.isOk = true;
			Close();
		}

		/// <summary>
		/// Closes with a cancel that the user did not make.
		/// </summary>
		public void Abort()
		{
			retBuffer.isOk = false;
			retBuffer.isUserAction = false;
			Close();
		}

		protected virtual void OnDestroy()
		{
			if (IsOpened)
			{
				IsOpened = false;
				openList.Remove(this);
			}
		}
		#endregion

		#region INPUT
		/// <summary>
		/// Button handler (OK, cancel, close). OK sets isOk; the popup closes unless
		/// OnClickOverride returns false.
		/// </summary>
		public void OnClick(GameObject go)
		{
			if (!IsOpened)
			{
				return;
			}
			retBuffer.isOk = btnOk != null && go == btnOk.gameObject;
			PlaySound(retBuffer.isOk ? SoundType.Select : SoundType.Cancel);
			if (OnClickOverride(go))
			{
				Close();
			}
		}

		/// <summary>
		/// Return false to keep the popup open.
		/// </summary>
		protected virtual bool OnClickOverride(GameObject go)
		{
			return true;
		}

		/// <summary>
		/// Back key: ignored while backBtnLock is set; otherwise closes as cancel (as OK with
		/// backBtnIsOk).
		/// </summary>
		public virtual void OnBack()
		{
			if (!IsOpened || paramBuffer.backBtnLock)
			{
				return;
			}
			retBuffer.isOk = paramBuffer.backBtnIsOk;
			PlaySound(SoundType.Close);
			Close();
		}

		public void PlaySound(SoundType type)
		{
			if (SoundPlayListener != null)
			{
				SoundPlayListener(type);
			}
		}
		#endregion
	}
}
