using UnityEngine;
using SEQ;
using SEQ.Native;

namespace Quaretra
{
	/// <summary>
	/// One event of the sequence: a note to play (single, long start or long part) or another
	/// object, such as the song's start. The sequence fixes its timing; IngameView judges it and
	/// IngameRenderer places it on the track every frame.
	/// </summary>
	public class Note
	{
		public enum NOTE_TYPE {
			Default = 0,
			LongStart,
			Long,
		}

		// ObjectId of a note; 1 is the song's start (IngameView starts the audio there).
		public const int OBJECT_NOTE = 0;

		#region Sequence
		public int Id;
		public int ObjectId;
		public int ChannelId;
		public NOTE_TYPE NoteType;
		public int Tick;
		public int TickEnd;
		public int TickCali;
		public float SecOrigin;
		public float SecCali;
		public bool IsPlayNote; // a note on a track the sequence's mode uses
		public int LongNextId;  // event index of the next long part, -1 for none
		#endregion

		#region Long
		public LongNoteInfo LongInfo;
		public Note LongPrev;
		public Note LongNext;
		public bool IsLongNote { get { return NOTE_TYPE.Default != NoteType; } }
		public bool IsLongStart { get { return NOTE_TYPE.LongStart == NoteType; } }
		public bool IsLongMiddle { get { return NOTE_TYPE.Long == NoteType && null != LongNext; } }
		public bool IsLongEnd { get { return NOTE_TYPE.Long == NoteType && null == LongNext; } }
		// A long part on another track than the part before it: the touch slides over.
		public bool IsLongSlide { get { return NOTE_TYPE.Long == NoteType && null != LongPrev && LongPrev.ChannelId != ChannelId; } }
		public bool IsLongCurrent { get { return null != LongInfo && this == LongInfo.Current; } }
		public bool HasLongLine { get { return null != LongNext; } }
		#endregion

		#region Special
		public bool IsSpecial { get; private set; }
		public int SpecialType { get; private set; }
		#endregion

		#region Play
		public IngameView.JUDGEMENT Judge { get; private set; }
		public float JudgeRate { get; private set; }
		public int JudgeTick { get; private set; }
		public bool IsView;
		public bool IsEnd { get; private set; }
		// Not judged yet, so the next judgement is its first.
		public bool IsFirst { get { return IngameView.JUDGEMENT.None == Judge; } }
		#endregion

		#region Render (IngameRenderer.UpdateNotePosition)
		public float Pos01;
		public float PosCali01;
		public float PosAccel01;
		public float PosCaliAccel01;
		public Vector2 Pos2d;
		public Vector2 PosCali2d;
		public Vector2 Size2d;
		public Vector2 RenderSize2d;
		public Vector2 TouchSize2d;
		public Rect Rect2d;
		public Rect TouchRect2d;
		#endregion

		public Note(int id, SEQEvent seqEvent, bool[] usedChannels, SeqContext context, float noteSyncSec, float calibrationSec)
		{
			Id = id;
			ObjectId = seqEvent.obj;
			ChannelId = seqEvent.channel;
			NoteType = (NOTE_TYPE)seqEvent.type;
			Tick = seqEvent.tick;
			TickEnd = seqEvent.tick + seqEvent.length;
			LongNextId = seqEvent.next;
			IsPlayNote = OBJECT_NOTE == ObjectId && 0 <= ChannelId && ChannelId < usedChannels.Length && usedChannels[ChannelId];
			SecOrigin = context.TickToSec(Tick);
			Resync(context, noteSyncSec, calibrationSec);
			Clear();
		}

		/// <summary>
		/// Judging time = sequence time + note sync + calibration; a later tap needs a later note.
		/// </summary>
		public void Resync(SeqContext context, float noteSyncSec, float calibrationSec)
		{
			SecCali = SecOrigin + noteSyncSec + calibrationSec;
			TickCali = context.SecToTick(SecCali);
		}

		/// <summary>
		/// Counts the judgement in the view's JudgementCount. A missed long part marks its long note
		/// missed; any other judged part becomes the long note's current part.
		/// </summary>
		public void SetJudgement(IngameView view, float rate, IngameView.JUDGEMENT judge, int tick)
		{
			Judge = judge;
			JudgeRate = rate;
			JudgeTick = tick;
			if(IngameView.JUDGEMENT.None != judge) {
				++view.JudgementCount[(int)judge];
			}
			if(IsLongNote) {
				if(IngameView.JUDGEMENT.Miss == judge) {
					LongInfo.IsMiss = LongInfo.IsMissEvenOnce = true;
				}
				else {
					LongInfo.Current = this;
				}
			}
		}

		public void SetSpecial(int specialType)
		{
			IsSpecial = true;
			SpecialType = specialType;
		}

		public void End()
		{
			IsEnd = true;
		}

		/// <summary>
		/// Back to unplayed; the long start clears its long note too.
		/// </summary>
		public void Clear()
		{
			Judge = IngameView.JUDGEMENT.None;
			JudgeRate = 0.0f;
			JudgeTick = 0;
			IsView = false;
			IsEnd = false;
			if(IsLongStart && null != LongInfo) {
				LongInfo.Clear();
			}
		}
	}
}
