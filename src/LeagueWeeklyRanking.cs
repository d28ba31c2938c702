/*
 * Holds one player's weekly league row: the rank, the update time, and five music and score pairs
 * serialized under the JSON names given. isMe is true only when both objectId and nickname match
 * the current user's.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using Quaretra.Network.Model.Entity;
using Newtonsoft.Json;

namespace Quaretra
{
	public class LeagueWeeklyRanking : UserEntity, IRecord, IUpdatedAt
	{
		[JsonProperty( "updatedAt" )]
		public long updatedAt { get; set; }

		public bool isMe { get { return ( objectId == UserControl.ObjectId && nickname == UserControl.Nickname ) ? true : false; } }
		public int rank { get; set; }

		[JsonProperty( "music1ID" )]
		public short music1Id { get; set; }

		public int score1 { get; set; }

		[JsonProperty( "music2ID" )]
		public short music2Id { get; set; }

		public int score2 { get; set; }

		[JsonProperty( "music3ID" )]
		public short music3Id { get; set; }

		public int score3 { get; set; }

		[JsonProperty( "music4ID" )]
		public short music4Id { get; set; }

		public int score4 { get; set; }

		[JsonProperty( "music5ID" )]
		public short music5Id { get; set; }

		public int score5 { get; set; }

		/// <summary>
		/// Only rank is set here, and every other field keeps its default value until it is
		/// assigned.
		/// </summary>
		public LeagueWeeklyRanking( int rank )
		{
			this.rank = rank;
		}
	}
}
