/*
 * Groups the stored MyRoomData records by artist and then by set code, so that GetDataList can
 * return the items of one randomly chosen set for an artist. Open walks storage once, creates a
 * Category the first time an artist appears, and passes each record to that Category. Each
 * Category keeps one list per set code, kept sorted by Index, plus CodeList, which holds the set
 * codes in first-seen order. Close drops the map, after which every lookup returns null.
 */
using System;
using System.Collections.Generic;
using Ext;

namespace Quaretra
{
	public sealed class MyRoomDataWrapper
	{
		public static Boolean IsOpened{get; private set;}

		/// <summary>
		/// Keyed by artist code; the storage keys are Int64, but grouping uses the Int16
		/// ArtistCode.
		/// </summary>
		public static Dictionary<Int16, Category> Map{get; private set;}

		
		public static void Open()
		{
			Close();

			IsOpened = true;

			Map = new Dictionary<Int16, Category>();
			for(var node = Network.Storage.Storage<Int64, Network.Model.Asset.MyRoomData>.First; node != null; node = node.Next){
				var kv = node.Value;
				var data = kv.Value;
				MyRoomDataWrapper.Data sdata = new MyRoomDataWrapper.Data(data);
				// GetCategory works here because IsOpened is already true. It returns null for an
				// artist not seen yet, which leads to creating a new category.
				Category category = GetCategory(sdata.ArtistCode);
				if(category != null){
					category.AddData(sdata);
				}else{
					category = new Category();
					category.AddData(sdata);
					Map.Add(sdata.ArtistCode, category);
				}
			}
		}


		public static void Close()
		{
			if(IsOpened == false){
				return;
			}
			IsOpened = false;
			Map = null;
		}


		public static Category GetCategory(Int16 artistCode){
			if(IsOpened == false){
				return null;
			}
			Category category = null;
			if(Map.TryGetValue(artistCode, out category) == false){
				return null;
			}
			return category;
		}

		public static List<MyRoomDataWrapper.Data> GetDataList(Int16 artistCode){
			Category category = GetCategory(artistCode);
			if(category != null){
				List<Int16> codeList = category.CodeList;
				// A random position in CodeList picks one set code. A category always has at least
				// one code, because it is created together with its first AddData call.
				Int32 randomIndex = Ext.Unity3D.UnityExtension.Random(codeList.Count);
				Int16 randomCode = codeList[randomIndex];
				// Returns the list the category holds, not a copy.
				return category.GetDataList(randomCode);
			}
			return null;
		}

		/*-----------------------------------------------------------*/
		public class Data
		{
			Network.Model.Asset.MyRoomData data;

			/*-----------------------------------------------------------*/
			public Data(Network.Model.Asset.MyRoomData data)
			{
				this.data = data;
			}

			/*-----------------------------------------------------------*/
			public Int64 Code{get{ return this.data.code64; }}

			public Int16 Index{get{ return this.data.index; }}

			public Int16 ArtistCode{get{ return this.data.artist; }}

			/// <summary>
			/// The set code, used as the inner grouping key inside Category.
			/// </summary>
			public Int16 Category{get{ return this.data.setCode; }}

			public String Description{get{ return LocaleControl.GetString(this.data.description); }}
		}


		/*-----------------------------------------------------------*/
		public class Category
		{
			/*-----------------------------------------------------------*/
			public Category(){
				Map = new Dictionary<Int16, List<MyRoomDataWrapper.Data>>();
				CodeList = new List<Int16>();
			}

			/*-----------------------------------------------------------*/
			public Dictionary<Int16, List<MyRoomDataWrapper.Data>> Map{get; private set;}

			/// <summary>
			/// Mirrors Map's keys in the order they were first added, which gives GetDataList an
			/// indexable set of codes.
			/// </summary>
			public List<Int16> CodeList{get; private set;}


			/*-----------------------------------------------------------*/
			public List<MyRoomDataWrapper.Data> GetDataList(Int16 code){
				List<MyRoomDataWrapper.Data> list = null;
				if(this.Map.TryGetValue(code, out list)){
					return list;
				}
				return null;
			}

			public void AddData(Data data)
			{
				// The record's set code is the grouping key.
				List<MyRoomDataWrapper.Data> list = GetDataList(data.Category);
				if(list != null){
					list.Add(data);
					// The list is re-sorted ascending by Index after every insert into an existing
					// list; a new one-item list needs no sort. Equal Index values compare as 0,
					// and List.Sort is not stable, so their relative order is not fixed.
					list.Sort((l, r)=>{
						if(l.Index < r.Index){
							return -1;
						}else if(l.Index > r.Index){
							return 1;
						}else{
							return 0;
						}
					});
				}else{
					list = new List<MyRoomDataWrapper.Data>();
					list.Add(data);
					Map.Add(data.Category, list);
				}

				// The linear scan keeps CodeList free of duplicates. For example, adding sets 3, 5
				// and 3 leaves CodeList as [3, 5].
				if(IsContains(data.Category) == false){
					this.CodeList.Add(data.Category);
				}
			}

			Boolean IsContains(Int16 category){
				if(this.CodeList != null){
					for(Int32 n = 0; n < this.CodeList.Count; n++){
						Int16 code = this.CodeList[n];
						if(code == category){
							return true;
						}
					}
				}
				return  false;
			}
		}
	}
}
