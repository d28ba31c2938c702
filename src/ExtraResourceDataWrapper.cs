/*
 * Builds a code-keyed lookup of extra resource entries from the storage table and works out, per
 * entry, where its downloadable asset lives. Open clears any earlier state through Close, then
 * wraps every stored record in a Data, whose constructor picks a download path from the code and
 * registers icon paths with AssetControl. GetData returns null whenever the map is closed or lacks
 * the code, so callers such as other wrappers must call Open first.
 */
using System.Collections.Generic;
using Quaretra.Network.Storage;
using static Ext.Unity3D.Cdn.WWWFile;
using Ext.Unity3D.Cdn;
using Quaretra.Network.Model.Asset;

namespace Quaretra
{
    public static class ExtraResourceDataWrapper
    {
        public static bool IsOpened { get; private set; }

        public static Dictionary<short, Data> Map { get; private set; }

        public static void Open()
        {
            Close();

            IsOpened = true;

            // Capacity is taken from the storage count; Dictionary.Add throws if a key repeats.
            Map = new Dictionary<short, Data>(Storage<short, ExtraResourceData>.Count);
            var node = Storage<short, ExtraResourceData>.First;
            while (node != null)
            {
                var kv = node.Value;
                node = node.Next;

                var data = new Data(kv.Value);
                Map.Add(kv.Key, data);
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

        /// <summary>
        /// Returns null both while closed and for an unknown code, so a null result does not tell
        /// the two cases apart.
        /// </summary>
        public static Data GetData(short code)
        {
            if (IsOpened)
            {
                Data data = null;
                if (Map.TryGetValue(code, out data))
                    return data;
            }
            return null;
        }

        public static Data GetData(ExtraResourceCodes type)
        {
            return GetData((short)type);
        }

        public class Data
        {
            ExtraResourceData data;

            public Data(ExtraResourceData data)
            {
                this.data = data;

                DownloadPath = null;

                // AUTO_SYNC gets an asset path built from the URL and its query text, and that
                // path is not registered here. Icon codes get an image path that is registered
                // with AssetControl. Every other code keeps a null path, which makes IsValid
                // false.
                switch (Type)
                {
                    case ExtraResourceCodes.AUTO_SYNC:
                        {
                            DownloadPath = new DownloadPath(				// 게임 자동 Sync
                                WWWFile.TYPE.ASSET
                                , Url
                                , AssetPathControl.AUTO_SYNC
                                , Ext.String.UriQuery.ExtractQueryText(Url)
                                , true
                                );
                        }
                        break;

                    default:
                        {
                            if (IsIcon)
                            {
                                DownloadPath = AssetPathControl.ToImagePath(this.data.url
                                    , AssetPathControl.PATH_FOLDER_IMAGE_ICON
                                    , Code.ToString(), null);

                                AssetControl.AddDownloadPath(DownloadPath);
                            }
                        }
                        break;
                }
            }

            public short Code
            {
                get { return data.code; }
            }
            
            public ExtraResourceCodes Type
            {
                get { return (ExtraResourceCodes)data.code; }
            }

            public string Url
            {
                get { return data.url; }
            }

            public DownloadPath DownloadPath
            { 
                get;
                private set;
            }

            public bool IsValid
            {
                get { return null != DownloadPath;  }
            }

            public bool IsIcon
            {
                // Icon codes run from 201 through 999 inclusive: 201 and 999 are icons, while 200
                // and 1000 are not.
                get { return 201 <= (int)Type && (int)Type < 1000;  }
            }
        }
    }
}
