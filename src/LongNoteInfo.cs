using Ext.Collection.AntiGC;

namespace Quaretra
{
	/// <summary>
	/// A long note: its parts from Start to Last, linked by the sequence, and the state of holding
	/// it (the touch, the part reached, misses and releases).
	/// </summary>
	public class LongNoteInfo
	{
		public Note Start { get; private set; }
		public Note Last { get; private set; }
		public Note Current;
		public IngameTouch Touch;
		public float ComboDuration;
		public bool IsMiss;
		public bool IsMissEvenOnce;
		public bool IsReleased;
		public bool IsReleasedEvenOnce;

		/// <summary>
		/// Links start and the parts after it (each part names the next by its event index, which
		/// comes later in the sequence) into one long note.
		/// </summary>
		public static LongNoteInfo Create(Note start, FastArray<Note> notes)
		{
			LongNoteInfo info = new LongNoteInfo();
			info.Start = start;
			Note part = start;
			while(true) {
				part.LongInfo = info;
				info.Last = part;
				int nextId = part.LongNextId;
				if(nextId <= part.Id || nextId >= notes.Count) {
					break;
				}
				Note next = notes[nextId];
				part.LongNext = next;
				next.LongPrev = part;
				part = next;
			}
			return info;
		}

		public void Clear()
		{
			Current = null;
			Touch = null;
			ComboDuration = 0.0f;
			IsMiss = IsMissEvenOnce = false;
			IsReleased = IsReleasedEvenOnce = false;
		}
	}
}
