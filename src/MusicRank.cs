/*
 * Holds a music leaderboard. Create deserializes a JSON array of entries and stamps them all with
 * one update time. Migrate merges another board into this one, keeping the newer data for each
 * player, then sorts the result and trims it to a cutline.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using System.Collections.Generic;
using Quaretra.Network.Model.Entity;
using Newtonsoft.Json;

namespace Quaretra
{

	public class MusicRank
	{
		public enum Type
		{
			Empty,
			Summary,
			Full
		}

		public Type type { get; set; }
		public long nextUpdate { get; set; }
		public Item[] ranking { get; set; }

		public class Item : UserEntity, IUpdatedAt
		{
			public int highscore { get; set; }
			public long updatedAt { get; set; }
		}

		public static MusicRank Create( string jsonText, Type type, long updatedAt, long nextUpdate )
		{
			MusicRank musicRank = new MusicRank();

			musicRank.type = type;
			musicRank.nextUpdate = nextUpdate;
			musicRank.ranking = JsonConvert.DeserializeObject<Item[]>( jsonText );

			for ( int i = 0, iCnt = musicRank.ranking.Length; i < iCnt; ++i )
			{
				musicRank.ranking[i].updatedAt = updatedAt;
			}

			return musicRank;
		}

		/// <summary>
		/// Entries of another are matched by reference or by objectId. A match copies nickname,
		/// profile, score and time only when another's entry is newer, and unmatched entries are
		/// appended. The resulting order is highscore descending, then updatedAt descending, then
		/// objectId descending.
		/// </summary>
		public void Migrate( MusicRank another, int cutline )
		{
			List<Item> itemList = new List<Item>( this.ranking );
			for ( int i = 0, iCnt = another.ranking.Length; i < iCnt; ++i )
			{
				bool isEqualOrUpdated = false;
				Item anotherItem = another.ranking[i];

				for ( int j = 0, jCnt = this.ranking.Length; j < jCnt; ++j )
				{
					Item hereItem = this.ranking[j];

					if ( hereItem == anotherItem )
					{
						isEqualOrUpdated = true;
						break;
					}

					if ( hereItem.objectId == anotherItem.objectId )
					{
						if ( hereItem.updatedAt < anotherItem.updatedAt )
						{
							hereItem.nickname = anotherItem.nickname;
							hereItem.profileCode = anotherItem.profileCode;
							hereItem.highscore = anotherItem.highscore;
							hereItem.updatedAt = anotherItem.updatedAt;
						}

						isEqualOrUpdated = true;
						break;
					}
				}

				if ( isEqualOrUpdated ) continue;

				itemList.Add( anotherItem );
			}

			itemList.Sort( delegate( Item l, Item r )
			{
				return l.highscore < r.highscore ? 1 :
					   l.highscore > r.highscore ? -1 :
					   l.updatedAt < r.updatedAt ? 1 :
					   l.updatedAt > r.updatedAt ? -1 :
					   l.objectId < r.objectId ? 1 :
					   l.objectId > r.objectId ? -1 : 0; } );

			// Removes every entry at index cutline or above. For example, seven entries with
			// cutline 5 lose indices 6 and 5, leaving five.
			for ( int i = ( itemList.Count - 1 ); cutline <= i ; --i )
			{
				itemList.RemoveAt( i );
			}

			this.ranking = itemList.ToArray();
		}
	}
}
