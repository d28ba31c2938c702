using System;

using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One card of the card-get popup. Ready sets it up face down, Appear shows it, a touch turns
	/// it (from gradePrev to grade) and reports the turn sound; A and lower complete at once,
	/// S and R complete when the popup calls Complete after their special animation.
	/// </summary>
	public class AppearCardUnitView : View
	{
		public class Param
		{
			public CardGrade grade;
			public CardGrade gradePrev;
			public CardLargeView.Param cardParam;
			public WWWFile.DownloadPath albumPath;
			public string themeName;
			public string artistName;
			public bool isMark;
		}
		#region EDITOR
		[SerializeField] CardLargeView card;
		[SerializeField] RawImage album;
		[SerializeField] GameObject back;
		[SerializeField] GameObject info;
		[SerializeField] Text themeName;
		[SerializeField] Text artistName;
		[SerializeField] GameObject mark;
		#endregion

		private Param paramBuffer;
		private Action<Popup.SoundType, Param> turnCallback;
		private bool isTurned;

		public Transform CachedTransform { get { return transform; } }
		public bool IsCompleted { get; private set; }

		public bool InfoVisible
		{
			get { return info.activeSelf; }
			set { info.SetActive(value); }
		}

		public void Ready(Param param, Action<Popup.SoundType, Param> callback)
		{
			paramBuffer = param;
			turnCallback = callback;
			isTurned = false;
			IsCompleted = false;
			WWWManaged.SetCdnTexture(album, param.albumPath);
			themeName.text = param.themeName;
			artistName.text = param.artistName;
			mark.SetActive(param.isMark);
			info.SetActive(false);
			back.SetActive(true);
			card.gameObject.SetActive(false);
		}

		public void Appear()
		{
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Touch on the face-down card.
		/// </summary>
		public void OnTouch()
		{
			if (isTurned)
			{
				return;
			}
			isTurned = true;
			back.SetActive(false);
			card.gameObject.SetActive(true);
			card.Refresh(paramBuffer.cardParam);
			var sound = paramBuffer.grade == CardGrade.R ? Popup.SoundType.CardTurnR
				: paramBuffer.grade == CardGrade.S ? Popup.SoundType.CardTurnS : Popup.SoundType.CardTurnA;
			if (sound == Popup.SoundType.CardTurnA)
			{
				Complete();
			}
			if (turnCallback != null)
			{
				turnCallback(sound, paramBuffer);
			}
		}

		/// <summary>
		/// Shows the card turned at once, with no sound or special animation.
		/// </summary>
		public void Skip()
		{
			gameObject.SetActive(true);
			isTurned = true;
			back.SetActive(false);
			card.gameObject.SetActive(true);
			card.Refresh(paramBuffer.cardParam);
			Complete();
		}

		public void Complete()
		{
			IsCompleted = true;
			card.ShowAnimation(paramBuffer.grade);
		}
	}
}
