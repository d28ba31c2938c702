/*
 * Keeps the client's music ranking state in static members and fills it from the server. Network
 * calls fill MusicRankingMap (keyed by rank) and HallOfFameMap (keyed by music code), and both set
 * the shared RankingEndTime. The per-music Map of Data is created by Open and dropped by Close, so
 * Get and the cache loader need Open to have run first. Each Data wraps a raw MusicRank, and
 * Rebuild turns it into a sorted MusicRanking list with ranks and the current user's entry. A Data
 * can merge in new rows, patch the user's own row, and save or load its raw form as one JSON file
 * per user and music code.
 */
using Quaretra;
using Ext;
using Ext.Async;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Quaretra.Network;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Quaretra
{


	public static class MusicRankingControl
	{
		//맨 위에 100명만 표시
		public static int DisplayCount = 100;

		/// <summary>
		/// 60*60*24 is one day (86400 seconds), and times 10 gives 864000 seconds, ten days.
		/// </summary>
		public static long RefreshSummarySeconds = (60 * 60 * 24) * 10;

		/// <summary>
		/// 60*30 gives 1800 seconds, which is 30 minutes.
		/// </summary>
		public static long RefreshViewSeconds = 60 * 30;

        /// <summary>
        /// Holds the top score of one music at a time. It is created by Open, so it is null before
        /// the first Open.
        /// </summary>
        public static PlayMusicTopRank TopRankInfo
        {
            get;
            private set;
        }

        //곡별 차트 랭킹리스트(100곡)
        public static Dictionary<short, RankingUserInfo> MusicRankingMap
        {
            get;
            private set;
        }
        //명예의 전당 리스트(100곡)
        public static Dictionary<short, HallOfFameInfo> HallOfFameMap
        {
            get;
            private set;
        }
        //명예의 전당, 차트 갱신시간
        public static System.DateTime RankingEndTime
        {
            get;
            private set;   
        }

        /// <summary>
        /// Set by Open and cleared by Close; the rank and hall-of-fame lookups below return null
        /// while it is false.
        /// </summary>
        public static bool IsOpened
        {
            get;
            private set;
        }
        public class PlayMusicTopRank
		{
			public short musicCode = 0;
            public int score = 0;

		}
		/// <summary>
		/// Calls Close first, so reopening drops the old Map and starts with an empty one and a
		/// fresh TopRankInfo holding code 0 and score 0.
		/// </summary>
		public static void	Open()
		{
			Close();
			
			IsOpened = true;
            
            Map 			= new Dictionary<short, Data>();
            TopRankInfo = new PlayMusicTopRank();
		}
		
		/// <summary>
		/// Only Map is released. MusicRankingMap, HallOfFameMap and RankingEndTime keep their
		/// values across a Close, and TopRankInfo stays until the next Open replaces it.
		/// </summary>
		public static void	Close()
		{
			if ( IsOpened )
			{
				IsOpened		= false;
				
                Map				= null;
			}
		}

        //mucisList
        public static Dictionary<short, Data> Map
        {
            get;
            private set;
        }

        
        /// <summary>
        /// Returns null when no Data is stored for the code. Map is null until Open has run, so
        /// calling this earlier throws.
        /// </summary>
        public static Data Get(short musicCode)
		{
            Data rankData;

            if ( Map.TryGetValue( musicCode, out rankData ) )
			{
				return rankData;
			}
			
			return null;
		}

		/// <summary>
		/// The lookup key is a rank, because UpdateMusicRankingMap keys this map by each entry's
		/// rank. Returns null when closed, before any fetch, or when that rank is absent.
		/// </summary>
		public static RankingUserInfo GetMusicRankingData(short code)
		{
			if ( IsOpened )
			{
                RankingUserInfo info = null;
				if ( MusicRankingMap != null && MusicRankingMap.TryGetValue( code, out info ) )
				{
					return info;
				}
			}
			
			return null;
		}

        /// <summary>
        /// Keyed by music code. Returns null when closed, before any fetch, or when the code is
        /// missing.
        /// </summary>
        public static HallOfFameInfo GetHallOfFameData(short code)
        {
            if(IsOpened)
            {
                HallOfFameInfo info = null;
                if( HallOfFameMap != null && HallOfFameMap.TryGetValue( code, out info ) )
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// Overwrites the single stored pair, so setting a second music replaces the first. Does
        /// nothing before the first Open.
        /// </summary>
        public static void SetPlayMusicTopRank( short musicCode, int score )
        {
            if (TopRankInfo != null)
			{
				TopRankInfo.musicCode = musicCode;
				TopRankInfo.score = score;
			}
		}

        /// <summary>
        /// Returns the stored score only for the music last given to SetPlayMusicTopRank, otherwise
        /// 0. For example, after SetPlayMusicTopRank(5, 900), code 5 gives 900 and code 6 gives 0.
        /// </summary>
        public static int GetPlayMusicTopScore( short musicCode )
        {
            int topScore = 0;
            if(TopRankInfo != null && TopRankInfo.musicCode == musicCode)
            {
                topScore = TopRankInfo.score;
            }

            return topScore;
        }

        //차트 랭킹 리스트
        public static void GetRankTopHundred( short musicID, Difficult difficult, Action<int> callback )
        {
            // The lambda runs when the request finishes. On success the callback gets 1000 even
            // when no ranking body came back, and the maps are then left as they were. On failure
            // it gets -1000 and nothing changes.
            GameCommand.getRankTopHundred( (NetworkHandler handle, Network.Model.Entity.MusicRanking rankingInfo)
            =>{
                if( handle.isSucceed )
                {
                        if( rankingInfo != null )
                        {
                            UpdateMusicRankingMap( rankingInfo.rankingUserInfo );
                            // GetHallOfFame writes the same RankingEndTime, so the response that
                            // arrives last decides its value.
                            SetRankingEndTime( rankingInfo.endTime );
                        }

                        if( callback != null )
                        {
                            callback( 1000 );
                        }
                }
                else
                {
                    if( callback != null )
                    {
                        callback( -1000 );
                    }
                }
            }, musicID, difficult);
        }

        //명예의 전당 - 전체 곡 리스트
        public static void GetHallOfFame( Difficult difficult, Action<int> callback )
        {
            // Same pattern as GetRankTopHundred: success gives 1000 and refreshes HallOfFameMap
            // and RankingEndTime when data is present, and failure gives -1000.
            GameCommand.getRankOfHonor( (NetworkHandler handle, HallOfFame data)
            =>{
                    if( handle.isSucceed)
                    {
                            if(data != null)
                            {
                                UpdateHallOfFameMap( data.hallOfFameInfo );
                                SetRankingEndTime( data.endTime );
                            }
                            if( callback != null )
                            {
                                callback( 1000 );
                            }
                    }
                    else
                    {
                        if(callback != null)
                        {
                            callback( -1000 );
                        }
                    }
                }, difficult);
        }

        //나의 스탯정보 리스트
        public static List<NameCardStatistics> CreateList( object responseResult )
        {
            List<NameCardStatistics> nameCardList = new List<NameCardStatistics>();
            // The response result is cast straight to a JArray, and any other type makes the cast
            // throw. Each sibling token from First through Next becomes one NameCardStatistics in
            // server order. An empty array yields an empty list.
            Newtonsoft.Json.Linq.JArray resultData = (Newtonsoft.Json.Linq.JArray)responseResult;
            
            for(var data = resultData.First; data != null; data = data.Next)
            {
                nameCardList.Add(new NameCardStatistics(data));
            }
            return nameCardList;

        }

        public static void GetStatistics( long userObjectId, Action<int, List<NameCardStatistics>> callback )
        {
            // Unlike the ranking calls, failure passes the handler's own code together with a null
            // list, instead of -1000.
            MyRoomCommand.getStatistics( (NetworkHandler handle)
            =>{
                if(handle.isSucceed)
                {
                    List<NameCardStatistics> nameCardList = CreateList( handle.response.result );
                    if( callback != null )
                    {
                        callback( 1000, nameCardList );
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        callback( (int)handle.code, null );
                    }
                }
            }, userObjectId );
        }

        public static void UpdateMusicRankingMap(RankingUserInfo[] rankingUserInfo)
        {
            // The map is created once and then reused. Clear drops the previous fetch so only the
            // new entries remain.
            if(MusicRankingMap == null)
            {
                MusicRankingMap = new Dictionary<short, RankingUserInfo>();

            }
            MusicRankingMap.Clear();

            for(int i = 0;i < rankingUserInfo.Length; i++)
            {
                // Keys are the rank cast to short, so two entries with the same rank make Add
                // throw partway through the fill.
                MusicRankingMap.Add( (short) rankingUserInfo[i].rank , rankingUserInfo[i]);
            }
        }
        
        public static void UpdateHallOfFameMap(HallOfFameInfo[] data)
        {
            if(HallOfFameMap == null)
            {
                HallOfFameMap = new Dictionary<short, HallOfFameInfo>();
            }
            HallOfFameMap.Clear();

            for(int i = 0;i < data.Length; i++)
            {
                // A null entry has no music code to key it by, so it is skipped.
                if(data[i] != null)
                {
                    // Keyed by music code cast to short, so a second entry for the same music
                    // makes Add throw.
                    HallOfFameMap.Add( (short)data[i].music, data[i] );
                }
            }
        }

        public static void SetRankingEndTime(long time)
        {
            // The server value is in milliseconds, and MsToDateTime turns it into a DateTime.
            RankingEndTime = time.MsToDateTime();
        }
		private static void LoadFinalStep( Data rankData, Action<Data> callback )
		{
			if ( callback != null )
			{
				callback( rankData );
			}
		}
		#region create empty
		/// <summary>
		/// Builds Data of type Empty with zero items. Its Rebuild yields an empty List, so
		/// WorldRanker and MyRanking are null.
		/// </summary>
		private static Data CreateEmptyRankData( short musicCode )
		{	
			MusicRank rank	= new MusicRank();
            
			rank.type		= MusicRank.Type.Empty;
			rank.ranking	= new MusicRank.Item[ 0 ];

            return new Data( musicCode, rank );
		}
		#endregion

		/// <summary>
		/// Copies only the identity fields (object id, nickname, profile code) onto the raw item;
		/// UpdateRecord sets the score fields.
		/// </summary>
		public static void UpdateUser( this MusicRank.Item item, IUser user )
		{
			item.objectId		= user.objectId;
			item.nickname		= user.nickname;
			item.profileCode	= user.profileCode;
		}

		public static void UpdateRecord( this MusicRank.Item item, int score, long updatedAt )
		{
			item.highscore		= score;
			item.updatedAt		= updatedAt;
		}

		/// <summary>
		/// Wraps one music's raw MusicRank. Raw is the source, and List, WorldRanker and MyRanking
		/// are views derived from it by Rebuild. Any change to Raw needs Rebuild, or an in-place
		/// UpdateRaw, before the views match it again.
		/// </summary>
		public class Data
		{
			protected MusicRank Raw;

			public Data( short code, MusicRank raw )
			{
				Code	= code;
				
				Raw		= raw;
				
				// Builds List and MyRanking at once, so a new Data is ready to read. This reads
				// UserControl.ObjectId, which must already hold the signed-in user.
				Rebuild();
			}

			public short Code { get; private set; }

			
			/// <summary>
			/// Overwrites one slot of Raw.ranking without touching List. itemIndex must lie inside
			/// the array, and callers follow this with Rebuild or UpdateRaw.
			/// </summary>
			public void Link( int itemIndex, MusicRank.Item item )
			{
				Raw.ranking[ itemIndex ]	= item;
			}
			
			public MusicDataWrapper.Data Music
			{
				get
				{
					// Looked up by Code on every read rather than stored.
					return MusicDataWrapper.GetData( Code );
				}
			}

			public List<MusicRanking> List { get; private set; }

			public MusicRanking WorldRanker
			{
				get
				{
					// The first entry after the sort in Rebuild, or null when the list is empty.
					if ( List != null && 0 < List.Count )
					{
						return List[ 0 ];
					}

					return null;
				}
			}

			public MusicRanking MyRanking
			{
				get; set;
			}

			/// <summary>
			/// Rewrites the user's own raw slot from UserControl.Me plus the score and time already
			/// held in MyRanking, then refreshes that MusicRanking in place. No Rebuild runs, so
			/// order and Rank stay as they were. Does nothing when the user has no entry.
			/// </summary>
			public void UpdateMyRankInfo_ForClient()
			{
				var myrank = MyRanking;

				if ( myrank != null )
				{
					var raw				= new MusicRank.Item();
					
                    raw.UpdateUser( UserControl.Me );
					raw.UpdateRecord( myrank.Score, myrank.UpdatedTimeMs );
					
					// RawIndex still points at the slot this entry came from, because sorting only
					// reorders List and not Raw.ranking.
					this.Link( myrank.RawIndex, raw );

                    myrank.UpdateRaw( raw );
				}
			}
			
			public DateTime NextUpdateTime
			{
				get
				{
					// nextUpdate is held in milliseconds.
					return Raw.nextUpdate.MsToDateTime();
				}
			}
			
			public MusicRank.Type MusicRankType
			{
				get
				{
					return Raw.type;
				}
			}

			public void Rebuild()
			{
				//랭킹 리스트 재작성.
				this.List	= new List< MusicRanking >( Raw.ranking.Length );
				
				// Creates one MusicRanking per raw item, and each one remembers its raw index so
				// Link can write back to it after sorting.
				for ( int i = 0; i < Raw.ranking.Length; i += 1 )
				{
					this.List.Add( new MusicRanking( i, Raw.ranking[ i ] ) );
				}
				
				// Sorting must come before ranks are assigned, because Rank is taken from the
				// sorted position.
				this.List.Sort( Ranking.Compare );
				
				//내 랭킹정보 재작성.
				this.MyRanking					= null;
				
				// MyRanking was reset to null just above, so it stays null when the user is not in
				// the list.
				var myObjectId					= UserControl.ObjectId;
				
				for ( int i = 0; i < this.List.Count; i += 1 )
				{
					var rankInfo				= this.List[ i ];
					
					// Rank is zero-based, so the first entry after sorting gets 0. If the user's
					// object id matched several entries, the last one would win.
					rankInfo.Rank				= i;
					if ( rankInfo.User.ObjectId == myObjectId )
					{
						this.MyRanking			= rankInfo;
					}
				}
			}
		
			public void Migrate( Data data )
			{
				// Passes the other Data's raw and its list length to MusicRank.Migrate, then
				// rebuilds so the views match the merged raw.
				Raw.Migrate( data.Raw, data.List.Count );
				
				Rebuild();
			}
			
			public void MigrateForMyRank( MusicRanking differenceMyRanking )
			{
				if ( MyRanking != null )
				{					
					var beforeMyRank		= MyRanking;
					// CalcNewRanker returns 1 only when the incoming row ranks above the current
					// one, so only a better record replaces it.
					int result				= CalcNewRanker( beforeMyRank.Score,		differenceMyRanking.Score,
															 beforeMyRank.UpdatedTimeMs,differenceMyRanking.UpdatedTimeMs,
															 beforeMyRank.User.ObjectId,differenceMyRanking.User.ObjectId);
					
					if ( result == 1 )
					{
						//Dest가 작다. 갱신.
						var raw				= new MusicRank.Item();
						raw.UpdateUser( differenceMyRanking.User.Entity );
						raw.UpdateRecord( differenceMyRanking.Score, differenceMyRanking.UpdatedTimeMs );
						
						// Reuses the old raw slot, so the array keeps its length and the old row
						// is overwritten.
						Link( beforeMyRank.RawIndex, raw );
						
						Rebuild();
					}
					else
					{
						//OOPS : 내가 더 점수가 높다?
						return;
					}
				}
				else
				{
                    // With no existing row, the incoming record is wrapped as a one-item Summary
                    // MusicRank carrying this Data's next update time. It is then merged with
                    // DisplayCount (100) as the count.
                    MusicRank.Item raw      = new MusicRank.Item();
                    raw.UpdateUser( differenceMyRanking.User.Entity );
                    raw.UpdateRecord( differenceMyRanking.Score, differenceMyRanking.UpdatedTimeMs );

                    MusicRank addRanker     = new MusicRank();
                    addRanker.ranking       = new MusicRank.Item[] { raw };
                    addRanker.type          = MusicRank.Type.Summary;
                    addRanker.nextUpdate    = NextUpdateTime.DateTimeToUnixTimeMs();

                    Raw.Migrate( addRanker, DisplayCount );

                    Rebuild();
				}
			}
			
			
			#region Cache
				
			public void SaveCacheAsync( CancellableSignal signal, Action callback )
			{
				// Only the code and the raw MusicRank are stored; List and MyRanking are rebuilt
				// on load.
				var cache					= new JsonCache();
                cache.code					= Code;
				cache.rankDataRaw			= Raw;
				
				// One file per user and music: for user 42 and code 7 the path is PATH_FOLDER_DATA
				// followed by 42/7.json.
				var path					= AssetPathControl.PATH_FOLDER_DATA + UserControl.ObjectId + "/" + Code + ".json";

                // The work runs as a coroutine, so this returns before the file is written.
                CoroutineTaskManager.AddTask( OnSave( signal, cache, path, callback ) );
			}

            /// <summary>
            /// Creates the folder, serializes, then writes, yielding one frame between steps. After
            /// each yield a cancelled signal ends it without calling the callback. An exception in
            /// any step is logged and the callback is called, just as on success, so the callback
            /// cannot tell the two apart.
            /// </summary>
            static System.Collections.IEnumerator OnSave( CancellableSignal signal,
                                                JsonCache cache, string path, Action callback )
			{
                try
                {
			        var dirName				= Path.GetDirectoryName( path );
			
			        if ( false == Directory.Exists( dirName ) )
				        Directory.CreateDirectory( dirName );

                }catch(System.Exception except)
                {
                    UnityEngine.Debug.LogWarning("MUSICRANK_CONTROL_SAVE_EXCEPT:" + except );

                    if(callback != null)
                        callback();
                    yield break;
                }


                yield return 0;

                if(CancellableSignal.IsCanceled(signal))
                    yield break;

                string jsonText		= null;

                try
                {
                    jsonText			= JsonConvert.SerializeObject( cache );
                }
                catch(System.Exception except)
                {
                    UnityEngine.Debug.LogWarning("MUSICRANK_CONTROL_SAVE_EXCEPT:" + except );

                    if(callback != null)
                        callback();
                    yield break;
                }

                yield return 0;

                if(CancellableSignal.IsCanceled(signal))
                    yield break;

                if(jsonText != null)
                {
                    try
			        {
				        // WriteAllText replaces any earlier file at the same path.
				        System.IO.File.WriteAllText( path, jsonText , Encoding.UTF8 );

			        }catch(System.Exception except)
                    {
                        UnityEngine.Debug.LogWarning("MUSICRANK_CONTROL_SAVE_EXCEPT:" + except );
                        
                        if(callback != null)
                            callback();
                        yield break;
			        }

                    yield return 0;

                    if(CancellableSignal.IsCanceled( signal ) )
                        yield break;
                }


                if( callback != null )
                    callback();
			}

			public static void LoadCacheAsync( CancellableSignal signal, short musicCode, Action<Data> callback )
			{
                // Uses the same per-user path as SaveCacheAsync, so only caches saved under the
                // current UserControl.ObjectId are found.
                var path				= AssetPathControl.PATH_FOLDER_DATA + UserControl.ObjectId + "/" + musicCode + ".json";
                
                // A missing file answers null synchronously, without starting a coroutine.
                if ( false == System.IO.File.Exists( path ) )
				{
					if ( callback != null )
					{
						callback( null );
					}
					
					return;
				}
			    
                Debug.Log(" LoadCacheAsync :: " + path );

                CoroutineTaskManager.AddTask( OnLoad( signal, musicCode, path, callback ) );
			}

			/// <summary>
			/// Reads, deserializes and builds the Data one frame at a time, checking the signal
			/// after each yield. On cancellation the callback is never called. Read and parse
			/// errors are logged and give null.
			/// </summary>
			static System.Collections.IEnumerator OnLoad( CancellableSignal signal,
                                        short musicCode, string path, Action<Data> callback )
			{
                if(CancellableSignal.IsCanceled(signal))
                    yield break;

                string jsonText			= null;

                try
                {
			        jsonText					= System.IO.File.ReadAllText( path , Encoding.UTF8 );
                    
                }catch(System.Exception except)
                {
                    UnityEngine.Debug.LogWarning("MUSICRANK_CONTROL_SAVE_EXCEPT:" + except );

                    if ( callback != null )
                    {
				        callback( null );
				    }

                    yield break;
                }

                yield return 0;

                if(CancellableSignal.IsCanceled(signal))
					yield break;

                if(jsonText != null)
                {
                    JsonCache cache			= null;

                    try
                    {
					    cache					= JsonConvert.DeserializeObject< JsonCache >( jsonText );
                    }
                    catch(System.Exception except)
                    {
                        UnityEngine.Debug.LogWarning("MUSICRANK_CONTROL_SAVE_EXCEPT:" + except );

                        if ( callback != null )
                        {
				            callback( null );
				        }

                        yield break;
                    }

                    yield return 0;

                    if(CancellableSignal.IsCanceled(signal))
					    yield break;

                    if(cache != null)
				    {
					    // If Map already holds Data for this code, the cached file is not used:
					    // control falls through to the end and the callback receives null.
					    var rankData			= Get( musicCode );

                        
                        yield return 0;

                        if(CancellableSignal.IsCanceled(signal))
					        yield break;


                        if(rankData == null)
					    {
						    // Keyed by the requested musicCode, not by the code stored in the
						    // file.
						    rankData			= new Data( musicCode, cache.rankDataRaw );

                            yield return 0;

                            if(CancellableSignal.IsCanceled(signal))
					            yield break;

                            // The yields let other code add the same code meanwhile, and Add would
                            // throw on a duplicate, so the key is checked again. If it was added
                            // already, the new Data is still handed to the callback but not
                            // stored.
                            if(false == Map.ContainsKey( musicCode ))
						        Map.Add( musicCode, rankData );

                            yield return 0;

                            if(CancellableSignal.IsCanceled(signal))
					            yield break;

						    if ( callback != null )
						    {
							    callback( rankData );
						    }

                            yield break;
					    }
				    }
                }

                yield return 0;

                if(CancellableSignal.IsCanceled(signal))
					yield break;

                if(callback != null)
                    callback( null );
            }

			public static void DeleteCache( short code )
			{
				// Uses the same path rule as save and load.
				var path				= AssetPathControl.PATH_FOLDER_DATA + UserControl.ObjectId + "/" + code + ".json";
			
                if( System.IO.File.Exists( path ) )
				{
					try
					{
						System.IO.File.Delete( path );
					}catch(Exception except)
					{
						Debug.LogWarning( except );
					}
				}
				
				// Removed from Map even when the file was absent or could not be deleted.
				Map.Remove( code );
			}

			/// <summary>
			/// Public fields, so Newtonsoft.Json writes and reads them by name.
			/// </summary>
			class JsonCache
			{
				public short code;
				public MusicRank rankDataRaw;
			}
			
			#endregion
		}


        
		public class MusicRanking
		: Ranking
		{
			/// <summary>
			/// rawIndex is the item's slot in Raw.ranking.
			/// </summary>
			public MusicRanking( int rawIndex, MusicRank.Item raw )
            : base( raw )
			{
				RawIndex					= rawIndex;
				
				UpdateRaw( raw );
			}
			

			public int RawIndex { get; set; }


			/// <summary>
			/// Also refreshes an existing entry after its raw slot is replaced; Rank and RawIndex
			/// are left as they are.
			/// </summary>
			public void UpdateRaw( MusicRank.Item raw )
			{
				UpdatedAt					= new RankingTime( raw );
				UpdateUser( raw );
				Score						= raw.highscore;
			}
		}


        /// <summary>
        /// Compares score, then updatedAt, then object id. Returns 1 when the right side is larger
        /// at the first field that differs, -1 when the left is larger, and 0 when all three match.
        /// For example, scores 900 and 950 give 1, and equal scores with times 10 and 5 give -1.
        /// </summary>
        public static int CalcNewRanker( int l_highscore, int r_highscore,
                                        long l_updatedAt, long r_updatedAt,
                                        long l_objectID, long r_objectID)
        {
			if ( l_highscore < r_highscore )
				return 1;
			if ( l_highscore > r_highscore )
				return -1;

			if ( l_updatedAt < r_updatedAt )
				return 1;
			if ( l_updatedAt > r_updatedAt )
				return -1;

			if ( l_objectID < r_objectID )
				return 1;
			if ( l_objectID > r_objectID )
				return -1;

			return 0;
        }
	}
}
