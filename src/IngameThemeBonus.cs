using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// The theme bonus shown before the first play of a song: Open shows it with the album's
	/// theme bonus level, Play runs its animation and it closes when the animation ends. While it
	/// is opened, IngameView waits in its Intro state.
	/// </summary>
	public class IngameThemeBonus : com.quaretra.project.ngui.NGUIView
	{
		public Animation Ani;

		private bool isPlayed;

		public bool IsFirst { get { return !isPlayed; } }
		public bool IsOpened { get; private set; }
		public bool IsPlaying { get; private set; }

		public void Open(int raveBonus)
		{
			IsOpened = true;
			IsPlaying = false;
			gameObject.SetActive(true);
		}

		public void Close()
		{
			IsOpened = false;
			IsPlaying = false;
			gameObject.SetActive(false);
		}

		public void Play()
		{
			isPlayed = true;
			IsPlaying = true;
			if(Ani) {
				Ani.Play();
			}
		}

		void Update()
		{
			if(IsPlaying && !(Ani && Ani.isPlaying)) {
				Close();
			}
		}
	}
}
