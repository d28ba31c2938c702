using UnityEngine;
using SEQ;
using Ext.Collection.AntiGC;
using Mina;

namespace Quaretra
{
	public partial class IngameView
	{
		/// <summary>
		/// Events of the sync calibration in the tutorial, raised through DoEvent; IngameScene binds
		/// them with the two deprecated EVENT ids.
		/// </summary>
		public enum TUTORIAL_EVENT {
			REQUEST_LEAGUE = EVENT.DeprecatedInterface_SendLeague,
			LOADING_LEAGUE = EVENT.DeprecatedInterface_ClearTutorial,
		}

		/// <summary>
		/// Sets the mode from the sequence type and takes its touch tracks: 4 keys use every 4th of
		/// the 13 channels, 7 keys every 2nd and 13 keys all. A start tick above 0 (the chart tool)
		/// starts the play there.
		/// </summary>
		unsafe public void LoadTrackInfo(int startTick) {
			Mode = (MODE)Context.Info->type;
			switch(Mode) {
			case MODE._13K:
				TouchTrackRectsSelected = TouchTrackRects13Key;
				TouchTrackRectsSideSelected = TouchTrackRects13KeySide;
				TouchTrackStride = 1;
				break;
			case MODE._7K:
				TouchTrackRectsSelected = TouchTrackRects7Key;
				TouchTrackRectsSideSelected = TouchTrackRects7KeySide;
				TouchTrackStride = 2;
				break;
			default:
				Mode = MODE._4K;
				TouchTrackRectsSelected = TouchTrackRects4Key;
				TouchTrackRectsSideSelected = TouchTrackRects4KeySide;
				TouchTrackStride = 4;
				break;
			}
			TouchTrackRects = ToRects(TouchTrackRectsSelected);
			TouchTrackSideRects = ToRects(TouchTrackRectsSideSelected);
			for(int i = 0; i < TRACK_MAX_NUM; ++i) {
				if(TouchTrackInfo[i] != null) {
					TouchTrackInfo[i].State = (0 == i % TouchTrackStride) ? TrackInfo.TRACK_STATE.Idle : TrackInfo.TRACK_STATE.None;
				}
			}
			if(0 < startTick) {
				IsTestMode = true;
				TestPlayTime = Context.TickToSec(startTick);
			}
		}

		/// <summary>
		/// A collider's area in the local space of the track, around its object's position.
		/// </summary>
		private static Rect[] ToRects(BoxCollider2D[] colliders) {
			Rect[] rects = new Rect[colliders.Length];
			for(int i = 0; i < colliders.Length; ++i) {
				Vector2 center = (Vector2)colliders[i].transform.localPosition + colliders[i].offset;
				Vector2 size = colliders[i].size;
				rects[i] = new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
			}
			return rects;
		}

		/// <summary>
		/// Without loaded data (the view started on its own, in the editor or from the chart tool),
		/// the view opens the chart and the song itself.
		/// </summary>
		unsafe private void LoadSequencer_Test() {
			string patternUri;
			string audioUri = null;
			int startTick;
			IsLoadFromTool = LoadFromTool(out patternUri, out startTick);
			if(!IsLoadFromTool) {
				LoadTestUnity(out patternUri, out audioUri);
			}
			if(audioUri != null) {
				Audio = MiniAudio.OpenOneshot(Ext.String.MakeFileUri.Rebuild(audioUri), false);
			}
			Context = new SeqContext();
			Context.OpenFromUri(Ext.String.MakeFileUri.Rebuild(patternUri));
			Sequencer = new SeqSequencer();
			Sequencer.Open(Context, 0, 256);
			LoadTrackInfo(startTick);
			SequenceInfo = *Context.Info;
			Tempo = *Context.GetTempo(0);

			int eventCount = SequenceInfo.eventCount;
			Notes = new FastArray<Note>(eventCount);
			Notes.Resize(eventCount);
			BottomNotes = new CachedList<Note>(eventCount);
			LongNotes = new CachedList<LongNoteInfo>(Mathf.Max(4, eventCount / 2));
			SingleNotes = new FastArray<Note>(eventCount);
			bool[] usedChannels = new bool[TRACK_MAX_NUM];
			for(int i = 0; i < TRACK_MAX_NUM; ++i) {
				usedChannels[i] = (0 == i % TouchTrackStride);
			}
			PlayNoteCount = 0;
			for(int i = 0; i < eventCount; ++i) {
				Note note = new Note(i, *Context.GetEvent(i), usedChannels, Context, NoteSyncSec, CalibrationSec);
				Notes[i] = note;
				if(note.IsPlayNote) {
					++PlayNoteCount;
					if(!note.IsLongNote) {
						SingleNotes.Add(note);
					}
				}
			}
			for(int i = 0; i < eventCount; ++i) {
				if(Notes[i].IsLongStart) {
					LongNoteInfo.Create(Notes[i], Notes);
				}
			}
			Score = new ScoreData(PlayNoteCount, Cards.Count, this.Difficult, 0);
			FeverTable = new FeverTableData(PlayNoteCount);
		}
	}
}
