// Stand-in for the maker's native note sequencer library SEQ: no native code. A sequence is read
// from a plain text file of the stand-in's own (the vendor's binary format is not known here):
//   first line:  type bpm ticksPerBeat          (type 104, 107 or 113: 4, 7 or 13 tracks)
//   each event:  tick channel object type next [length]   (events in tick order)
//   (object 0 = a note, 1 = the song's start; type 0 = single, 1 = long start, 2 = long part;
//    next = index of the next long part or -1)   Lines starting with '#' are comments.
// The context holds the header, the tempo and the events in unmanaged memory, as the game reads
// them through pointers; the sequencer keeps the play position and advances it by frame time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using SEQ.Native;

namespace SEQ.Native
{
	public struct SEQEvent
	{
		public int tick;
		public int length;
		public int channel;
		public int obj;
		public int type;
		public int next;
	}
}

namespace SEQ
{
	public struct SEQInfo
	{
		public int type;
		public int eventCount;
		public int endTick;
	}

	public struct SEQTempo
	{
		public double tickPerSec;
		public double secPerBeat;
	}

	public static class seq
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static int seq_open(int a, int b, int c)
		{
			return 0;
		}

		public static void seq_close()
		{
		}

		/** Monotonic milliseconds of this process. */
		public static ulong seq_platform_time_ms()
		{
			return (ulong)clock.ElapsedMilliseconds;
		}
	}

	public unsafe sealed class SeqContext
	{
		/** There is no Java side here to bind to. */
		public static void OpenJni(string className)
		{
		}

		public static void CloseJni()
		{
		}

		SEQInfo* info;
		SEQTempo* tempo;
		SEQEvent* events;

		public bool IsOpened { get { return null != info; } }

		public SEQInfo* Info { get { Check(); return info; } }

		public SEQTempo* GetTempo(int index)
		{
			Check();
			if (0 != index) throw new ArgumentOutOfRangeException("index", "SeqContext: one tempo only");
			return tempo;
		}

		public SEQEvent* GetEvent(int index)
		{
			Check();
			if (0 > index || index >= info->eventCount) throw new ArgumentOutOfRangeException("index");
			return events + index;
		}

		public void OpenFromUri(string uri)
		{
			Close();
			string path = uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(uri).LocalPath : uri;
			var list = new List<int[]>();
			foreach (string line in File.ReadAllLines(path)) {
				string text = line.Trim();
				if (0 == text.Length || text.StartsWith("#")) continue;
				string[] parts = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				var values = new int[6] { 0, 0, 0, 0, -1, 0 };
				for (int i = 0; i < parts.Length && i < values.Length; ++i) {
					values[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
				}
				list.Add(values);
			}
			if (0 == list.Count || 0 >= list[0][1] || 0 >= list[0][2]) throw new InvalidDataException("SeqContext: no header in " + uri);
			int count = list.Count - 1;
			info = (SEQInfo*)Marshal.AllocHGlobal(sizeof(SEQInfo));
			tempo = (SEQTempo*)Marshal.AllocHGlobal(sizeof(SEQTempo));
			events = (SEQEvent*)Marshal.AllocHGlobal(sizeof(SEQEvent) * Math.Max(1, count));
			info->type = list[0][0];
			info->eventCount = count;
			info->endTick = 0;
			tempo->secPerBeat = 60.0 / list[0][1];
			tempo->tickPerSec = list[0][2] / tempo->secPerBeat;
			for (int i = 0; i < count; ++i) {
				int[] v = list[i + 1];
				events[i] = new SEQEvent { tick = v[0], channel = v[1], obj = v[2], type = v[3], next = v[4], length = v[5] };
				info->endTick = Math.Max(info->endTick, v[0] + v[5]);
			}
		}

		public float TickToSec(int tick)
		{
			Check();
			return (float)(tick / tempo->tickPerSec);
		}

		public int SecToTick(float sec)
		{
			Check();
			return (int)Math.Round(sec * tempo->tickPerSec);
		}

		public void Close()
		{
			if (null != info) {
				Marshal.FreeHGlobal((IntPtr)info);
				Marshal.FreeHGlobal((IntPtr)tempo);
				Marshal.FreeHGlobal((IntPtr)events);
				info = null;
				tempo = null;
				events = null;
			}
		}

		void Check()
		{
			if (null == info) throw new InvalidOperationException("SeqContext is not opened");
		}
	}

	public unsafe sealed class SeqSequencer
	{
		public const int BeatsPerMeasure = 4;

		SeqContext context;
		bool isPlaying;
		float sec;

		public List<int> ViewEventList { get; private set; }

		int tick;
		public int Tick {
			get { return tick; }
			set { Sec = context.TickToSec(value); }
		}
		public double TickReal { get; private set; }
		public float Beat01 { get; private set; }
		public float Measure { get; private set; }
		public float Measure01 { get; private set; }

		public float Sec {
			get { return sec; }
			set { sec = value; Seek(); }
		}

		public void Open(SeqContext context, int startTick, int viewCapacity)
		{
			if (null == context || !context.IsOpened) throw new InvalidOperationException("SeqSequencer: the context is not opened");
			this.context = context;
			ViewEventList = new List<int>(viewCapacity);
			isPlaying = false;
			Sec = context.TickToSec(startTick);
		}

		void Seek()
		{
			if (null == context) return;
			SEQTempo* tempo = context.GetTempo(0);
			TickReal = sec * tempo->tickPerSec;
			tick = (int)TickReal;
			double beat = sec / tempo->secPerBeat;
			Beat01 = (float)(beat - Math.Floor(beat));
			Measure = (float)(beat / BeatsPerMeasure);
			Measure01 = Measure - (float)Math.Floor(Measure);
		}

		public void Play() { isPlaying = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; }
		public bool IsPlaying() { return isPlaying; }

		public bool IsEnd()
		{
			return null != context && Tick >= context.Info->endTick;
		}

		/** Advances a playing sequence by the frame time: 1 while it runs, 0 at its end, -1 unopened. */
		public int Update()
		{
			if (null == context) return -1;
			if (isPlaying) sec += UnityEngine.Time.deltaTime;
			Seek();
			return IsEnd() ? 0 : 1;
		}

		/** Lists the indexes, from startIndex on, of the events whose tick lies in fromTick..toTick. */
		public bool ViewEvent(int fromTick, int toTick, bool append, int startIndex)
		{
			if (!append) ViewEventList.Clear();
			int count = context.Info->eventCount;
			for (int i = Math.Max(0, startIndex); i < count; ++i) {
				int eventTick = context.GetEvent(i)->tick;
				if (eventTick > toTick) break;
				if (eventTick >= fromTick) ViewEventList.Add(i);
			}
			return 0 < ViewEventList.Count;
		}

		public void Close()
		{
			context = null;
			isPlaying = false;
			if (null != ViewEventList) ViewEventList.Clear();
		}
	}
}
