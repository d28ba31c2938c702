/*
 * Wraps the stored NationData records in Data objects keyed by code. Open fills the map and Close
 * releases it, and lookups return null while the wrapper is closed. Open rebuilds from scratch and
 * then fills DisplayList, an Ext FastArray holding the same Data instances in the dictionary's
 * enumeration order. Each Data registers its icon image path with AssetControl when constructed
 * and builds that path once, lazily.
 */
using Ext.Unity3D.Cdn;
using System;
using System.Collections.Generic;
using DownloadPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath;

namespace Quaretra
{
	public class NationDataWrapper{
		/*-----------------------------------------------------------*/
		public static Boolean IsOpened{get; private set;}

		public static Dictionary<Int16, Data> Map{get; private set;}

		public static Ext.Collection.AntiGC.FastArray<Data> DisplayList{ get; private set;}


		public static void Open(){
			Close();
			IsOpened = true;

			// Capacity comes from the storage count; Dictionary.Add throws if a key repeats.
			Map = new Dictionary<Int16, Data>(
				Network.Storage.Storage<Int16, Network.Model.Asset.NationData>.Count);
			for(var node = Network.Storage.Storage<Int16, Network.Model.Asset.NationData>.First; node != null; node = node.Next){
				var kv = node.Value;
				var data = kv.Value;
				Data info = new Data(data);
				Map.Add(kv.Key, info);
			}

			// Called after IsOpened is set, so the guard inside UpdateDisplayList lets it run.
			UpdateDisplayList();
		}


		public static void Close(){
			if(IsOpened == false){
				return;
			}
			IsOpened = false;
			Map = null;
		}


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


		public static void UpdateDisplayList()
		{
			// Returns while the wrapper is closed and leaves the current DisplayList as it is.
			if(IsOpened == false){
				return;
			}

			List<Data> TempDisplayList = new List<Data>();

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

					UnityEngine.Debug.LogWarning(exception);
				}
			}


			// Generate New DisplayList
			DisplayList = new Ext.Collection.AntiGC.FastArray<Data>(TempDisplayList.Count);
			for( int n = 0; n < TempDisplayList.Count; n++ ){

				try{

					Data value = TempDisplayList[n];
					DisplayList.Add(value);

				}catch( Exception exception ){

					UnityEngine.Debug.LogWarning(exception);
					UnityEngine.Debug.LogWarning("IDX:"+ n );
				}
			}


		}

		/*-----------------------------------------------------------*/
		public class Data: IComparable<Data>{
			Network.Model.Asset.NationData data;

			/*-----------------------------------------------------------*/
			public Data(Network.Model.Asset.NationData data)
			{
				this.data = data;

				// Reading IconImagePath fills its cache and registers the path for each nation as
				// Open builds it.
				AssetControl.AddDownloadPath(IconImagePath);
			}


			public Int16 Code{get{ return this.data.code; }}
			public String Name{get{ return LocaleControl.GetString(this.data.name); }}


			DownloadPath nationImagePath;
			
			public DownloadPath IconImagePath{get{
				if(this.nationImagePath == null){
					this.nationImagePath = AssetPathControl.ToImagePath(
						this.data.nationImage,
						AssetPathControl.PATH_FOLDER_IMAGE_NATION,
						this.Code.ToString(), null);
				}
				return this.nationImagePath;
			}}

			/*-----------------------------------------------------------*/
			public Int32 CompareTo(Data other){
				if(other == null){
					return 1;
				}
				return this.Code - other.Code;
			}
		}
	}
}
