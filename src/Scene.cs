/*
 * Base for scenes, driving their lifecycle, a per-frame state machine and app events. Open records
 * the two views, routes their back, suspend, resume and layout events to the virtual hooks, and
 * then runs OnOpen and OnLayout. Each frame, Update calls OnUpdate, then the current state tasks,
 * then the multiple tasks. SetState and SetStateOpenScene drop the state tasks and run the close
 * handlers of the state being left. Close does the same, also drops the multiple tasks, then calls
 * OnClose and releases the views.
 */
namespace Quaretra
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	public abstract class Scene
	{
		private int state;
		private Dictionary<string,string> Capabilities_ = new Dictionary<string,string>();


		protected Scene()
		{ }

		public com.quaretra.project.ngui.NGUIView MainViewComponent
		{
			get;
			private set;
		}

		public SceneView SceneViewComponent
		{
			get;
			private set;
		}

		public bool IsOpened
		{
			// True while either view is set; Close sets both back to null.
			get { return (null != this.SceneViewComponent) || (null != this.MainViewComponent); }
		}

		public void Open(com.quaretra.project.ngui.NGUIView mainView, SceneView sceneView)
		{
			this.MainViewComponent = mainView;
			if (this.MainViewComponent)
			{
				// The main view raises numbered events and the scene view raises SystemEvent
				// values, but both paths end in the same Back, AppSuspend and AppResume calls.
				this.MainViewComponent.AddEvent(10001,
					(int evt, GameObject go) => { this.Back(); });

				this.MainViewComponent.AddEvent(10002,
					(int evt, GameObject go) => { this.AppSuspend(); });

				this.MainViewComponent.AddEvent(10003,
					(int evt, GameObject go) => { this.AppResume(); });
			}

			this.SceneViewComponent = sceneView;
			if (this.SceneViewComponent)
			{
				this.SceneViewComponent.BindEvent<SystemEvent>(SystemEvent.Layout,
					(int evt, object go) => { this.Layout(); });

				this.SceneViewComponent.BindEvent<SystemEvent>(SystemEvent.Back,
					(int evt, object go) => { this.Back(); });

				this.SceneViewComponent.BindEvent<SystemEvent>(SystemEvent.AppSuspend,
					(int evt, object go) => { this.AppSuspend(); });

				this.SceneViewComponent.BindEvent<SystemEvent>(SystemEvent.AppResume,
					(int evt, object go) => { this.AppResume(); });
			}

			this.OnOpen();
			// Layout runs once at open, after OnOpen, and again on each SystemEvent.Layout from
			// the scene view.
			this.OnLayout();
		}

		public void Close()
		{
			// The handlers are detached before they run, so each runs once, and any task or
			// handler they register stays in place afterwards.
			var close = this.stateCloseFunctor;
			this.stateCloseFunctor = null;
			this.stateFunctor = null;
			this.multipleTasks = null;
			if (null != close)
			{
				close();
			}

			this.OnClose();

			this.MainViewComponent = null;
			this.SceneViewComponent = null;
		}


		#region State Process..
		public int State
		{
			get { return this.state; }
		}

		private event Action stateFunctor;
		private event Action stateCloseFunctor;
		public void Update()
		{
			this.OnUpdate();

			if (null != this.stateFunctor)
			{
				this.stateFunctor();
			}

			// Multiple tasks run after the state tasks each frame. SetState does not clear them;
			// only Close does, so they outlive state changes.
			if (null != this.multipleTasks)
			{
				this.multipleTasks();
			}
		}

		protected void SetState<T>(T state)
		{
			// The state is kept as state.GetHashCode(), so callers must compare State with the
			// same hash of the value.
			this.state = state.GetHashCode();

			var close = this.stateCloseFunctor;
			this.stateCloseFunctor = null;
			this.stateFunctor = null;
			if (null != close)
			{
				close();
			}
		}

		protected void AddStateTask(Action task)
		{
			this.stateFunctor += task;
		}

		protected void RemoveStateTask(Action task)
		{
			this.stateFunctor -= task;
		}

		protected void ResetStateTask(Action task)
		{
			// Replaces every task added so far with this single task; passing null clears them, as
			// ClearStateTask does.
			this.stateFunctor = task;
		}

		protected void ClearStateTask()
		{
			this.stateFunctor = null;
		}

		protected void AddStateCloseEvent(Action task)
		{
			this.stateCloseFunctor += task;
		}

		protected void RemoveStateCloseEvent(Action task)
		{
			this.stateCloseFunctor -= task;
		}

		protected void ResetStateCloseEvent(Action task)
		{
			this.stateCloseFunctor = task;
		}

		protected void ClearStateCloseEvent()
		{
			this.stateCloseFunctor = null;
		}


		public void SetStateOpenScene(SceneControl.SCENE_TYPE sceneType, bool isBackButton = false, SceneControl.OnOpenComplete callback = null, SceneControl.OnOpenChanging changing = null)
		{
			// State becomes -1, and the current state's close handlers run before
			// SceneControl.OpenScene is called.
			this.state = -1;

			var close = this.stateCloseFunctor;
			this.stateCloseFunctor = null;
			this.stateFunctor = null;
			if (null != close)
			{
				close();
			}

			SceneControl.OpenScene(sceneType, callback, changing, isBackButton);
		}
		#endregion


		#region Multiple Task..
		private event Action multipleTasks;
		protected void AddMultipleTask(Action task)
		{
			this.multipleTasks += task;
		}

		protected void RemoveMultipleTask(Action task)
		{
			this.multipleTasks -= task;
		}
		#endregion


		#region Application Process..
		public void Layout()
		{
			this.OnLayout();
		}

		public void Back()
		{
			this.OnBack();
		}

		public void AppSuspend()
		{
			this.OnAppSuspend();
		}

		public void AppResume()
		{
			this.OnAppResume();
		}
		#endregion


		#region Override Methods..
		protected virtual void OnOpen()
		{ }
		protected virtual void OnClose()
		{ }

		protected virtual void OnLayout()
		{ }
		protected virtual void OnUpdate()
		{ }

		protected virtual void OnBack()
		{ }

		protected virtual void OnAppSuspend()
		{ }
		protected virtual void OnAppResume()
		{ }
		#endregion
		
		
		#region Capabilities..
		public Dictionary<string,string> Capabilities{
			get{
				// Returns the live dictionary, so a caller's changes are seen by every later
				// reader of this scene.
				return Capabilities_;
			}
		}
		#endregion
	}
}
