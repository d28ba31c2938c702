// Stand-in for the maker's Mina.Wrapper (BgmPlayer, SoundFx) over the MiniAudio stand-in: no sound
// output; it keeps which tracks are playing, paused and at what volume.
using System.Collections.Generic;

namespace Mina.Wrapper
{
	public static class BgmPlayer
	{
		sealed class Track
		{
			public string Name;
			public MiniAudio Audio;
		}

		static readonly List<Track> tracks = new List<Track>();

		public static bool isBGM = true;
		public static bool isEffectSound = true;
		static string FolderUri { get; set; }
		/** Volume for plays that give none; SetVolume(volume, true) changes it. */
		public static float Volume = 1f;

		public static int Count { get { return tracks.Count; } }

		public static void Create(string folderUri)
		{
			FolderUri = folderUri;
		}

		public static void Destroy()
		{
			StopAll();
			FolderUri = null;
		}

		/** Drops the tracks whose voice has ended. */
		public static void Update()
		{
			tracks.RemoveAll(t => MiniAudio.AUDIO_STATE.STOP == MiniAudio.GetState(t.Audio.Handle));
		}

		public static MiniAudio Play(string name, bool isLoop = true, float volume = -1f, bool isStream = true, bool isBuiltIn = true)
		{
			string uri = isBuiltIn ? (FolderUri ?? string.Empty) + name : name;
			MiniAudio audio = MiniAudio.OpenOneshot(uri, isStream);
			audio.Play(isBGM ? (0f > volume ? Volume : volume) : 0f, 0.5f, 0f, isLoop);
			tracks.Add(new Track { Name = name, Audio = audio });
			return audio;
		}

		/** Plays the track alone; a track already playing alone goes on. */
		public static MiniAudio PlaySingle(string name, bool isLoop = true, float volume = -1f, bool isStream = true, bool isBuiltIn = true)
		{
			Update();
			if (1 == tracks.Count && tracks[0].Name == name) {
				return tracks[0].Audio;
			}
			StopAll();
			return Play(name, isLoop, volume, isStream, isBuiltIn);
		}

		public static bool Stop(string name)
		{
			bool isStopped = false;
			for (int i = tracks.Count - 1; 0 <= i; --i) {
				if (tracks[i].Name == name) {
					tracks[i].Audio.Close();
					tracks.RemoveAt(i);
					isStopped = true;
				}
			}
			return isStopped;
		}

		public static void StopAll()
		{
			foreach (var t in tracks) t.Audio.Close();
			tracks.Clear();
		}

		public static int FindIndex(string name)
		{
			return tracks.FindIndex(t => t.Name == name);
		}

		public static MiniAudio GetAt(int index)
		{
			return tracks[index].Audio;
		}

		public static void SetVolume(float volume, bool isDefault = false)
		{
			foreach (var t in tracks) MiniAudio.SetVolume(t.Audio.Handle, volume);
			if (isDefault) Volume = volume;
		}

		public static void PauseAll()
		{
			foreach (var t in tracks) MiniAudio.Pause(t.Audio.Handle);
		}

		public static void ResumeAll()
		{
			foreach (var t in tracks) MiniAudio.Resume(t.Audio.Handle);
		}
	}

	public static class SoundFx
	{
		static readonly Dictionary<string, MiniAudio> sounds = new Dictionary<string, MiniAudio>();

		static string FolderUri { get; set; }

		public static void Create(string folderUri)
		{
			FolderUri = folderUri;
		}

		public static void Destroy()
		{
			StopAll();
			sounds.Clear();
			FolderUri = null;
		}

		/** Plays a built-in effect (silent while effects are off) and returns its voice handle. */
		public static int Play(string name, float volume = 1f)
		{
			MiniAudio audio;
			if (!sounds.TryGetValue(name, out audio)) {
				audio = MiniAudio.OpenOneshot((FolderUri ?? string.Empty) + name, false);
				sounds[name] = audio;
			}
			return audio.Play(BgmPlayer.isEffectSound ? volume : 0f, 0.5f, 0f, false);
		}

		public static void StopAll()
		{
			foreach (var audio in sounds.Values) audio.Close();
		}
	}
}
