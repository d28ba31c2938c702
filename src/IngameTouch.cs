using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// One finger (or one hand of auto play) on the play field: where it is (NGUI local position),
	/// its phase, the track it first touched (OriginChannelId) and the note it is aimed at. An aimed
	/// note wins over the touched track, so ChannelId is the aimed track while there is one.
	/// </summary>
	public class IngameTouch
	{
		public IngameTouch() : this(-1) { }

		public IngameTouch(int id)
		{
			Id = id;
			Reset();
		}

		public int Id;
		public Vector2 Pos;
		public TouchPhase Phase;
		public bool EraseMask;
		public bool IsNew;
		public int OriginChannelId;
		public int OldChannelId;

		public int AutoAimChannelId { get; private set; }
		public float AutoAimDistance;
		public Note AutoAimNote { get; private set; }

		public bool IsAlreadyAutoAim { get { return AutoAimChannelId != -1; } }
		public int ChannelId { get { return IsAlreadyAutoAim ? AutoAimChannelId : OriginChannelId; } }

		/// <summary>
		/// A new touch: no track, no aim, not yet parsed.
		/// </summary>
		public void Reset()
		{
			Pos = Vector2.zero;
			Phase = TouchPhase.Began;
			EraseMask = false;
			IsNew = true;
			OriginChannelId = -1;
			OldChannelId = -1;
			ClearAutoAim();
		}

		public void SetAutoAim(int channelId, float distance, Note note)
		{
			AutoAimChannelId = channelId;
			AutoAimDistance = distance;
			AutoAimNote = note;
		}

		public void ClearAutoAim()
		{
			SetAutoAim(-1, float.MaxValue, null);
		}
	}
}
