/*
 * Wraps the stored ProfileData records in Data objects keyed by code, and also collects those with
 * a code below 7 into TutorialMap. Open rebuilds after calling Close and then calls
 * UpdateDisplayList(-1). That call refills DisplayList with every profile sorted by Index, and
 * TutorialDisplayList with the low-code profiles; a non-negative argument restricts DisplayList to
 * one artist. Each Data resolves its artist, theme and payment category at construction and
 * registers its icon path with AssetControl, so it keeps whatever those wrappers returned at Open
 * time.
 */
using System;
using System.Collections.Generic;
using Ext;
using Ext.Unity3D.Cdn;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra
{
	public class ProfileDataWrapper{
		/*-----------------------------------------------------------*/
		public static Boolean IsOpened{get; private set;}

		public static Dictionary<Int64, Data> Map{get; private set;}

		public static List<Data> DisplayList{get; private set;}


		public static Dictionary<Int64, Data> TutorialMap{get; private set;}

		public static List<Data> TutorialDisplayList{get; private set;}

		public static void Open(){
			Close();
			IsOpened = true;

			Map = new Dictionary<Int64, Data>(
				Network.Storage.Storage<Int64, Network.Model.Asset.ProfileData>.Count);

			// Not presized. Only codes below 7 go in, so it is a subset of Map and shares the same
			// Data objects.
			TutorialMap = new Dictionary<Int64, Data>();

			for(var node = Network.Storage.Storage<Int64, Network.Model.Asset.ProfileData>.First; node != null; node = node.Next){
				var kv = node.Value;
				var data = kv.Value;
				Data info = new Data(data);

				Map.Add(kv.Key, info);

				if(info.Code < 7)
				{
					TutorialMap.Add(kv.Key, info);
				}
			}

			UpdateDisplayList(-1);
		}


		public static void Close(){
			if(IsOpened == false){
				return;
			}
			IsOpened = false;
			Map = null;
		}


		/// <summary>
		/// Returns null when the wrapper is closed or the code is unknown.
		/// </summary>
		public static Data GetData(Int64 code){
			if(IsOpened == false){
				return null;
			}
			Data data = null;
			if(Map.TryGetValue(code, out data) == false){
				return null;
			}
			return data;
		}


		/// <summary>
		/// code is treated as a position in the sorted DisplayList, not as a profile code. A
		/// position past the end makes the List indexer throw ArgumentOutOfRangeException.
		/// </summary>
		public static Data GetDisplayData( Int16 code ){
			if(IsOpened == false){
				return null;
			}

			Data data = null;
			
			data = DisplayList[ code ];

			return data;
		}

		/// <summary>
		/// A negative code includes every profile; otherwise only profiles whose ArtistCode equals
		/// code are included. Both lists are cleared and reused rather than replaced, so references
		/// held elsewhere see the new contents.
		/// </summary>
		public static void UpdateDisplayList(Int16 code)
		{
			if(IsOpened){

				// Create DisplayList
				if (DisplayList == null) {
					DisplayList = new List<ProfileDataWrapper.Data>();
				}
				// Initialize DisplayList
				DisplayList.Clear(); 


				// Create TutorialDisplayList
				if (TutorialDisplayList == null) {
					TutorialDisplayList = new List<Data>();
				}
				// Initialize TutorialDisplayList
				TutorialDisplayList.Clear(); 


				// Set Current Date
				DateTime CurrentDateTime = TimeControl.CurrentTime;


				// Get All Data from Map, and Add it to DisplayList.
				Dictionary<long, ProfileDataWrapper.Data>.Enumerator It = Map.GetEnumerator ();
				while (It.MoveNext())
				{

					try{

						Data value = It.Current.Value;

						if (code < 0) {
							DisplayList.Add(value);
						}
						else 
						{

							// Add Data only matching Specific Artist Code
							if( code == value.ArtistCode )
							{
								DisplayList.Add(value);
							}
						}

						// Low-code profiles are collected regardless of the artist filter.
						if(value.Code < 7)
						{
							TutorialDisplayList.Add( value );
						}

					}catch( Exception exception ){

						UnityEngine.Debug.LogWarning(exception);
					}
				}


				// Sort ProfileData Ascending by Index
				DisplayList.Sort((l, r) => {
					if (l.Index < r.Index) {
						return -1;
					} else if (l.Index > r.Index) {
						return 1;
					} else {
						return 0;
					}
				});

			}
		}


		/*-----------------------------------------------------------*/
		public class Data:IComparable<Data>{
			Network.Model.Asset.ProfileData data;
			
			/*-----------------------------------------------------------*/
			public Data(Network.Model.Asset.ProfileData data)
			{
				this.data = data;
				// Artist and theme are looked up once, here, and kept for the life of this object.
				this.artistData = ArtistDataWrapper.GetData(this.ArtistCode);
				this.ThemeData = ThemeDataWrapper.GetData(this.data.theme);
				// A null payment type maps to ItemCategory.None instead of being passed to
				// GetItemCategory.
				this.PaymentType = ( this.data.paymentType == null ) 
					? ItemCategory.None : AssetControl.GetItemCategory((Int16)this.data.paymentType);

				// Reading IconImagePath fills its cache and registers the path for each profile as
				// Open builds it.
				AssetControl.AddDownloadPath(this.IconImagePath);
			}




			public Int64 Code{get{ return this.data.code64; }}

			public Int16 UserLevel{get{ return this.data.userLevel; }}

			public Int16 AchievementCode{get{ return this.data.achievementCode; }}

			public Int16 AchievementLevel{get{ return this.data.achievementLevel; }}

			public Boolean Sell{get{ return this.data.sell; }}
			public ItemCategory PaymentType{get; private set;}

			public Int32 Price{get{ return this.data.price; }}

			public Int16 ArtistCode{get{ return this.data.artist; }}

			public Int16 Index{get{ return this.data.index; }}

			public Boolean IsOnlyReward{get{ return this.data.onlyReward; }}

			public String Desc{get{ return LocaleControl.GetString(this.data.desc); }}
			
			public String Desc2{get{ return LocaleControl.GetString(this.data.desc2); }}
			
			public String Desc3{get{ return LocaleControl.GetString(this.data.desc3); }}
			

			/// <summary>
			/// A missing time reads as 0; WithinPeriod treats an EndAt of 0 as having no end.
			/// </summary>
			public Int64 StartAt{get{
				return (this.data.timeStartAt != null) ? this.data.timeStartAt.Value : 0; }}

			public Int64 EndAt{get{
				return (this.data.timeEndAt != null) ? this.data.timeEndAt.Value : 0; }}


			public ArtistDataWrapper.Data artistData{get; private set;}

			public ThemeDataWrapper.Data ThemeData{get; private set;}



			/// <summary>
			/// True when there is no end time. Otherwise, now must be strictly after StartAt and
			/// strictly before EndAt. For example, with start at 1000 ms and end at 5000 ms, now at
			/// 3000 gives two spans of 2000, both positive, so the result is true; now at exactly
			/// 5000 makes the second span 0, so the result is false.
			/// </summary>
			public Boolean WithinPeriod{get{

				Boolean WithinPeriod = false;

				Int64 StartAtMS = StartAt;
				Int64 EndAtMS = EndAt;

				if( EndAtMS == 0 )
				{
					WithinPeriod = true;
				}
				else
				{ 
					DateTime now = TimeControl.CurrentTime;

					TimeSpan span = now - StartAtMS.MsToDateTime();
					Double diffMillisecond = span.TotalMilliseconds;

					TimeSpan span2 = EndAtMS.MsToDateTime() - now;
					Double diffMillisecond2 = span2.TotalMilliseconds;

					if( (diffMillisecond > 0) && (diffMillisecond2 > 0) )
					{
							WithinPeriod = true;
					}
				}

				return WithinPeriod;

			}}


			DownloadPath iconImagePath;

			/// <summary>
			/// Built on first read and cached in iconImagePath.
			/// </summary>
			public DownloadPath IconImagePath{get{
				if(this.iconImagePath == null){
					this.iconImagePath = AssetPathControl.ToImagePath(
						this.data.profileImage,
						AssetPathControl.PATH_FOLDER_IMAGE_PROFILE,
						this.Code.ToString(), null);
				}
				return this.iconImagePath;
			}}


			/*-----------------------------------------------------------*/
			public Int32 CompareTo(Data other){
				if(other == null){
					return 1;
				}
				return this.Index - other.Index;
			}
		}
	}
}
