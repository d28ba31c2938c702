/*
 * Builds one profile statistic from a JSON token, where the type code sets both the StatisticsType
 * and the meaning of the target field. The score, play count and combo statistics resolve target
 * to a music and take its album image path and name. The card level statistic turns target into a
 * Card. Every other type leaves Card, AlbumPath and MusicName null.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using Quaretra.Network.Model.Entity;
using Ext;
using static Ext.Unity3D.Cdn.WWWFile;
using Newtonsoft.Json.Linq;

namespace Quaretra {

	public class NameCardStatistics {

		public NameCardStatistics( JToken token ) {

			short type		= token["type"].Value<short>();
			int count		= token["count"].Value<int>();
			long updatedAt	= token["updatedAt"].Value<long>();

			StatisticsDataWrapper.Data data = StatisticsDataWrapper.GetData( type );

			Type = (StatisticsType)type;
			Count = count;
			UpdatedTime = updatedAt.MsToDateTime();

			switch ( Type ) {
			case StatisticsType.BestScore:
			case StatisticsType.MostPlayedMusic:
			case StatisticsType.HighestComboCount:
				// target may be missing or null. In that case, or when no music matches the code,
				// the album path and name stay null.
				short? target = token["target"].Value<short?>();
				if ( target != null ) {
					MusicDataWrapper.Data music = MusicDataWrapper.GetData( target.Value );
					if ( music != null ) {
						AlbumPath = music.Album.ImageLargePath;
						MusicName = music.MusicName;
					}
				}
				break;
			case StatisticsType.HighestCardLevel:
				CardEntity cardEntity = token["target"].ToObject<CardEntity>();
				if ( cardEntity != null ) {
					Card = new Card( cardEntity );
				}
				break;
			}
		}
		
		public StatisticsType Type { get; private set; }
		public int Count { get; private set; }
		public System.DateTime UpdatedTime { get; private set; }

		public Card Card { get; private set; }
		public DownloadPath AlbumPath { get; private set; }
		public string MusicName { get; private set; }

		/// <summary>
		/// AlbumPath is null for statistics that have no music target.
		/// </summary>
		public void Preload ( string key ) {
			PreloadControl.AddDownloadPath( key, AlbumPath );
		}
	}
}
