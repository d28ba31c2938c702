/*
 * Models leaderboard rows. Ranking wraps a User together with rank, score, a record source and an
 * update time source, and returns fallbacks when these are null. RankingRecord turns a raw
 * five-music record into a list sorted by score, and RankingTime reads a raw millisecond
 * timestamp. Compare orders rankings by score, then by time, then by user id, all descending.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Ext;

namespace Quaretra
{

	public class Ranking
	{
		public Ranking()
		{
		}

		public Ranking( IUser user )
		{
			UpdateUser( user );
		}

		public User User { get; set; }

		/// <summary>
		/// True only when the user is logged in and both the user's ObjectId and Name match the
		/// current user's id and nickname.
		/// </summary>
		public bool IsMe {
			get {
				if ( !LoginControl.IsLogined || User == null ) return false;

				if ( User.ObjectId == UserControl.ObjectId
					&& this.Name == UserControl.Nickname )
				{
					return true;
				}

				return false;
			}
		}
		public string Name { get { return ( User != null ) ? User.Name : string.Empty; } }
		public long ProfileCode { get { return ( User != null ) ? User.ProfileCode : -1; } }
		public long NationCode { get { return ( User != null ) ? User.NationCode : -1; } }
		public int Rank { get; set; }
		public int Score { get; set; }

		public IRankingRecord Record { get; set; }

		public RecordInfo TopRecord
		{
			get { return ( Record != null ) ? Record.TopRecord : null; }
		}

		public List<RecordInfo> RecordList
		{
			get { return ( Record != null ) ? Record.List : null; }
		}

		/// <summary>
		/// Creates the User on first use and copies the entity into it, so repeated calls reuse the
		/// same User object.
		/// </summary>
		public void UpdateUser ( IUser user ) {
			if ( User == null ) User = new User();
			User.SetEntity( user );
		}

		/// <summary>
		/// Requires User to be set, but the parameterless constructor leaves it null.
		/// </summary>
		public void Preload( string key )
		{
			User.Preload( key );
		}

		/// <summary>
		/// Returns -1 when no record is set or the index is outside the list. GetRecordMusic
		/// follows the same rule.
		/// </summary>
		public int GetRecordScore(int index)
		{
			if (null == RecordList || index < 0 || RecordList.Count <= index)
				return -1;

			return RecordList[index].Score;
		}

		public short GetRecordMusic( int index )
		{
			if ( null == RecordList || index < 0 || RecordList.Count <= index )
				return -1;

			return RecordList[index].MusicID;
		}

		public IRankingTime UpdatedAt { get; set; }

		public long UpdatedTimeMs
		{
			get { return ( UpdatedAt != null ) ? UpdatedAt.UpdatedTimeMs : -1L; }
		}

		public DateTime UpdatedTime
		{
			get { return ( UpdatedAt != null ) ? UpdatedAt.UpdatedTime : SystemExtension.DateNone; }
		}

		/// <summary>
		/// Higher score comes first, ties go to the larger UpdatedTimeMs, and then to the larger
		/// ObjectId. Both rankings need a User. Example: scores 900 and 800 put the 900 row first,
		/// and equal scores at times 2000 and 1000 put the 2000 row first.
		/// </summary>
		public static int Compare( Ranking l, Ranking r )
		{
			return l.Score < r.Score ? 1
				:  l.Score > r.Score ? -1
				:  l.UpdatedTimeMs < r.UpdatedTimeMs ? 1
				:  l.UpdatedTimeMs > r.UpdatedTimeMs ? -1
				:  l.User.ObjectId < r.User.ObjectId ? 1
				:  l.User.ObjectId > r.User.ObjectId ? -1
				:  0;
		}
	}

	public class RecordInfo
	{
		public short		MusicID;
		public int			Score;

		public RecordInfo( short id, int score )
		{
			MusicID = id;
			Score = score;
		}
	}

	public class RankingRecord : IRankingRecord
	{
		public IRecord Raw { get; private set; }
		public List<RecordInfo> List { get; private set; }

		/// <summary>
		/// Always holds five entries, one per raw pair, sorted by score descending. On equal
		/// scores, entries with MusicID -1 go last and the others ascend by MusicID, so TopRecord
		/// is the highest score.
		/// </summary>
		public RankingRecord( IRecord raw )
		{
			List = new List<RecordInfo>();
			List.Add( new RecordInfo( raw.music1Id, raw.score1 ) );
			List.Add( new RecordInfo( raw.music2Id, raw.score2 ) );
			List.Add( new RecordInfo( raw.music3Id, raw.score3 ) );
			List.Add( new RecordInfo( raw.music4Id, raw.score4 ) );
			List.Add( new RecordInfo( raw.music5Id, raw.score5 ) );
			List.Sort( delegate( RecordInfo l, RecordInfo r )
			{
				if ( l.Score < r.Score ) return 1;
				if ( l.Score > r.Score ) return -1;
				if ( l.MusicID == -1 ) return 1;
				if ( r.MusicID == -1 ) return -1;
				return ( l.MusicID.CompareTo( r.MusicID ) );
			} );
		}

		public RankingRecord( List<RecordInfo> list )
		{
			List = list;
		}

		public RecordInfo TopRecord { get { return ( List != null && 0 < List.Count ) ? List[0] : null; } }
		
		/// <summary>
		/// Sums the stored score of every entry, including those without a music. A null list gives
		/// 0.
		/// </summary>
		public int TotalScore {
			get {
				if ( List == null ) return 0;
				
				int v = 0;
				foreach ( RecordInfo info in List ) {
					v += info.Score;
				}
				return v;
			}
		}
	}

	/// <summary>
	/// Reads updatedAt from Raw on every access, and UpdatedTime converts that millisecond value to
	/// a DateTime.
	/// </summary>
	public class RankingTime : IRankingTime
	{
		public IUpdatedAt Raw { get; private set; }

		public long UpdatedTimeMs
		{
			get { return Raw.updatedAt; }
		}

		public DateTime UpdatedTime
		{
			get { return Raw.updatedAt.MsToDateTime(); }
		}

		public RankingTime( IUpdatedAt raw )
		{
			Raw = raw;
		}
	}
}
