/*
 * Wraps every stored ThemeTypeData record in a Data object keyed by code, and registers each
 * record's five grade image paths for download as it is wrapped. Open rebuilds the map from
 * storage and Close drops it. GetData returns null while closed or for an unknown code.
 */
namespace Quaretra
{
	using System.Collections.Generic;

	using Ext.Unity3D.Cdn;

	using Quaretra.Network.Storage;
	using Quaretra.Network.Model.Asset;


	public class ThemeTypeDataWrapper
	{
		public class Data
		{
			private ThemeTypeData data;
			private List<WWWFile.DownloadPath> imagePathList;


			public Data(ThemeTypeData data)
			{
				this.data = data;


				// 이미지 경로 생성.
				AssetControl.AddDownloadPath(GetImagePath(CardGrade.C));
				// GetImagePath(CardGrade.C) on the previous line built the cached list, so these
				// calls only read from it.
				AssetControl.AddDownloadPath(GetImagePath(CardGrade.B));
				AssetControl.AddDownloadPath(GetImagePath(CardGrade.A));
				AssetControl.AddDownloadPath(GetImagePath(CardGrade.S));
				AssetControl.AddDownloadPath(GetImagePath(CardGrade.R));
			}

			public short Code
			{
				get { return this.data.code; }
			}

			public WWWFile.DownloadPath GetImagePath(CardGrade grade)
			{
				// The list is built once per Data on first use, in the order C, B, A, S, R. The
				// lookup below uses the grade's integer value as the list position, so it relies
				// on the CardGrade values matching that order.
				if (null == imagePathList)
				{
					imagePathList = new List<WWWFile.DownloadPath>();
					imagePathList.Add(AssetPathControl.ToImagePath(this.data.gradeC, AssetPathControl.PATH_FOLDER_IMAGE_THEME_TYPE_GRADE, this.Code.ToString(), "_c"));
					imagePathList.Add(AssetPathControl.ToImagePath(this.data.gradeB, AssetPathControl.PATH_FOLDER_IMAGE_THEME_TYPE_GRADE, this.Code.ToString(), "_b"));
					imagePathList.Add(AssetPathControl.ToImagePath(this.data.gradeA, AssetPathControl.PATH_FOLDER_IMAGE_THEME_TYPE_GRADE, this.Code.ToString(), "_a"));
					imagePathList.Add(AssetPathControl.ToImagePath(this.data.gradeS, AssetPathControl.PATH_FOLDER_IMAGE_THEME_TYPE_GRADE, this.Code.ToString(), "_s"));
					imagePathList.Add(AssetPathControl.ToImagePath(this.data.gradeR, AssetPathControl.PATH_FOLDER_IMAGE_THEME_TYPE_GRADE, this.Code.ToString(), "_r"));
				}

				int index = (int)grade;
				// A grade outside 0 to 4 returns null instead of throwing.
				if (index < 0 || imagePathList.Count <= index)
				{
					return null;
				}
				return imagePathList[index];
			}
		}


		public static bool IsOpened { get; private set; }
		public static Dictionary<short, Data> Map { get; private set; }


		public static void Open()
		{
			Close();
			IsOpened = true;

			// 전부 로드하는 타입.
			Map = new Dictionary<short, Data>(Storage<short, ThemeTypeData>.Count);

			var node = Storage<short, ThemeTypeData>.First;
			while (null != node)
			{
				var pair = node.Value;
				node = node.Next;

				var data = new Data(pair.Value);
				// Dictionary.Add throws ArgumentException if two storage entries share a key.
				Map.Add(pair.Key, data);
			}
		}

		public static void Close()
		{
			if (IsOpened)
			{
				IsOpened = false;
				Map = null;
			}
		}

		public static Data GetData(short code)
		{
			if (IsOpened)
			{
				Data data = null;
				if (Map.TryGetValue(code, out data))
				{
					return data;
				}
			}
			return null;
		}
	}
}
