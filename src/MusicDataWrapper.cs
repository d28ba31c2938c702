/*
 * Wraps the stored MusicData records in Data objects keyed by code. Open builds the map in one
 * pass and Close releases it. The lookup methods check IsOpened first, so a closed wrapper yields
 * null or zero instead of touching Map. Open rebuilds from scratch each time and then fills
 * DisplayList, a copy of Map's values in the dictionary's enumeration order;
 * GetMusicDataAsDisplayIndex reaches a Data by its position there. Each Data resolves its album
 * and registers its preview sound path while being constructed, computes its download paths lazily
 * once, and checks whether each asset is built in or already downloaded.
 */
using System;
using System.Collections.Generic;
using Ext;
using Ext.Unity3D.Cdn;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra
{
	public static class MusicDataWrapper{
		/*-----------------------------------------------------------*/
		public static Boolean IsOpened{get; private set;}

		/// <summary>
		/// Keyed by the storage key of each MusicData record; null before the first Open and after
		/// Close.
		/// </summary>
		public static Dictionary<Int16, Data> Map{get; private set;}

		/// <summary>
		/// Holds the same Data instances as Map, not copies; only UpdateDisplayList replaces it.
		/// </summary>
		public static List<Data> DisplayList{get; private set;}


		public static void Open(){
			// Closing first makes a second Open discard the old Map instead of adding to it; Close
			// does nothing when the wrapper is not open.
			Close();
			IsOpened = true;

			// Capacity comes from the storage count, so the dictionary does not need to grow while
			// it fills.
			Map = new Dictionary<Int16, Data>(
				Network.Storage.Storage<Int16, Network.Model.Asset.MusicData>.Count);
			for(var node = Network.Storage.Storage<Int16, Network.Model.Asset.MusicData>.First; node != null; node = node.Next){
				var kv = node.Value;
				var data = kv.Value;
				Data info = new Data(data);
				// Dictionary.Add throws ArgumentException if a key repeats.
				Map.Add(kv.Key, info);
			}

			// DisplayList is derived from Map, and nothing else refreshes it, so it is rebuilt
			// here after every Open.
			UpdateDisplayList();

		}


		public static void Close(){
			if(IsOpened == false){
				return;
			}
			IsOpened = false;
			// Dropping Map is enough, because every lookup checks IsOpened before it reads Map.
			Map = null;
		}


		/// <summary>
		/// Returns null both when the wrapper is closed and when the code is unknown, so a caller
		/// cannot tell the two cases apart.
		/// </summary>
		public static Data GetData(Int16 code){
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
		/// Returns 0 when the wrapper is closed, when the code is missing, or for a difficulty
		/// other than EASY, NORMAL and HARD. For example, an existing code with HARD returns that
		/// song's HardHeadphone.
		/// </summary>
		public static Int32 GetPlayHeadphoneCount(Int16 code, Difficult difficult){
			Int32 count = 0;
			if(IsOpened){
				Data data = null;
				if(Map.TryGetValue(code, out data)){
					switch(difficult){
					case Difficult.EASY:
						count = data.EasyHeadphone;
						break;
					case Difficult.NORMAL:
						count = data.NormalHeadphone;
						break;
					case Difficult.HARD:
						count = data.HardHeadphone;
						break;
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Counts Map entries, not DisplayList entries; the two counts match when every value was
		/// copied into the list.
		/// </summary>
		public static Int32 GetMusicDataCount()
		{
			if (IsOpened){
				return (Map != null) ? Map.Count : 0;
			}

			return 0;
		}

		/// <summary>
		/// index is a position in DisplayList. An index outside 0..Count-1 makes the List indexer
		/// throw ArgumentOutOfRangeException instead of returning null. The Data found there is
		/// fetched again from Map by its Code.
		/// </summary>
		public static Data GetMusicDataAsDisplayIndex(Int32 index)
		{
			if (IsOpened) {
				Data data = null;
				if (Map.TryGetValue (DisplayList [index].Code, out data)) {
					return data;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads Map without checking IsOpened, so it must run while the wrapper is open. The
		/// result follows the dictionary's enumeration order, and nothing sorts it.
		/// </summary>
		public static void UpdateDisplayList()
		{
			// Values are gathered into a temporary list and then copied into a new DisplayList.
			// The old list object is replaced rather than changed, so anyone holding it keeps the
			// old contents.
			List<Data> TempDisplayList = new List<Data> ();

			// Get All Data from Map, and Add it to TempDisplayList.
			Dictionary<Int16, Data>.Enumerator It = Map.GetEnumerator ();
			while (It.MoveNext())
			{
				try
				{
					Data value = It.Current.Value;
					TempDisplayList.Add(value);

				}
				catch( Exception exception ){

					// A failure on one entry is logged, and the loop continues with the next
					// entry.
					UnityEngine.Debug.LogWarning(exception);
				}
			}

			// Generate New DisplayList
			DisplayList = new List<Data>(TempDisplayList.Count);
			for( int n = 0; n < TempDisplayList.Count; n++ ){

				try{

					Data value = TempDisplayList[n];
					DisplayList.Add(value);

				}catch( Exception exception ){

					UnityEngine.Debug.LogWarning(exception);
					// The index of the failed copy is logged alongside the exception.
					UnityEngine.Debug.LogWarning("IDX:"+ n );
				}
			}
		}

		/*-----------------------------------------------------------*/
		public class Data
		{
			/// <summary>
			/// The source record; most properties read through to it on each access.
			/// </summary>
			Network.Model.Asset.MusicData data;

			/*-----------------------------------------------------------*/
			public Data(Network.Model.Asset.MusicData data)
			{
				// Must be assigned before the lookups below, because AlbumCode and Code read from
				// it.
				this.data = data;

				// Album is resolved once, at construction; if AlbumDataWrapper returns null at
				// that point, Album stays null afterwards.
				this.Album = AlbumDataWrapper.GetData(this.AlbumCode);
				this.Link = null;
				if(this.LinkCode != null){
					this.Link = MusicDataWrapper.GetData((Int16)this.LinkCode);
				}

				// Reading SoundPreviewDownloadPath also fills its cache, so every song's preview
				// path is registered with AssetControl as soon as Open builds it.
				AssetControl.AddDownloadPath(this.SoundPreviewDownloadPath);
			}


			public AlbumDataWrapper.Data Album{get; private set;}

			public Int16 Code{get{ return data.code; }}
			public Int16 AlbumCode {get{ return data.album; }}
			public Int16 Index { get { return data.index; }}
			public Boolean IsLocked { get { return data.isLocked; }}
			public Int16? LinkCode { get { return null; }}
			public Data Link{get; private set;}

			/// <summary>
			/// Resolved through LocaleControl on every read rather than cached.
			/// </summary>
			public String MusicName { get { return LocaleControl.GetString(data.localeName); }}


			public Int16 EasyHeadphone {get{ return this.data.easyHeadphone; }}
			public Int16 NormalHeadphone {get{ return this.data.normalHeadphone; }}
			public Int16 HardHeadphone {get{ return this.data.hardHeadphone; }}

			public Double OneStarMaxMiss {get{ return this.data.oneStarMaxMiss; }}
			public Double TwoStarMaxMiss {get{ return this.data.twoStarMaxMiss; }}
			public Double ThreeStarMaxMiss {get{ return this.data.threeStarMaxMiss; }}

			DownloadPath imagePath;

			/// <summary>
			/// Built on first read and cached in imagePath, so later reads return the same object.
			/// </summary>
			public DownloadPath BackgroundImagePath{get{
				if(imagePath == null){
					imagePath = AssetPathControl.ToImagePath(
						this.data.image,
						AssetPathControl.PATH_FOLDER_IMAGE_MUSIC_BG,
						this.Code.ToString(), null);
				}
				return imagePath;
			}}

			DownloadPath seqDownloadPathEasy;

			/// <summary>
			/// Each difficulty uses its own sequence field and passes its own suffix to ToSeqPath;
			/// the code string is the same for all three.
			/// </summary>
			public DownloadPath SeqDownloadPathEasy{get{
				if(seqDownloadPathEasy == null){
					seqDownloadPathEasy = AssetPathControl.ToSeqPath(
						this.data.seqEasy,
						AssetPathControl.PATH_FOLDER_SEQ,
						this.Code.ToString(), "_4");
				}
				return seqDownloadPathEasy;
			}}

			DownloadPath seqDownloadPathNormal;
			
			public DownloadPath SeqDownloadPathNormal{get{
				if(seqDownloadPathNormal == null){
					seqDownloadPathNormal = AssetPathControl.ToSeqPath(
						this.data.seqNormal,
						AssetPathControl.PATH_FOLDER_SEQ,
						this.Code.ToString(), "_7");
				}
				return seqDownloadPathNormal;
			}}

			DownloadPath seqDownloadPathHard;
			
			public DownloadPath SeqDownloadPathHard{get{
				if(seqDownloadPathHard == null){
					seqDownloadPathHard = AssetPathControl.ToSeqPath(
						this.data.seqHard,
						AssetPathControl.PATH_FOLDER_SEQ,
						this.Code.ToString(), "_13");
				}
				return seqDownloadPathHard;
			}}


			DownloadPath soundDownloadPath;

			public DownloadPath SoundDownloadPath{get{
				if(soundDownloadPath == null){
					soundDownloadPath = AssetPathControl.ToSoundPath(
						this.data.sound,
						AssetPathControl.PATH_FOLDER_SOUND,
						this.Code.ToString(), null);
				}
				return soundDownloadPath;
			}}

			DownloadPath soundPreviewDownloadPath;

			public DownloadPath SoundPreviewDownloadPath{get{
				if(soundPreviewDownloadPath == null){
					soundPreviewDownloadPath = AssetPathControl.ToSoundPath(
						this.data.previewSound,
						AssetPathControl.PATH_FOLDER_SOUND_PREVIEW,
						this.Code.ToString(), null);
				}
				return soundPreviewDownloadPath;
			}}

		
			/// <summary>
			/// True only when the image, the full sound and all three sequences are each built in
			/// or downloaded. The checks stop at the first missing asset.
			/// </summary>
			public Boolean IsInstalledAll{get{
				if(!this.IsInstalled_Image){
					return false;
				}
				if(!this.IsInstalled_Sound){
					return false;
				}
				if(!this.IsInstalled_SeqEasy){
					return false;
				}
				if(!this.IsInstalled_SeqNormal){
					return false;
				}
				if(!this.IsInstalled_SeqHard){
					return false;
				}
				return true;
			}}

			/// <summary>
			/// An asset counts as installed if it ships built in or its downloaded file exists. The
			/// built-in check runs first and short-circuits the file check.
			/// </summary>
			public Boolean IsInstalled_Image{get{
				return 
					WWWFile_DownloadPathExternalInterface.IsBuiltIn(this.BackgroundImagePath)
					|| WWWFile.DownloadPathExists(this.BackgroundImagePath, (String)null );
			}}

			public Boolean IsInstalled_SeqEasy{get{
				return 
					WWWFile_DownloadPathExternalInterface.IsBuiltIn(this.SeqDownloadPathEasy)
					|| WWWFile.DownloadPathExists(this.SeqDownloadPathEasy, (String)null );
			}}

			public Boolean IsInstalled_SeqNormal{get{
				return
					WWWFile_DownloadPathExternalInterface.IsBuiltIn(this.SeqDownloadPathNormal)
					|| WWWFile.DownloadPathExists(this.SeqDownloadPathNormal, (String)null );
			}}

			public Boolean IsInstalled_SeqHard{get{
				return 
					WWWFile_DownloadPathExternalInterface.IsBuiltIn(this.SeqDownloadPathHard)
					|| WWWFile.DownloadPathExists(this.SeqDownloadPathHard, (String)null );
			}}

			public Boolean IsInstalled_Sound{get{
				return 
					WWWFile_DownloadPathExternalInterface.IsBuiltIn(this.SoundDownloadPath)
					|| WWWFile.DownloadPathExists(this.SoundDownloadPath, (String)null );
			}}

			public String AnalyticsData{get{
				return data.analyticsData;
			}}


			/*-----------------------------------------------------------*/
			public Term DisplayTerm{get{ return data.ToTerm(0, 0); }}

			/// <summary>
			/// A song without a start time is never an event; otherwise the term from ToTerm(0, 0)
			/// decides whether now falls inside it.
			/// </summary>
			public Boolean IsEvent(DateTime now){
				if(data.timeStartAt == null){ return false; }
				return DisplayTerm.Contains(now);
			}


			/*-----------------------------------------------------------*/
			public DownloadPath SeqDownloadPath(Difficult difficult){
				switch(difficult){
				case Difficult.EASY: return this.SeqDownloadPathEasy;
				case Difficult.NORMAL: return this.SeqDownloadPathNormal;
				case Difficult.HARD: return this.SeqDownloadPathHard;
				}
				return null;
			}

			/// <summary>
			/// Unlike IsInstalledAll, this requires only the image, the full sound and the sequence
			/// for the chosen difficulty. Each missing asset logs the path it needs before
			/// returning false. A difficulty outside the three cases passes once the image and
			/// sound are present.
			/// </summary>
			public Boolean IsInstalled(Difficult difficult){


				if( this.IsInstalled_Image == false ){
					
					UnityEngine.Debug.LogWarning("RESOURCE_NOT_FOUND:IMAGE:"+ this.Code +", NEED:"+ this.BackgroundImagePath +"");
					
					return false;
				}
				if( this.IsInstalled_Sound == false ){
				
					UnityEngine.Debug.LogWarning("RESOURCE_NOT_FOUND:SOUND:"+ this.Code +", NEED:"+ this.SoundDownloadPath +"");
				
					return false;
				}

				switch(difficult){
				case Difficult.EASY:
					if( this.IsInstalled_SeqEasy == false ){
						
						UnityEngine.Debug.LogWarning("RESOURCE_NOT_FOUND:EASY:"+ this.Code + ", NEED:"+ SeqDownloadPathEasy);
						
						return false;
					}
					break;
				case Difficult.NORMAL:
					if( this.IsInstalled_SeqNormal == false ){
						
						UnityEngine.Debug.LogWarning("RESOURCE_NOT_FOUND:NORMAL:"+ this.Code + ", NEED:"+ SeqDownloadPathNormal);
						
						return false;
					}
					break;
				case Difficult.HARD:
					if( this.IsInstalled_SeqHard == false ){
						
						UnityEngine.Debug.LogWarning("RESOURCE_NOT_FOUND:HARD:"+ this.Code  + ", NEED:"+ SeqDownloadPathHard);
						
						return false;
					}
					break;
				}

				return true;
			}
		}
	}
}
