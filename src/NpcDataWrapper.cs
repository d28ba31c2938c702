/*
 * Wraps the stored NpcData records in Data objects keyed by code. Open rebuilds the map from
 * storage after calling Close, and GetData returns null while the wrapper is closed or for an
 * unknown code. Data exposes the localized nickname and the profile value directly from the
 * record.
 */
using System;
using System.Collections.Generic;
using Ext;

namespace Quaretra
{
	public class NpcDataWrapper{
		/*-----------------------------------------------------------*/
		public static Boolean IsOpened{get; private set;}

		public static Dictionary<Int16, Data> Map{get; private set;}


		public static void Open(){
			Close();
			IsOpened = true;

			// Capacity comes from the storage count; Dictionary.Add throws if a key repeats.
			Map = new Dictionary<Int16, Data>(
				Network.Storage.Storage<Int16, Network.Model.Asset.NpcData>.Count);
			for(var node = Network.Storage.Storage<Int16, Network.Model.Asset.NpcData>.First; node != null; node = node.Next){
				var kv = node.Value;
				var data = kv.Value;
				Data info = new Data(data);
				Map.Add(kv.Key, info);
			}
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




		/*-----------------------------------------------------------*/
		public class Data{
			Network.Model.Asset.NpcData data;

			/*-----------------------------------------------------------*/
			public Data(Network.Model.Asset.NpcData data)
			{
				this.data = data;
			}



			/// <summary>
			/// Resolved through LocaleControl on each read, not cached.
			/// </summary>
			public String Nickname{get{ return LocaleControl.GetString(this.data.nickname); }}
			public Int16 Profile{get{ return this.data.profile; }}
		}
	}
}
