// Stand-in for the maker's native audio library Mina (MiniAudio): no sound output. It keeps the
// state its callers read back: the voices started from opened sounds, their play/pause state,
// volume and position, advanced by Update.
using System;
using System.Collections.Generic;

namespace Mina
{
	public sealed class MiniAudio
	{
		public static class AUDIO_STATE
		{
			public const int STOP = 0;
			public const int PLAY = 1;
			public const int ST_PLAY = 2;
			public const int LOOP_PLAY = 3;
			public const int PAUSE = 4;
		}

		public sealed class AudioInfo
		{
			// The stand-in decodes nothing, so a sound's length is unknown and counts as 0.
			public float secTimeLength;
		}

		sealed class Voice
		{
			public MiniAudio Audio;
			public int Key;
			public int State;
			public int PausedState;
			public float Sec;
			public float Volume;
		}

		static readonly Dictionary<int, Voice> voices = new Dictionary<int, Voice>();
		static int lastHandle;
		static int lastKey;
		static Action<string> logWarning;

		static bool IsStartedUp { get; set; }

		public string Uri { get; private set; }
		public bool IsStream { get; private set; }
		public AudioInfo Info { get; private set; }
		/** The voice started by the last Play, -1 before it. */
		public int Handle { get; private set; }
		public int UniqueKey { get; private set; }

		MiniAudio(string uri, bool isStream)
		{
			Uri = uri;
			IsStream = isStream;
			Info = new AudioInfo();
			Handle = UniqueKey = -1;
		}

		public static void StartUp(Action<string> log, Action<string> warning, Action<string> error)
		{
			logWarning = warning;
			IsStartedUp = true;
		}

		public static void CleanUp()
		{
			StopAll();
			IsStartedUp = false;
		}

		/** Advances playing voices; a voice that is not looping stops at the end of its sound. */
		public static void Update(float deltaSec)
		{
			List<int> ended = null;
			foreach (var pair in voices) {
				Voice v = pair.Value;
				if (v.State == AUDIO_STATE.PAUSE) continue;
				v.Sec += deltaSec;
				if (v.State != AUDIO_STATE.LOOP_PLAY && v.Sec >= v.Audio.Info.secTimeLength) {
					(ended = ended ?? new List<int>()).Add(pair.Key);
				}
			}
			if (ended != null) {
				foreach (int handle in ended) voices.Remove(handle);
			}
		}

		public static void StopAll()
		{
			voices.Clear();
		}

		/** Drops every voice, as after a scene that played its own sounds. */
		public static void Reset()
		{
			voices.Clear();
		}

		/** Restores the audio device after the application resumes; there is no device here. */
		public static void mina_restore()
		{
		}

		public static MiniAudio OpenOneshot(string uri, bool isStream)
		{
			if (string.IsNullOrEmpty(uri)) throw new ArgumentException("MiniAudio.OpenOneshot: no uri");
			return new MiniAudio(uri, isStream);
		}

		/** Starts a voice of this sound and returns its handle. */
		public int Play(float volume, float pan, float startSec, bool isLoop)
		{
			if (!IsStartedUp && null != logWarning) logWarning("MiniAudio.Play before StartUp: " + Uri);
			var v = new Voice { Audio = this, Key = ++lastKey, Volume = volume, Sec = startSec };
			v.State = isLoop ? AUDIO_STATE.LOOP_PLAY : (IsStream ? AUDIO_STATE.ST_PLAY : AUDIO_STATE.PLAY);
			Handle = ++lastHandle;
			UniqueKey = v.Key;
			voices[Handle] = v;
			return Handle;
		}

		/** Stops every voice of this sound. */
		public void Close()
		{
			var mine = new List<int>();
			foreach (var pair in voices) {
				if (pair.Value.Audio == this) mine.Add(pair.Key);
			}
			foreach (int handle in mine) voices.Remove(handle);
		}

		static Voice Find(int handle)
		{
			Voice v;
			return voices.TryGetValue(handle, out v) ? v : null;
		}

		/** 0 while the handle still names the voice with that key, -1 otherwise. */
		public static int mina_is_valid(int handle, int uniqueKey)
		{
			Voice v = Find(handle);
			return (v != null && v.Key == uniqueKey) ? 0 : -1;
		}

		public static int GetUniqueKey(int handle)
		{
			Voice v = Find(handle);
			return v != null ? v.Key : -1;
		}

		public static int GetState(int handle)
		{
			Voice v = Find(handle);
			return v != null ? v.State : AUDIO_STATE.STOP;
		}

		public static void Pause(int handle)
		{
			Voice v = Find(handle);
			if (v != null && v.State != AUDIO_STATE.PAUSE) {
				v.PausedState = v.State;
				v.State = AUDIO_STATE.PAUSE;
			}
		}

		public static void Resume(int handle)
		{
			Voice v = Find(handle);
			if (v != null && v.State == AUDIO_STATE.PAUSE) v.State = v.PausedState;
		}

		public static void Stop(int handle)
		{
			voices.Remove(handle);
		}

		public static float GetVolume(int handle)
		{
			Voice v = Find(handle);
			return v != null ? v.Volume : 0f;
		}

		public static void SetVolume(int handle, float volume)
		{
			Voice v = Find(handle);
			if (v != null) v.Volume = volume;
		}

		public static float GetSecTime(int handle)
		{
			Voice v = Find(handle);
			return v != null ? v.Sec : 0f;
		}

		public static void SetSecTime(int handle, float sec)
		{
			Voice v = Find(handle);
			if (v != null) v.Sec = sec;
		}
	}
}
