/*
 * Holds the news items fetched from the server and picks which ones to show. GetNewsData requests
 * them, and SetData rebuilds Map keyed by object id. UpdateDisplayList then splits Map into a
 * Korean list (target language 0) and an English list (1), each sorted by Index. GetList rebuilds
 * these lists, keeps the items for the user's language whose display term contains the current
 * time, and stores the result in LastGetNewsList. SetData and UpdateDisplayList do nothing unless
 * Open has been called.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ext;
using Ext.Async;
using Ext.Debugging;
using Ext.Unity3D;
using Ext.Unity3D.Cdn;
using Quaretra.Network;
using static Quaretra.Network.Client;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Command;

namespace Quaretra
{
	public class NewsControl
	{
        public static bool IsOpened
        {
            get;
            private set;
        }

        public static Dictionary< long, Data > Map
        {
            get;
            private set;
        }

        //Client
        public static List<Data> KoreanNewsList
        {
            get;
            private set;
        }
        //Client
        public static List<Data> EnglishNewsList
        {
            get;
            private set;
        }

        /// <summary>
        /// Close only clears the flag, so Map and both lists keep their items across a reopen.
        /// </summary>
        public static void Open()
        {
            Close();

            IsOpened = true;
        }

        public static void Close()
        {
            if(IsOpened)
            {
                IsOpened = false;
            }
        }

        //set necessary Map
        public static void SetData(List<News> list)
        {
            // Ignored while closed: the incoming list is dropped and Map stays as it was.
            if(IsOpened)
            {
                if( Map == null)
                {
                    // Sized to the first list; later calls clear and reuse the same dictionary.
                    Map = new Dictionary< long, Data >(list.Count);
                }
                else
                {
                    Map.Clear();
                }

                for(int i = 0;i < list.Count; i++)
                {
                    var data = new Data(list[i]);
                    // Two news items with the same object id make Add throw, leaving Map with only
                    // the items before the duplicate.
                    Map.Add(list[i].objectID, data);
                }
                
                UpdateDisplayList();
            }
        }

        //set necessary news list
        public static void UpdateDisplayList()
        {
            if(IsOpened)
            {
                if( KoreanNewsList == null )
                {
                    KoreanNewsList = new List<Data>();
                }

                if( EnglishNewsList == null )
                {
                    EnglishNewsList = new List<Data>();
                }
                
                // Both lists are emptied before Map is checked, so with no Map they stay empty.
                KoreanNewsList.Clear();
                EnglishNewsList.Clear();

                var now = TimeControl.CurrentTime;

                if( Map == null )
                {
                    return;
                }

                var emr = Map.GetEnumerator();
                while(emr.MoveNext())
                {
                    try
                    {
                        var data = emr.Current.Value;
                            // Only target languages 0 and 1 are routed; items with any other value
                            // appear in neither list.
                            if(data.TargetLanguage == 0)
                            {
                                KoreanNewsList.Add(data);
                            }
                            else if(data.TargetLanguage == 1)
                            {
                                EnglishNewsList.Add(data);
                            }
                    }
                    catch(Exception except)
                    {
                        DebugX.LogWarning( except );
                    }
                }

                // Ascending Index. List.Sort is not stable, so items with equal Index may come out
                // in any order.
                KoreanNewsList.Sort(
                    (l, r) =>
                    {
                        if ( l.Index < r.Index )
                            return -1;
                        if ( l.Index > r.Index )
                            return +1;

                        return 0;
                    } );
                
                EnglishNewsList.Sort(
                    (l, r) =>
                    {
                        if ( l.Index < r.Index )
                            return -1;
                        if ( l.Index > r.Index )
                            return +1;
                        
                        return 0;
                    } );
            }
        }

        //display
        public static List<Data> GetList
        {
            get
            {
                // The lists are rebuilt on every read. They stay empty until SetData has run while
                // opened.
                UpdateDisplayList();

                var result = new List<Data>();
                var now = TimeControl.CurrentTime;

                // Only Korean and English are served; any other language returns an empty list.
                switch ( UserControl.Language )
				{
					case Language.koKR:
                        for(int i = 0;i < KoreanNewsList.Count; i++)
                        {
                            var info = KoreanNewsList[i];
                            // Items whose term does not contain the current time are skipped; the
                            // same time value is used for every item.
                            if(info.IsDisplayed(now))
                            {
                                result.Add(info);
                            }
                        }
						break;
					case Language.enUS:
                        for(int i = 0;i < EnglishNewsList.Count; i++)
                        {
                            var info = EnglishNewsList[i];
                            if(info.IsDisplayed(now))
                            {
                                result.Add(info);
                            }
                        }
						break;
				}

                if(LastGetNewsList == null)
                {
                    LastGetNewsList = new List<Data>();
                }

                // The newest result replaces any earlier one.
                LastGetNewsList = result;
                return result;
            }
        }

        public static List<Data> LastGetNewsList
        {
            get;
            private set;
        }

        public static void GetNewsData( Action<int> callback )
        {
            PromotionCommand.getNewsData( (NetworkHandler handle, List<News> list)
            =>{
                // Only 1000 counts as success here; any other code is passed back unchanged and
                // the current data stays.
                int code = handle.code;
                if(code == 1000)
                {
                    //data append
                    SetData(list);
                    
                    if(callback != null)
                    {
                        callback(1000);
                    }
                }
                else
                {
                    if(callback != null)
                    {
                        callback((int)handle.code);
                    }
                }
            } );
        }

        /// <summary>
        /// Read-only view of one News entry; most properties read the entity again on every call.
        /// </summary>
        public class Data
        {
			private News data;

            private WWWFile.DownloadPath imageUrl;

            public Data(News data)
            {
                this.data		= data;
            }

            public long ObjectID
            {
                get
                {
                    return data.objectID;
                }
            }
            
            public Ext.Term DisplayTerm
            {
                get
                {
			        // Built on each read from the entity; what the two zero arguments mean is
			        // decided by ToTerm.
			        return data.ToTerm( 0, 0 );
                }
            }

            public int Index
            {
                get
                {
                    return data.index;
                }
            }

            public int TargetLanguage
            {  
                get
                {
                    return data.targetLanguage;
                }
            }

            /// <summary>
            /// False for a null or empty uri.
            /// </summary>
            public bool IsUri	
            {
				get
				{
					if(string.IsNullOrEmpty(data.uri))
                    {
						return false;
					}
					return true;

				}
			}

            public System.Uri Uri
            {
				get
				{
					// Without a uri, a fixed Uri is returned instead of null, so callers should
					// check IsUri first.
					if(string.IsNullOrEmpty(data.uri))
					{
						return new System.Uri("ss://");
					}
					return new System.Uri(data.uri);
				}
			}

            public WWWFile.DownloadPath ImageUrlPath
            {	
				get
				{
					// Built once on first read and reused afterwards; the path uses the news image
					// folder and the object id as its name.
					if(imageUrl == null)
					{
						imageUrl	= AssetPathControl.ToImagePath( data.image, AssetPathControl.PATH_FOLDER_IMAGE_NEWS, ObjectID.ToString() );
					}

					return imageUrl;
				}
			}

			public bool IsTimeLimit
			{
				get
				{
					// An item counts as time-limited when its end is anything other than
					// DateTime.MaxValue.
					if ( DisplayTerm.EndAt != DateTime.MaxValue )
					{
						return true;
					}
					return false;
				}
			}

			public bool IsDisplayed(DateTime now)
            {
				return DisplayTerm.Contains(now);
            }

			public bool IsDonwload
			{
				get
				{
					// Either check is enough: the image path counts as built in, or its download
					// already exists.
					return 
						Ext.Unity3D.Cdn.WWWFile_DownloadPathExternalInterface.IsBuiltIn( ImageUrlPath ) ||
						WWWFile.DownloadPathExists( ImageUrlPath, null );
				}
			}
        }
    }
}
